/*
 * A numeric on-screen keypad page that types into the InputField passed as the page's Data. Each
 * Active removes the "redLine" highlight from the previous field, takes the new field, highlights
 * it, copies its placeholder into the tip and selects it. Keys are dispatched by GameObject name:
 * Button0 to Button9 add digits, Button10 adds a decimal point and Button11 deletes one character.
 * Hide removes the highlight and drops the field, after which key presses do nothing.
 */
using Framework;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 数字软键盘
/// </summary>
[Hotfix]
public class UIDigitKeyboard : TTUIPage
{
    #region UIAsset

    public Button BtnDigitClose;
    public Transform FillDigitPanel;
    public Button[] BtnNumbers;

    public InputField inpFild;

    public Button BtnText;
    public Text TipText;

    #endregion UIAsset

    #region UIMethodAndEvent

    public UIDigitKeyboard() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        uiPath = "GameCentre.UIDigitKeyboard.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComment();
    }

    private void InitComment()
    {
        FillDigitPanel = Util.Get<Transform>(gameObject, "Bg/FillDigitPanel");

        BtnText = Util.Get<Button>(gameObject, "Bg/FillDigitPanel/topImg/BtnText");
        TipText = Util.Get<Text>(gameObject, "Bg/FillDigitPanel/topImg/TipText");

        Transform KeyPar = Util.Get<Transform>(FillDigitPanel.gameObject, "KeyCode/KeyPar").transform;

        // The array is sized by the child count, and each index i looks up a child named "Button"
        // + i, so the children must be named Button0 upward with no gaps.
        BtnNumbers = new Button[KeyPar.childCount];

        for (int i = 0; i < KeyPar.childCount; i++)
        {
            BtnNumbers[i] = KeyPar.Find("Button" + i).GetComponent<Button>();

            // Copied into a local declared inside the loop so that each listener captures its own
            // button rather than the shared loop index.
            GameObject obj = BtnNumbers[i].gameObject;
            BtnNumbers[i].onClick.AddListener(delegate { ButtonNumberClick(obj); });
        }

        TipText.text = "提示";
        BtnText.onClick.AddListener(delegate { Hide(); });
    }

    public override void Active()
    {
        base.Active();

        //取消原来文本的高亮
        if (inpFild != null && inpFild.transform.Find("redLine") != null)
        {
            inpFild.transform.Find("redLine").gameObject.SetActive(false);
        }

        // The caller must open this page with an InputField as Data, because the cast is
        // unchecked.
        inpFild = (InputField)Data;

        //设置当前选择的文本的高亮
        if (inpFild.transform.Find("redLine") != null)
        {
            inpFild.transform.Find("redLine").gameObject.SetActive(true);
        }

        TipText.text = "请输入";
        if (inpFild.transform.Find("Placeholder") != null)
        {
            Text pLoder = inpFild.transform.Find("Placeholder").GetComponent<Text>();

            //显示选中InputField名字
            if (pLoder != null && pLoder.text != string.Empty)
            {
                TipText.text = pLoder.text;
            }
        }

        // Gives the target field focus in the event system.
        EventSystem.current.SetSelectedGameObject(inpFild.gameObject);
    }

    /// <summary>
    /// 按下键盘删除
    /// </summary>
    public void DelKeyboard()
    {
        if (inpFild != null)
        {
            string oldvalue = inpFild.text;

            if (oldvalue.Length > 0)
            {
                // Removes the last character; empty text is left unchanged.
                inpFild.text = oldvalue.Substring(0, oldvalue.Length - 1);
            }
        }
    }

    /// <summary>
    /// 按下键盘 设置新位数字
    /// </summary>
    /// <param name="v"></param>
    public void AddKeyboard(int v)
    {
        if (inpFild != null)
        {
            //转换为string
            string add = v.ToString();
            //将数字10 转换为. 点
            if (v == 10) add = ".";
            //将数字赋值
            string oldvalue = inpFild.text;
            inpFild.text = oldvalue + add;
        }
    }

    /// <summary>
    /// 按下键盘
    /// </summary>
    /// <param name="click"></param>
    public void ButtonNumberClick(GameObject click)
    {
        // Names outside Button0 to Button11 fall through the switch and are ignored.
        switch (click.name)
        {
            case "Button0":
                AddKeyboard(0);
                break;

            case "Button1":
                AddKeyboard(1);
                break;

            case "Button2":
                AddKeyboard(2);
                break;

            case "Button3":
                AddKeyboard(3);
                break;

            case "Button4":
                AddKeyboard(4);
                break;

            case "Button5":
                AddKeyboard(5);
                break;

            case "Button6":
                AddKeyboard(6);
                break;

            case "Button7":
                AddKeyboard(7);
                break;

            case "Button8":
                AddKeyboard(8);
                break;

            case "Button9":
                AddKeyboard(9);
                break;

            case "Button10":
                AddKeyboard(10);
                break;

            case "Button11":
                DelKeyboard();
                break;
        }
    }

    public override void Hide()
    {
        //取消原来文本的高亮
        if (inpFild != null && inpFild.transform.Find("redLine") != null)
        {
            inpFild.transform.Find("redLine").gameObject.SetActive(false);
        }

        // Clearing the field makes AddKeyboard and DelKeyboard do nothing until the next Active
        // supplies a new field.
        inpFild = null;

        base.Hide();
    }

    #endregion UIMethodAndEvent
}
