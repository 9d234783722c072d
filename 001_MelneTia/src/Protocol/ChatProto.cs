/*
 * Chat messages: a pushed message, its echo, and the history record shape. The pushed message
 * fills its wire fields through the base Read and then builds red-packet data for types 3 and 6. A
 * history record can be turned into the same class with InitByHistoryOneChatMsgInfo, which runs
 * the same red-packet step.
 */
using LitJson;
using MySocket;
using System;

/// <summary>一条聊天消息（109/3 推送）；红包消息（type 3 扫雷、6 福利）的 content 是红包 JSON</summary>
[MessageId(109, 3)]
public class LogonSendChatMsgNotify : NetMessage
{
    public char[] msgId = new char[20];
    public int senderid;
    public byte targettype;
    public int targetId;
    public int type;
    public int sendtime;
    public int maxIndex;
    public char[] content = new char[1024];
    [NonSerialized] public string name;
    [NonSerialized] public string headURL;
    [NonSerialized] public int byState;
    [NonSerialized] public bool isSameMinute;
    [NonSerialized] public bool initFlag;
    [NonSerialized] public PayInfoData redpkData;

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        InitRedPacketData();
    }

    public void InitByHistoryOneChatMsgInfo(HistoryOneChatMsgInfo info, string name, string headUrl)
    {
        // Arrays are assigned by reference, so this message shares msgId and content with the
        // history record; targettype and isGetLuckyMoney are not carried over.
        msgId = info.msgId;
        senderid = info.senderid;
        type = info.type;
        sendtime = info.sendtime;
        maxIndex = info.maxIndex;
        content = info.content;
        this.name = name;
        headURL = headUrl;
        InitRedPacketData();
    }

    void InitRedPacketData()
    {
        if (type != 3 && type != 6)
        {
            return;
        }
        // Trailing '\0' padding is trimmed before parsing, and money and count must be integer
        // text or int.Parse throws.
        JsonData jd = JsonMapper.ToObject(new string(content).TrimEnd('\0'));
        redpkData = new PayInfoData();
        redpkData.isFuLi = type == 6;
        redpkData.money = int.Parse(jd["money"].ToString());
        redpkData.count = int.Parse(jd["count"].ToString());
        redpkData.mine = LogonGetLuckyMoneyResp.ReadMines(jd, redpkData.isFuLi);
    }
}

/// <summary>收到消息的回应（109/4）</summary>
[MessageId(109, 4)]
public class LogonSendChatMsgNotifyEcho : NetMessage
{
    public int senderid;
    public char[] msgId = new char[20];
    public byte targettype;
}

/// <summary>历史消息中的一条（HistoryOneChatMsgInfoList 的记录）</summary>
public class HistoryOneChatMsgInfo : NetMessage
{
    /// <summary>
    /// Each record is a fixed 1061 bytes: 20 for msgId, four ints (16), one bool (1) and 1024 for
    /// content.
    /// </summary>
    public char[] msgId = new char[20];
    public int senderid;
    public int type;
    public int sendtime;
    public int maxIndex;
    public bool isGetLuckyMoney;
    public char[] content = new char[1024];
}
