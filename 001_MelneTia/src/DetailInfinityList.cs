/*
 * Shows a vertically scrolling grid of cells while creating only a small pool of cell objects,
 * rebinding them as the user scrolls. The object must be a RectTransform whose parent is the
 * visible mask area and whose grandparent holds the ScrollRect. InitRendererList builds the pool
 * once, and SetDataProvider sizes the content and lays out one rect per data item. Every frame,
 * Update binds pooled items to the rects that overlap the mask and unbinds the rest. On mouse
 * release near the bottom it queues a next-page event, and InitFirstDataProvider later scrolls
 * back toward the last previously loaded cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Framework;

/// <summary>
/// 商币明细页面列表
/// </summary>
public class DetailInfinityList : MonoBehaviour
{
    /// <summary>
    /// Size of one cell; the grid pitch adds SpacingSize, so one block is CellSize plus SpacingSize
    /// on each axis.
    /// </summary>
    public Vector2 CellSize;
    public Vector2 SpacingSize;

    /// <summary>
    /// Cells per row; the layout divides by this, so it must be greater than zero.
    /// </summary>
    public int ColumnCount;

    public GameObject RenderGO;   //用来渲染的gameObject，可以在inspector赋值

    /// <summary>
    /// Pooled items needed to cover the mask: enough whole rows to fill its height plus one extra
    /// row.
    /// </summary>
    protected int mRendererCount; //渲染的项最大数量

    private Vector2 mMaskSize;
    /// <summary>
    /// Visible area in the container's coordinates, with y growing downward as negative values;
    /// UpdateRender moves it with the scroll offset.
    /// </summary>
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;//子项集合组件
    protected List<DetailItem> mList_items;    //对象池，里边用来渲染的
    private Dictionary<int, DynamicRect> mDict_dRect; //所有项，包括不在显示范围内的，用处是通过index获取该项的范围，类似类经典C#写法。
    /// <summary>
    /// Holds the same rects as mDict_dRect in index order, so UpdateRender can scan them without
    /// dictionary lookups.
    /// </summary>
    private List<DynamicRect> listRect;
    protected IList mDataProviders;	//对应每项的数据对象，通过设置这个来刷新

    protected bool mHasInited;//是否初始化完成

    //如果你只需要一个实例可以使用这个，如果有多个实例 需要改成相应集合引用
    public static DetailInfinityList Instance;
    /// <summary>
    /// Container position captured in Awake and restored whenever InitFirstDataProvider resets the
    /// position.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;

    protected Coroutine m_Coroutine;

    /// <summary>
    /// 类似Awake注意是顺序初始化，因此Editor创建对象时自动执行Ctor是先初始化。
    /// 而Awake是场景加载完毕后进行初始化，Ctor先执行Awake后执行
    /// </summary>
    public DetailInfinityList()
    {
    }
    // Use this for initialization
    void Awake()
    {
        // This position becomes the scroll origin that InitFirstDataProvider returns to when
        // resetPos is true.
        transLoc = transform.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// 通过外部（比如翻页数据更新后）调用这个刷新一下。不通过外部调用刷新时主要是滚动刷新，通过自定义矩阵进行刷新
    /// </summary>
    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }

    /// <summary>
    /// （初始化入口）对象池列表初始容器，  将OnSelect（列表中每项的点击响应方法）
    /// 和OnUpdate（列表中每项的数数据变化时的响应方法）设置给了每项。
    /// </summary>
    /// <param name="OnSelect"></param>
    /// <param name="OnUpdate"></param>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect,
        DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        // Only the first call builds the pool, so the handlers passed in later calls are ignored.
        if (mHasInited)
        {
            return;
        }

        mRectTransformContainer = transform as RectTransform;
        Rect tRect = transform.parent.GetComponent<RectTransform>().rect; //遮罩层
        mMaskSize = new Vector2(tRect.width, tRect.height);

        mScrollRect = transform.parent.parent.GetComponent<ScrollRect>();
        // With a mask 600 high, CellSize.y 100 and SpacingSize.y 20, a block is 120, so ceil(600 /
        // 120) + 1 = 6 rows; with 2 columns that is 12 renderers.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        _UpdateDynmicRects(mRendererCount); //更新所有项


        mList_items = new List<DetailItem>();

        // The pool holds mRendererCount + 2 items, so it is 14 in the example above.
        int tCount = mRendererCount + 2; 
         
        //构建适当数量的显示列表
        for (var i = 0; i < tCount; i++)
        {
            GameObject tChildGo = GameObject.Instantiate(RenderGO);
            tChildGo.transform.SetParent(transform);
            tChildGo.transform.localRotation = Quaternion.identity;
            tChildGo.transform.localScale = Vector3.one;
            tChildGo.layer = gameObject.layer;

            DetailItem tItem = tChildGo.GetComponent<DetailItem>();
            tChildGo.name = "Cell" + i;
            if (tItem == null)
            {
                // The clone is already parented under the container before this throw, so a
                // RenderGO without DetailItem leaves that object behind.
                throw (new Exception("Render must extend DynamicInfinityItem"));
            }

            mList_items.Add(tItem);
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

            // Items start hidden and unplaced by data; UpdateRender binds them to rects once data
            // exists.
            tChildGo.SetActive(false);
            _UpdateChildTransformPos(tChildGo, i);
        }

        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }

    private void _SetListRenderSize(int count)
    {
        // Content height is the number of rows times the block height; for example, 25 items in 2
        // columns give 13 rows, which is 1560 at a block of 120.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x,
            Mathf.CeilToInt((count * 1f) / ColumnCount) * GetBlockSizeY());

        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical dragging is enabled only when the content is taller than the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Cells fill row by row; index 5 with 2 columns lands at row 2, column 1, which is x = one
        // block width and y = minus two block heights.
        int row = index / ColumnCount;
        int col = index % ColumnCount;

        Vector2 pos = new Vector2();

        pos.x = col * GetBlockSizeX();
        pos.y = -row * GetBlockSizeY();
        ((RectTransform) child.transform).anchoredPosition3D = Vector3.zero;
        ((RectTransform) child.transform).anchoredPosition = pos;
    }

    protected float GetBlockSizeY()
    {
        return CellSize.y + SpacingSize.y;
    }

    protected float GetBlockSizeX()
    {
        return CellSize.x + SpacingSize.x;
    }

    /// <summary>
    /// 根据数量填充行列值
    /// </summary>
    /// <param name="count"></param>
    private void _UpdateDynmicRects(int count)
    {
        // Both collections are rebuilt from scratch, so the rect layout always matches the count
        // passed in.
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (var i = 0; i < count; i++)
        {
            int row = i / ColumnCount;
            int col = i % ColumnCount;
            DynamicRect c = new DynamicRect(col * GetBlockSizeX(), -row * GetBlockSizeY(), CellSize.x,
                CellSize.y, i);
            mDict_dRect[i] = c;
            listRect.Add(c);
        }
    }

    //设置第一组数据
    public void InitFirstDataProvider(IList datas, bool resetPos = true)
    {
        if (resetPos)
        {
            lastRect = null;
            transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }
        InitRendererList(null, null);
        SetDataProvider(datas);

        //越界处理
        if (lastRect != null)
        {
            Vector2 startPos = mRectTransformContainer.anchoredPosition; //当前位置
            // Cell rects sit at negative y below the container top, so the absolute value gives
            // how far down the bottom of that cell lies.
            int lastBottom = Mathf.Abs((int)(lastRect.mRect.y - lastRect.mRect.height));
            if (lastBottom >= mMaskSize.y)
            {
                // Scrolls so the previous page's last cell sits at the bottom edge of the mask.
                // For example, with lastBottom 1000 and a mask height of 600, the target y is 400.
                Vector2 v2Pos = new Vector2(startPos.x, lastBottom - mMaskSize.y); //计算到合能的位置   
                Debug.Log("lastRect >>>>>>>" + v2Pos);
                mScrollRect.StopMovement();
                StartMoveToPos(startPos, v2Pos, 1);
            }
        }
    }

    //设置列表数据集合
    public void SetDataProvider(IList datas)
    {
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        // Unbinding every pooled item forces the next UpdateRender to rebind the visible cells and
        // call SetData with the new list.
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr() //清空原数据
    {
        if (mList_items != null)
        {
            int tCount = mList_items.Count;
            for (int i = 0; i < tCount; i++)
            {
                DynamicInfinityItem render = mList_items[i];
                render.SetDRect(null);
            }
        }
    }

    //获取列表数据集合
    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    //刷新当前列表, 数据源数据被修改时需要调用此接口
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        if (mDataProviders == null)
        {
            throw (new Exception("dataProviders 为空！请先使用SetDataProvider "));
        }
        else
        {
            _UpdateDynmicRects(mDataProviders.Count);
            _SetListRenderSize(mDataProviders.Count);
            ClearAllListRenderDr();
        }
    }

    //定位至某个item
    public virtual void LocateRenderItemAtTarget(System.Object target, float delay)
    {
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    //定位至某个item
    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        // The index must point into the current data list; a target that is not in the list gives
        // IndexOf -1 and fails here.
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw (new Exception("Locate Index Error " + index));
        }

        // The index is clamped so the scroll does not run past the last screenful; with 30 items
        // and 12 renderers, index 25 becomes 20, and with 2 columns that gives row 10, which is y
        // = 1200 at a block of 120.
        index = Math.Min(index, mDataProviders.Count - mRendererCount + 2); 
        index = Math.Max(0, index);
        Vector2 startPos = mRectTransformContainer.anchoredPosition;
        int row = index / ColumnCount;
        Vector2 v2Pos = new Vector2(startPos.x, row * GetBlockSizeY());
        StartMoveToPos(startPos, v2Pos, delay);
    }

    //开始移动到某个位置
    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Only one tween runs at a time; a new move cancels the previous one at its current
        // position.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    //移动到某个位子
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool flag = true;

        float time = 0f;
        Vector2 newPos;
        while (flag)
        {
            time += Time.deltaTime;
            // Time accumulates from frame deltas; once it reaches delay, the position snaps to the
            // target and the coroutine ends, so a delay of 0 jumps on the first frame.
            if (time >= delay)
            {
                newPos = v2Pos;
                flag = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                newPos = Vector2.Lerp(pos, v2Pos, time / delay);
            }

            mRectTransformContainer.anchoredPosition = newPos;

            yield return new WaitForEndOfFrame();
        }
    }

    //更新列表显示
    protected void UpdateRender()
    {
        // As the container scrolls up by anchoredPosition.y, the mask rect moves down by the same
        // amount; at a scroll of 300 and mask height 600, its y becomes -900.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();

        //将出现在显示范围内的数据从listRect中拷贝一份出来给inOverlaps
        int tRectCount = listRect.Count;
        for (int i = 0; i < tRectCount; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }

        int tTempSubItemCount = mList_items.Count;
        //将已经隐藏的项置空dRect
        for (int i = 0; i < tTempSubItemCount; i++)
        {
            tempSubItem = mList_items[i];
            // Items whose rect has left the mask are unbound and become free for
            // GetNullDynmicItem.
            if (tempSubItem.GetDRect() != null && !inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
            {
                tempSubItem.SetDRect(null);
            }
        }

        //为在显示范围内的每项赋值
        foreach (DynamicRect tRectItem in inOverlaps.Values)
        {
            // Visible rects that already have an item keep it, so SetData runs only when a cell
            // newly enters view.
            if (GetDynmicItem(tRectItem) == null)
            {
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(tRectItem);
                _UpdateChildTransformPos(freeItem.gameObject, tRectItem.Index);
                if (mDataProviders != null && tRectItem.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[tRectItem.Index]);
                }
            }
        }
    }

    //获取一项空对象池
    public DynamicInfinityItem GetNullDynmicItem()
    {
        int tCount = mList_items.Count;
        for (int i = 0; i < tCount; i++)
        {
            DynamicInfinityItem o = mList_items[i];
            if (o.GetDRect() == null)
            {
                return o;
            }
        }

        // This is reached when every pooled item is bound, that is, when more cells overlap the
        // mask than the pool holds.
        throw (new Exception("Error"));
    }

    //获取对应范围的项
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int tCount = mList_items.Count;
        for (int i = 0; i < tCount; i++)
        {
            DynamicInfinityItem o = mList_items[i];
            if (o.GetDRect() == null)
            {
                continue;
            }

            if (rect.Index == o.GetDRect().Index)
            {
                return o;
            }
        }

        return null;
    }

    //检查更新
    void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }

        // Page requests are checked every frame, even before the pool is built.
        ReqPageData();
    }


    /// <summary>
    /// 滚动达到指定范围后向服务器发出请求
    /// </summary>
    public void ReqPageData()
    {
        
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 tPos = transform.GetComponent<RectTransform>().anchoredPosition3D;
            float tMask = mMaskSize.y * 0.1f;
             
            float tInfinityBottom = transform.GetComponent<RectTransform>().sizeDelta.y;
            
            // For example, with a mask 600 high and content 1560 high, the threshold is 60, so the
            // release must come once the container is at y 1020 or more, which is 60 past its
            // lowest scroll of 960.
            if (mDict_dRect !=null && tPos.y + mMaskSize.y - tInfinityBottom >= tMask)
            { 
                if (mDict_dRect.Count > 0)
                {
                    var lastIndex = mDict_dRect.Count - 1;
                    // The last rect of the current data is remembered so the next
                    // InitFirstDataProvider can scroll to it.
                    lastRect = mDict_dRect[lastIndex];
                }
                
                EventMgr.Instance.QueueEvent(EventConst.UIMoneyDetail_NextPage);  //滚动到超过某个范围后
            }
        }
    }

    /// <summary>
    /// Cleared and refilled on every UpdateRender with the rects that overlap the mask, keyed by
    /// data index.
    /// </summary>
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    private DynamicInfinityItem tempSubItem;
    private DynamicInfinityItem freeItem;
    private DynamicRect lastRect = null;
}
