/*
 * Shows a vertically scrolling grid of friend rows, with the two fixed entries first. It keeps
 * only a small, reused set of AddrBookMbCell objects. SetDataProvider puts two placeholder records
 * ahead of the data and builds one DynamicRect per record, giving the slot where that index sits.
 * Every frame after InitRendererList, UpdateRender finds the rects that overlap the visible mask.
 * It frees cells whose rect has scrolled out of view, then gives free cells to newly visible
 * rects, placing each cell and passing it the record at that index.
 */
using R_Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddrBookInfinityList : MonoBehaviour
{
    public Vector2 CellSize;
    public Vector2 SpacingSize;
    public int ColumnCount;
    public GameObject RenderGO;
    /// <summary>
    /// Static, so every instance shares it, and it is added once below slots 0 and 1, the two
    /// placeholder rows.
    /// </summary>
    public static int chaYSpace = 20; // 高一点 

    private Vector2 mMaskSize = Vector2.zero;
    protected int mRendererCount;
    private Rect mRectMask;

    protected ScrollRect mScrollRect;    
    protected RectTransform mRectTransformContainer;
    protected List<AddrBookMbCell> mList_items;
    /// <summary>
    /// Keyed by data index. It holds exactly one entry for each index from 0 to the count passed to
    /// _UpdateDynmicRects.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;

    protected IList mDataProviders;
    protected bool mHasInited;

    /// <summary>
    /// Each Awake overwrites this field, so it holds the instance that woke most recently.
    /// </summary>
    public static AddrBookInfinityList Instance;
    private Vector3 transLoc = Vector3.zero;

    private void Awake()
    {
        // Kept so InitFirstDataProvider can put the container back at its starting scroll
        // position.
        transLoc = this.transform.GetComponent<RectTransform>().anchoredPosition3D;

        Instance = this;
    }

    private void Start()
    {
        InitRendererList();

        // The list is built before data is set, because SetDataProvider resizes
        // mRectTransformContainer, and InitRendererList assigns that field.
        var datas = FriendDataMode.GetInstance().friendList;

        SetDataProvider(datas);
    }
    public void InitFirstDataProvider(IList datas)
    {
        this.transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        
        InitRendererList();

        SetDataProvider(datas);
    }

    public List<AddrBookMbCell> GetListItems()
    {
        return this.mList_items;
    }

    #region Init List Scroll

    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect = null, DynamicInfinityItem.OnUpdateData OnUpdate = null)
    {
        mRectTransformContainer = transform as RectTransform;
        var rect = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(rect.width, rect.height);
        Debuger.Log(">>>mMaskSize.x:" + mMaskSize.x + ",mMaskSize.y" + mMaskSize.y);
        mScrollRect = transform.parent.GetComponent<ScrollRect>();

        // Sets enough renderers for one more row than fits in the mask. Example: a 600-high mask,
        // a 120 block and 1 column give ceil(5) + 1 = 6.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);

        _UpdateDynmicRects(mRendererCount);

        mList_items = new List<AddrBookMbCell>();
        
        // Two more than mRendererCount are asked for, as spare cells when rows are only partly
        // visible.
        int rCount = mRendererCount + 2;
        CommonTool.HideAllUIGridChild(this.gameObject);
        List<GameObject> mList_Go = CommonTool.GetUIGridChildList(this.gameObject, RenderGO, "RenderGO", rCount);
        for (int i = 0;i < mList_Go.Count;i++)
        {
            var go = mList_Go[i];
            go.transform.SetParent(transform);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = this.gameObject.layer;
            var item = go.GetComponent<AddrBookMbCell>();
            go.name = "Cell" + i;
            if (item == null)
            {
                // Thrown when the prefab has no AddrBookMbCell component.
                throw new Exception("Render must extend DynamicInfinityItem");
            }
            mList_items.Add(item);
            // At this point the dictionary covers only mRendererCount indices. Any extra pooled
            // cell gets null, which marks it free for GetNullDynmicItem.
            if (mDict_dRect.ContainsKey(i))
                mList_items[i].SetDRect(mDict_dRect[i]);
            else
                mList_items[i].SetDRect(null);
            mList_items[i].OnSelectHandler = OnSelect;
            mList_items[i].OnUpdateDataHandler = OnUpdate;
            // Cells start hidden. A cell only becomes visible through SetDRect and SetData during
            // UpdateRender.
            go.SetActive(false);
            _UpdateChildTransformPos(go, i);
        }

        _SetListRenderSize(mRendererCount);

        mHasInited = true;
    }

    private void _SetListRenderSize(int count)
    {
        // Height is rows times block height, plus chaYSpace once slots from 2 on are pushed down.
        // Example: 7 items in 2 columns is 4 rows, and 4 × 120 + 20 = 500.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1f / ColumnCount) * GetBlockSizeY() + (count > 2 ? chaYSpace : 0));

        // Starts as the visible area in container space: width by height, running down from y = 0.
        // UpdateRender shifts its y each frame.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);

        // Scrolling is turned off when all content fits inside the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;

    }

    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        int row = index / ColumnCount;
        int column = index % ColumnCount;
        Vector2 pos = new Vector2();
        pos.x = column * GetBlockSizeX();
        pos.y = -row * GetBlockSizeY();

        // Slots from 2 onward sit chaYSpace lower. Example: 2 columns, index 3 gives row 1, column
        // 1, so pos = (blockX, -blockY - 20).
        if (index >= 2)
        {
            pos.y = -row * GetBlockSizeY() - chaYSpace;
        }

        (child.transform as RectTransform).anchoredPosition3D = Vector3.zero;
        (child.transform as RectTransform).anchoredPosition = pos;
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
        for (int i = 0; i < count; i++)
        {
            int row = i / ColumnCount;
            int column = i % ColumnCount;

            DynamicRect rect = null;

            // Must match the offset in _UpdateChildTransformPos, so that a rect's overlap test and
            // its cell's drawn position agree.
            if (i >= 2)
            {
                rect = new DynamicRect(column * GetBlockSizeX(),
                    -row * GetBlockSizeY() - chaYSpace,
                    CellSize.x,
                    CellSize.y, i);
            }
            else
            {
                rect = new DynamicRect(column * GetBlockSizeX(),
                    -row * GetBlockSizeY(),
                    CellSize.x,
                    CellSize.y, i);
            }

            mDict_dRect[i] = rect;
        }
    }


    #endregion


    #region DataProvider

    public void SetDataProvider(IList datas)
    {
        // The two placeholder records have iUserID left at its default. AddrBookMbCell tells them
        // apart by index: 0 and 1.
        FriendInfoData fi1 = new FriendInfoData();
        fi1.index = 0;

        FriendInfoData fi2 = new FriendInfoData();
        fi2.index = 1;

        IList tmpList = new List<FriendInfoData>();
        tmpList.Add(fi1);
        tmpList.Add(fi2);

        for (int i=0;i<datas.Count;i++)
        {
            tmpList.Add(datas[i]);
        }


        // Rects and content height are sized from the combined list, so the data is shifted down
        // two slots.
        _UpdateDynmicRects(tmpList.Count);

        _SetListRenderSize(tmpList.Count);

        mDataProviders = tmpList;

        // Clearing every cell's rect frees them all, so the next UpdateRender rebinds the visible
        // cells to the new list.
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            int n = mList_items.Count;
            for (int i = 0; i < n; i++)
            {
                var renderer = mList_items[i];
                renderer.SetDRect(null);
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
        // Rebuilds the layout from the current list as it stands; no further placeholders are
        // added.
        _UpdateDynmicRects(mDataProviders.Count);

        _SetListRenderSize(mDataProviders.Count);

        ClearAllListRenderDr();
    }

    #endregion

    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        // A target that is not in the list gives IndexOf -1, which the bounds check then rejects
        // with an exception.
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }

        // Caps the target so the list does not scroll past its end. Example: 30 items and 6
        // renderers in one column gives at most 25. Short lists then clamp to 0.
        index = Math.Min(index, mDataProviders.Count - this.mRendererCount + ColumnCount);
        index = Math.Max(0, index);


        var tmpPos = mRectTransformContainer.anchoredPosition;

        var row = index / ColumnCount;

        // The target y is the row times the block height. Example: index 5 in 2 columns is row 2,
        // so y = 240 with a 120 block.
        Vector2 plusPos = new Vector2(tmpPos.x, row * GetBlockSizeY());

        StartMoveToPos(tmpPos, plusPos, delay);

    }

    protected Coroutine m_Coroutine;

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Stops any tween still running first, so two coroutines never drive anchoredPosition at
        // once.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = this.StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }


    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool flag = true;

        float time = 0;
        Vector2 endPos = Vector2.zero;

        while (flag)
        {
            time += Time.deltaTime;
            // Once the elapsed time reaches delay, the exact target is used. Before that, progress
            // is time / delay: with delay 0.5, at 0.25 s the list is halfway.
            if (time >= delay)
            {
                endPos = v2Pos;

                flag = false;

                this.StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                endPos = Vector2.Lerp(pos, v2Pos, time / delay);
            }


            mRectTransformContainer.anchoredPosition = endPos;

            yield return new WaitForEndOfFrame();
        }
    }


    protected void UpdateRender()
    {
        // Moves the mask with the scroll offset. Example: a 600 mask scrolled to y = 240 gives
        // mask y = -840, spanning -840 to -240.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        Dictionary<int, DynamicRect> _tmpDict_needShow = new Dictionary<int, DynamicRect>();
        foreach (var rect in mDict_dRect.Values)
        {
            if (rect.Overlaps(mRectMask))
            {
                _tmpDict_needShow.Add(rect.Index, rect);
            }
        }

        int n = mList_items.Count;
        // Out-of-view cells are released before any assignment. Otherwise GetNullDynmicItem could
        // find no free cell and throw.
        for (int i = 0; i < n; i++)
        {
            var renderer = mList_items[i];
            if (renderer.GetDRect() != null && !_tmpDict_needShow.ContainsKey(renderer.GetDRect().Index))
                renderer.SetDRect(null);
        }

        foreach (var rect in _tmpDict_needShow.Values)
        {
            if (GetDynmicItem(rect) == null)
            {
                // Throws when every pooled cell is already bound to a rect.
                var item = GetNullDynmicItem();
                item.SetDRect(rect);

                _UpdateChildTransformPos(item.gameObject, rect.Index);
                // The index check covers the initial rects, which may run past the data length.
                // Rects beyond the data get a cell and a position but no data.
                if (mDataProviders != null && rect.Index < mDataProviders.Count)
                {
                    item.SetData(mDataProviders[rect.Index]);
                }
            }
        }
    }

    public AddrBookMbCell GetNullDynmicItem()
    {
        int n = mList_items.Count;
        for (int i = 0; i < n; i++)
        {
            var renderer = mList_items[i];
            if (renderer.GetDRect() == null)
            {
                return renderer;
            }
        }

        throw new Exception("Error");
    }
    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int n = mList_items.Count;
        for (int i = 0; i < n; i++)
        {
            var renderer = mList_items[i];
            if (renderer.GetDRect() == null)
                continue;
            if (rect.Index == renderer.GetDRect().Index)
            {
                return renderer;
            }
        }

        return null;
    }

    private void Update()
    {
        // Waits for InitRendererList, because UpdateRender reads mList_items and mDict_dRect,
        // which only that method creates.
        if (mHasInited)
        {
            UpdateRender();
        }
    }
}
