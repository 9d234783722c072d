/*
 * Virtualized vertical list for one-to-one chat. Each message gets a DynamicRect in mDict_dRect,
 * stacked downward from y 0, with its height first estimated by type from the DialogeField tables.
 * Every Update, a small pool of ChatCell rows is bound to the rects that overlap the mask. When a
 * cell first renders, UpdateListSizeDelta swaps the estimate for the real height and shifts all
 * later rects. InitFirstDataProvider must run before AddOneDataProvider or UpdateListSizeDelta,
 * since it creates the pool, the dictionary and the container those methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 好友聊天的消息列表（ChatGameInfinityList 的单聊版）：每条消息的高度先按类型估算，
/// 格子第一次显示时按实际内容重算，后面的消息跟着移动；新消息加在最下面并滚过去
/// </summary>
public class ChatInfinityList : MonoBehaviour
{
    //最矮一条消息的大小
    public Vector2 CellSize;
    /// <summary>
    /// Only CellSize.y plus SpacingSize.y is used, to size the row pool. Rect positions themselves
    /// are stacked with no spacing.
    /// </summary>
    public Vector2 SpacingSize;
    public GameObject RenderGO;
    /// <summary>
    /// The number of minimum-height rows that fit in the mask, plus one. The pool holds two more
    /// than this.
    /// </summary>
    protected int maxRendererCount;
    private Vector2 mMaskSize;
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    protected List<ChatCell> mList_items;
    /// <summary>
    /// Maps message index to its rect. Keys run from 0 to Count-1 with no gaps, which GetBottomY
    /// and AddOneDataProvider rely on.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;
    protected IList mDataProviders;
    protected bool mHasInited = false;

    /// <summary>
    /// Set in Awake. ChatCell reaches the list through this field.
    /// </summary>
    public static ChatInfinityList Instance;

    /// <summary>
    /// The container position saved in Awake, which InitFirstDataProvider restores.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;
    protected Coroutine m_Coroutine;

    void Awake()
    {
        transLoc = transform.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// 只找显示着的格子
    /// </summary>
    public ChatCell GetActiveItemCell(string msgId)
    {
        // mList_items is null before InitRendererList, so in that case the loop finds nothing and
        // returns null.
        for (int i = 0; mList_items != null && i < mList_items.Count; i++)
        {
            if (mList_items[i].gameObject.activeSelf)
            {
                LogonSendChatMsgNotify nt = (LogonSendChatMsgNotify)mList_items[i].GetData();
                if (CommonTool.GetStringByCharArray(nt.msgId) == msgId)
                {
                    return mList_items[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 停掉除 msgId 以外正在播放的语音
    /// </summary>
    public void StopYuYin(string msgId)
    {
        for (int i = 0; mList_items != null && i < mList_items.Count; i++)
        {
            if (mList_items[i].gameObject.activeSelf)
            {
                mList_items[i].StopYuYin(msgId);
            }
        }
    }

    public void InitFirstDataProvider(IList datas)
    {
        //先把列表归位
        transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        // InitRendererList must come first, because SetDataProvider clears mDict_dRect and walks
        // the mList_items that it creates.
        InitRendererList();
        SetDataProvider(datas);
        ScrollToBottom();
    }

    /// <summary>
    /// 数据模块已把消息加进列表数据（重复的消息不加），这里给多出来的消息排位置
    /// </summary>
    public void AddOneDataProvider(LogonSendChatMsgNotify data)
    {
        // Starts at the first index that has no rect yet, so every message added since the last
        // call gets one. For example, 10 rects and 12 messages adds indices 10 and 11.
        for (int i = mDict_dRect.Count; i < mDataProviders.Count; i++)
        {
            AddDynamicRect(i);
        }
        UpdateScrollRectSizeDelta();
        ScrollToBottom();
    }

    /// <summary>
    /// 格子按实际内容重算高度，后面的消息跟着上下移
    /// </summary>
    public void UpdateListSizeDelta(ChatCell chatCell)
    {
        DynamicRect rect = chatCell.GetDRect();
        int heigh = chatCell.GetCellHeigh();
        // Returns when the row is unbound or the height already matches, which stops repeated
        // relayouts.
        if (rect == null || rect.mRect.height == heigh)
            return;

        rect.mRect.height = heigh;
        // Rects grow downward: y is the top edge and y minus height is the bottom edge.
        rect.mEndRect.y = rect.mRect.y - heigh;
        for (int i = rect.Index + 1; i < mDict_dRect.Count; i++)
        {
            DynamicRect prev = mDict_dRect[i - 1];
            // Each later rect starts at the previous rect's bottom. For example, a previous rect
            // at y -200 with height 80 puts the next one at -280.
            mDict_dRect[i].mRect.y = prev.mRect.y - prev.mRect.height;
            mDict_dRect[i].mEndRect.y = mDict_dRect[i].mRect.y - mDict_dRect[i].mRect.height;
        }
        for (int i = 0; i < mList_items.Count; i++)
        {
            if (mList_items[i].gameObject.activeSelf)
            {
                // Only bound rows move now. The others get their positions when UpdateRender binds
                // them.
                UpdateChildTransformPos(mList_items[i]);
            }
        }
        UpdateScrollRectSizeDelta();
        //最后一条变高了，还要滚到底
        if (rect.Index == mDict_dRect.Count - 1)
        {
            ScrollToBottom();
        }
    }

    public void InitRendererList()
    {
        mRectTransformContainer = transform as RectTransform;
        Rect mask = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(mask.width, mask.height);
        mScrollRect = transform.parent.GetComponent<ScrollRect>();
        // For example, a mask 600 high with a block of 100 gives 7, so the pool gets 9 rows.
        maxRendererCount = Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1;

        mDict_dRect = new Dictionary<int, DynamicRect>();
        mList_items = new List<ChatCell>();
        CommonTool.HideAllUIGridChild(this.gameObject);
        List<GameObject> list = CommonTool.GetUIGridChildList(gameObject, RenderGO, "RenderGO", maxRendererCount + 2);
        for (int i = 0; i < list.Count; i++)
        {
            GameObject rendererGo = list[i];
            rendererGo.transform.SetParent(transform);
            rendererGo.transform.localRotation = Quaternion.identity;
            rendererGo.transform.localScale = Vector3.one;
            rendererGo.layer = gameObject.layer;
            rendererGo.name = "Cell" + i;
            ChatCell item = rendererGo.GetComponent<ChatCell>();
            if (item == null)
            {
                // Every pooled row must carry a ChatCell.
                throw new Exception("Render must extend DynamicInfinityItem2");
            }
            mList_items.Add(item);
        }
        // The mask uses the same downward coordinates as the rects, with its top at 0 and its
        // bottom at minus the mask height.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
    }

    /// <summary>
    /// 按类型估算每条的高度排好位置，格子全部放空，下一帧 UpdateRender 重新绑定
    /// </summary>
    public void SetDataProvider(IList datas)
    {
        mDataProviders = datas;
        mDict_dRect.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            AddDynamicRect(i);
        }
        UpdateScrollRectSizeDelta();
        for (int i = 0; i < mList_items.Count; i++)
        {
            mList_items[i].SetDRect(null);
        }
        // Update starts binding rows only once this flag is set, after the rects exist.
        mHasInited = true;
    }

    /// <summary>
    /// 没显示过的消息按类型的最小高度算（DialogeField 的表）
    /// </summary>
    public int GetCellHeigh(LogonSendChatMsgNotify nt)
    {
        Dictionary<int, int> minHeigh = nt.isSameMinute ? DialogeField.chatTypeNoTimeMinHeigh : DialogeField.chatTypeHaveTimeMinHeigh;
        int heigh;
        // A type missing from the table gives 0, so its height is just cellHeighBorder.
        minHeigh.TryGetValue(nt.type, out heigh);
        return heigh + DialogeField.cellHeighBorder;
    }

    //接在最后一条下面
    private void AddDynamicRect(int index)
    {
        LogonSendChatMsgNotify data = (LogonSendChatMsgNotify)mDataProviders[index];
        // Reset so that the first render of this message triggers a relayout with its real height.
        data.initFlag = false;
        // The new rect is at x 0 with its top at the current bottom, with width CellSize.x and the
        // estimated height.
        mDict_dRect[index] = new DynamicRect(0, GetBottomY(), CellSize.x, GetCellHeigh(data), index);
    }

    //最后一条的下沿
    private int GetBottomY()
    {
        int count = mDict_dRect.Count;
        if (count == 0)
            return 0;
        // The bottom is zero or negative. For example, a last rect at y -280 with height 80 gives
        // -360.
        return (int)(mDict_dRect[count - 1].mRect.y - mDict_dRect[count - 1].mRect.height);
    }

    private void UpdateScrollRectSizeDelta()
    {
        // The container height is the negated bottom, so -360 gives 360.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, -GetBottomY());
        // Scrolling is turned off while the content fits inside the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    //内容比遮罩高时滚到最下面
    private void ScrollToBottom()
    {
        float heigh = mRectTransformContainer.sizeDelta.y;
        // Content exactly as tall as the mask still tweens, to y 0.
        if (heigh >= mMaskSize.y)
        {
            Vector2 pos = mRectTransformContainer.anchoredPosition;
            // The target y is content height minus mask height, which brings the bottom into view.
            // For example, 1000 and 600 give 400.
            StartMoveToPos(pos, new Vector2(pos.x, heigh - mMaskSize.y), 0.1f);
        }
    }

    private void UpdateChildTransformPos(ChatCell dyItem)
    {
        ((RectTransform)dyItem.transform).anchoredPosition3D = Vector3.zero;
        ((RectTransform)dyItem.transform).anchoredPosition = new Vector2(0, dyItem.GetDRect().mRect.y);
    }

    protected float GetBlockSizeY()
    {
        return CellSize.y + SpacingSize.y;
    }

    public void StartMoveToPos(Vector2 vec1, Vector2 v2Pos, float delay)
    {
        // Any running tween is stopped first, so the newest target wins.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(TweenMoveToPos(vec1, v2Pos, delay));
    }

    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        float t = 0f;
        while (true)
        {
            // Time is counted after each end-of-frame wait. Once delay is reached, the exact
            // target is set and the stored coroutine is cleared.
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            if (t >= delay)
            {
                mRectTransformContainer.anchoredPosition = v2Pos;
                m_Coroutine = null;
                yield break;
            }
            mRectTransformContainer.anchoredPosition = Vector2.Lerp(pos, v2Pos, t / delay);
        }
    }

    protected void UpdateRender()
    {
        // The mask follows the scroll. With mask height 600 and container y 400, the mask spans
        // -1000 to -400.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
        foreach (DynamicRect dRect in mDict_dRect.Values)
        {
            if (dRect.Overlaps(mRectMask))
            {
                inOverlaps.Add(dRect.Index, dRect);
            }
        }
        //放掉滚出去的格子
        for (int i = 0; i < mList_items.Count; i++)
        {
            ChatCell render = mList_items[i];
            // Rows whose rect has left the view are freed first, so GetNullDynmicItem can reuse
            // them in the loop below.
            if (render.GetDRect() != null && !inOverlaps.ContainsKey(render.GetDRect().Index))
            {
                render.SetDRect(null);
            }
        }
        foreach (DynamicRect dRect in inOverlaps.Values)
        {
            if (GetDynmicItem(dRect) == null)
            {
                // Throws if every row is already bound, which happens when more rects overlap the
                // mask than the pool holds.
                ChatCell nullItem = GetNullDynmicItem();
                nullItem.SetDRect(dRect);
                UpdateChildTransformPos(nullItem);
                // Skips binding data when a rect index is beyond the data list.
                if (dRect.Index < mDataProviders.Count)
                {
                    nullItem.SetData(mDataProviders[dRect.Index]);
                }
            }
        }
    }

    private ChatCell GetNullDynmicItem()
    {
        for (int i = 0; i < mList_items.Count; i++)
        {
            if (mList_items[i].GetDRect() == null)
            {
                return mList_items[i];
            }
        }
        throw new Exception("Error");
    }

    private ChatCell GetDynmicItem(DynamicRect rect)
    {
        for (int i = 0; i < mList_items.Count; i++)
        {
            if (mList_items[i].GetDRect() != null && mList_items[i].GetDRect().Index == rect.Index)
            {
                return mList_items[i];
            }
        }
        return null;
    }

    void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }
    }
}
