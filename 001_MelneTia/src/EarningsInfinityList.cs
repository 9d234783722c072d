/*
 * Shows a vertically scrolling grid of earnings records by reusing a small pool of EarningsItem
 * cells. InitRendererList sizes the pool from the viewport height. SetDataProvider lays out one
 * DynamicRect per record and sizes the content. Each frame, Update binds free cells to the rects
 * that overlap the viewport and releases the rest. A left-button release while the content is
 * pulled past its bottom queues a next-page event and remembers the last rect, so the next
 * InitFirstDataProvider can tween back to it. InitRendererList must run before SetDataProvider,
 * because SetDataProvider uses the container and ScrollRect that InitRendererList stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class EarningsInfinityList : MonoBehaviour
{

    #region//变量定义
    //单个格子的大小
    public Vector2 CellSize;
    //间隔大小
    public Vector2 SpacingSize;
    //列数目
    public int ColumnCount;
    //Render预设
    public GameObject RenderGO;
    //Render数目
    protected int mRendererCount;
    //实际显示长宽
    private Vector2 mMaskSize;
    //显示范围
    private Rect mRectMask;
    //滑动sr
    protected ScrollRect mScrollRect;
    //列表的RectTransform
    protected RectTransform mRectTransformContainer;
    //子对象列表
    protected List<EarningsItem> mList_items;
    //所有的格子数据
    private Dictionary<int, DynamicRect> mDict_dRect;
    private List<DynamicRect> listRect;
    //数据源
    protected System.Collections.IList mDataProviders;
    //创建
    protected bool mHasInited = false;

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static EarningsInfinityList Instance;

    /// <summary>
    /// Anchored position captured in Awake; InitFirstDataProvider restores it when resetPos is
    /// true.
    /// </summary>
    [HideInInspector]
    public Vector3 transLoc = Vector3.zero;
    #endregion

    #region//协程

    /// <summary>
    /// Handle of the running scroll tween; StartMoveToPos stops it before starting another, so only
    /// one tween drives the container at a time.
    /// </summary>
    protected Coroutine m_Coroutine;
    #endregion

    /// <summary>
    /// Cleared and refilled in every UpdateRender with the rects that overlap the viewport, keyed
    /// by data index.
    /// </summary>
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    private EarningsItem tempSubItem;
    private EarningsItem freeItem;
    /// <summary>
    /// Last rect of the current page, recorded in ReqPageData when the next page is requested;
    /// InitFirstDataProvider scrolls back to it after reloading.
    /// </summary>
    private DynamicRect lastRect;

    void Awake()
    {
        transLoc = GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// Scans active, bound cells for the one whose data has the same iUserID, then swaps in the new
    /// record and redraws that cell. It stops at the first match and changes nothing when no
    /// visible cell holds that user.
    /// </summary>
    public void UPdateOneDataProvider(FriendGroupOneMemberInfo chatRecord)
    {
        int count = mList_items.Count;

        for (int i = 0; i < count; ++i)
        {
            if (!mList_items[i].gameObject.activeSelf || mList_items[i].GetData() == null)
            {
                continue;
            }

            FriendGroupOneMemberInfo info = (FriendGroupOneMemberInfo)mList_items[i].GetData();
            if (info.iUserID == chatRecord.iUserID)
            {
                mList_items[i].SetData(chatRecord);
                mList_items[i].RefreshContent();
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the layout from the stored list; the argument is not read.
    /// </summary>
    public void AddOneDataProvider(FriendGroupOneMemberInfo data)
    {
        SetDataProvider(mDataProviders);
    }

    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }

        #region//初始化
    /// <summary>
    /// 初始化滚动视图上的子项  初始化材质球 prefab  Item脚本 回掉函数
    /// </summary>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        if (mHasInited)
        {
            return;
        }
        mRectTransformContainer = (transform as RectTransform);

        Rect rect = transform.parent.GetComponent<RectTransform>().rect;
        //ScrollRect 显示区域长宽
        mMaskSize = new Vector2(rect.width, rect.height);
        //滑动列表
        mScrollRect = transform.parent.GetComponent<ScrollRect>();
        //计算CellSize + spacingSize 
        mRendererCount = ColumnCount * ((Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY())) + 1);

        // The pool covers every row the viewport can show plus one partly visible row. A 600 high
        // viewport with 100 cells and 20 spacing gives ceil(600/120)+1 = 6 rows, times 2 columns =
        // 12. These rects are replaced when SetDataProvider rebuilds them for the real data count.
        _UpdateDynmicRects(mRendererCount);
        
        mList_items = new List<EarningsItem>();
        // Two spare cells beyond that count, so GetNullDynmicItem can still find a free cell while
        // the viewport straddles rows; it throws when none is left.
        int num = mRendererCount + 2;
        for (int i = 0; i < num; i++)
        {
            GameObject child = Instantiate(RenderGO);
            child.transform.SetParent(transform);
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
            child.layer = gameObject.layer;

            EarningsItem subItem = child.GetComponent<EarningsItem>();
            child.name = "Cell" + i;
            if (subItem == null)
            {
                throw new Exception("Render must extend DynamicInfinityItem");
            }
            mList_items.Add(subItem);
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
            // Cells start inactive and unplaced in the data sense; UpdateRender binds them to
            // visible rects later.
            child.SetActive(false);
            _UpdateChildTransformPos(child, i);
        }
        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }

    /// <summary>
    /// 设置Content的size
    /// </summary>
    /// <param name="count"></param>
    private void _SetListRenderSize(int count)
    {
        // Content height is whole rows times block height, e.g. 25 records in 2 columns gives 13
        // rows * 120 = 1560.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1.0f / ColumnCount) * GetBlockSizeY());
        // Viewport rect in content space, starting at the top edge; UpdateRender shifts its y by
        // the scroll offset.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is enabled only when the content is taller than the viewport.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }
    /// <summary>
    /// 更新子对象坐标点(根据ColumnCount和滚动方向决定)
    /// </summary>
    /// <param name="child"></param>
    /// <param name="index"></param>
    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Row-major placement. Index 5 in 2 columns is row 2, column 1, so x = one block and y =
        // -2 blocks, because rows go downward as negative y.
        int row = index / ColumnCount;
        int col = index % ColumnCount;
        Vector2 pos = new Vector2();

        pos.x = col * GetBlockSizeX();
        pos.y = -row * GetBlockSizeY();

        (child.transform as RectTransform).anchoredPosition3D = Vector3.zero;
        (child.transform as RectTransform).anchoredPosition = pos;
    }
    /// <summary>
    /// CellSize + SpacingSize
    /// </summary>
    /// <returns></returns>
    protected float GetBlockSizeY()
    {
        return (CellSize.y + SpacingSize.y);
    }
    protected float GetBlockSizeX()
    {
        return (CellSize.x + SpacingSize.x);
    }
    /// <summary>
    /// 变换Div
    /// </summary>
    /// <param name="count"></param>
    private void _UpdateDynmicRects(int count)
    {
        // Both collections hold the same rects: UpdateRender walks the list, and ReqPageData looks
        // rects up by index in the dictionary. Each rect matches where _UpdateChildTransformPos
        // puts the cell for that index.
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int row = i / ColumnCount;
            int col = i % ColumnCount;
            
            {
                DynamicRect dr = new DynamicRect(col * GetBlockSizeX(), -row * GetBlockSizeY(), CellSize.x, CellSize.y, i);
                mDict_dRect[i] = dr;
                listRect.Add(dr);
            }
        }
    }
    #endregion

    #region//加载DataProvider数据并且填充Render

    /// <summary>
    /// resetPos:flase表示停留到上次浏览位置，true表示从0开始加载
    /// </summary>
    public void InitFirstDataProvider(IList datas, bool resetPos)
    {
        // Clearing lastRect here stops the scroll-back below, so loading starts from the stored
        // initial position.
        if (resetPos)
        {
            lastRect = null;
            GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }

        InitRendererList(null, null);
        SetDataProvider(datas);

        // The bottom is |y - height|. A rect at y = -1440 with height 100 gives 1540, and with a
        // 600 viewport the target offset is 940, which puts that rect at the viewport's bottom.
        // Nothing moves when the rect already fits on the first screen.
        if (lastRect != null)
        {
            Vector2 curPos = mRectTransformContainer.anchoredPosition;

            int lastBottom = Math.Abs((int) (lastRect.mRect.y - lastRect.mRect.height));
            if (lastBottom >= mMaskSize.y)
            {
                Vector2 targetPos = new Vector2(lastRect.mRect.x, lastBottom - mMaskSize.y);
                Debug.Log("lastRect >>>>>>>" + targetPos);

                // Halts ScrollRect inertia so it does not keep moving the content while the tween
                // runs.
                mScrollRect.StopMovement();
                StartMoveToPos(curPos, targetPos, 1.0f);
            }
        }
    }

    /// <summary>
    /// 更新dataProvider
    /// </summary>
    public void SetDataProvider(IList datas)
    {
        // Rects and content size are rebuilt before the list is swapped. Every cell is then
        // unbound, so the next UpdateRender rebinds cells to the new data.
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
                EarningsItem child = mList_items[i];
                child.SetDRect(null);
            }
        }
    }

    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>
    /// 刷新dataProvider
    /// </summary>
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        if (mDataProviders == null)
        {
            throw new Exception("dataProviders 为空！请先使用SetDataProvider ");
        }

        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);
        ClearAllListRenderDr();
    }
    #endregion

    #region//定位 规则描述 数据从范围起始行开始 结束于总的行数-范围行
    /// <summary>
    /// 定位到指定的Item
    /// </summary>
    /// <param name="target"></param>
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }
    /// <summary>
    /// 定位到指定的index位置
    /// </summary>
    /// <param name="index"></param>
    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        // Out-of-range indexes throw. In-range ones are clamped to Count - mRendererCount + 2 and
        // then to at least zero: 30 records with a pool of 12 clamp index 25 to 20, which is row
        // 10 in 2 columns, offset 1200.
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }
        index = Math.Min(index, (mDataProviders.Count - mRendererCount + 2));
        index = Math.Max(0, index);
        Vector2 curPos = mRectTransformContainer.anchoredPosition;
        int row = index / ColumnCount;
        // Only y changes; x keeps its current value.
        Vector2 pos = new Vector2(curPos.x, row * GetBlockSizeY());
        StartMoveToPos(curPos, pos, delay);
    }

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }
    /// <summary>
    /// 滚动方式 ： Transform TweenType
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool playing = true;
        float _time = 0;
        Vector2 tmp = Vector2.zero;
        while (playing)
        {
            // Each step runs at the end of a frame and adds that frame's deltaTime. Once the total
            // reaches delay, the position snaps to the target and the handle is cleared, so a
            // delay of zero jumps on the first frame.
            yield return new WaitForEndOfFrame();
            _time += Time.deltaTime;
            if (_time >= delay)
            {
                tmp = v2Pos;
                playing = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                tmp = Vector2.Lerp(pos, v2Pos, _time / delay);
            }
            mRectTransformContainer.anchoredPosition = tmp;
        }
    }
    #endregion

    #region//核心方法
    /// <summary>
    /// 刷新内容
    /// </summary>
    protected void UpdateRender()
    {
        // The viewport rect moves down by the content's scroll offset. At offset 300 with a 600
        // viewport it spans y from -900 to -300 in content space.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();
        int count = listRect.Count;
        for (int i = 0; i < count; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index, listRect[i]);

            }
        }

        // Cells whose rect has left the viewport are released so they can be reused.
        int childCount = mList_items.Count;
        for (int i = 0; i < childCount; i++)
        {
            tempSubItem = mList_items[i];
            if (tempSubItem.GetDRect() != null)
            {
                if (!inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
                {
                    tempSubItem.SetDRect(null);
                    continue;
                }
            }
        }

        // Each visible rect without a bound cell takes the first free cell. That cell moves to the
        // slot for its index and receives the record when the index is within the data.
        foreach (DynamicRect dr in inOverlaps.Values)
        {
            if (GetDynmicItem(dr) == null)
            {
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(dr);
                _UpdateChildTransformPos(freeItem.gameObject, dr.Index);
                if (mDataProviders != null && dr.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[dr.Index]);
                }
            }
        }
    }

    /// <summary>
    /// First cell with no rect; throws when every cell is bound.
    /// </summary>
    public EarningsItem GetNullDynmicItem()
    {
        int length = mList_items.Count;
        for (int i = 0; i < length; i++)
        {
            EarningsItem tempItem = mList_items[i];
            if (tempItem.GetDRect() != null)
            {
                continue;
            }
            return tempItem;
        }
        throw new Exception("Error");
    }

    /// <summary>
    /// Cell currently bound to the rect's index, or null.
    /// </summary>
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int length = mList_items.Count;
        for (int i = 0; i < length; i++)
        {
            DynamicInfinityItem tempItem = mList_items[i];
            if (tempItem.GetDRect() != null)
            {
                if (rect.Index == tempItem.GetDRect().Index)
                {
                    return tempItem;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// ReqPageData runs even before init, because it checks mDict_dRect itself.
    /// </summary>
    void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
            
        }
        ReqPageData();
    }

    public void ReqPageData()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 pos = GetComponent<RectTransform>().anchoredPosition3D;
            // The trigger is a left-button release with the content pulled past its bottom by at
            // least a tenth of the viewport. itemSize is the content height, so with content 1560
            // and viewport 600 the offset must reach 1020.
            float seeSize = mMaskSize.y * 0.1f;
            float itemSize = GetComponent<RectTransform>().sizeDelta.y;
            float pageSize = GetComponent<RectTransform>().rect.height;

            if (mDict_dRect != null)
            {
                if (pageSize > 0 && (pos.y + mMaskSize.y - itemSize >= seeSize))
                {
                    int lastIndex = 0;
                    if (mDict_dRect.Count > 0)
                    {
                        // The last rect is remembered so the reload after the page arrives can
                        // scroll back to it.
                        lastIndex = mDict_dRect.Count - 1;
                        lastRect = mDict_dRect[lastIndex];
                    }
                    EventMgr.Instance.QueueEvent(EventConst.UIWalletEarnings_NextPage);
                }
            }
        }
    }

    #endregion
}
