using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using R_Tools;

/// <summary>
/// Virtual vertical grid that keeps only a small pool of SubChatItem renderers. Each data index
/// gets a DynamicRect in content space, and every frame the pool is rebound to whichever rects
/// overlap the visible mask.
/// </summary>
public class ChatMemberInfinityList : MonoBehaviour
{

    public Vector2 CellSize;
    public Vector2 SpacingSize;
    public int ColumnCount;
    public GameObject RenderGO;
    protected int mRendererCount;
    private Vector2 mMaskSize;
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    protected List<SubChatItem> mList_items;                 //保存Rneder items
    private Dictionary<int, DynamicRect> mDict_dRect; //保存Render和DynamicRect关系
    private List<DynamicRect> listRect; //保存Render和DynamicRect关系
    protected IList mDataProviders;
    protected bool mHasInited = false;

    /// <summary>
    /// Static handle to the component. It is assigned in Awake, so the last instance to wake
    /// replaces any earlier one.
    /// </summary>
    public static ChatMemberInfinityList Instance;
    /// <summary>
    /// Starting anchored position of the container, captured in Awake. InitFirstDataProvider
    /// restores it so a new list starts at its top.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;
    private void Awake()
    {
        transLoc = transform.GetComponent<RectTransform>().anchoredPosition3D;
        Instance = this;
    }

