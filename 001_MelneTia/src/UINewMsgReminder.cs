/*
 * Shows four notification toggles and keeps their states in PlayerPrefs under "MsgReminder" as a
 * string of '1' and '0' characters, one per toggle. Awake first finds the toggles and lists them
 * in the same order as the string's positions, then loads the saved string into them. Each toggle
 * change rewrites its own character and saves the string again. The first toggle also shows or
 * hides the other three.
 */
using MelneTia.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINewMsgReminder : TTUIPage
{
    private Button cancelBtn;

    private Toggle togIsReceiveMsg;
    private Toggle togMsgParticulars;
    private Toggle togVoice;
    private Toggle togShake;

    /// <summary>
    /// 消息提示界面记录
    /// [是否系统消息][消息详情][接受时语音提示][震动]
    /// [Y/N][Y/N][Y/N][Y/N]
    /// </summary>
    char[] value = new char[4] { '1', '1', '1', '1' };

    /// <summary>
    /// The list order sets each toggle's index in the stored string: 0 receive, 1 particulars, 2
    /// voice, 3 shake.
    /// </summary>
    private List<Toggle> allTogsList = new List<Toggle>();

    public UINewMsgReminder() : base(MelneTia.UI.UIType.Fixed, MelneTia.UI.UIMode.DoNothing, MelneTia.UI.UICollider.Normal, MelneTia.UI.UIMove.RightToLeft)
    {
        uiPath = "Set.UINewMsgReminder.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
        Init();
    }


    void InitComponent()
    {
        string path = "Bg/Record/ScrollPanel/Viewport/Content/";
        cancelBtn = GetComponeent("Button", "Bg/TopPanel/BtnBack") as Button;
        cancelBtn.onClick.AddListener(Hide);

        togIsReceiveMsg = GetComponeent("Toggle", path + "TogIsReceiveMsg") as Toggle;
        togIsReceiveMsg.onValueChanged.AddListener(HideAllToggle);
        allTogsList.Add(togIsReceiveMsg);

        togMsgParticulars = GetComponeent("Toggle", path + "TogMsgParticulars") as Toggle;
        togMsgParticulars.onValueChanged.AddListener(OnClickMsgParticulars);
        allTogsList.Add(togMsgParticulars);

        togVoice = GetComponeent("Toggle", path + "TogVoice") as Toggle;
        togVoice.onValueChanged.AddListener(OnClickValce);
        allTogsList.Add(togVoice);

        togShake = GetComponeent("Toggle", path + "TogShake") as Toggle;
        togShake.onValueChanged.AddListener(OnClickShake);
        allTogsList.Add(togShake);

        // value is rebuilt to one '1' per listed toggle, here "1111". That string is the default
        // when nothing has been saved yet.
        value = new char[allTogsList.Count];
        for (int i = 0; i < value.Length; i++)
        {
            value[i] = '1';
        }
    }

    private void Init()
    {
        var saveValue = PlayerPrefs.GetString("MsgReminder", new string(value));
        Debug.LogWarning(saveValue);

        for (int i = 0; i < saveValue.Length; i++)
        {
            // Setting isOn to a different value fires onValueChanged, so loading runs SaveData
            // again with the same value. A stored '0' at index 0 also hides the other three
            // toggles.
            allTogsList[i].isOn = (saveValue[i] == '1');
        }
    }

    /// <summary>
    /// Turning the master toggle off only hides the other toggles: their stored characters stay as
    /// they were.
    /// </summary>
    private void HideAllToggle(bool isOn)
    {
        togMsgParticulars.gameObject.SetActive(isOn);
        togVoice.gameObject.SetActive(isOn);
        togShake.gameObject.SetActive(isOn);
        SaveData(0, isOn);
    }

    private void OnClickShake(bool isOn)
    {
        SaveData(3, isOn);
    }

    void OnClickValce(bool isOn)
    {
        SaveData(2, isOn);
    }

    void OnClickMsgParticulars(bool isOn)
    {
        SaveData(1, isOn);
    }

    void SaveData(int index, bool isOn)
    {
        // For example, turning voice (index 2) off from "1111" stores "1101".
        value[index] = isOn ? '1' : '0';
        PlayerPrefs.SetString("MsgReminder", new string(value));
    }
}
