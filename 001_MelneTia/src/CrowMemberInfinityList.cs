/*
 * A vertically scrolling grid of group members that reuses a small pool of CrowMemberItem rows
 * instead of creating one row per member. InitRendererList builds the pool once, sized to the
 * visible viewport plus spares, and SetDataProvider lays out one DynamicRect per data entry and
 * sizes the container to match. Each frame, Update calls UpdateRender, which finds the rects
 * overlapping the visible area, unbinds rows whose rect has scrolled out and binds free rows to
 * newly visible rects. Releasing the mouse past the bottom queues a next-page event and remembers
 * the last cell, so InitFirstDataProvider can scroll to it when the new page arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Framework;
public class CrowMemberInfinityList : MonoBehaviour
{
    public Vector2 CellSize;

    public Vector2 SpacingSize;

    /// <summary>
    /// Number of cells per row; it is used as a divisor in every layout calculation, so it must be
    /// above zero.
    /// </summary>
    public int ColumnCount;

    /// <summary>
    /// Prefab cloned for each pooled row; it must carry a CrowMemberItem or InitRendererList
    /// throws.
    /// </summary>
    public GameObject RenderGO;

    /// <summary>
    /// Rows needed to cover the viewport: enough cells for the viewport height plus one extra row
    /// of cells. Two spares are created on top of this.
    /// </summary>
    protected int mRendererCount;

    private Vector2 mMaskSize;
    /// <summary>
    /// The visible region expressed in container space; UpdateRender moves its y every frame to
    /// follow the scroll position.
    /// </summary>
    private Rect mRectMask;

    /// <summary>
    /// 最外层滚动
    /// </summary>
    protected ScrollRect mScrollRect;

    /// <summary> 
    /// 根节点的RectTransform
    /// </summary>
    protected RectTransform mRectTransformContainer;

    /// <summary>
    /// 所有的List的Item 列表
    /// </summary>
    protected List<CrowMemberItem> mList_items;

    // 为防止动态生成Item后调用GetComponent<>
    private Dictionary<int, DynamicRect> mDict_dRect;

    /// <summary>
    /// Holds the same rects as mDict_dRect, in index order, for the per-frame overlap loop.
    /// </summary>
    private List<DynamicRect> listRect;

    /// <summary>
    /// 数据列表
    /// </summary>
    protected IList mDataProviders;

    protected bool mHasInited;

    /// <summary>
    /// Set by the most recently awakened instance.
    /// </summary>
    public static CrowMemberInfinityList Instance;

    /// <summary>
    /// 初始坐标位置
    /// </summary>
    [HideInInspector] public Vector3 transLoc = Vector3.zero;

    private void Awake()
    {
        // Remembered so that InitFirstDataProvider with resetPos can return the container to its
        // starting place.
        transLoc = this.transform.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// 更新单条数据
    /// </summary>
    public void UPdateOneDataProvider(FriendGroupOneMemberInfo chatRecord)
    {
        // Only active rows that already hold data are searched, so a member who is scrolled out of
        // view is not touched here. Matching is by iUserID and stops at the first hit.
        int count = mList_items.Count;
        for (int i = 0; i < count; i++)
        {
            if (mList_items[i].gameObject.activeSelf
                && mList_items[i].GetData() != null)
            {
                FriendGroupOneMemberInfo item = (FriendGroupOneMemberInfo)mList_items[i].GetData();
                if (item.iUserID == chatRecord.iUserID)
                {
                    mList_items[i].SetData(chatRecord);
                    mList_items[i].RefreshContent();
                    break;
                }
            }
        }
    }

    public void AddOneDataProvider(FriendGroupOneMemberInfo data)
    {
        SetDataProvider(mDataProviders);
    }

    /// <summary>
    /// 刷新当前帮派数据
    /// </summary>
    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }

    /// <summary>
    /// 初始化ListRender.On
    /// </summary>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        // The pool is built once; later calls only go through SetDataProvider.
        if (mHasInited)
            return;

        // Base Init
        mRectTransformContainer = this.transform as RectTransform;
        // The parent is expected to be the ScrollRect viewport; its size is read once here and
        // reused for all later layout and paging checks.
        mMaskSize = new Vector2(this.transform.parent.GetComponent<RectTransform>().rect.width, this.transform.parent.GetComponent<RectTransform>().rect.height);
        mScrollRect = this.transform.parent.GetComponent<ScrollRect>();
        //Update Count & Dr
        //这行是控制上下滑动的格子的数量
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        // Example: viewport 600 high, block height 110, one column: ceil(600/110) = 6, plus one
        // row gives mRendererCount 7, and the loop below creates 9 rows.
        _UpdateDynmicRects(mRendererCount);
        this.mList_items = new List<CrowMemberItem>();
        for (int i = 0, max = mRendererCount + 2; i < max; i++)
        {
            var ins = GameObject.Instantiate(RenderGO);
            ins.transform.SetParent(this.transform);
            ins.transform.localRotation = Quaternion.identity;
            ins.transform.localScale = Vector3.one;
            ins.layer = this.gameObject.layer;

            var item = ins.GetComponent<CrowMemberItem>();
            ins.name = "Cell" + i;
            if (item == null)
            {
                throw new Exception("Render must extend DynamicInfinityItem");
            }


            mList_items.Add(item);
            // Only the first mRendererCount rows get a rect here, and the two spares start
            // unbound. SetDataProvider later clears every binding anyway.
            if (mDict_dRect.ContainsKey(i))
            {
                mList_items[i].SetDRect(mDict_dRect[i]);
            }
            else
            {
                mList_items[i].SetDRect(null);
            }
            mList_items[i].OnSelectHandler = OnSelect;
            mList_items[i].OnUpdateDataHandler = OnUpdate;
            // 自身初始化
            ins.SetActive(false);
            _UpdateChildTransformPos(ins, i);
        }
        // 调整容器大小
        _SetListRenderSize(mRendererCount);

        mHasInited = true;
    }

    private void _SetListRenderSize(int count)
    {
        // Height is whole rows times block height. Example: 25 entries, 2 columns, block 110 gives
        // ceil(12.5) = 13 rows, 1430 high.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1.0f / ColumnCount) * GetBlockSizeY());
        // The mask starts just below the container's top edge, since cells lie at negative y.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is enabled only when the content is taller than the viewport.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Example with 3 columns: index 5 falls in row 1, column 2, so x = 2 block widths and y =
        // minus one block height.
        int lineIdx = index / ColumnCount;
        int columnIdx = index % ColumnCount;
        Vector2 val = new Vector2();
        val.x = columnIdx * GetBlockSizeX();
        val.y = -(lineIdx) * GetBlockSizeY();
        // The 3D position is reset first so that any leftover z offset is cleared before the 2D
        // position is set.
        child.transform.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        child.transform.GetComponent<RectTransform>().anchoredPosition = val;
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
        // The rects are rebuilt from scratch, so rows still bound to old rects must be unbound
        // afterwards, which the callers do through ClearAllListRenderDr.
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int lineIdx = i / ColumnCount;
            int columnIdx = i % ColumnCount;
            DynamicRect rect = new DynamicRect(columnIdx * GetBlockSizeX(), -(lineIdx) * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = rect;
            listRect.Add(rect);
        }
    }

    /// <summary>
    /// 初始化界面并创建数据内容
    /// </summary>
    /// <param name="datas"></param>
    public void InitFirstDataProvider(IList datas, bool resetPos = false)
    {
        // resetPos forgets the remembered last cell and returns to the Awake position. Otherwise
        // the list scrolls once to where the previous page ended, after a page request.
        if (resetPos)
        {
            // The remembered page end is forgotten, so no catch-up scroll happens below.
            lastRect = null;
            this.transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }
        InitRendererList(null, null);
        SetDataProvider(datas);
        if (lastRect != null)
        {
            Vector2 pos = mRectTransformContainer.anchoredPosition;
            // A rect's y is its top edge, which is negative, so y minus height is its bottom edge.
            // Example: one column, block 110, cell height 100, last index 19: top -2090, bottom
            // -2190, lastBottom 2190; with a 600 viewport the list scrolls to 1590, which puts
            // that cell at the bottom of the view.
            int lastBottom = Mathf.Abs((int)(lastRect.mRect.y - lastRect.mRect.height));
            lastRect = null;
            // If the remembered cell already fits in the first screen, no scroll is needed.
            if (lastBottom >= mMaskSize.y)
            {
                Vector2 v2Pos = new Vector2(pos.x, lastBottom - mMaskSize.y);
                Debug.Log("lastRect >>>>>>>" + v2Pos);
                mScrollRect.StopMovement();
                StartMoveToPos(pos, v2Pos, 1f);
            }
        }

    }

    /// <summary>
    /// 外部设置数据源
    /// </summary>
    public void SetDataProvider(IList datas)
    {
        // Rects and size are updated first, then the data, then all bindings are cleared, so the
        // next UpdateRender rebinds every visible row to the new entries.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            int count = mList_items.Count;
            for (int i = 0; i < count; i++)
            {
                CrowMemberItem item = mList_items[i];
                // A null rect marks the row as free for GetNullDynmicItem.
                item.SetDRect(null);
            }
        }
    }

    public IList GetDataProvider()
    {
        return this.mDataProviders;
    }

    /// <summary>
    /// 刷新
    /// </summary>
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        // Unlike SetDataProvider, this keeps the current data and only recomputes layout and
        // bindings.
        if (mDataProviders == null)
        {
            throw new Exception("dataProviders 为空！请先使用SetDataProvider ");
        }
        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);
        ClearAllListRenderDr();
    }

    /// <summary>
    /// 定位
    /// </summary>
    /// <param name="target"></param>
    /// <param name="delay"></param>
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // IndexOf returns -1 for a missing target, and the range check in LocateRenderItemAtIndex
        // then throws.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    /// <summary>
    /// 定位
    /// </summary>
    /// <param name="index"></param>
    /// <param name="delay"></param>
    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }
        // The index is clamped near the end so the list does not scroll far past its last entries.
        // Example: 30 entries and mRendererCount 7 allow at most 25.
        index = Math.Min(index, mDataProviders.Count - mRendererCount + 2);
        index = Math.Max(0, index);

        // 获取当前位置
        Vector2 pos = mRectTransformContainer.anchoredPosition;

        // 获取目标位置
        int lineIdx = index / ColumnCount;

        // 计算目标位置
        Vector2 v2Pos = new Vector2(pos.x, lineIdx * GetBlockSizeY());

        // Scrolling down means raising the container's y, so the target row index times block
        // height gives its scroll offset.
        StartMoveToPos(pos, v2Pos, delay);
    }


    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Only one tween runs at a time; a new move cancels the one in progress.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    protected Coroutine m_Coroutine;
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        float tick = 0f;

        Vector2 val = Vector2.zero;
        bool isMoving = true;
        while (isMoving)
        {
            // Progress uses elapsed frame time. With delay 1, after 0.5 seconds the position is
            // halfway; with delay 0 or less, the first frame jumps straight to the target.
            tick += Time.deltaTime;
            if (tick >= delay)
            {
                val = v2Pos;
                isMoving = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                val = Vector2.Lerp(pos, v2Pos, tick / delay);
            }
            mRectTransformContainer.anchoredPosition = val;
            yield return new WaitForEndOfFrame();
        }
    }



    protected void UpdateRender()
    {
        // The mask follows the scroll. Example: container y 500 with a 600 viewport gives mask y
        // -1100, covering -1100 to -500 in container space.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;

        // Reused each frame instead of reallocated.
        inOverlaps.Clear();
        int count = listRect.Count;
        for (int i = 0; i < count; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }

        int Count = mList_items.Count;
        for (int i = 0; i < Count; i++)
        {
            tempSubItem = mList_items[i];
            // Rows whose rect has left the visible area are unbound, which frees them for the
            // binding pass below.
            if (tempSubItem.GetDRect() != null && !inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
            {
                tempSubItem.SetDRect(null);
            }
        }

        //Render
        foreach (DynamicRect rect in inOverlaps.Values)
        {
            // A visible rect with no row yet needs a free row; if none is free, GetNullDynmicItem
            // throws.
            if (GetDynmicItem(rect) == null)
            {
                //找到Null的渲染者
                freeItem = GetNullDynmicItem();
                //将脏矩形信息与渲染者绑定
                freeItem.SetDRect(rect);
                //更新位置
                _UpdateChildTransformPos(freeItem.gameObject, rect.Index);
                //渲染数据
                if (mDataProviders != null && rect.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[rect.Index]);
                }
            }
        }
    }

    // 存储超开def Overlaps 的矩形
    // 需要初始化尽可能多的元素在GC之前
    // 这里不维护内存大小
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();


    private CrowMemberItem tempSubItem;
    private CrowMemberItem freeItem;
    private DynamicRect lastRect;
    // 获取没有被渲染的Item
    public CrowMemberItem GetNullDynmicItem()
    {
        int count = mList_items.Count;
        for (int i = 0; i < count; i++)
        {
            CrowMemberItem item = mList_items[i];
            if (item.GetDRect() == null)
            {
                return item;
            }
        }
        throw new Exception("Error");
    }

    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int count = mList_items.Count;
        for (int i = 0; i < count; i++)
        {
            DynamicInfinityItem item = mList_items[i];
            if (item.GetDRect() == null)
            {
                continue;
            }
            if (rect.Index == item.GetDRect().Index)
            {
                return item;
            }
        }
        return null;
    }


    private void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }

       
        // Runs every frame, even before the pool is built.
        ReqPageData();
    }

    //请求新的一页数据
    public void ReqPageData()
    {
        // Only checked on the frame the left mouse button or touch is released.
        if (Input.GetMouseButtonUp(0))
        {

            var pos = this.transform.GetComponent<RectTransform>().anchoredPosition3D;
            var fixRelY = (mMaskSize.y * 0.10f);
            var sizeY = this.transform.GetComponent<RectTransform>().sizeDelta.y;
            // Fires when the list is dragged past its end by at least 10% of the viewport.
            // Example: content 2000 high and a 600 viewport give a normal maximum scroll of 1400;
            // the condition needs pos.y of at least 1460.
            if (mDict_dRect != null && pos.y + mMaskSize.y - sizeY >= fixRelY)
            {

                if (mDict_dRect.Count > 0)
                {
                    // The last data cell is remembered so that InitFirstDataProvider can scroll
                    // back to it once the next page arrives.
                    var lastIndex = mDict_dRect.Count - 1;
                    lastRect = mDict_dRect[lastIndex];
                }

                EventMgr.Instance.QueueEvent(EventConst.UICrowMemberList_NextPage);
            }

         
          
        }
    }

}
