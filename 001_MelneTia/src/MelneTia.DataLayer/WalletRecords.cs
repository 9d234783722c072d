/*
 * Three record types are built from LitJson objects: each reads every field by key and converts
 * numbers with int.Parse on the value's text, so a value that is not integer text throws
 * FormatException. The first two fill themselves in their constructors, while CashRecordInfo is
 * created empty and filled by a later InitData call.
 */
using LitJson;

namespace MelneTia.DataLayer
{
    /// <summary>充值记录（网页接口的一项，键同字段名）</summary>
    public class RechargeRecordInfo
    {
        public string name;
        public int amount;
        public int status;
        public string orderNo;
        public string update_at;

        public RechargeRecordInfo(JsonData jd)
        {
            name = jd["name"].ToString();
            // The amount is parsed as a whole number, so text such as "10.5" fails here.
            amount = int.Parse(jd["amount"].ToString());
            status = int.Parse(jd["status"].ToString());
            orderNo = jd["orderNo"].ToString();
            update_at = jd["update_at"].ToString();
        }
    }

    /// <summary>转账记录：changeMoney 为负是转出，money 为之后余额</summary>
    public class TransferRecordInfo
    {
        public int userBeID;
        public int changeMoney;
        public int money;
        public int time;

        public TransferRecordInfo(JsonData jd)
        {
            userBeID = int.Parse(jd["userBeID"].ToString());
            changeMoney = int.Parse(jd["changeMoney"].ToString());
            money = int.Parse(jd["money"].ToString());
            time = int.Parse(jd["time"].ToString());
        }
    }

    /// <summary>提现记录</summary>
    public class CashRecordInfo
    {
        public int userID;
        public int changeMoney;
        public int money;
        public int status;
        public int time;
        public string orderNo;
        public string reason_text;

        /// <summary>
        /// This can be called again on the same object, and each call overwrites every field.
        /// </summary>
        public void InitData(JsonData jd)
        {
            userID = int.Parse(jd["userID"].ToString());
            changeMoney = int.Parse(jd["changeMoney"].ToString());
            money = int.Parse(jd["money"].ToString());
            status = int.Parse(jd["status"].ToString());
            time = int.Parse(jd["time"].ToString());
            orderNo = jd["orderNo"].ToString();
            reason_text = jd["reason_text"].ToString();
        }
    }
}
