/*
 * Shows one pending friend request with accept and reject buttons. Both buttons send the choice
 * through FriendDataMode.IsAddFriendReq. Reject also hides the row. Accept leaves it showing until
 * ClearData switches it to the added label and drops the request.
 */
using MelneTia.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ApplyFriendItem : MonoBehaviour
{
    public CircleImage headIcon;
    public Text NameText;
    public Text ContentText;

    public Button BtnAdd;
    public Button BtnDel;

    public GameObject TextYiTianJia;

    public FriendAddNotify data;


    public void InitData(FriendAddNotify nt)
    {
        data = nt;

        NameText.text = new string(nt.name).TrimEnd(new char[1]);
        ContentText.text = "对方请求添加你为朋友";

        // Listeners are cleared before they are added, so a reused row does not fire a handler
        // once for each past InitData call.
        BtnAdd.onClick.RemoveAllListeners();
        BtnDel.onClick.RemoveAllListeners();
        BtnAdd.onClick.AddListener(() => {
            SendBtnAdd();
        });

        BtnDel.onClick.AddListener(() => {
            SendBtnDel();
        });

        TextYiTianJia.gameObject.SetActive(false);
        BtnAdd.gameObject.SetActive(true);
        BtnDel.gameObject.SetActive(true);

    }
    public void SendBtnDel()
    {
        if (data != null)
        {
            this.gameObject.SetActive(false);
            FriendDataMode.GetInstance().IsAddFriendReq(false, data.iUserID);

            // Clearing data makes the null check ignore any further clicks on this row.
            data = null;            
        }
    }
    public void SendBtnAdd()
    {
        if (data != null)
        {
            // data is kept here, so the row stays active until ClearData is called.
            FriendDataMode.GetInstance().IsAddFriendReq(true, data.iUserID);
        }
    }

    public void ClearData()
    {
        TextYiTianJia.SetActive(true);
        BtnAdd.gameObject.SetActive(false);
        BtnDel.gameObject.SetActive(false);
        data = null;
    }

}
