/*
 * Draws one address-book row from a FriendInfoData. An iUserID of 0 marks a placeholder: index 0
 * is the new-friends entry and index 1 is group chat. Any other value is a real friend. InitData
 * chooses the icon and text, and click handling follows the same cases. It opens the request list
 * or the friend page, or does nothing for group chat.
 */
using MelneTia.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AddrBookMbCell : DynamicInfinityItem
{
    public GameObject HeadIcon;
    public GameObject NewMbIcon;
    public GameObject QunIcon;

    public CircleImage headIcon;
    public GameObject RedPoint;

    public Text NameText;



    private void Awake()
    {
        // The listener is added once in Awake, and it reads mData at click time, so it follows
        // whatever record the cell currently shows.
        this.transform.GetComponent<Button>().onClick.AddListener(()=> {
            OnClickSubChatItem();
        });
        RedPoint.gameObject.SetActive(false);
    }

    private void OnClickSubChatItem()
    {
        var dt = (FriendInfoData)this.mData;

        if (dt.iUserID == 0)
        {
            if (dt.index == 0)
            {
                // With no pending requests there is no page to open, so only the badge is hidden.
                if (FriendDataMode.GetInstance().mFriendAddNfDic.Count > 0)
                {
                    TTUIPageManager.GetInstance().ShowPage("UIApplyFriendList");
                }
                else
                {
                    this.RedPoint.SetActive(false);
                }

            }
        }
        else
        {
            FriendDataMode.GetInstance().showFriendInfoData = dt;
            TTUIPageManager.GetInstance().ShowPage("UIFriendInfo");
        }


    }


    public void InitData(FriendInfoData data)
    {
        // All icons and the badge are reset first, because cells are reused for different rows.
        HeadIcon.SetActive(false);
        NewMbIcon.SetActive(false);
        QunIcon.SetActive(false);
        RedPoint.SetActive(false);
        if (data.iUserID == 0)
        {
            if (data.index == 0)
            {
                NewMbIcon.SetActive(true);
                NameText.text = "新的社友";

                int tmpConut = FriendDataMode.GetInstance().mFriendAddNfDic.Count;
                if (tmpConut > 0)
                {
                    // Counts over 99 show "..". Example: 150 pending requests show "..", while 7
                    // shows "7".
                    if (tmpConut > 99)
                        this.RedPoint.transform.Find("Text").GetComponent<Text>().text = "..";
                    else
                        this.RedPoint.transform.Find("Text").GetComponent<Text>().text = tmpConut.ToString();

                    this.RedPoint.SetActive(true);
                }

                

            }
            else if (data.index == 1)
            {
                QunIcon.SetActive(true);
                NameText.text = "群聊";
            }
        }
        else
        {
            HeadIcon.SetActive(true);
            // new char[1] holds one '\0', so TrimEnd strips trailing null characters from the
            // fixed-size name buffer.
            NameText.text = new string(data.name).TrimEnd(new char[1]);
            TTUIRoot.Instance.StartCoroutine(PlayerDataMode.GetHead(new string(data.headURL).TrimEnd(new char[1]), data.iUserID, headIcon.gameObject));
        }
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();

        InitData((FriendInfoData)this.mData);
    }

    public void Update()
    {
    }
}
