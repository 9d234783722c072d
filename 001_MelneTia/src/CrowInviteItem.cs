/*
 * A row in the invite-to-group picker that shows a friend's head image and name with a selection
 * toggle; InitData binds the friend and starts the toggle unselected, and ClearData unselects it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
//邀请入群
public class CrowInviteItem : MonoBehaviour
{
    public CircleImage headIcon;
    public Text NameText;
    public Toggle selTog;
    public FriendInfoData data;

    public void InitData(FriendInfoData frd)
    {
        data = frd;
        string url = CommonTool.GetStringByCharArray(frd.headURL);
        StartCoroutine(PlayerDataMode.GetHead(url, data.iUserID, headIcon.gameObject));
        NameText.text = new string(frd.name).TrimEnd('\0');
        selTog.isOn = false;


    }

    //清除data数据
    public void ClearData()
    {
        selTog.isOn = false;
        NameText.text = string.Empty;
    }
}
