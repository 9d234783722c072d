/*
 * One row in a bank list. Clicking flips its kuangImg frame and queues an Update_SelectBank event
 * carrying this cell, so the page can read bankInfo and the new state.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择银行列表的一项：点击选中或取消（kuangImg），并通知页面
/// </summary>
public class SelectBankCardCell : MonoBehaviour
{
    public Text nameText;
    public GameObject kuangImg;
    public Toggle togXinYongKa;

    public BankIconData bankInfo;
    public string cardType;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // The frame is flipped before the event is queued, so the listener sees the new state.
            SelectBankCardKuang(!kuangImg.activeSelf);
            EventMgr.Instance.QueueEventData(EventConst.Update_SelectBank, this);
        });
    }

    public void Init(BankIconData info)
    {
        bankInfo = info;
        nameText.text = info.bankName;
        // Init clears the toggle and the frame, so a reused row starts unselected.
        togXinYongKa.isOn = false;
        SelectBankCardKuang(false);
    }

    public void SelectBankCardKuang(bool select)
    {
        kuangImg.SetActive(select);
    }
}
