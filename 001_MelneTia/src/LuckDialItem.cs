/*
 * Shows one draw record in an infinite scrolling list by copying the winner name and the prize
 * from a LuckRecordItem into two text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckDialItem : InfiniteMoveItem {

    public Text nameText;
    public Text money;

    void Awake()
    {
        InitComment();
    }
    private void InitComment()
    {

    }

    protected override void SetValue(object data)
    {
        base.SetValue(data);
        LuckRecordItem luckRecordItem = data as LuckRecordItem;
        nameText.text = luckRecordItem.name;

        money.text = luckRecordItem.prize;
    }
}
