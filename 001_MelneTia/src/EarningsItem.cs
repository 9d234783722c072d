/*
 * Fills one earnings row's name, amount, grade and date texts from the EarningsRecordData bound to
 * the cell, whenever the base class renders it or RefreshContent is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EarningsItem : DynamicInfinityItem
{
    public Text NameText;
    public Text MoneyText;
    public Text gradeText;
    public Text dateText;

    public EarningsRecordData data;

    protected override void OnRenderer()
    {
        base.OnRenderer();
        InitData((EarningsRecordData)mData);
    }

    public void InitData(EarningsRecordData recordData)
    {
        data = recordData;

        NameText.text = data.name;

        // The amount is stored in fen and shown as yuan behind a colored plus sign.
        MoneyText.text = "<color=#FF6B6DFF>+</color>" + CommonTool.ShowMoneyFenToYuan(data.money);

        gradeText.text = data.grade.ToString();
        dateText.text = CommonTool.GetYearMonthDay((uint)data.dataTime);
    }

    public void RefreshContent()
    {
        OnRenderer();
    }

}
