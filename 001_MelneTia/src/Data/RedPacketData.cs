/*
 * Data holders for red packets: the pay request, which also travels inside group packet messages,
 * and one grab record. Also the record-page entry with its grab list, two reward notices, and a
 * resource-change event payload. LuckyMoneyRecord is the only type here that parses JSON itself;
 * the rest are filled by callers or mapped by field name. PayInfoData and RedData format their
 * mine numbers the same way.
 */
using LitJson;
using System.Collections.Generic;

/// <summary>发红包的支付信息，也是群红包消息内容里的红包数据（LogonSendChatMsgNotify.redpkData）</summary>
public class PayInfoData
{
    public int payType;
    public int groupId;
    public string orderId;
    public string title;
    public int money;
    public int[] mine;
    public int count;
    public bool isFuLi;
    public int fuliGet;

    /// <summary>
    /// Sets six fields; count, isFuLi and fuliGet keep their earlier values and must be set
    /// separately.
    /// </summary>
    public void InitInfoData(int payType, int groupId, string orderId, string title, int money, int[] mine)
    {
        this.payType = payType;
        this.groupId = groupId;
        this.orderId = orderId;
        this.title = title;
        this.money = money;
        this.mine = mine;
    }

    /// <summary>雷号，以逗号分隔</summary>
    public string GetShowMines()
    {
        // Example: mine {3, 7} gives "3,7". A null or empty array gives an empty string.
        return mine == null ? string.Empty : string.Join(",", mine);
    }
}

/// <summary>一条抢红包记录；userId 不大于 0 的是免死记录</summary>
public class LuckyMoneyRecord
{
    public int userId;
    public string name;
    public string heardUrl;
    public int money;
    public int getTime;
    public int state;
    public int maxMoney;
    public int count;
    public bool isFuLi;
    public bool qiangEnd;

    /// <summary>红包详情网页接口的一条：userID、name、headURL、money、getTime</summary>
    public void InitBagDetail(JsonData jd)
    {
        // The JSON keys differ in case from the field names (userID, headURL). Numbers go through
        // ToString, so JSON numbers and numeric strings both parse, and anything else makes
        // int.Parse throw. state, maxMoney, count, isFuLi and qiangEnd are not set here.
        userId = int.Parse(jd["userID"].ToString());
        name = jd["name"].ToString();
        heardUrl = jd["headURL"].ToString();
        money = int.Parse(jd["money"].ToString());
        getTime = int.Parse(jd["getTime"].ToString());
    }
}

/// <summary>红包记录页的一个红包：红包信息、金额与领取记录</summary>
public class BagDetailRobRecord
{
    public RedData redData;
    public int redmoney;
    /// <summary>
    /// Starts empty with each instance; entries are added by the code that fills the record.
    /// </summary>
    public Dictionary<int, LuckyMoneyRecord> userGetRecords = new Dictionary<int, LuckyMoneyRecord>();

    public class RedData
    {
        public int userID;
        public string name;
        public string headURL;
        public bool isSendRed;
        public bool fuLiRed;
        public int count;
        public int changeMoney;
        public string time;
        public int[] mine;

        /// <summary>
        /// Formats the same way as PayInfoData.GetShowMines.
        /// </summary>
        public string GetShowMines()
        {
            return mine == null ? string.Empty : string.Join(",", mine);
        }
    }
}

/// <summary>多雷奖励公告</summary>
public class MoreThunderRemader
{
    public string msgId;
    public string name;
    public string thunderNum;
    public int reward;
    public int time;
    public int iFriendGroupID;
}

/// <summary>红包中奖奖励公告</summary>
public class RedPacketRewardNotic
{
    public string name;
    public int redPacketMoney;
    public string mine;
    public int specialNum;
    public int reward;
    public int time;
}

/// <summary>资源变化事件的数据：通知及变化量</summary>
public class ResourceChangeInfo
{
    public LogonNotifyResourceChange change;
    /// <summary>
    /// A long, so a change beyond the int range still fits.
    /// </summary>
    public long changeValue;

    public ResourceChangeInfo(LogonNotifyResourceChange change, long changeValue)
    {
        this.change = change;
        this.changeValue = changeValue;
    }
}
