/*
 * Shows a vertically scrolling grid that reuses a small fixed pool of item objects instead of
 * creating one per data entry. InitRendererList must run first: it reads the mask and ScrollRect
 * from the parents, builds the pool and sets mHasInited. SetDataProvider then builds one
 * DynamicRect per data entry, sizes the container and unbinds every item. Each frame, Update finds
 * the rects that overlap the visible mask. It then frees items whose rect scrolled away, and binds
 * free items to newly visible rects, placing them and handing them their data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using R_Tools;
using UnityEngine;
using UnityEngine.UI;

public class CheckMbInfinityList : MonoBehaviour {

    public Vector2 CellSize;
    public Vector2 SpacingSize;
    public int ColumnCount;
    public GameObject RenderGO;
    /// <summary>
    /// Pool size before the two spares: ColumnCount times the number of rows that fit in the mask
    /// plus one.
    /// </summary>
    protected int mRendererCount;
    private Vector2 mMaskSize;
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    protected List<CrowCheckMbItem> mList_items;
    /// <summary>
    /// The same DynamicRect objects as listRect, keyed by cell index; only read while the pool is
    /// being built.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;

    private List<DynamicRect> listRect;

    protected IList mDataProviders;

    protected bool mHasInited = false;

    public static CheckMbInfinityList Instance;

    /// <summary>
    /// Container position captured in Awake and restored by InitFirstDataProvider, so a new list
    /// starts at the top.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;

    void Awake()
    {
        transLoc = GetComponent<RectTransform>().anchoredPosition3D;
        // A static reference; whichever instance ran Awake last is the one it holds.
        Instance = this;
    }

    /// <summary>
    /// 刷新一行数据，聊天室修改用
    /// </summary>
    /// <param name="chatRecord"></param>
    public void UPdateOneDataProvider(ChatRecordUserData chatRecord) 
    {
        // Only an active item currently showing data is checked; the first one with a matching
        // chatUserId is refreshed. mDataProviders itself is not written here.
        int len = mList_items.Count;
        for (int i = 0; i < len; i++)
        {
            if (mList_items[i].gameObject.activeSelf && mList_items[i].GetData() != null)
            {
                // The cast throws InvalidCastException if the list holds anything other than
                // ChatRecordUserData.
                ChatRecordUserData data = (ChatRecordUserData)mList_items[i].GetData();
                if (data.chatUserId == chatRecord.chatUserId)
                {
                    mList_items[i].SetData(chatRecord);
                    mList_items[i].RefreshContent();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 添加聊天室临时发言
    /// </summary>
    /// <param name="data"></param>
    public void AddOneDataProvider(ChatRecordUserData data) 
    {
        // Rebuilds layout from the current mDataProviders, so its size follows whatever count the
        // list has now; the argument is only logged.
        SetDataProvider(mDataProviders);

        Debuger.LogError("AddOneDataProvider >>>" + data.content);
    }
    public void RefreshDataProviders() 
    {
        SetDataProvider(mDataProviders);
    }

    public virtual void InitRendererList(DynamicInfinityItem.OnSelect OnSelect, DynamicInfinityItem.OnUpdateData OnUpdate)
    {
        if (mHasInited)
        {
            return;
        }
        mRectTransformContainer = this.transform as RectTransform;
        Rect maskRect = this.transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(maskRect.width, maskRect.height);
        mScrollRect = this.transform.parent.parent.GetComponent<ScrollRect>();
        // Example: mask height 300 and block height 60 give ceil(5)+1 = 6 rows; with 2 columns
        // that is 12, and the pool below holds 14.
        mRendererCount = ColumnCount * (Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1);
        // Rects exist here only for the first mRendererCount indices, so the two spare items start
        // with no rect.
        _UpdateDynmicRects(mRendererCount);
        mList_items = new List<CrowCheckMbItem>();
        int count = mRendererCount + 2;
        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(RenderGO);
            go.transform.SetParent(this.transform);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = this.gameObject.layer;
            CrowCheckMbItem render = go.GetComponent<CrowCheckMbItem>();
            go.name = "Cell" + i;
            if (render == null)
            {
                // Thrown when the prefab has no CrowCheckMbItem component.
                throw new Exception("Render must extend DynamicInfinityItem");
            }
            mList_items.Add(render);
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
            go.SetActive(false);
            // The item is hidden here; it is only placed at its initial grid slot.
            _UpdateChildTransformPos(go, i);
        }
        _SetListRenderSize(mRendererCount);
        mHasInited = true;
    }
    private void _SetListRenderSize(int count)
    {
        // Height is the whole number of rows times block height. For example, 5 entries in 2
        // columns give 3 rows, or 180 at block height 60.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x, Mathf.CeilToInt(count * 1.0f / ColumnCount) * GetBlockSizeY());
        // Mask in container-local space, where rows run downward into negative y; its y is moved
        // every frame in UpdateRender.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        // Vertical scrolling is turned off when every row already fits inside the mask.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    /// <summary>
    /// 设置Item对应的坐标及大小
    /// </summary>
    /// <param name="child"></param>
    /// <param name="index"></param>
    private void _UpdateChildTransformPos(GameObject child, int index)
    {
        // Example: with 2 columns and CellSize (100,50) plus spacing (10,10), index 5 is row 2,
        // column 1, placed at (110, -120).
        int row = index / ColumnCount;
        int column = index % ColumnCount;
        Vector2 pos = new Vector2();
        pos.x = column * GetBlockSizeX();
        pos.y = -row * GetBlockSizeY();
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
        listRect = new List<DynamicRect>();
        for (int i = 0; i < count; i++)
        {
            int row = i / ColumnCount;
            int column = i % ColumnCount;
            DynamicRect rect = new DynamicRect(column * GetBlockSizeX(), -row * GetBlockSizeY(), CellSize.x, CellSize.y, i);
            mDict_dRect[i] = rect;
            listRect.Add(rect);
        }
    }
    /// <summary>
    /// 用来给没有配RenderView的组件进行RendererList设置使用的接口
    /// 因为现在的RenderView一般配置在ScrolView的预制里面
    /// 故暂时不考虑做配置加载
    /// </summary>
    /// <param name="datas"></param>
    public void InitFirstDataProvider(IList datas)
    {
        // Resets the scroll to where it was in Awake before the new data is laid out.
        GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        InitRendererList(null, null);
        SetDataProvider(datas);
    }
    /// <summary>
    /// 设置渲染的数据和渲染数量
    /// </summary>
    /// <param name="datas"></param>
    public void SetDataProvider(IList datas)
    {
        // Needs InitRendererList to have run, because _SetListRenderSize uses the container and
        // ScrollRect it stores.
        _UpdateDynmicRects(datas.Count);
        _SetListRenderSize(datas.Count);
        mDataProviders = datas;
        // Unbinding every item makes the next UpdateRender rebind all visible rects with data from
        // the new list.
        ClearAllListRenderDr();
    }

    private void ClearAllListRenderDr()
    {
        if (mList_items != null)
        {
            for (int i = 0, imax = mList_items.Count; i < imax; ++i)
            {
                var item = mList_items[i];
                item.SetDRect(null);
            }
        }
    }
    /// <summary>
    /// 获得当前的数据源
    /// </summary>
    /// <returns></returns>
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
        // Same as SetDataProvider but keeps the current list, for when its contents or count
        // changed in place.
        _UpdateDynmicRects(mDataProviders.Count);
        _SetListRenderSize(mDataProviders.Count);
        ClearAllListRenderDr();
    }
    /// <summary>
    /// 定位渲染项到目标值之上
    /// </summary>
    /// <param name="target"></param>
    /// <param name="delay">是否用缓动的速度，0为直接定过去</param>
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }
    /// <summary>
    /// 定位渲染项到目标下标之上
    /// </summary>
    /// <param name="index"></param>
    /// <param name="delay">是否用缓动的速度，0为直接定过去</param>
    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {
        // The bounds check uses the original index, before the clamp below narrows it.
        if (index < 0 || index > mDataProviders.Count - 1)
        {
            throw new Exception("Locate Index Error " + index);
        }
        // Example: with 20 entries and mRendererCount 12, index 15 becomes min(15, 10) = 10, which
        // is row 5 and y 300 at block height 60.
        index = Math.Min(index, mDataProviders.Count - mRendererCount + 2);
        index = Math.Max(0, index);
        Vector2 v2 = mRectTransformContainer.anchoredPosition;
        int row = index / ColumnCount;
        // Positive container y scrolls the content up, so row times block height brings that row
        // to the top of the mask.
        Vector2 v2Pos = new Vector2(v2.x, row * GetBlockSizeY());
        StartMoveToPos(v2, v2Pos, delay);
    }

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Any running tween is stopped first so two coroutines never write anchoredPosition in the
        // same frame.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    protected Coroutine m_Coroutine = null;

    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool isWaitFrame = true;
        float time = 0;

        while (isWaitFrame)
        {
            // Waits a frame per step. With delay 0, the first step already satisfies time >= delay
            // and jumps straight to the target.
            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;

            Vector2 v2 = Vector2.zero;

            if (time >= delay)
            {
                v2 = v2Pos;
                isWaitFrame = false;
                // Clears the handle, so a later StartMoveToPos does not try to stop a finished
                // coroutine.
                this.StopCoroutine(this.m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                // time/delay stays below 1 in this branch, so the lerp never overshoots the
                // target.
                v2 = Vector2.Lerp(pos, v2Pos, time / delay);
            }

            mRectTransformContainer.anchoredPosition = v2;
        }
    }

    /// <summary>
    /// 更新渲染
    /// </summary>
    protected void UpdateRender()
    {
        // Shifts the mask by the scroll offset. Scrolled up by 120 with mask height 300, it covers
        // y from -420 to -120 in content space.
        mRectMask.y = -mMaskSize.y - mRectTransformContainer.anchoredPosition.y;
        inOverlaps.Clear();
        for (int i = 0, imax = listRect.Count; i < imax; i++)
        {
            var rect = listRect[i];
            if ((rect.Overlaps(mRectMask)))
            {
                // Keys are unique because _UpdateDynmicRects gives each rect a distinct index, so
                // Add cannot hit a duplicate.
                inOverlaps.Add(rect.Index, rect);
            }
        }

        // First, items whose rect has left the visible set are released, so they are free to be
        // reused below.
        for (int i = 0, imax = mList_items.Count; i < imax; ++i)
        {
            tempSubItem = mList_items[i];
            if (tempSubItem.GetDRect() != null)
            {
                if (!(inOverlaps.ContainsKey(tempSubItem.GetDRect().Index)))
                {
                    tempSubItem.SetDRect(null);
                }
            }
        }
        // Then each visible rect that no item shows takes a free item; rects already bound keep
        // their item and data untouched.
        foreach (DynamicRect dRect in inOverlaps.Values)
        {
            if (GetDynmicItem(dRect) == null)
            {
                freeItem = GetNullDynmicItem();
                freeItem.SetDRect(dRect);
                _UpdateChildTransformPos(freeItem.gameObject, dRect.Index);
                // The data is only set when the index lies within the current list.
                if (mDataProviders != null && dRect.Index < mDataProviders.Count)
                {
                    freeItem.SetData(mDataProviders[dRect.Index]);
                }
            }
        }
    }

    /// <summary>
    /// 获取空的dynamic Item
    /// </summary>
    /// <returns></returns>
    public DynamicInfinityItem GetNullDynmicItem()
    {
        int jmax = mList_items.Count;
        for (int j = 0; j < jmax; ++j)
        {
            var item = mList_items[j];
            if (item.GetDRect() == null)
            {
                return item;
            }
        }
        // Reached when every pooled item is bound to a rect.
        throw new Exception("Error");
    }

    private DynamicInfinityItem GetDynmicItem(DynamicRect rect)
    {
        int jmax = mList_items.Count;
        for (int j = 0; j < jmax; ++j)
        {
            var item = mList_items[j];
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

    /// <summary>
    /// Scratch fields reused by UpdateRender on each frame.
    /// </summary>
    private DynamicInfinityItem tempSubItem;
    private DynamicInfinityItem freeItem;
    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();

    private void Update()
    {
        // Nothing runs until InitRendererList has built the pool and rects.
        if (mHasInited)
        {
            UpdateRender();
        }
    }

}
