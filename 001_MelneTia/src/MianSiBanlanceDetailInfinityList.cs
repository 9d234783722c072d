/*
 * Keeps a vertically scrolling grid bound to an IList while creating only enough cell objects to
 * cover the visible mask plus a small spare pool. InitRendererList measures the parent mask and
 * builds the pool. SetDataProvider then lays out one DynamicRect per data entry and resizes the
 * container to fit. Once initialised, Update calls UpdateRender every frame: it intersects those
 * rects with the mask shifted by the scroll offset, releases cells whose rect left the view, and
 * gives free cells to newly visible rects along with their position and data. The container's
 * parent must be the mask and its grandparent the ScrollRect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MianSiBanlanceDetailInfinityList : MonoBehaviour
{
    // 具体单元格大小
    public Vector2 CellSize;

    // 间距大小
    public Vector2 SpacingSize;

    // 每行显示的个数
    public int ColumnCount;

    /// Item预设
    public GameObject RenderGO;

    /// <summary>
    /// Cells needed to cover the mask height plus one extra row; the pool holds two more than this.
    /// </summary>
    protected int mRendererCount;
    private Vector2 mMaskSize;
    /// <summary>
    /// Visible area in the container's local coordinates; UpdateRender moves its y each frame to
    /// follow scrolling.
    /// </summary>
    private Rect mRectMask;

    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    protected List<MianSiBanlanceItem> mList_items;
    /// <summary>
    /// Layout rects keyed by data index; listRect holds the same rects in order for the per-frame
    /// overlap scan.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;
    private List<DynamicRect> listRect;
    protected IList mDataProviders;
    protected bool mHasInited;

    //创建静态 的当前对象  
    public static MianSiBanlanceDetailInfinityList Instance;

    /// <summary>
    /// Container position captured in Awake and restored by InitFirstDataProvider, so a fresh data
    /// set starts from that position.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;

    void Awake()
    {
        transLoc = gameObject.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }

    /// <summary>
    /// 初始化Render列表
    /// </summary>
    /// <param name="OnSelect"></param>
    /// <param name="OnUpdate"></param>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        // The pool is built once; later data changes go through SetDataProvider instead.
        if (mHasInited)
        {
            return;
        }

        mRectTransformContainer = transform as RectTransform;

        //计算可见区域
        var maskTransform = mRectTransformContainer.parent.GetComponent<RectTransform>();

        var maskRect = maskTransform.rect;
        mMaskSize = new Vector2(maskRect.width, maskRect.height);

        mScrollRect = mRectTransformContainer.parent.parent.GetComponent<ScrollRect>();

        //根据最大高度依次计算
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
	
        // At this point the rects cover only the pool size, so each new cell can be given one;
        // SetDataProvider later rebuilds them for the real data count and clears the cells.
        _UpdateDynmicRects(mRendererCount);

        //生产格子
        mList_items = new List<MianSiBanlanceItem>();
        var count = mRendererCount + 2;
	
        for (var i = 0; i < count; i++)
        {
            GameObject temp = Instantiate(RenderGO);
            temp.transform.SetParent(transform);
            temp.transform.localRotation = Quaternion.identity;
            temp.transform.localScale = Vector3.one;
            temp.layer = gameObject.layer;
            var item = temp.GetComponent<MianSiBanlanceItem>();
            temp.name = "Cell" + i;
            if (item == null)
            {
                throw new System.Exception("Render must extend DynamicInfinityItem");
            }

            mList_items.Add(item);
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
            temp.SetActive(false);

            _UpdateChildTransformPos(temp, i);
        }

        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }

    private void _SetListRenderSize(int count)
    {
        // Height is whole rows times block height and width is kept; e.g. 7 items in 2 columns
        // gives ceil(3.5) = 4 rows, or 400 at block height 100.
        mRectTransformContainer.sizeDelta = new Vector2(
            mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1f / ColumnCount) * GetBlockSizeY());
        // Rows sit at negative y, so the unscrolled mask spans y from -maskHeight to 0.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is turned on only when the content is taller than the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Row-major placement: index 5 with 2 columns is row 2, column 1, placed at (blockX, -2 *
        // blockY).
        var row = index / ColumnCount;
        var col = index % ColumnCount;

        var pos = new Vector2();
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

    private void _UpdateDynmicRects(int count)
    {
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            var row = i / ColumnCount;
            var col = i % ColumnCount;
            // Uses the same row-major layout as _UpdateChildTransformPos, so a cell placed by a
            // rect's Index lands exactly on that rect.
            var dr = new DynamicRect(col * GetBlockSizeX(), -row * GetBlockSizeY(), CellSize.x, CellSize.y, i);

            mDict_dRect[i] = dr;
            listRect.Add(dr);
        }
    }

    /// <summary>
    /// 第一次设置数据
    /// </summary>
    /// <param name="datas"></param>
    public void InitFirstDataProvider(IList datas)
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        InitRendererList(null, null);
        SetDataProvider(datas);
    }

    /// <summary>
    /// 更新设置数据
    /// </summary>
    /// <param name="datas"></param>
    public void SetDataProvider(IList datas)
    {
        // Rects and container size are rebuilt for the new count before cells are released. With
        // every cell released, the next UpdateRender reassigns all visible cells and reloads their
        // data, even at unchanged indices.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            var len = mList_items.Count;
            for (var i = 0; i < len; i++)
            {
                var subItem = mList_items[i];
                subItem.SetDRect(null);
            }
        }
    }

    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>
    /// 重新设置DataProviders
    /// </summary>
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        if (mDataProviders == null) throw new System.Exception("dataProviders 为空！请先使用SetDataProvider ");

        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);
        ClearAllListRenderDr();
    }

    /// <summary>
    /// 定位到指定对象
    /// </summary>
    /// <param name="target">目标对象</param>
    /// <param name="delay">时间</param>
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // IndexOf gives -1 for a target not in the list, which LocateRenderItemAtIndex rejects
        // with an exception.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new System.Exception("Locate Index Error " + index);
        }

        // Caps the target near the list end; e.g. 30 items and 12 renderers cap it at 20, and the
        // Max below keeps the result at 0 or more for lists shorter than the pool.
        index = System.Math.Min(index, mDataProviders.Count - mRendererCount + 2);
        index = System.Math.Max(0, index);

        var pos = mRectTransformContainer.anchoredPosition;
        var row = index / ColumnCount;
        // Positive y moves the content up; row 3 with 100-unit blocks gives y = 300, keeping the
        // current x.
        var vec2 = new Vector2(pos.x, row * GetBlockSizeY());
        StartMoveToPos(pos, vec2, delay);
    }

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Stopping a running tween first keeps two coroutines from writing the container position
        // at once.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        var isMoving = true;
        var time = 0.0f;

        while (isMoving)
        {
            yield return new WaitForEndOfFrame();

            // Progress is elapsed time over delay; once elapsed reaches delay, including a delay
            // of 0 on the first step, the position snaps to the target and the loop ends.
            time += Time.deltaTime;
            Vector2 nextPos;
            if (time >= delay)
            {
                nextPos = v2Pos;
                isMoving = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                nextPos = Vector2.Lerp(pos, v2Pos, time / delay);
            }

            mRectTransformContainer.anchoredPosition = nextPos;
        }
    }


    /// <summary>
    /// 每次根据位置更新Render信息
    /// </summary>
    protected void UpdateRender()
    {
        // 全部转化为本地坐标系进行处理
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;

        // 确定落在Mask内的位置
        inOverlaps.Clear();
        var len = listRect.Count;
        for (var i = 0; i < len; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }

        // 将排除的放到叶子容器
        var mlLen = mList_items.Count;
        // The release pass runs first so the cells it frees are available to the assignment loop
        // below.
        for (var i = 0; i < mlLen; i++)
        {
            tempSubItem = mList_items[i];

            if (tempSubItem.GetDRect() == null)
            {
                continue;
            }

            if (!inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
            {
                // 不在区域就设置空
                tempSubItem.SetDRect(null);
            }
        }

        // 将剩余的位置从叶子容器中替换或者新生成
        // 如果有重复的位置，就立即重新赋值位置和数据
        foreach (var rect in inOverlaps.Values)
        {
            // 查看已有
            if (GetDynmicItem(rect) == null)
            {
                // 没有就重新设置
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(rect);
                _UpdateChildTransformPos(freeItem.gameObject, rect.Index);
                // 设置数据项
                if (mDataProviders != null && rect.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[rect.Index]);
                }
            }
        }
    }

    public DynamicInfinityItem GetNullDynmicItem()
    {
        var len = mList_items.Count;
        for (var i = 0; i < len; i++)
        {
            var subItem = mList_items[i];
            if (subItem.GetDRect() == null)
            {
                return subItem;
            }
        }

        // Reached only when every pooled cell already holds a rect.
        throw new System.Exception("Error");
    }

    protected Coroutine m_Coroutine;

    // 一个临时变量，避免多次申请内存
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    private DynamicInfinityItem tempSubItem;
    private DynamicInfinityItem freeItem;

    /// <summary>
    /// Linear search over the pool for the cell holding a rect with the same Index, or null.
    /// </summary>
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        var len = mList_items.Count;
        for (var i = 0; i < len; i++)
        {
            var subItem = mList_items[i];
            if (subItem.GetDRect() == null)
            {
                continue;
            }

            if (rect.Index == subItem.GetDRect().Index)
            {
                return subItem;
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
