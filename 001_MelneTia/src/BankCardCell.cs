/*
 * Fills one list row with a bound bank card's details and toggles its unbind button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 已绑定的一张银行卡：银行名、卡类型、卡号后四位
/// </summary>
public class BankCardCell : MonoBehaviour
{
    public Text nameText;
    public Text typeText;
    public Text accountText;
    public GameObject BtnUnbind;

    public void InitData(BinBankInfo info)
    {
        nameText.text = info.bankName;
        // Only the exact string "Credit" gives the credit label; any other value, null included,
        // shows the debit label.
        typeText.text = info.cardType == "Credit" ? "信用卡" : "储蓄卡";
        string account = info.account;
        // Example: "6222021234567890" shows as "**** **** **** 7890". An account of four
        // characters or fewer is shown whole, and a null account throws.
        accountText.text = "**** **** **** " + (account.Length > 4 ? account.Substring(account.Length - 4) : account);
    }

    public void ShowBtnUnbind(bool show)
    {
        BtnUnbind.SetActive(show);
    }
}