    /// <summary>
    /// Finds the visible renderer bound to the same chatUserId, then replaces its data and redraws
    /// it. If that user is scrolled out of view, nothing changes here; the data list itself is
    /// never touched by this method.
    /// </summary>
    public void UPdateOneDataProvider(ChatRecordUserData chatRecord)
    {
        int mListCount = mList_items.Count;
        for (int i = 0; i < mListCount; i++)
        {
            if (mList_items[i].gameObject.activeSelf && mList_items[i].GetData() != null)
            {
                ChatRecordUserData record = (ChatRecordUserData) mList_items[i].GetData();
                if (record.chatUserId == chatRecord.chatUserId)
                {
                    mList_items[i].SetData(chatRecord);
                    mList_items[i].RefreshContent();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the layout from the list it already holds. The record must already have been added
    /// to mDataProviders by the caller; here it is only logged.
    /// </summary>
    public void AddOneDataProvider(ChatRecordUserData data)
    {
        SetDataProvider(mDataProviders);
        Debuger.LogError("AddOneDataProvider >>>"+ data.content);

    }
    public void RefreshDataProviders()
    {
        SetDataProvider(mDataProviders);
    }
    /// <summary>
    /// 初始化显示列表
    /// </summary>
    /// <param name="OnSelect">选择回调</param>
    /// <param name="OnUpdate">更新回调</param>
    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        if (mHasInited) return;
        mRectTransformContainer = transform as RectTransform;
        // The parent must carry both a RectTransform and a ScrollRect; its rect size becomes the
        // visible mask.
        Rect maskRect = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(maskRect.width, maskRect.height);
        mScrollRect = transform.parent.GetComponent<ScrollRect>();
        // One extra row covers a partly shown row at each edge. Example: mask height 500, block
        // height 110, 2 columns: ceil(500/110)=5, plus 1 gives 6 rows, so 12 renderers.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        // Gives the first mRendererCount pool items a rect before any data exists; SetDataProvider
        // replaces these rects later.
        _UpdateDynmicRects(mRendererCount);
        mList_items = new List<SubChatItem>();
        // Two renderers beyond mRendererCount are created. Their indices have no key in
        // mDict_dRect, so they start free.
        for (int i = 0, imax = mRendererCount + 2; i < imax; i++)
        {
            GameObject oneChildGo = GameObject.Instantiate(RenderGO);
            //子节点的父节点 也就是该节点
            oneChildGo.transform.SetParent(transform);
            //比例修正为原始比例为(1,1,1)
            oneChildGo.transform.localRotation = Quaternion.identity;
            oneChildGo.transform.localScale = Vector3.one;
            oneChildGo.layer = gameObject.layer;

            SubChatItem subChatItem = oneChildGo.GetComponent<SubChatItem>();
            oneChildGo.name = "Cell" + i;
            if (subChatItem == null)
            {
                throw new Exception("Render must extend DynamicInfinityItem");
            }
            mList_items.Add(subChatItem);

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
            oneChildGo.SetActive(false);
            _UpdateChildTransformPos(oneChildGo, i);
        }
       
       


        _SetListRenderSize(mRendererCount);

        mHasInited = true;
    }


    private void _SetListRenderSize(int count)
    {
        // Content height is the row count times the block height. Example: 7 items, 2 columns,
        // block 110 gives ceil(3.5)=4 rows, so 440.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1f / ColumnCount) * GetBlockSizeY());
        // Cells are laid out downward at negative y, so the mask rect starts at -maskHeight while
        // the content is unscrolled.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        //如果RenderContainer的高度小于View的窗体的高度则不可以拖动
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Example with 2 columns: index 5 gives row 2, col 1, so the position is (blockX,
        // -2*blockY).
        int row = index / ColumnCount;
        int col = index % ColumnCount;
        Vector2 initPos = new Vector2();
        initPos.x = col * GetBlockSizeX();
        initPos.y = -row * GetBlockSizeY();

        ((RectTransform)child.transform).anchoredPosition3D = Vector3.zero;
        ((RectTransform)child.transform).anchoredPosition = initPos;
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
        // Uses the same grid layout as _UpdateChildTransformPos. The dictionary and the list hold
        // the same DynamicRect objects: the list is scanned for overlaps, and the dictionary
        // serves lookup by index during init.
        mDict_dRect = new Dictionary<int, DynamicRect>();
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int row = i / ColumnCount;
            int col = i % ColumnCount;
            DynamicRect dr = new DynamicRect(col * GetBlockSizeX(), -row * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = dr;
            listRect.Add(dr);
        }
    }

    public void InitFirstDataProvider(IList datas)
    {
        // Order matters: reset the scroll position, build the pool (skipped after the first call),
        // then bind the data. The select and update handlers are left null.
        transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        InitRendererList(null, null);
        SetDataProvider(datas);
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="datas">列表数据</param>
    public void SetDataProvider(IList datas)
    {
        // A null list throws here. Otherwise every item gets a rect and the content is resized.
        // Then every renderer is released, so the next UpdateRender rebinds the visible rects and
        // calls SetData with current values.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            for (int i = 0, imax = mList_items.Count; i < imax; i++)
            {
                var tempItem = mList_items[i];
                tempItem.SetDRect(null);
            }
        }
    }

    public IList GetDataProvider()
    {
        return mDataProviders;
    }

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

    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // IndexOf returns -1 for an object not in the list, which the index check below rejects.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > (mDataProviders.Count - 1))
        {
            throw new Exception("Locate Index Error " + index);
        }
        // Clamps the index so the scroll does not run past the end. Example: 20 items and 12
        // renderers cap the index at 10. The tween length is fixed at 0.1 seconds.
        index = System.Math.Min(index, mDataProviders.Count - mRendererCount + 2);
        index = System.Math.Max(0, index);
        Vector2 pos = mRectTransformContainer.anchoredPosition;
        int curRow = index / ColumnCount;
        // Positive container y scrolls the content upward, revealing lower rows. Only the row of
        // the target matters, and x is kept as it is.
        Vector2 v2Pos = new Vector2(pos.x, curRow * GetBlockSizeY());
        StartMoveToPos(pos, v2Pos, 0.1f);
    }

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Stops a running tween first so two coroutines never write the position at the same time.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool isMoving = true;
        float time = 0;
        Vector2 tempPos;
        while (isMoving)
        {
            // Advances once per frame by deltaTime and interpolates with time/delay. Once the
            // elapsed time reaches delay, it snaps to the target and clears m_Coroutine.
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            if (time >= delay)
            {
                tempPos = v2Pos;
                isMoving = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                tempPos = Vector2.Lerp(pos, v2Pos, time / delay);
            }
            mRectTransformContainer.anchoredPosition = tempPos;
        }
    }
    protected Coroutine m_Coroutine;
    
    protected void UpdateRender()
    {
        // Moves the mask with the scroll offset. Example: offset 220 and mask 500 give y=-720, so
        // the mask covers content y from -720 to -220.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();
        int rectCount = listRect.Count;
        for (int i = 0; i < rectCount; i++)
        {
            // Collects every visible rect keyed by its data index.
            if (listRect[i].Overlaps(mRectMask))
            {
                inOverlaps.Add(listRect[i].Index,listRect[i]);
            }
        }

        //移除不在范围的物体
        int inOverlapsCount = mList_items.Count;
        for (int i = 0; i < inOverlapsCount; i++)
        {
            tempSubItem = mList_items[i];
            // Frees renderers whose rect has scrolled out of the mask so they can be reused below.
            if (tempSubItem.GetDRect() != null && !inOverlaps.ContainsKey(tempSubItem.GetDRect().Index))
            {
                tempSubItem.SetDRect(null);
            }
        }

        foreach (var it in inOverlaps.Values)
        {
            // A visible rect with no renderer takes a free one, which is moved to its grid slot
            // and given its data. GetNullDynmicItem throws if every renderer is still bound.
            if (GetDynmicItem(it) == null)
            {
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(it);
                _UpdateChildTransformPos(freeItem.gameObject, it.Index);
                // The data is set only when the index exists in the current list.
                if (mDataProviders != null && it.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[it.Index]);
                }
            }
        }
    }

    /// <summary>
    /// Reused buffer of visible rects keyed by index; it is cleared at the start of each
    /// UpdateRender.
    /// </summary>
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();

    /// <summary>
    /// Scratch references reused by UpdateRender.
    /// </summary>
    SubChatItem tempSubItem;
    SubChatItem freeItem;

    /// <summary>
    /// Returns the first renderer with no rect, meaning it is unbound and free.
    /// </summary>
    public SubChatItem GetNullDynmicItem()
    {
        int mListCount = mList_items.Count;
        for (int i = 0; i < mListCount; i++)
        {
            SubChatItem item = mList_items[i];
            if (item.GetDRect() == null)
            {
                return item;
            }
        }

        throw new Exception("Error");
    }

    /// <summary>
    /// Linear search for the renderer already bound to this rect's index. It runs once per visible
    /// rect on each frame.
    /// </summary>
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int mListCount = mList_items.Count;
        for (int i = 0; i < mListCount; i++)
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

    void Update()
    {
        // Rebinding starts only after InitRendererList has built the pool and rects.
        if (mHasInited)
        {
            UpdateRender();
        }
    }
}
