/*
 * Shows one balance record as a pooled list cell: OnRenderer casts the bound data to
 * MianSiBanlanceRecord and InitData writes the amount, time and a label chosen by userID.
 */
using UnityEngine;
using UnityEngine.UI;

public class MianSiBanlanceItem : DynamicInfinityItem
{
  public Button BtnDetail;
  public Text NameText;
  public MianSiBanlanceRecord data;
  public Text totalMoney;
  public Text TimeText;

  public void Awake()
  {
    BtnDetail.gameObject.SetActive(false);
    transform.GetComponent<Button>().onClick.AddListener(OnLickLook);
  }

  void OnLickLook()
  {
  }



  public void RefreshContent()
  {
    var data = (MianSiBanlanceRecord)mData;
    Debug.Log("刷新通讯录");
  }

  public void InitData(MianSiBanlanceRecord brInfo)
  {
    BtnDetail.gameObject.SetActive(false);
    data = brInfo;
    // Positive amounts get an explicit plus sign; zero and negative amounts keep the plain
    // converted text.
    totalMoney.text = CommonTool.ShowMoneyFenToYuan(brInfo.changeMoney) + "元";
    if (brInfo.changeMoney>0)
    {
      totalMoney.text = "+" + CommonTool.ShowMoneyFenToYuan(brInfo.changeMoney) + "元";
    }
    TimeText.text = data.time;
    // userID 0 and 1 select fixed labels; any other value builds the label from the record's
    // grade.
    if (data.userID == 0)
    {
      NameText.text = "领取红包";
    }
    else if (data.userID == 1)
    {
      NameText.text = "红包结算";

    }
    else {
      NameText.text = data.grade + "级返佣";
    }
   
  }

  protected override void OnRenderer()
  {
    base.OnRenderer();
    InitData((MianSiBanlanceRecord)mData);
  }
}
