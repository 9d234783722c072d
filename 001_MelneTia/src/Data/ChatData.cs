/*
 * Data holders for chat: a recent-chat record that round-trips through JsonData for the local
 * cache, the last private message from a web API, a queued server message, and a transfer amount.
 * ChatRecordUserData can be filled three ways: from its cached JSON, from a HistoryPersonChat, or
 * from raw message fields. CreateJsonData writes the same keys that InitUserData reads back.
 */
using LitJson;

/// <summary>最近聊天记录中的一项（本地缓存文件里按字段名存为 JSON）</summary>
public class ChatRecordUserData
{
    public int chatUserId;
    public string niceName;
    public string sendHeadUrl;
    public string content;
    public int type;
    public byte sex;
    public string address;
    public int receiveTime;
    public bool isRead;
    public string msgId;

    public void InitUserData(JsonData jd)
    {
        // Every key must be present and hold the JSON type its cast expects, or LitJson throws.
        // JSON produced by CreateJsonData meets this.
        chatUserId = (int)jd["chatUserId"];
        niceName = (string)jd["niceName"];
        sendHeadUrl = (string)jd["sendHeadUrl"];
        content = (string)jd["content"];
        type = (int)jd["type"];
        // Stored as int because JsonData has no byte form; a value above 255 wraps when cast back.
        sex = (byte)(int)jd["sex"];
        address = (string)jd["address"];
        receiveTime = (int)jd["receiveTime"];
        isRead = (bool)jd["isRead"];
        msgId = (string)jd["msgId"];
    }

    public JsonData CreateJsonData()
    {
        JsonData jd = new JsonData();
        jd["chatUserId"] = chatUserId;
        // Nulls are written as empty strings, so the string casts in InitUserData never read a
        // JSON null.
        jd["niceName"] = niceName ?? string.Empty;
        jd["sendHeadUrl"] = sendHeadUrl ?? string.Empty;
        jd["content"] = content ?? string.Empty;
        jd["type"] = type;
        jd["sex"] = (int)sex;
        jd["address"] = address ?? string.Empty;
        jd["receiveTime"] = receiveTime;
        jd["isRead"] = isRead;
        jd["msgId"] = msgId ?? string.Empty;
        return jd;
    }

    public void InitHistoryPersonChat(HistoryPersonChat his)
    {
        // Only the fields the web record carries are set; sex and isRead keep their previous
        // values.
        chatUserId = his.friendId;
        niceName = his.friendName;
        sendHeadUrl = his.headUrl;
        content = his.content;
        type = his.type;
        receiveTime = his.time;
        address = string.Empty;
        msgId = string.Empty;
    }

    public void InitUserDataSecond(int userId, string name, char[] content, int type, int sendtime, char[] msgId, int maxIndex, byte sex, string headUrl, string address, bool isRead)
    {
        chatUserId = userId;
        niceName = name;
        // TrimEnd removes only trailing '\0' padding. Text after an embedded '\0' is kept:
        // "ab\0c\0\0" becomes "ab\0c", unlike CommonTool.GetStringByCharArray.
        this.content = new string(content).TrimEnd('\0');
        this.type = type;
        receiveTime = sendtime;
        this.msgId = new string(msgId).TrimEnd('\0');
        this.sex = sex;
        sendHeadUrl = headUrl;
        this.address = address;
        this.isRead = isRead;
    }
}

/// <summary>网页接口返回的与某好友的最后一条私聊：friendId、friendName、headUrl、content、type、time</summary>
public class HistoryPersonChat
{
    public int friendId;
    public string friendName;
    public string headUrl;
    public string content;
    public int type;
    public int time;

    public void InitJsonData(JsonData jd)
    {
        // Going through ToString lets numbers arrive as JSON numbers or as numeric strings;
        // anything else makes int.Parse throw.
        friendId = int.Parse(jd["friendId"].ToString());
        friendName = jd["friendName"].ToString();
        headUrl = jd["headUrl"].ToString();
        content = jd["content"].ToString();
        type = int.Parse(jd["type"].ToString());
        time = int.Parse(jd["time"].ToString());
    }
}

/// <summary>排队等主线程逐条处理的服务器消息</summary>
public class QueueReceiveData
{
    public int cmdId;
    public int subId;
    public object obj;

    /// <summary>
    /// cmdId and subId correspond to the values in CommandID and its sub-command enums.
    /// </summary>
    public void InitData(int cmdId, int subId, object obj)
    {
        this.cmdId = cmdId;
        this.subId = subId;
        this.obj = obj;
    }
}

/// <summary>转账消息的内容 JSON</summary>
public class TransMoneyToOther
{
    public int money;
}
