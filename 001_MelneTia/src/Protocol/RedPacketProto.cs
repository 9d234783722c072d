/*
 * Red-packet messages under main id 110. LogonGetLuckyMoneyResp carries a JSON string in content.
 * After base.Read, InitExtraContent parses it into money, count, the mine numbers and per-user
 * claim records, then InitGetMoneyRecrods turns the records into display lines keyed by user id.
 * Both methods are public, so they can be run again after content or isFuliRed changes.
 */
using LitJson;
using MySocket;
using System;
using System.Collections.Generic;

/// <summary>领取/查看红包（110/1）：bGet 为真时领取，否则只取领取详情</summary>
[MessageId(110, 1)]
public class LogonGetLuckyMoneyReq : NetMessage
{
    public char[] msgId = new char[20];
    public bool bGet;
}

/// <summary>
/// 红包详情（110/1）。content 是红包 JSON：money、count、mine（数组或单个数）、invalid，
/// 以及领取记录 info：[[userId, getTime, money, state, name], ...]；其余字段由 content 算出。
/// </summary>
[MessageId(110, 1)]
public class LogonGetLuckyMoneyResp : NetMessage
{
    public char[] msgId = new char[20];
    public int senderID;
    public bool isFuliRed;
    public char[] content = new char[1024];
    [NonSerialized] public int money;
    [NonSerialized] public int count;
    [NonSerialized] public int[] mine;
    [NonSerialized] public bool addThunder;
    /// <summary>
    /// Keyed by userId. If an id appears twice in info, the later record replaces the earlier one.
    /// </summary>
    [NonSerialized] public Dictionary<int, LuckyMoneyRecord> userGetRecords = new Dictionary<int, LuckyMoneyRecord>();
    [NonSerialized] public Dictionary<int, string> normalRobMoneyDic = new Dictionary<int, string>();
    [NonSerialized] public List<string> luckRobMoneyList = new List<string>();

    public override void Read(ByteBuffer buffer)
    {
        base.Read(buffer);
        InitExtraContent();
    }

    /// <summary>从 content 读出金额、个数、雷号与领取记录</summary>
    public void InitExtraContent()
    {
        // When content has nothing before its '\0' padding, parsing stops and all earlier results
        // stay as they were.
        string str = new string(content).TrimEnd('\0');
        if (str == string.Empty)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(str);
        money = int.Parse(jd["money"].ToString());
        count = int.Parse(jd["count"].ToString());
        // isFuliRed is read with the other fields before this call, and it decides the mine
        // result.
        mine = ReadMines(jd, isFuliRed);
        // Cleared only once the JSON has parsed, so the records always match the latest content.
        userGetRecords.Clear();
        if (jd.Keys.Contains("info"))
        {
            JsonData info = jd["info"];
            for (int i = 0; i < info.Count; i++)
            {
                JsonData r = info[i];
                LuckyMoneyRecord record = new LuckyMoneyRecord();
                // Each info entry is an array in the order userId, getTime, money, state, name.
                // The name is optional and falls back to the id text; for example, [12, 1700, 250,
                // 0] gets the name "12".
                record.userId = int.Parse(r[0].ToString());
                record.getTime = int.Parse(r[1].ToString());
                record.money = int.Parse(r[2].ToString());
                record.state = int.Parse(r[3].ToString());
                record.name = r.Count > 4 ? r[4].ToString() : record.userId.ToString();
                userGetRecords[record.userId] = record;
            }
        }
        InitGetMoneyRecrods();
    }

    /// <summary>按领取记录生成红包下方“抢到多少”的文字</summary>
    public void InitGetMoneyRecrods()
    {
        // Rebuilt from scratch on each call. luckRobMoneyList is not filled here.
        normalRobMoneyDic.Clear();
        foreach (LuckyMoneyRecord record in userGetRecords.Values)
        {
            // A userId of 0 or less is shown as 免死 instead of a name. An empty name falls back to
            // the id.
            string name = record.userId <= 0 ? "免死" : (string.IsNullOrEmpty(record.name) ? record.userId.ToString() : record.name);
            // money is in hundredths, so 250 shows as 2.50元.
            normalRobMoneyDic[record.userId] = name + "抢到" + (record.money / 100f).ToString("0.00") + "元";
        }
    }

    public string GetShowMines()
    {
        // For example, mine {3,7} gives "3,7", and a welfare packet gives "-1".
        return mine == null ? string.Empty : string.Join(",", mine);
    }

    /// <summary>雷号：福利红包为 -1，单个数或数组</summary>
    public static int[] ReadMines(JsonData jd, bool isFuli)
    {
        // Welfare packets and JSON without a mine key both give the single marker -1.
        if (isFuli || !jd.Keys.Contains("mine"))
        {
            return new int[] { -1 };
        }
        JsonData m = jd["mine"];
        if (!m.IsArray)
        {
            // A plain number such as 5 becomes {5}. An array is copied element by element.
            return new int[] { int.Parse(m.ToString()) };
        }
        int[] mines = new int[m.Count];
        for (int i = 0; i < m.Count; i++)
        {
            mines[i] = int.Parse(m[i].ToString());
        }
        return mines;
    }
}

/// <summary>看红包（110/2）</summary>
[MessageId(110, 2)]
public class LogonShowLuckyMoneyReq : NetMessage
{
    public char[] msgId = new char[20];
}

/// <summary>红包状态（110/2）：0 可领 1 已领 2 领完 3 过期</summary>
[MessageId(110, 2)]
public class LogonShowLuckyMoneyResp : NetMessage
{
    public char[] msgId = new char[20];
    public byte byState;
}

/// <summary>红包领取推送（110/3）</summary>
[MessageId(110, 3)]
public class UserGetMoneyInfo : NetMessage
{
    public char[] msgId = new char[20];
    public int senderID;
    public int userID;
    public int getMoney;
    public int getTime;
    public char[] name = new char[32];
}
