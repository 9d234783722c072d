/*
 * Fills one row of a lucky-money grab list. OnRenderer passes the bound mData to InitData, which
 * hides the state objects and fills one of two layouts by the record's state. It then starts the
 * head-image load and decides the best-luck marker.
 */
using UnityEngine.UI;
using UnityEngine;
using MelneTia.UI;

public class QiangItemCell : DynamicInfinityItem
{
    public CircleImage headIcon;
    public GameObject BestLuck;
    public GameObject normalGet;
    public Text norNameText;
    public Text nortimeText;
    public Text normoneyText;
    public GameObject mianSiGet;
    public Text msNameText;
    public Text mstimeText;
    public Text msmoneyText;
    public LuckyMoneyRecord luckRecord;
    public QiangItemCell()
    {

    }
    public void InitData(LuckyMoneyRecord rcData)
    {
        luckRecord = rcData;
        string headUrl = string.Empty;
        string niceName = rcData.userId.ToString();
        // Everything is hidden first so nothing shown by an earlier InitData on this cell stays
        // visible.
        mianSiGet.gameObject.SetActive(false);
        normalGet.gameObject.SetActive(false);
        BestLuck.SetActive(false);
        // A userId of zero or less skips the player lookup, so the head URL stays empty.
        if (rcData.userId <= 0)
        {
            niceName = "免死";
            Text showText = null;
            // state 1 selects the mianSiGet layout and any other value selects normalGet; showText
            // keeps the chosen money label for the masking below.
            if (rcData.state == 1)
            {
                mianSiGet.SetActive(true);
                msNameText.text = CommonTool.GetShortNiceIDName(niceName, 4);
                mstimeText.text = CommonTool.GetQiangShowTime((uint)rcData.getTime);
                showText = msmoneyText;
            }
            else
            {
                normalGet.SetActive(true);
                norNameText.text = CommonTool.GetShortNiceIDName(niceName, 4);
                nortimeText.text = CommonTool.GetQiangShowTime((uint)rcData.getTime);
                showText = normoneyText;
            }
            showText.text = CommonTool.ShowMoneyFenToYuan(rcData.money) + "元";

            if (rcData.isFuLi == false)
            {
                // The last character of the yuan text is replaced by '*' only here: a record that
                // is not isFuLi, not qiangEnd, with count 7. A text ending in 5 would end in *
                // instead.
                if (rcData.qiangEnd == false && rcData.count == 7)
                {
                    char[] numArr = CommonTool.ShowMoneyFenToYuan(rcData.money).ToCharArray();
                    numArr[numArr.Length - 1] = '*';
                    showText.text = new string(numArr) + "元";
                }
            }
        }
        else
        {
            // When no leave-group player is found, the name stays the user id as text and the head
            // URL stays empty.
            LeaveGroupPlayer member = GroupDataMode.GetInstance().GetLeaveGroupPlayer(rcData.userId);
            if (member != null)
            {
                headUrl = member.headUrl;
                niceName = member.niceName;
            }
            if (rcData.state == 1)
            {
                mianSiGet.SetActive(true);
                msNameText.text = CommonTool.GetShortNiceIDName(niceName, 4);
                mstimeText.text = CommonTool.GetQiangShowTime((uint)rcData.getTime);
                msmoneyText.text = CommonTool.ShowMoneyFenToYuan(rcData.money) + "元";
            }
            else
            {
                normalGet.SetActive(true);
                norNameText.text = CommonTool.GetShortNiceIDName(niceName, 4);
                nortimeText.text = CommonTool.GetQiangShowTime((uint)rcData.getTime);
                normoneyText.text = CommonTool.ShowMoneyFenToYuan(rcData.money) + "元";
            }
        }
        // The head loader runs as a coroutine on TTUIRoot.Instance rather than on this cell.
        TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(headUrl, rcData.userId, headIcon.gameObject));


        // Equal money also counts, so any record whose money matches maxMoney shows the marker
        // once qiangEnd is set.
        if (luckRecord.qiangEnd && luckRecord.money >= luckRecord.maxMoney)
        {
            BestLuck.SetActive(true);
        }
    }
    protected override void OnRenderer()
    {
        base.OnRenderer();
        // mData is cast without a check, so it must hold a LuckyMoneyRecord.
        InitData((LuckyMoneyRecord)mData);
    }
}
