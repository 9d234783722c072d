/*
 * Finds a bank name by checking which known card-number prefix the given digits start with, and
 * returns an empty string when none matches.
 */
using System.Collections.Generic;

/// <summary>
/// 由卡号开头几位（BIN）查发卡银行
/// </summary>
public static class BankInfo
{
    static readonly Dictionary<string, string> binBanks = new Dictionary<string, string>()
    {
        { "622202", "中国工商银行" }, { "622208", "中国工商银行" }, { "621226", "中国工商银行" }, { "95588", "中国工商银行" },
        { "622848", "中国农业银行" }, { "622845", "中国农业银行" }, { "95599", "中国农业银行" },
        { "621700", "中国建设银行" }, { "622700", "中国建设银行" }, { "436742", "中国建设银行" },
        { "621660", "中国银行" }, { "621661", "中国银行" }, { "601382", "中国银行" },
        { "622588", "招商银行" }, { "622575", "招商银行" }, { "95555", "招商银行" },
        { "622260", "交通银行" }, { "622262", "交通银行" }, { "601428", "交通银行" },
        { "621799", "中国邮政储蓄银行" }, { "622188", "中国邮政储蓄银行" },
    };

    /// <summary>
    /// 卡号从 start 起的数字匹配到的银行名；没有匹配时为空串
    /// </summary>
    public static string GetBankName(char[] cardNumber, int start)
    {
        // Uses the characters from start to the end of the array. A start past the array length
        // throws; a start equal to the length gives an empty string that matches nothing.
        string number = new string(cardNumber, start, cardNumber.Length - start);
        // No key in the table is a prefix of another, so at most one entry can match and the
        // dictionary's enumeration order does not change the result. Example: digits "6228481234"
        // match "622848".
        foreach (KeyValuePair<string, string> bin in binBanks)
        {
            if (number.StartsWith(bin.Key))
            {
                return bin.Value;
            }
        }
        return string.Empty;
    }
}
