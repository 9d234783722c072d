/*
 * Data for one play setting of a group, read from a web API, plus small records for mine payout
 * multipliers, multi-mine rewards and group players. InitJsonData reads the scalar fields by name
 * and fills four tables through ReadTable. ReadTable turns each numeric JSON key into an int and
 * maps the object under it into the row type.
 */
using LitJson;
using System.Collections.Generic;

/// <summary>群的一个场次（网页接口的一项）</summary>
public class GroupPlayInfo
{
    public int id;
    public int groupid;
    public string name;
    public bool enable;
    public bool forbidrob;
    public int bag_min;
    public int bag_max;
    public bool sevenDeathHitMine;
    public bool nineDeathHitMine;
    /// <summary>
    /// The tables are created once per object. A second InitJsonData overwrites matching keys but
    /// keeps other keys from earlier data.
    /// </summary>
    public Dictionary<int, MineCompensateMult> sevenCompen = new Dictionary<int, MineCompensateMult>();
    public Dictionary<int, MineCompensateMult> nineCompen = new Dictionary<int, MineCompensateMult>();
    public Dictionary<int, MoreMineReward> sevenMoreReward = new Dictionary<int, MoreMineReward>();
    public Dictionary<int, MoreMineReward> nineMoreReward = new Dictionary<int, MoreMineReward>();

    /// <summary>键同字段名；四张表为 {"雷数": {...}}</summary>
    public void InitJsonData(JsonData jd)
    {
        id = int.Parse(jd["id"].ToString());
        groupid = int.Parse(jd["groupid"].ToString());
        name = jd["name"].ToString();
        // bool.Parse ignores case, so a JSON boolean (printed as "True") and the text "true" both
        // work; anything else throws.
        enable = bool.Parse(jd["enable"].ToString());
        forbidrob = bool.Parse(jd["forbidrob"].ToString());
        bag_min = int.Parse(jd["bag_min"].ToString());
        bag_max = int.Parse(jd["bag_max"].ToString());
        sevenDeathHitMine = bool.Parse(jd["sevenDeathHitMine"].ToString());
        nineDeathHitMine = bool.Parse(jd["nineDeathHitMine"].ToString());
        ReadTable(jd["sevenCompen"], sevenCompen);
        ReadTable(jd["nineCompen"], nineCompen);
        ReadTable(jd["sevenMoreReward"], sevenMoreReward);
        ReadTable(jd["nineMoreReward"], nineMoreReward);
    }

    static void ReadTable<T>(JsonData jd, Dictionary<int, T> table)
    {
        foreach (string key in jd.Keys)
        {
            // Each value is written back to JSON text and mapped into T. Example: key "3" with
            // {"mult":1.5,"startMoreMineNum":5} stores a MineCompensateMult under 3. A non-numeric
            // key makes int.Parse throw.
            table[int.Parse(key)] = JsonMapper.ToObject<T>(jd[key].ToJson());
        }
    }
}

/// <summary>中 n 个雷的赔付倍数，以及算多雷奖励的起始雷数</summary>
public class MineCompensateMult
{
    public double mult;
    public int startMoreMineNum;
}

/// <summary>多雷奖励（分）</summary>
public class MoreMineReward
{
    public int reward;
}

/// <summary>群中（或已离开）的玩家</summary>
public class LeaveGroupPlayer
{
    public int userId;
    public string headUrl;
    public string niceName;
    public int sex;
}
