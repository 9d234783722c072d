/*
 * Plain data holders for the wallet and shop screens: record rows, rebate and balance entries,
 * bank lists, recharge and cash configs, and goods. The JSON-backed types copy their values out of
 * a LitJson JsonData in the constructor, reading each key through ToString, while the other types
 * only declare public fields. A DealRecordInfo wraps one of three record kinds, chosen by which
 * constructor built it.
 */
using LitJson;
using MelneTia.DataLayer;

/// <summary>钱包记录列表的一行：按 type 取三种记录之一</summary>
public class DealRecordInfo
{
    public BankRecordType type;
    public RechargeRecordInfo rechargeData;
    public TransferRecordInfo transferData;
    public CashRecordInfo cashData;

    /// <summary>
    /// Each constructor sets type plus one data field and leaves the other two null; type is taken
    /// as given and is not checked against the kind of data passed.
    /// </summary>
    public DealRecordInfo(BankRecordType type, RechargeRecordInfo data)
    {
        this.type = type;
        rechargeData = data;
    }

    public DealRecordInfo(BankRecordType type, TransferRecordInfo data)
    {
        this.type = type;
        transferData = data;
    }

    public DealRecordInfo(BankRecordType type, CashRecordInfo data)
    {
        this.type = type;
        cashData = data;
    }
}

/// <summary>一条返佣记录</summary>
public class EarningsRecordData
{
    public int getId;
    public string name;
    public int grade;
    public int money;
    public int dataTime;
    public int amount;
}

/// <summary>免死余额明细的一条：userID 0 领取红包，1 红包结算，其余为返佣</summary>
public class MianSiBanlanceRecord
{
    public int userID;
    public int grade;
    public int changeMoney;
    public string time;
}

/// <summary>可选的银行（配置文件 list 的一项）</summary>
public class BankIconData
{
    public string bankName;
    public string bankCode;

    public BankIconData(JsonData jd)
    {
        bankName = jd["bankName"].ToString();
        bankCode = jd["bankCode"].ToString();
    }
}

/// <summary>已绑定的银行卡</summary>
public class BinBankInfo
{
    public string bankName;
    public string bankCode;
    public string account;
    public string cardType;

    public BinBankInfo(JsonData jd)
    {
        bankName = jd["bankName"].ToString();
        bankCode = jd["bankCode"].ToString();
        account = jd["account"].ToString();
        cardType = jd["cardType"].ToString();
    }
}

/// <summary>一档在线充值配置</summary>
public class RechargeOnelineConfig
{
    public int id;
    public JsonData config;

    public RechargeOnelineConfig(JsonData jd)
    {
        // int.Parse reads the text of id and throws FormatException unless it is a whole number,
        // e.g. "12" gives 12 but "12.5" fails.
        id = int.Parse(jd["id"].ToString());
        // The whole object is kept so any other key of this tier can still be read from config
        // later.
        config = jd;
    }
}

/// <summary>提现配置</summary>
public class CashMoneyConfigInfo
{
    public JsonData config;

    public CashMoneyConfigInfo(JsonData jd)
    {
        config = jd;
    }
}

/// <summary>商品支付信息</summary>
public class GoodInfo
{
    public string consumeNum;
    public string buyGoods;
}

/// <summary>商城商品列表（JSON）</summary>
public class GoodsInfos
{
    public string iconRoot;
    public GoodInfos[] list;
}

/// <summary>商城的一件商品</summary>
public class GoodInfos
{
    public string name;
    public string jifen;
    public string goodsIcon;
    public string[] showIcons;
    public string iconRoot;
    public UnityEngine.Sprite goodsSpr;
    public UnityEngine.Sprite[] sprite;
}
