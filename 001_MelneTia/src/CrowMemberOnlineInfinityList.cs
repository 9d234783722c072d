/*
 * Shows a long vertical member grid while creating only a small fixed pool of item views. Each
 * data entry gets a DynamicRect at its grid slot. Every frame, pooled items are bound to the rects
 * that overlap the visible mask and freed from those that scrolled away. InitRendererList must run
 * before SetDataProvider, because it captures the container, the ScrollRect and the mask size. On
 * mouse release past the bottom, ReqPageData records the last rect and queues a next-page event.
 * The following InitFirstDataProvider call then tweens so that row stays in view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using XLua;
using System;
using Framework;

[Hotfix]
public class CrowMemberOnlineInfinityList : MonoBehaviour
{
    // 每列或者每行显示的个数  
    public int ColumnCount;
    // 每个 grid 的大小
    public Vector2 CellSize;
    // 列或者行间距   
    public Vector2 SpacingSize;
    // 要创建的预制体
    public GameObject RenderGO;

    // 每一屏内的Render数量
    protected int mRendererCount;
    /// <summary>
    /// Width and height of the parent viewport, captured once in InitRendererList; pool size, mask
    /// rect and paging threshold all derive from it.
    /// </summary>
    private Vector2 mMaskSize;
    /// <summary>
    /// Visible window in container-local coordinates, with y growing negative downward like the
    /// cell rects; UpdateRender shifts its y by the current scroll offset.
    /// </summary>
    private Rect mRectMask;

    // 容器
    protected ScrollRect mScrollRect;
    /// <summary>
    /// The container is this object's own transform; cells are laid out from its top-left with
    /// negative y per row.
    /// </summary>
    protected RectTransform mRectTransformContainer;
    // Renderer预制体Pool
    protected List<CrowOnlineMemberItem> mList_items;
    // 按照index组织的dynmicrect
    private Dictionary<int, DynamicRect> mDict_dRect;
    // dynmicrect协组
    private List<DynamicRect> listRect;
    // 数据集合
    protected IList mDataProviders;

    // 是否已经被初始化过
    protected bool mHasInited = false;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened list.
    /// </summary>
    public static CrowMemberOnlineInfinityList Instance = null;
    /// <summary>
    /// Anchored position captured in Awake and restored when InitFirstDataProvider is called with
    /// resetPos.
    /// </summary>
    [HideInInspector]
    public Vector3 transLoc = Vector3.zero;

    /// <summary>
    /// Handle of the running scroll tween; StartMoveToPos stops it before starting another.
    /// </summary>
    protected Coroutine m_Coroutine;
    /// <summary>
    /// Reused every frame by UpdateRender, keyed by rect index.
    /// </summary>
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    private CrowOnlineMemberItem tempSubItem;
    private CrowOnlineMemberItem freeItem;
    /// <summary>
    /// Last data rect at the moment a next page was requested; consumed by the next
    /// InitFirstDataProvider.
    /// </summary>
    private DynamicRect lastRect;

    private void Awake()
    {
        transLoc = transform.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    //只更新当前显示的该成员UI
    public void UPdateOneDataProvider(FriendGroupOneMemberInfo chatRecord)
    {
        // Scans the pool, not mDataProviders, so only a currently displayed row is updated, and
        // only the first one with a matching iUserID.
        for(int count = mList_items.Count, i = 0; i < count; i++)
        {
            if(mList_items[i].gameObject.activeSelf && mList_items[i].GetData()!= null)
            {
                FriendGroupOneMemberInfo data = (FriendGroupOneMemberInfo)mList_items[i].GetData();
                if(data.iUserID == chatRecord.iUserID)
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
        // Re-applies the stored collection, which rebuilds rects for its current count and unbinds
        // all items so they reload on the next frame.
        SetDataProvider(mDataProviders);
    }

    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }
        
    // 在使用前统一设置一次所有的item render  
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        // Runs once; later calls keep the first callbacks and pool.
        if (mHasInited)
            return;
        mRectTransformContainer = transform as RectTransform;

        Rect transformRect = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(transformRect.width, transformRect.height);
        mScrollRect = transform.parent.GetComponent<ScrollRect>();

        // Enough rows to cover the mask plus one partial row. Example: mask 600 high, CellSize.y
        // 100, SpacingSize.y 20 → block 120 → ceil(5)+1 = 6 rows; with 2 columns that is 12
        // renderers.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        _UpdateDynmicRects(mRendererCount);

        mList_items = new List<CrowOnlineMemberItem>();
        // Two extra spares beyond mRendererCount (14 in the example), so GetNullDynmicItem still
        // finds a free item while rows cross the mask edges.
        for (int count = mRendererCount + 2, i = 0; i < count; i++)
        {
            GameObject go = Instantiate(RenderGO);
            go.transform.SetParent(this.transform);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = this.gameObject.layer;

            var com = go.GetComponent<CrowOnlineMemberItem>();

            go.name = "Cell" + i;

            if (com == null)
            {
                throw new Exception("Render must extend DynamicInfinityItem");
            }

            mList_items.Add(com);
            // The placeholder rects cover only the first mRendererCount indices, so the two spares
            // start unbound.
            if (mDict_dRect.ContainsKey(i))
            {
                mList_items[i].SetDRect(mDict_dRect[i]);
            }
            else
            {
                mList_items[i].SetDRect(null);
            }

            // 回调函数赋值 
            mList_items[i].OnSelectHandler = OnSelect;
            mList_items[i].OnUpdateDataHandler = OnUpdate;

            go.SetActive(false);

            _UpdateChildTransformPos(go, i);
        }

        _SetListRenderSize(mRendererCount);
        this.mHasInited = true;
    }

    //设置实现的容器大小
    private void _SetListRenderSize(int count)
    {
        // Height is whole rows times block height. Example: 25 items, 2 columns, block 120 →
        // ceil(12.5) = 13 rows → 1560; width is left unchanged.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x,Mathf.CeilToInt(count * 1.0f / ColumnCount) * GetBlockSizeY());
        mRectMask = new Rect(0f, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is enabled only when the content is taller than the viewport.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    //计算Render的位置使其排列
    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Example: index 5 with 2 columns → row 2, column 1 → position (blockX, −240). Resetting
        // anchoredPosition3D first zeroes z.
        int rowIndex = index / ColumnCount;
        int columnIndex = index % ColumnCount;
        Vector2 position = new Vector2();
        position.x = (columnIndex) * GetBlockSizeX();
        position.y = -(rowIndex) * GetBlockSizeY();
        (child.transform as RectTransform).anchoredPosition3D = Vector3.zero;
        (child.transform as RectTransform).anchoredPosition = position;
    }


    protected float GetBlockSizeY()    // 获取Grid大小
    {
        return CellSize.y + SpacingSize.y;
    }

    protected float GetBlockSizeX()    // 获取Grid大小
    {
        return CellSize.x + SpacingSize.x;
    }

    /// <summary>
    /// Rebuilds both collections from scratch, with one rect per index at the same slot
    /// _UpdateChildTransformPos uses. The rect size is CellSize alone, so spacing gaps are not
    /// counted as overlap.
    /// </summary>
    private void _UpdateDynmicRects(int count)
    {
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int rowIndex = i / ColumnCount;
            int columnIndex = i % ColumnCount;
            DynamicRect r = new DynamicRect(columnIndex * GetBlockSizeX(), -rowIndex * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = r;
            listRect.Add(r);
        }
    }

    /// <summary>
    /// 设置初始值没有动画 scroll置顶部
    /// </summary>
    /// <param name="datas"></param>
    public void InitFirstDataProvider(IList datas,bool resetPos)
    {
        if (resetPos)
        {
            lastRect = null;
            transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        }
        
        // A no-op after the first call, so on first use the pool gets null callbacks.
        InitRendererList(null, null);
        SetDataProvider(datas);
        // lastRect is set only by ReqPageData and cleared here once used (or by resetPos), so
        // this scroll-back runs only once after a page request.
        if(lastRect!= null)
        {
            Vector2 localPosition = mRectTransformContainer.anchoredPosition;
            // Rect y is −row×blockY, so this is the depth of that row's bottom edge. Example: row
            // 12, block 120, height 100 → |−1440−100| = 1540; with a 600 mask the target scroll is
            // 940, which puts the row at the viewport bottom.
            int y = Mathf.Abs((int)(lastRect.mRect.y - lastRect.mRect.height));
            lastRect = null;
            if(y>= mMaskSize.y)
            {
                Vector2 v2Pos = new Vector2(localPosition.x, y- mMaskSize.y);
                Debug.Log("lastRect >>>>>>>"+ v2Pos);
                // Halts inertial scrolling so it does not fight the tween.
                mScrollRect.StopMovement();
                StartMoveToPos(localPosition, v2Pos, 1.0f);
            }   
        }        
    }

    /// <summary>
    /// Needs InitRendererList first, because _SetListRenderSize uses the container and ScrollRect.
    /// A null list throws on Count. Unbinding every item forces UpdateRender to reassign data to
    /// all visible slots on the next frame.
    /// </summary>
    public void SetDataProvider(IList datas)
    {
        this._UpdateDynmicRects(datas.Count);
        this._SetListRenderSize(datas.Count);
        mDataProviders = datas;
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            for (int count = mList_items.Count, i = 0; i < count; i++)
            {
                var item = mList_items[i];

                item.SetDRect(null);
            }
        }
    }

    /// <summary>  
    /// 获取当前使用的dataProvider  
    /// </summary>  
    /// <returns></returns>  
    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>  
    /// 刷新当前显示的数据 ，适用于数据总体变化的时候  
    /// </summary>  
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        // Same rebuild as SetDataProvider, but keeps the stored collection; throws if none was
        // ever set.
        if (mDataProviders == null)
        {
            throw new Exception("dataProviders 为空！请先使用SetDataProvider ");
        }
        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);

        ClearAllListRenderDr();

    }  

    //切换指定项目  
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // IndexOf gives −1 for a missing target, which the range check then rejects.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    //切换指定行列数目  
    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }

        // Clamps so the target is not scrolled too far down. Example: 30 items, mRendererCount 12,
        // index 25 → 20. With 2 columns that is row 10 → y 1200. Max(0) covers lists shorter than
        // the pool.
        index = Math.Min(index, mDataProviders.Count - mRendererCount + 2);    // 至少还有 2 排
        index = Math.Max(0, index);

        Vector2 localPosition = mRectTransformContainer.anchoredPosition;
        int row = index / ColumnCount;
        Vector2 v2Pos = new Vector2(localPosition.x, row * GetBlockSizeY());
        StartMoveToPos(localPosition, v2Pos, delay);
    }

    /// <summary>
    /// 移动到位置
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="v2Pos"></param>
    /// <param name="delay"></param>
    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay) 
    {
        if (m_Coroutine != null)
        {
          StopCoroutine(m_Coroutine);
          m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos,delay));
    }
    /// <summary>
    /// Waits for the end of each frame, accumulates deltaTime and lerps the container position.
    /// Once elapsed time reaches delay, it snaps to the target and clears the handle; a delay of 0
    /// snaps on the first frame. The position is not clamped to the content bounds.
    /// </summary>
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        var isMoving = true;
        var f = 0.0f;
        Vector2 current;
        while (isMoving)
        {
            yield return new WaitForEndOfFrame();
            {
                f += Time.deltaTime;
                if (f >= delay)
                {
                    current = v2Pos;
                    isMoving = false;
                    StopCoroutine(m_Coroutine);
                    m_Coroutine = null;
                }
                else
                {
                    current = Vector2.Lerp(pos, v2Pos, f / delay);
                }
                mRectTransformContainer.anchoredPosition = current;
            }
        }  
    }

    protected void UpdateRender()
    {
        // Example: mask 600 and scroll 300 → mask y = −900, spanning −900..−300, which is the
        // content from 300 to 900 below the top.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();
        for (int count = listRect.Count, i = 0; i < count; i++)
        {
            if (listRect[i].Overlaps(mRectMask))
            {
                // Rect indices are unique by construction, so Add does not collide.
                inOverlaps.Add(listRect[i].Index, listRect[i]);
            }
        }

        // Frees items whose rect left the view, before binding new rects, so they can be reused.
        for (int i = 0, count = mList_items.Count; i < count; i++)
        {
            tempSubItem = mList_items[i];
            if (tempSubItem.GetDRect() != null && !inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
            {
                tempSubItem.SetDRect(null);
            }
        }

        // Binds a free item only to visible rects that have none, then moves it to the slot. Data
        // is set only when the index exists in the provider; the placeholder rects built before
        // any data is set get no data.
        foreach (DynamicRect r in inOverlaps.Values)
        {
            if (GetDynmicItem(r) == null)
            {
                // Throws if no unbound item remains; the pool size from InitRendererList is meant
                // to exceed the visible rect count.
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(r);

                _UpdateChildTransformPos(freeItem.gameObject, r.Index);

                if (mDataProviders != null)
                    if (r.Index < mDataProviders.Count)
                    {
                        freeItem.SetData(mDataProviders[r.Index]);
                    }
            }
        }
    }

    /// <summary>
    /// Returns the first unbound item in pool order.
    /// </summary>
    public CrowOnlineMemberItem GetNullDynmicItem()
    {
        for (int count = mList_items.Count, i = 0; i < count; i++)
        {
            CrowOnlineMemberItem item = mList_items[i];
            if (item.GetDRect() == null)
            {
                return item;
            }
        }
        throw new System.Exception("Error");
    }

    /// <summary>
    /// Linear search by rect index; returns null when no item shows that rect.
    /// </summary>
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        for (int count = mList_items.Count, i = 0; i < count; i++)
        {
            DynamicInfinityItem item = mList_items[i];
            if (item.GetDRect() == null)
                continue;

            if (rect.Index == item.GetDRect().Index)
            {
                return item;
            }
        }
        return null;
    }

    // 更新Render
    private void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }
        // Runs every frame, even before init; mDict_dRect is null until rects are built, and that
        // check stops it.
        ReqPageData();
    }

    /// <summary>
    /// 翻页;
    /// </summary>
    public void ReqPageData() 
    {
        // Fires on left mouse/touch release. It requires the list to be dragged past its bottom by
        // at least 10% of the mask height. Example: mask 600, content 1560 → offset.y ≥ 1020.
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 offset = transform.GetComponent<RectTransform>().anchoredPosition3D;
            float len = mMaskSize.y * 0.1f;
            float height = transform.GetComponent<RectTransform>().sizeDelta.y;//scroll高度;
            if (mDict_dRect != null && offset.y + mMaskSize.y - height >= len)
            {
                if (mDict_dRect.Count > 0)
                {
                    // mDict_dRect holds one rect per data entry, so this is the last loaded row.
                    int index = mDict_dRect.Count - 1;
                    lastRect = mDict_dRect[index];
                }
                EventMgr.Instance.QueueEvent(EventConst.GrowOnline_NextPage);
            }
        }
    }
}
