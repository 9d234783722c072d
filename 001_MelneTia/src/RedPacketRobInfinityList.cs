/*
 * Keeps a vertical grid of QiangItemCell renderers inside a ScrollRect while instantiating only a
 * small pool of cells, however long the data list is. Each data entry gets a DynamicRect, laid out
 * in rows of ColumnCount cells. Every frame Update tests those rects against a mask rect that
 * follows the container's scroll offset. Rects that leave the mask release their cell, and free
 * cells are bound to newly visible rects, moved into place and given the matching entry.
 * InitRendererList must run before data is set, because it reads the parent's size and the
 * grandparent's ScrollRect; InitFirstDataProvider runs both in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RedPacketRobInfinityList : MonoBehaviour
{

    /// <summary>
    /// Cells needed to cover the mask: ColumnCount times the rows that fit, plus one extra row.
    /// </summary>
    protected int mRendererCount;

    public Vector2 CellSize;
    /// <summary>
    /// Added to CellSize to give the block pitch that is used for every position and for the
    /// container height.
    /// </summary>
    public Vector2 SpacingSize;

    public int ColumnCount;
    public GameObject RenderGO;
    /// <summary>
    /// Size of the parent's rect, which acts as the visible viewport.
    /// </summary>
    Vector2 mMaskSize;
    /// <summary>
    /// Visible area in container coordinates, starting at the container top and extending downward;
    /// its y is recomputed every frame in UpdateRender.
    /// </summary>
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    protected List<QiangItemCell> mList_items;
    /// <summary>
    /// Holds the same DynamicRect objects as listRect, keyed by data index; both are rebuilt on
    /// every data change.
    /// </summary>
    Dictionary<int, DynamicRect> mDict_dRect;
    List<DynamicRect> listRect;
    protected IList mDataProviders;
    protected bool mHasInited;
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static RedPacketRobInfinityList Instance;
    /// <summary>
    /// Container position captured in Awake and restored by InitFirstDataProvider when resetPos is
    /// true.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;

    void Awake()
    {
        transLoc = GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// Rebuilds the rects and size from the current list and unbinds every cell, exactly as
    /// RefreshDataProviders does.
    /// </summary>
    public void AddOneDataProvider(DealRecordInfo data)
    {
        SetDataProvider(mDataProviders);
    }

    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }

    /// <summary>
    /// Runs its body only once; later calls return immediately, and the handlers from the first
    /// call stay on every cell.
    /// </summary>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        if (mHasInited)
        {
            return;
        }

        mRectTransformContainer = transform as RectTransform;

        Rect rect = transform.parent.GetComponent<RectTransform>().rect;

        //创建一个遮罩区域尺寸
        mMaskSize = new Vector2(rect.width, rect.height);

        // The hierarchy is expected to be ScrollRect, then viewport, then this container.
        mScrollRect = transform.parent.parent.GetComponent<ScrollRect>();

        // Example: mask height 500, CellSize.y 90 and SpacingSize.y 10 give a block of 100, so
        // CeilToInt(5)+1 = 6 rows; with ColumnCount 2 that is 12 cells.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);

        //计算出第i行j列 并分配虚拟矩形 物品大小的公式： 行 = index/ColumnCount   列 = index%ColumnCount;
        //矩形X = 列 * GetBlockSizeX()  矩形y= -行 * GetBlockSizeY()
        //计算出虚拟矩形后再进行处理，只需要判断有哪些矩形在容器中
        _UpdateDynmicRects(mRendererCount);

        mList_items = new List<QiangItemCell>();

        //为了滚动区域2边有更多的物品，最少保证有2个物品在滚动区域外
        for (int i = 0, len = mRendererCount + 2; i < len; i++)
        {
            // The loop builds mRendererCount+2 cells, which leaves spares beyond the rows the mask
            // can show.
            GameObject go = Instantiate<GameObject>(RenderGO);
            go.transform.SetParent(transform);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = gameObject.layer;
            QiangItemCell item = go.GetComponent<QiangItemCell>();

            go.name = "Cell" + i;

            // The RenderGO prefab must carry a QiangItemCell component.
            if (item == null)
            {
                throw new Exception("Render must extend DynamicInfinityItem");
            }

            mList_items.Add(item);

            // The first mRendererCount cells are bound to placeholder rects; the two extra cells
            // start unbound.
            if (mDict_dRect.ContainsKey(i))
            {
                mList_items[i].SetDRect(mDict_dRect[i]);
            }
            else
            {
                mList_items[i].SetDRect(null);
            }

            // 加入回调
            mList_items[i].OnSelectHandler = OnSelect;
            mList_items[i].OnUpdateDataHandler = OnUpdate;
            go.SetActive(false);

            _UpdateChildTransformPos(go, i);
        }

        // Until SetDataProvider resizes it, the container is sized for the placeholder count.
        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }

    /// <summary>
    /// 根据物体行列布局计算出容器高度
    /// </summary>
    /// <param name="count"></param>
    private void _SetListRenderSize(int count)
    {
        // Only the height changes. Example: 7 entries with ColumnCount 2 give CeilToInt(3.5) = 4
        // rows, so a height of 4 * 100 = 400.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt((count * 1.0f) / ColumnCount) * GetBlockSizeY());

        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is enabled only when the content is taller than the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Example: index 5 with ColumnCount 2 gives row 2 and column 1, so the position is (1 *
        // blockX, -200) with a block height of 100.
        int lineIdx = index / ColumnCount;
        int columnIdx = index % ColumnCount;

        Vector2 pos = new Vector2();

        pos.x = columnIdx * GetBlockSizeX();
        pos.y = -lineIdx * GetBlockSizeY();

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
    /// <summary>
    /// 更新所有渲染器为模拟rect数组
    /// </summary>
    /// <param name="count"></param>
    private void _UpdateDynmicRects(int count)
    {
        // Replaces both collections. Cells may still hold old rects, which is why callers follow
        // this with ClearAllListRenderDr.
        mDict_dRect = new Dictionary<int, DynamicRect>();

        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int lineIdx = i / ColumnCount;
            int columnIdx = i % ColumnCount;
            // Placed at the same top-left point that _UpdateChildTransformPos gives the cell,
            // sized to CellSize, and tagged with its data index.
            DynamicRect rect = new DynamicRect(columnIdx * GetBlockSizeX(), -lineIdx * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = rect;
            listRect.Add(rect);
        }
    }

    //显示第一个页面的时候
    public void InitFirstDataProvider(IList datas, bool resetPos = true)
    {
        Vector2 startPos, v2Pos;
        int lastBottom;
        // A reset forgets the remembered last rect, so no auto-scroll follows, and moves the
        // container back to its Awake position.
        if (resetPos)
        {
            lastRect = null;
            GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }

        // On the first call this builds the pool with no handlers; after that it does nothing.
        InitRendererList(null, null);

        SetDataProvider(datas);
        if (lastRect != null)
        {
            startPos = mRectTransformContainer.anchoredPosition;//物体滚动的距离;
            // Distance from the container top to the bottom of the remembered rect. Example: y
            // -900 and height 90 give 990; with a 500 mask the container tweens to y 490 over one
            // second.
            lastBottom = Mathf.Abs((int)(lastRect.mRect.y - lastRect.mRect.height));//滚动的距离
            //计算出滚动列数，最后一行物体的Y轴移动的位置，向上移动了一格就开始滚动
            if (lastBottom >= mMaskSize.y)
            {

                v2Pos = new Vector2(startPos.x, lastBottom - mMaskSize.y);
                Debug.Log("lastRect >>>>>>>" + v2Pos);
                // Halts ScrollRect inertia so it doesn't fight the tween.
                mScrollRect.StopMovement();
                StartMoveToPos(startPos, v2Pos, 1);
            }
        }
    }

    /// <summary>
    /// The running tween; StartMoveToPos stops it before starting a new one, so only one tween runs
    /// at a time.
    /// </summary>
    protected Coroutine m_Coroutine;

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
    /// 设置数据源
    /// </summary>
    /// <param name="datas">数据源,允许传入shuju</param>
    public void SetDataProvider(IList datas)
    {
        // Makes one rect per entry, resizes the container, then unbinds every cell so the next
        // UpdateRender binds the visible cells to the new data.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;

        ClearAllListRenderDr();
    }



    //waring,删除渲染器绑定数据
    private void ClearAllListRenderDr()
    {
        DynamicInfinityItem _item;
        if (mList_items != null)
        {
            int _dCount = mList_items.Count;
            for (var i = 0; i < _dCount; i++)
            {
                _item = mList_items[i];
                _item.SetDRect(null);
            }
        }
    }

    //获取数据源
    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>
    /// 刷新datapvodin 但是不初始化和大小
    /// </summary>
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        // Requires a prior SetDataProvider; otherwise it throws.
        if (mDataProviders == null)
        {
            throw new Exception("dataProviders 为空！请先使用SetDataProvider ");
        }

        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);
        ClearAllListRenderDr();


    }

    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // IndexOf gives -1 for an item not in the list, which makes LocateRenderItemAtIndex throw.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }
        // Caps the index near the end of the list. Example: 20 entries and 12 renderers give a cap
        // of 10; with ColumnCount 2 that is row 5, so the target y is 500.
        index = Math.Min(index, (mDataProviders.Count - mRendererCount + 2));
        index = Math.Max(0, index);
        Vector2 startPos = mRectTransformContainer.anchoredPosition;//物体滚动的距离;
        int lineIdx = index / ColumnCount;
        //计算出滚动列数，最后一行物体的Y轴移动的位置，向上移动了一格就开始滚动
        Vector2 v2Pos = new Vector2(startPos.x, lineIdx * GetBlockSizeY());
        StartMoveToPos(startPos, v2Pos, delay);
    }

    /// <summary>
    /// Lerps the container from pos to v2Pos over delay seconds, stepping once per frame end; the
    /// last step lands exactly on v2Pos and clears m_Coroutine.
    /// </summary>
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool isMove = true;
        float time = 0;
        Vector2 curPos;
        while (isMove)
        {
            time += Time.deltaTime;
            //当滚动时间大于或者等于delay的时候，停止滚动，并且归位位置
            if (time >= delay)
            {
                curPos = v2Pos;
                isMove = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            //否则就根据时间差值来移动位置
            else
            {
                // time/delay stays below 1 here; the branch above handles reaching 1.
                curPos = Vector2.Lerp(pos, v2Pos, (time / delay));
            }

            mRectTransformContainer.anchoredPosition = curPos;
            yield return new WaitForEndOfFrame();
        }
    }


    private DynamicInfinityItem tempSubItem;
    /// <summary>
    /// Reused every frame rather than reallocated.
    /// </summary>
    Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();//已经检测的矩形数组
    /// <summary>
    /// 更新所有正在使用的渲染器
    /// </summary>
    protected void UpdateRender()
    {
        // Moves the mask with the scroll. Example: scrolled up 300 with a 500 mask gives mask y
        // -800, covering container y -800 to -300, which is rows 3 to 7 at a block height of 100.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        //记录有哪些矩形在遮罩区域--显示出来的
        inOverlaps.Clear();
        //对容器里面的矩形进行循环
        for (int i = 0, len = listRect.Count; i < len; i++)
        {
            //检测矩形是否重叠---在容器内
            if (listRect[i].Overlaps(mRectMask))
            {
                //重叠则复制进入inoverlaps
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }

        //对物品进行循环
        for (int i = 0, e = mList_items.Count; i < e; i++)
        {
            //赋予tempsubitme为正在循环的预设物品
            tempSubItem = mList_items[i];

            //如果这个预设已绑定虚拟矩形
            if (tempSubItem.GetDRect() != null)
            {
                //如果在所有容器内的矩形里没有这个预设的index
                if (!inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
                {
                    //说明这个预设不在容器里了，解除绑定
                    tempSubItem.SetDRect(null);
                }
            }


        }

        //把预设遍历
        foreach (DynamicRect dRect in inOverlaps.Values)
        {
            //如果有这个预设在容器内,直接遍历下一个
            if (GetDynmicItem(dRect) != null)
            {
                // A cell that is already bound keeps its data and SetData is not called again;
                // changed entries show only after RefreshDataProvider unbinds the cells.
                continue;
            }

            //没有的话
            freeItem = GetNullDynmicItem();
            //与tempsubitme绑定矩形
            freeItem.SetDRect(dRect);
            //移动位置
            _UpdateChildTransformPos(freeItem.gameObject, dRect.Index);

            //当预设值不为空，并且矩形的index小于预设数量
            if (mDataProviders != null && dRect.Index < mDataProviders.Count)
            {
                //外部可覆写，一般都是预设设置值的方法
                freeItem.SetData(mDataProviders[dRect.Index]);
            }
        }
    }
    DynamicInfinityItem freeItem;


    /// <summary>
    /// Returns the first unbound cell in pool order, or throws when every cell is bound.
    /// </summary>
    public DynamicInfinityItem GetNullDynmicItem()
    {
        //循环预设列表
        for (int i = 0, e = mList_items.Count; i < e; i++)
        {
            DynamicInfinityItem item = mList_items[i];
            //如果预设没有绑定矩形，就返回这个预设
            if (item.GetDRect() == null)
            {
                return item;
            }
        }
        throw new Exception("Error");
    }

    //根据定义的边框矩形寻找对应的渲染器
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        // Linear search over the pool, matching by data index.
        for (int i = 0, len = mList_items.Count; i < len; i++)
        {
            DynamicInfinityItem item = mList_items[i];
            if (item.GetDRect() == null)
            {
                continue;
            }

            //实时用index进行判断，循环的index是否有矩形index
            if (rect.Index == item.GetDRect().Index)
            {
                return item;
            }
        }

        return null;
    }

    void Update()
    {
        // Rendering waits for initialisation, but ReqPageData runs every frame regardless.
        if (mHasInited)
        {
            UpdateRender();
        }
        ReqPageData();
    }

    DynamicRect lastRect;
    public void ReqPageData()//翻页逻辑
    {
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 containerPos = GetComponent<RectTransform>().anchoredPosition3D;
            // The threshold is 10% of the mask height.
            float difValue = mMaskSize.y * 0.1f;
            Vector2 sizeDelta = GetComponent<RectTransform>().sizeDelta;
            float contentHeight = sizeDelta.y;
            // True when the view is dragged past the bottom by at least the threshold. Example:
            // content 1000, mask 500 and threshold 50 need y ≥ 550.
            if (mDict_dRect != null &&
                ((containerPos.y + mMaskSize.y - contentHeight) >= difValue) &&
                mDict_dRect.Count > 0)
            {
                int lastIndex = mDict_dRect.Count - 1;
                // Remembered for the next InitFirstDataProvider call with resetPos false, which
                // scrolls to show it.
                lastRect = mDict_dRect[lastIndex];
            }
        }
    }
}
