/*
 * Fills the face panel once with faceCount clones of a hidden template. Clicking a clone queues a
 * chat-face event that carries that face's sprite tag.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 表情面板：第一次打开时按 faceCount 生成表情，点一个发 UIChatFriend_FaceItem，值为 "&lt;sprite=N&gt;"
/// </summary>
public class FacePageView : MonoBehaviour
{
    public GameObject FaceItem;
    public Transform content;
    public int faceCount;

    private bool mHasInited;

    public void InitCellCount()
    {
        // Later calls return at once, so faces are never added twice and a later change to
        // faceCount has no effect.
        if (mHasInited)
            return;
        mHasInited = true;
        FaceItem.SetActive(false);
        for (int i = 0; i < faceCount; i++)
        {
            GameObject go = GameObject.Instantiate(FaceItem, content);
            go.name = "Face" + i;
            go.SetActive(true);
            // code is a new local on each pass, so each click handler keeps its own tag. The clone
            // named Face2 sends the tag built from 2.
            string code = "<sprite=" + i + ">";
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                EventMgr.Instance.QueueEventData(EventConst.UIChatFriend_FaceItem, code);
            });
        }
    }
}
