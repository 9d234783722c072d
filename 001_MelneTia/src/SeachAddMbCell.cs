/*
 * Shows one friend-search result and highlights the search text within the user ID. Clicking a row
 * that has data opens that user's info page and hides the search page.
 */
using MelneTia.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SeachAddMbCell : MonoBehaviour
{
    public CircleImage headIcon;
    public Text NameText;

    public Text IdText;

    public FriendInfoData data;

    public void Awake()
    {
        this.transform.GetComponent<Button>().onClick.AddListener(() => {
            if (data != null)
            {
                FriendDataMode.GetInstance().showFriendInfoData = data;
                TTUIPageManager.GetInstance().ShowPage("UIFriendInfo");
                TTUIPageManager.GetInstance().ClosePageHide("UIAddBookSeach");
            }

        });
    }


    public void InitData(FriendInfoData frd,string keyStr)
    {
        data = frd;
        // The head image loads in a coroutine on this cell, so it stops if the cell is disabled.
        string headUrl = CommonTool.GetStringByCharArray(frd.headURL);
        StartCoroutine(

            PlayerDataMode.GetHead(headUrl, data.iUserID, headIcon.gameObject)

            );


        NameText.text = new string(frd.name).TrimEnd(new char[1]);

        string tmpID = frd.iUserID.ToString();
        // Wraps each match in a rich-text color tag. Example: ID 123456 with key "34" becomes
        // "12<color=#378FFF>34</color>56".
        tmpID = tmpID.Replace(keyStr, "<color=#378FFF>" + keyStr + "</color>");
        IdText.text = tmpID;
    }

    public void ClearData()
    {
        NameText.text = string.Empty;
    }
}
