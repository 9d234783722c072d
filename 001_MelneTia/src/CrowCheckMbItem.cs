/*
 * A list row for a pending request to join a group, showing the applicant's head image, name and
 * referrer with approve and reject buttons. When the list renders the row, OnRenderer casts the
 * bound mData and hands it to InitData, which fills the fields and shows the buttons. Pressing
 * either button replaces the buttons with a status text and sends the decision for that group and
 * user through GroupDataMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrowCheckMbItem : DynamicInfinityItem
{
    public CircleImage headIcon;
    public Text NameText;
    public GroupEnterManagerCheck data;
    //通过按钮
    public Button BtnAdd;
    //拒绝按钮
    public Button BtnDel;
    public Text TextEnd;
    public Text RecoText;

    public void Awake()
    {
        BtnAdd.onClick.AddListener(()=> 
        {
            OnClickAgreeMb();
        });

        BtnDel.onClick.AddListener(()=> 
        {
            OnClickDefuseMb();
        });
    }

    public void RefreshContent()
    {
        var m_Data = (GroupEnterManagerCheck)mData;
        Debug.Log("刷新通讯录");
    }

    //通过加入群组请求
    void OnClickAgreeMb()
    {
        TextEnd.text = "已通过";
        // The buttons are hidden before the request is sent, so the same row cannot send a second
        // decision.
        InitUI(false);

        GroupDataMode.GetInstance().ReqGroupEnterManagerCheckResult(data.iGroupID,data.iUserID,true);
    }

    /// <summary>
    /// The buttons and the status text are mutually exclusive: true shows both buttons and hides
    /// TextEnd, false does the reverse.
    /// </summary>
    public void InitUI(bool isBtnShow)
    {
        BtnAdd.gameObject.SetActive(isBtnShow);
        BtnDel.gameObject.SetActive(isBtnShow);
        TextEnd.gameObject.SetActive(!isBtnShow);
    }
    //拒绝加入群组请求
    void OnClickDefuseMb()
    {
        TextEnd.text = "已拒绝";
        InitUI(false);
        GroupDataMode.GetInstance().ReqGroupEnterManagerCheckResult(data.iGroupID, data.iUserID, false);
    }


    //刷新数据
    public void InitData(GroupEnterManagerCheck frd)
    {
        data = frd;
        string url = CommonTool.GetStringByCharArray(frd.headURL);
        StartCoroutine(PlayerDataMode.GetHead(url, data.iUserID, headIcon.gameObject));
        NameText.text = new string(frd.name).TrimEnd('\0');
        // This text is preset but stays hidden while the buttons show; each button handler
        // overwrites it before making it visible.
        TextEnd.text = "已通过";
        InitUI(true);
        RecoText.text = "推荐人:" + frd.iReferee;

    }

    //清除data数据
    public void ClearData()
    {
        NameText.text = string.Empty;
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        InitData((GroupEnterManagerCheck)mData);

    }
}
