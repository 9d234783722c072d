/*
 * Fills a fixed list of six percentage strings into text slots under fanyongGrid. InitComponent
 * finds one Text per grid child, named fanyongText1 upward. Each Active hides the grid children,
 * then InitFanyongData writes each string by position and shows its slot again.
 */
using DG.Tweening;
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIGameRuler : TTUIPage
{
    Transform fanyongGrid;
    public Text[] fanyongTexts;
    public Button BtnBack;
    public UIGameRuler()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "GameCentre.UIGameRuler.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
    }

    public override void Active()
    {
        base.Active();
        CommonTool.HideAllUIGridChild(fanyongGrid.gameObject);
        InitFanyongData();
    }

    public void InitFanyongData()
    {
        // Slot i receives strs[i], so the first slot gets 12% and the sixth gets 1%.
        var strs = new string[] {
            "12%",
            "9%",
            "6%",
            "4%",
            "3%",
            "1%"
        };
        for (int i = 0; i < fanyongTexts.Length; i++)
        {
            fanyongTexts[i].text = strs[i];
            // Shows the slot again after Active hid all the grid children.
            fanyongTexts[i].gameObject.SetActive(true);
        }
    }


    void OnClickBtnBack()
    {
        Hide();
    }

    void InitComponent()
    {
        BtnBack = Util.Get("Button", gameObject, "Bg/TopPanel/BtnBack") as Button;
        BtnBack.onClick.AddListener(() =>
        {
            OnClickBtnBack();
        });
        fanyongGrid = Util.Get("Transform", gameObject, "Bg/ScrollView/Viewport/Content/SubtItem/fanyongGrid") as Transform;
        var count = fanyongGrid.childCount;
        fanyongTexts = new Text[count];
        for (int i = 0; i < count; i++)
        {
            // Names are 1-based, so slot 0 is fanyongText1.
            var index = i + 1;
            fanyongTexts[i] = fanyongGrid.Find("fanyongText" + index).GetComponent<Text>();
        }
    }
}
