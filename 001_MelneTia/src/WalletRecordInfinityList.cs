/*
 * A scrolling wallet-record list that reuses a small pool of cells. The cell area is laid out as
 * DynamicRects, one per data item, in a grid of ColumnCount columns. Each frame UpdateRender finds
 * the rects that overlap the mask, frees cells whose rect has left it and binds free cells to
 * newly shown rects. Releasing the pointer after pulling past the bottom queues a next-page event.
 * When the next page arrives through InitFirstDataProvider, the content slides so the old last
 * item sits at the mask's bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Framework;

/// <summary>
/// 钱包记录列表：WalletRecordCell 对象池，Content 的父节点为遮罩，再上一层为 ScrollRect
/// </summary>
public class WalletRecordInfinityList : MonoBehaviour
{
    public Vector2 CellSize;
    public Vector2 SpacingSize;
    public int ColumnCount;
    public GameObject RenderGO;

    /// <summary>
    /// Cells needed to cover the mask height plus one extra row.
    /// </summary>
    protected int mRendererCount;
    private Vector2 mMaskSize;
    /// <summary>
    /// The visible area in content coordinates, moved by UpdateRender as the content scrolls.
    /// </summary>
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    /// <summary>
    /// Pooled cells. A cell with a null DRect is free.
    /// </summary>
    protected List<DynamicInfinityItem> mList_items;
    /// <summary>
    /// Rects by data index; ReqPageData reads the last one from here.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;
    private List<DynamicRect> listRect;
    protected IList mDataProviders;
    protected bool mHasInited;
    /// <summary>
    /// The starting position, restored when resetPos is true.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;
    protected Coroutine m_Coroutine;

    /// <summary>
    /// Reused each frame to avoid new allocations; keyed by data index.
    /// </summary>
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    /// <summary>
    /// The last item before the next page was requested, or null for no scroll.
    /// </summary>
    private DynamicRect lastRect;

    void Awake()
    {
        transLoc = GetComponent<RectTransform>().anchoredPosition3D;
    }

    /// <summary>
    /// Runs once. The parent must carry the mask's RectTransform and the grandparent the
    /// ScrollRect.
    /// </summary>
    void InitRendererList()
    {
        if (mHasInited)
        {
            return;
        }
        mRectTransformContainer = transform as RectTransform;
        Rect rect = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(rect.width, rect.height);
        mScrollRect = transform.parent.parent.GetComponent<ScrollRect>();
        // Mask 600 high, blocks 100 high and 1 column give 1 × (6 + 1) = 7 renderers.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        _UpdateDynmicRects(mRendererCount);

        mList_items = new List<DynamicInfinityItem>();
        // The pool holds two cells beyond mRendererCount, so 9 in that example.
        for (int i = 0; i < mRendererCount + 2; i++)
        {
            GameObject child = Instantiate(RenderGO);
            child.transform.SetParent(transform);
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
            child.layer = gameObject.layer;
            child.name = "Cell" + i;
            DynamicInfinityItem item = child.GetComponent<DynamicInfinityItem>();
            if (item == null)
            {
                // RenderGO must carry a DynamicInfinityItem.
                throw new Exception("Render must extend DynamicInfinityItem");
            }
            mList_items.Add(item);
            item.SetDRect(null);
            _UpdateChildTransformPos(child, i);
        }
        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }

    private void _SetListRenderSize(int count)
    {
        // Height is rows × block height. For 7 items in 2 columns that is 4 rows.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1f / ColumnCount) * GetBlockSizeY());
        // The mask starts at the content's top, spanning y from -maskHeight to 0.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical drag works only when the content is taller than the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Index 5 with 2 columns, block 200 wide and 100 high is placed at (200, -200).
        Vector2 pos = new Vector2(index % ColumnCount * GetBlockSizeX(), -(index / ColumnCount) * GetBlockSizeY());
        ((RectTransform)child.transform).anchoredPosition3D = Vector3.zero;
        ((RectTransform)child.transform).anchoredPosition = pos;
    }

    protected float GetBlockSizeY()
    {
        return CellSize.y + SpacingSize.y;
    }

    protected float GetBlockSizeX()
    {
        return CellSize.x + SpacingSize.x;
    }

    private void _UpdateDynmicRects(int count)
    {
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            // Same grid formula as the cell positions, so a rect and the cell bound to it line up.
            DynamicRect dr = new DynamicRect(i % ColumnCount * GetBlockSizeX(), -(i / ColumnCount) * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = dr;
            listRect.Add(dr);
        }
    }

    /// <summary>
    /// resetPos:true 从头显示；false 时移到上一页最后一项所在位置
    /// </summary>
    public void InitFirstDataProvider(IList datas, bool resetPos)
    {
        // With resetPos true the last-rect scroll is dropped and the content goes back to its
        // start.
        if (resetPos)
        {
            lastRect = null;
            GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }
        InitRendererList();
        // Rects are rebuilt for the new count while the pool is kept. Freeing every cell below
        // makes the next UpdateRender bind each shown rect to the new data.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        for (int i = 0; i < mList_items.Count; i++)
        {
            mList_items[i].SetDRect(null);
        }

        if (lastRect != null)
        {
            // Rect y is the top as a negative number, so y - height is the bottom. y -900 and
            // height 90 give 990.
            int bottom = Mathf.Abs((int)(lastRect.mRect.y - lastRect.mRect.height));
            // Scrolls only when that bottom is below the mask. With a 600-high mask, 990 tweens
            // the content to y 390.
            if (bottom >= mMaskSize.y)
            {
                mScrollRect.StopMovement();
                if (m_Coroutine != null)
                {
                    // A running tween is stopped so two never drive the position together.
                    StopCoroutine(m_Coroutine);
                }
                m_Coroutine = StartCoroutine(TweenMoveToPos(mRectTransformContainer.anchoredPosition, new Vector2(lastRect.mRect.x, bottom - mMaskSize.y), 1f));
            }
        }
    }

    /// <summary>
    /// Lerps over delay seconds after each frame's end, and the last step lands exactly on the
    /// target.
    /// </summary>
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        float time = 0;
        while (time < delay)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            mRectTransformContainer.anchoredPosition = time >= delay ? v2Pos : Vector2.Lerp(pos, v2Pos, time / delay);
        }
        m_Coroutine = null;
    }

    protected void UpdateRender()
    {
        // When the content is scrolled up 250 and the mask is 600 high, the mask spans y -850 to
        // -250.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();
        for (int i = 0; i < listRect.Count; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }
        // Cells whose rect left the mask are freed first, so they can take newly shown rects.
        for (int i = 0; i < mList_items.Count; i++)
        {
            DynamicRect dr = mList_items[i].GetDRect();
            if (dr != null && !inOverlaps.ContainsKey(dr.Index))
            {
                mList_items[i].SetDRect(null);
            }
        }
        foreach (DynamicRect dr in inOverlaps.Values)
        {
            // A rect that already has a cell keeps it.
            if (mList_items.Exists(item => item.GetDRect() != null && item.GetDRect().Index == dr.Index))
            {
                continue;
            }
            DynamicInfinityItem free = mList_items.Find(item => item.GetDRect() == null);
            if (free == null)
            {
                // Throws when every cell is in use.
                throw new Exception("Error");
            }
            free.SetDRect(dr);
            _UpdateChildTransformPos(free.gameObject, dr.Index);
            // Data is set only for an index inside the data list.
            if (mDataProviders != null && dr.Index < mDataProviders.Count)
            {
                free.SetData(mDataProviders[dr.Index]);
            }
        }
    }

    void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }
        // Runs every frame, before InitRendererList too; it does nothing until rects exist.
        ReqPageData();
    }

    /// <summary>
    /// 松手时内容已拉过底部超过遮罩高度的十分之一，请求下一页；内容不高于遮罩时拉不动，不请求
    /// </summary>
    public void ReqPageData()
    {
        // Checked on the frame the left button or touch is released.
        if (Input.GetMouseButtonUp(0) && mDict_dRect != null)
        {
            RectTransform rt = GetComponent<RectTransform>();
            // Mask 600, content 1000 high, scrolled to 460: 460 + 600 - 1000 = 60, which reaches
            // 60, a tenth of the mask, so the next page is asked for.
            if (rt.rect.height > mMaskSize.y && rt.anchoredPosition3D.y + mMaskSize.y - rt.sizeDelta.y >= mMaskSize.y * 0.1f)
            {
                if (mDict_dRect.Count > 0)
                {
                    // Kept so the next InitFirstDataProvider without resetPos scrolls to this
                    // item.
                    lastRect = mDict_dRect[mDict_dRect.Count - 1];
                }
                EventMgr.Instance.QueueEvent(EventConst.UIWalletRecord_NextPage);
            }
        }
    }
}
