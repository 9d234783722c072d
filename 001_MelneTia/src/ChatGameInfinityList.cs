/*
 * Runs a recycled vertical chat list of red-packet messages: a small pool of ChatGameCell objects
 * moves over a per-message cache of DynamicRect rows, so only rows inside the viewport hold a
 * cell. Setup goes through InitFirstDataProvider, which calls InitRendererList to read the parent
 * mask and ScrollRect, build the pool and create an empty row cache. SetDataProvider then stacks
 * one rect per message downward from y = -20 and sizes the container. Each frame, Update calls
 * UpdateRender, which frees cells whose rows left the viewport and binds free cells to visible
 * rows that have none. AddOneDataProvider appends a row, while UpdateListSizeDelta and
 * DelayUpdateListSizeDelta rewrite a row's height and push later rows down. Several paths tween
 * the container to the bottom through one shared coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using R_Tools;
using System;
using DG.Tweening;


public class ChatGameInfinityList:  MonoBehaviour
{
    //红包的高度
    public Vector2 CellSize;
    //红包的左右边距
    public Vector2 SpacingSize;
    /// <summary>
    /// Template cloned by CommonTool.GetUIGridChildList to fill the cell pool; it must carry a
    /// ChatGameCell or InitRendererList throws.
    /// </summary>
    public GameObject RenderGO;
    /// <summary>
    /// Rows the viewport can show at the fixed block height, plus one; for an 800 high mask and a
    /// 200 block this is ceil(4) + 1 = 5.
    /// </summary>
    protected int maxRendererCount;
    private Vector2 mMaskSize;
    /// <summary>
    /// Visible window in content coordinates: x 0, height equal to the mask, and y shifted each
    /// frame by UpdateRender so rows can be tested against it.
    /// </summary>
    private Rect mRectMask;
    protected ScrollRect mScrollRect;
    protected RectTransform mRectTransformContainer;
    /// <summary>
    /// Cell pool; a cell whose DRect is null is free for UpdateRender to bind to a visible row.
    /// </summary>
    protected List<ChatGameCell> mList_items;
    /// <summary>
    /// Keys are data indices 0..n-1 with no gaps, since several methods read mDict_dRect[Count - 1]
    /// or loop up to Count. Row tops are negative, and each row begins at the bottom (y - height)
    /// of the one before.
    /// </summary>
    private Dictionary<int, DynamicRect> mDict_dRect;  // 缓存每个位置的矩形 
    /// <summary>
    /// Message list; InitListData casts every element to LogonSendChatMsgNotify.
    /// </summary>
    protected IList mDataProviders;

    /// <summary>
    /// Set by InitListData; until then Update skips UpdateRender.
    /// </summary>
    protected bool mHasInited = false;

    /// <summary>
    /// Assigned in Awake, so it refers to the last instance that woke.
    /// </summary>
    public static ChatGameInfinityList Instance;

    /// <summary>
    /// Starting anchored position, captured in Awake; InitFirstDataProvider puts the container back
    /// here before rebuilding.
    /// </summary>
    public Vector3 transLoc = Vector3.zero;
    private int maxCount = 4;
    public Button BtnTest;
    public Button BtnTest2;
    /// <summary>
    /// Cells waiting for ExcuteUpdateCellList to push the rows below them into place.
    /// </summary>
    private List<ChatGameCell> updateCellList = new List<ChatGameCell>();

    public void Awake()
    {
		    
        transLoc=  transform.GetComponent<RectTransform>().anchoredPosition3D;
        containerTopY = transLoc.y;
    
        Instance = this;
    }

    /// <summary>
    /// Linear scan of the active cells for the one whose message id, converted from its char array,
    /// equals msgId; returns null when the pool is empty or nothing matches. The data of every
    /// active cell is cast to LogonSendChatMsgNotify.
    /// </summary>
    public ChatGameCell GetActiveItemCell(string msgId )
    {
        if(mList_items!=null&& mList_items.Count>0)
        {
            int count= mList_items.Count;
            for(int i=0;i<count;i++)
            {
                if(mList_items[i].gameObject.activeSelf)
                {
                    LogonSendChatMsgNotify msg= (LogonSendChatMsgNotify)mList_items[i].GetData();
                    if(CommonTool.GetStringByCharArray(msg.msgId)== msgId )
                    {
                        return mList_items[i]; 
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Order matters: the position reset and InitRendererList give a fresh pool and an empty row
    /// cache before SetDataProvider stacks the rows.
    /// </summary>
    public void InitFirstDataProvider(IList datas)
    {
        //先把列表归位
        transform.GetComponent<RectTransform>().anchoredPosition3D = transLoc;
        containerTopY = transLoc.y;
        InitRendererList(null, null);
        SetDataProvider(datas);
        //滚到最下面
        if (datas.Count >0)
        {
            int maxIndex=mDict_dRect.Count-1;
            DynamicRect tempCell = mDict_dRect[maxIndex];
            Vector2 pos = mRectTransformContainer.anchoredPosition;
            Debug.Log("List移动的高度>>>maxIndex"+maxIndex+">> getRect:"+ tempCell);
            // Distance from the content top to the bottom of the last row; only when it reaches
            // the mask height is anything hidden below the viewport. Example: a last row ending at
            // y = -1500 with an 800 mask gives a target anchored y of 700, tweened over 0.1 s.
            int mHeigh = Mathf.Abs((int)(tempCell.mRect.y - tempCell.mRect.height));
            if (mHeigh >= mMaskSize.y)
            {
                Vector2 v2Pos = new Vector2(tempCell.mRect.x,  mHeigh- mMaskSize.y);
                Debug.Log("List移动的高度>>>"+ v2Pos);
                StartMoveToPos(pos, v2Pos, 0.1f);
            }
        }
    }

   /// <summary>
   /// 动态计算偏移值 红包字段
   /// </summary>
    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {
        // Only one move tween runs at a time: a running one is stopped first, so two tweens never
        // write the anchored position together.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    /// <summary>
    /// Appends a row for a new message below the current last row and grows the container by its
    /// height. If a free cell follows the cell bound to the old last row, it binds that cell and
    /// scrolls to the bottom. Needs the row cache created by InitRendererList.
    /// </summary>
    public void AddOneDataProvider(LogonSendChatMsgNotify data)
    {
        int lastDragIndex = mDict_dRect.Count - 1;
        int mHeigh=0;
        // isSelectMinute picks the border without a time background; otherwise the time background
        // border is added.
        if (data.isSameMinute)
        {
            mHeigh = RedPacketField.RedPacketHeigh + RedPacketField.notimeBgBorder;
        }
        else
        {
            mHeigh = RedPacketField.RedPacketHeigh + RedPacketField.timeBgBorder;
        }
        //添加最下面的高度
        LogonGetLuckyMoneyResp luckyMoneyResp= ChatGameDataMode.GetInstance().GetLogonGetLuckyMoneyResp(data.msgId);
        // Without a grab response the row is only the packet and its border; with one, each
        // grabbed entry that is shown adds its own line height.
        if (luckyMoneyResp != null)
        {
            int luckyCount=luckyMoneyResp.luckRobMoneyList.Count;
            int normalCount=luckyMoneyResp.normalRobMoneyDic.Count;
            if (luckyMoneyResp.isFuliRed)//福利红包
            {
                // Welfare packet: when both lists together fit in maxScrollCount, every entry adds
                // a line.
                if (luckyCount+normalCount <= ChatGameDataMode.maxScrollCount)
                {
                    //只算普通列表
                    if (normalCount > 0)
                    {
                        mHeigh += normalCount * (RedPacketField.NormalGetHeiht + RedPacketField.NormalSpaceHeigh);
                    }
                    if (luckyCount > 0)
                    {
                        mHeigh += luckyCount * (RedPacketField.RewardGetHeigh + RedPacketField.NormalSpaceHeigh);
                    }
                   
                }
                else
                {
                    // Over the limit, exactly maxScrollCount lines are counted: normal lines
                    // first, capped at the limit, then lucky lines fill what is left. Example with
                    // a limit of 5: 3 normal and 4 lucky give 3 normal lines plus 2 lucky ones,
                    // while 6 normal give 5 normal lines and no lucky ones.
                    int tempRewardCount=0;
                    //小于普通滚动
                    if (normalCount < ChatGameDataMode.maxScrollCount)
                    {
                        mHeigh+= normalCount * (RedPacketField.NormalGetHeiht + RedPacketField.NormalSpaceHeigh);

                        tempRewardCount = ChatGameDataMode.maxScrollCount - normalCount;
                    }
                    else  if (normalCount >= ChatGameDataMode.maxScrollCount)
                    {
                        normalCount = ChatGameDataMode.maxScrollCount;
                        mHeigh += normalCount * (RedPacketField.NormalGetHeiht + RedPacketField.NormalSpaceHeigh);
                        tempRewardCount = ChatGameDataMode.maxScrollCount - normalCount;
                    }
                    if (tempRewardCount > 0 )
                    {
                        mHeigh += tempRewardCount * (RedPacketField.RewardGetHeigh + RedPacketField.NormalSpaceHeigh);
                    }
                }
               
            }
            else//普通红包
            {
                // Ordinary packet: every lucky and normal entry adds a line, with no cap.
                if (luckyCount > 0)
                {
                    mHeigh += luckyCount * (RedPacketField.RewardGetHeigh + RedPacketField.NormalSpaceHeigh);
                }
                if (normalCount > 0)
                {
                    mHeigh += normalCount * (RedPacketField.NormalGetHeiht + RedPacketField.NormalSpaceHeigh);
                }
            }

        }
        //添加最下面的高度
        DynamicRect mRect = new DynamicRect(0, GetCacheDynamicRectY(lastDragIndex), CellSize.x,  mHeigh, lastDragIndex + 1);
        // The new row starts at the bottom of the old last row, or at -20 when the cache is empty,
        // and takes the next index, which keeps the keys contiguous.
        mDict_dRect[lastDragIndex + 1] = mRect;
        data.initFlag = true;
        //刷新ui
        Vector2 sizeDetlaValue = mRectTransformContainer.sizeDelta;
        sizeDetlaValue = new Vector2(sizeDetlaValue.x,  sizeDetlaValue.y + mHeigh);
        mRectTransformContainer.sizeDelta = sizeDetlaValue;
        // Scrolling is enabled only while the content is taller than the viewport.
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
        //新加item
        if (mList_items != null && mList_items.Count > 0)
        {
            int length = mList_items.Count;
            ChatGameCell nullDrectCell = null;
            bool isSelect = false;
            // Pool order decides: once an active cell bound to the old last row has been seen, the
            // first inactive cell later in the pool is taken. If none follows it, no cell is bound
            // here and the row is left to UpdateRender.
            for (int i = 0; i < length; i++)
            {
                if (mList_items[i].gameObject.activeSelf&& mList_items[i].GetDRect() != null && mList_items[i].GetDRect().Index == lastDragIndex)
                {
                    isSelect = true;
                }
                if (!mList_items[i].gameObject.activeSelf && isSelect)
                {
                    nullDrectCell = mList_items[i];
                    break;
                }
            }
            if (nullDrectCell != null)
            {
                nullDrectCell.SetDRect(mRect);
                nullDrectCell.SetData(data);
                UpdateChildTransformPos(nullDrectCell);
                //滚到最下面
                Vector2 pos = mRectTransformContainer.anchoredPosition;
                // Same bottom-of-list target as the scroll in InitFirstDataProvider.
                int mHeigh1 = Mathf.Abs((int)(mRect.mRect.y - mRect.mRect.height));
                if (mHeigh1 >= mMaskSize.y)
                {

                    Vector2 v2Pos = new Vector2(mRect.mRect.x, mHeigh1 - mMaskSize.y);
                    if(!TTUIPageManager.GetInstance().IsActive("UIOpenRedPacket"))//红包打开的时候禁止播放动画
                    {
                        StartMoveToPos(pos, v2Pos, 0.1f);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Scrolls so the last row's bottom meets the viewport bottom. An active cell bound to the last
    /// row takes priority and ends the method. Otherwise chatCell's row is used, or the last cached
    /// row when chatCell is null; a non-null chatCell without a row does nothing.
    /// </summary>
    public void UpdateLastCell(ChatGameCell chatCell)
    {
        int lastDragIndex = mDict_dRect.Count - 1;
        //检查是否有activt的。
        DynamicRect activeRect=null;
        if (mList_items != null && mList_items.Count > 0)
        {
            int length = mList_items.Count;
            for (int i = 0; i < length; i++)
            {
                ChatGameCell tempItem = mList_items[i];
                if (tempItem.gameObject.activeSelf && tempItem.GetDRect()!=null && tempItem.GetDRect().Index == lastDragIndex)
                {
                    activeRect = tempItem.GetDRect();
                }
            }
        }
        if (activeRect != null)
        {
            Vector2 pos = mRectTransformContainer.anchoredPosition;
            int mHeigh = Mathf.Abs((int)(activeRect.mRect.y - activeRect.mRect.height));
            if (mHeigh >= mMaskSize.y)
            {
                Vector2 v2Pos = new Vector2(activeRect.mRect.x, mHeigh - mMaskSize.y);
            
                Debug.Log("List移动的高度>>>" + v2Pos);
                if (!TTUIPageManager.GetInstance().IsActive("UIOpenRedPacket"))//红包打开的时候禁止播放动画
                {
                    StartMoveToPos(pos, v2Pos, 0.1f);
                }
            }
            return ;
        }
        
        DynamicRect tempCell = null;
        if (chatCell != null)
        {
            if (chatCell.GetDRect() != null)
            {
                tempCell = chatCell.GetDRect();
            }
        }
        else
        {
            tempCell = mDict_dRect[lastDragIndex];
        }
        if (tempCell != null)
        {
            Vector2 pos = mRectTransformContainer.anchoredPosition;
            int mHeigh = Mathf.Abs((int)(tempCell.mRect.y - tempCell.mRect.height));
            if (mHeigh >= mMaskSize.y)
            {
                Vector2 v2Pos = new Vector2(tempCell.mRect.x, mHeigh - mMaskSize.y);
                Debug.Log("List移动的高度>>>" + v2Pos);
                if (!TTUIPageManager.GetInstance().IsActive("UIOpenRedPacket"))//红包打开的时候禁止播放动画
                {
                    StartMoveToPos(pos, v2Pos, 0.1f);
                }

            }
        }
   
    }

    /// <summary>
    /// 初始化全局的item设置布局等信息
    /// </summary>
    public void InitRendererList(DynamicInfinityItem2.OnSelect OnSelect, DynamicInfinityItem2.OnUpdateData OnUpdate)
    {
        // This object is the scrolled content; its parent supplies both the viewport size and the
        // ScrollRect.
        mRectTransformContainer = transform as RectTransform;
        Rect mask = transform.parent.GetComponent<RectTransform>().rect;
        mMaskSize = new Vector2(mask.width, mask.height);
        
        Debuger.Log(">>>mMaskSize.x:" + mMaskSize.x + ",mMaskSize.y:" + mMaskSize.y);

        mScrollRect = transform.parent.GetComponent<ScrollRect>();
        maxRendererCount = Mathf.CeilToInt(mMaskSize.y / GetBlockSizeY()) + 1;

        mDict_dRect = new Dictionary<int, DynamicRect>();
        mList_items = new List<ChatGameCell>();
        // The pool holds two cells more than maxRendererCount; GetNullDynmicItem throws if more
        // rows are visible at once than there are cells.
        int count = maxRendererCount + 2;
        CommonTool.HideAllUIGridChild(this.gameObject);
        var list = CommonTool.GetUIGridChildList(gameObject, this.RenderGO, "RenderGO", count);// count 为 item 实际数量+2

        for (int i = 0; i < list.Count; i++)
        {
            GameObject rendererGo = list[i];
            rendererGo.transform.SetParent(transform);
            rendererGo.transform.localRotation = Quaternion.identity;
            rendererGo.transform.localScale = Vector3.one;
            rendererGo.layer = gameObject.layer;
            rendererGo.name = "Cell" + i;
            ChatGameCell item = rendererGo.GetComponent<ChatGameCell>();
            if (item == null)
            {
                // Every pool object must carry a ChatGameCell; a template without one stops setup
                // here.
                throw new Exception("Render must extend DynamicInfinityItem2");
            }
            mList_items.Add(item);

            // Handlers are copied onto each cell; InitFirstDataProvider passes null for both.
            mList_items[i].OnSelectHandler = OnSelect;
            mList_items[i].OnUpdateDataHandler = OnUpdate;
        }

        // Provisional height from the fixed block size; InitListData replaces it with the sum of
        // the real row heights.
        _SetListRenderSize(maxRendererCount);
    }

    private void _SetListRenderSize(int count)
    {
        // Height is count rows of the fixed block size; for example, 10 rows of 200 give 2000.
        mRectTransformContainer.sizeDelta = new Vector2(mRectTransformContainer.sizeDelta.x,  count * (GetBlockSizeY()));
        // The window starts at the content top, spanning y from minus the mask height up to 0.
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
    }

    /// <summary>
    /// 设置item位置
    /// </summary>
    private void UpdateChildTransformPos(ChatGameCell dyItem)
    {
        // Cells sit at x 0 with their top at the row's y; the 3D position is zeroed first so no
        // leftover z remains.
        var pos = new Vector2();
        pos.x = 0;
        pos.y = dyItem.GetDRect().mRect.y;
        ((RectTransform)dyItem.transform).anchoredPosition3D =  Vector3.zero;
        ((RectTransform)dyItem.transform).anchoredPosition = pos;
    }

    /// <summary>
    /// Fixed row pitch, cell height plus vertical spacing, used for the pool size and provisional
    /// heights.
    /// </summary>
    protected float GetBlockSizeY()
    {
        return (CellSize.y + SpacingSize.y);
    }

    protected float GetBlockSizeX()
    {
        return CellSize.x + SpacingSize.x;
    }

    /// <summary>
    /// Sets the data, builds every row rect, then unbinds all cells so the next UpdateRender binds
    /// cells to the visible rows from scratch.
    /// </summary>
    public void SetDataProvider(IList datas)
    {
        mDataProviders = datas;
        _SetListRenderSize(datas.Count);
        InitListData();
        ClearAllListRenderDr();
    }

    /// <summary>
    /// Builds one rect per message in order, each starting at the bottom of the previous one. This
    /// relies on mDict_dRect holding exactly rows 0..i-1 when row i is added. The first
    /// maxRendererCount messages are placed in pool cells to measure their height, and later ones
    /// are measured with GetCellHeigh without a cell.
    /// </summary>
    public void InitListData()
    {
        int length = mDataProviders.Count;

        int heighAll = 0;
        LogonSendChatMsgNotify tempData = null;
        Debuger.LogError("数据长度>>>" + length);
        for (int i = 0; i < length; i++)
        {
            tempData = (LogonSendChatMsgNotify)mDataProviders[i];
            tempData.initFlag = false;
            if (i < maxRendererCount)
            {
                tempData.initFlag = true;
                this.mList_items[i].SetData(tempData);
                int tempHeigh = this.mList_items[i].GetCellHeigh();

                heighAll += tempHeigh;

                // GetCacheDynamicRectY(i) clamps i to the last cached row, i - 1, so this yields
                // the previous row's bottom; for i = 0 the cache is empty and it gives -20.
                DynamicRect mRect = new DynamicRect(0, GetCacheDynamicRectY(i), CellSize.x, tempHeigh, i);

                this.mDict_dRect[i] = mRect;

                this.mList_items[i].SetDRect(mDict_dRect[i]);
                UpdateChildTransformPos(this.mList_items[i]);
            }
            else
            {
                int tempHeigh = GetCellHeigh(tempData);
                heighAll += tempHeigh;
                DynamicRect mRect = new DynamicRect(0, GetCacheDynamicRectY(i), CellSize.x, tempHeigh, i);
                this.mDict_dRect[i] = mRect;
                tempData.initFlag = false;
            }

        }
        Debuger.LogError("mDict_dRect长度>>>" + mDict_dRect.Count);
        var sizeDelta = mRectTransformContainer.sizeDelta;
        //需要加上首尾的间隙标识
        sizeDelta = new Vector2(sizeDelta.x,  (heighAll+ RedPacketField.NormalSpaceHeigh*2));

        mRectTransformContainer.sizeDelta = sizeDelta;
        mRectMask = new Rect(0, -mMaskSize.y, mMaskSize.x, mMaskSize.y);
        mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
        mHasInited = true;
    }

    /// <summary>
    /// 动态计算Cell 的大小,由外层调用
    /// </summary>
    public int GetCellHeigh(LogonSendChatMsgNotify nt)
    {
        // Lucky money and ChaTianLei packets take their height from RedPacketField by message id;
        // any other type uses CellSize.y.
        if (nt.type == (int)ChatSendRedPacketType.LuckyMoneyPacket || nt.type == (int)ChatSendRedPacketType.ChaTianLeiPacket)
        {
            return RedPacketField.GetStaticCellHeigh(nt.msgId);
        }
        return (int)this.CellSize.y;
    }
    /// <summary>
    /// Queues the cell and drains the queue at once, so the rows below it move within this call.
    /// </summary>
    public void DelayUpdateListSizeDelta(ChatGameCell chatCell)
    {
        updateCellList.Add(chatCell);
        ExcuteUpdateCellList();
    }

    /// <summary>
    /// Takes queued cells one at a time and recurses until the queue is empty, so the recursion
    /// depth equals the queue length. The lock is re-entrant for the same thread, so the recursive
    /// call does not block on it.
    /// </summary>
    public void ExcuteUpdateCellList()
    {
        lock (updateCellList)
        {
            if (updateCellList.Count > 0)
            {
                ChatGameCell chatCell = updateCellList[0];
                updateCellList.RemoveAt(0);
                LogonSendChatMsgNotify chatData = chatCell.GetData() as LogonSendChatMsgNotify;
                //刷新缓存
                int updateIndex = chatCell.GetDRect().Index;

                // The queued cell's own rect is used as given, so its new height must already be
                // in it, as UpdateListSizeDelta writes it.
                DynamicRect beginRect = chatCell.GetDRect();
                int count = mDict_dRect.Count - 1;
                //在遍历刷新后面的y值
                if (count > updateIndex)
                {
                    // Each later row starts at the previous row's bottom. Example: row 3 at y -500
                    // with height 300 moves row 4 to -800, and with row 4 at height 200, row 5
                    // goes to -1000.
                    for (int i = updateIndex + 1; i <= count; i++)
                    {
                        DynamicRect dRectTemp = mDict_dRect[i];
                        dRectTemp.mRect.y = beginRect.mRect.y - beginRect.mRect.height;//剩下的减去已有的高度
                        dRectTemp.mEndRect.y = dRectTemp.mRect.y - dRectTemp.mRect.height;
                        beginRect = dRectTemp;
                    }

                }

                chatData.initFlag = true;
                // Active cells move to their new y, and the container height is summed again
                // before the next queued cell is handled.
                RefreshListItemsActiveSelf();
                ExcuteUpdateCellList();
            }
        }
    }

    public void RefreshListItemsActiveSelf()
    {
        int length = this.mList_items.Count;
        for (int i = 0; i < length; i++)
        {

            if (this.mList_items[i].gameObject.activeSelf)
            {
                UpdateChildTransformPos(this.mList_items[i]);
            }
        }
        UpdateScrollRectSizeDelta();
    }

    /// <summary>
    /// 更新面板的大小
    /// </summary>
    /// <param name="chatCell"></param>
    public void UpdateListSizeDelta(ChatGameCell chatCell)
    {
        // Rebuilds the cell's row from the cell's current measured height, keeping its top at the
        // previous row's bottom, and changes the container height by the difference; for example,
        // 200 to 350 grows it by 150. Rows below are not moved here; ExcuteUpdateCellList does
        // that.
        if (chatCell != null && chatCell.GetData() != null)
        {

            LogonSendChatMsgNotify chatData = (LogonSendChatMsgNotify)chatCell.GetData();
            int prevIndex = chatCell.GetDRect().Index - 1;
            int tempY = 0;
            int tempHeight = 0;

            // Row 0 starts where GetCacheDynamicRectY starts it. If the previous index has no cached
            // rect, tempHeight stays 0 and nothing is changed.
            if (prevIndex < 0)
            {
                // GetCacheDynamicRectY(-1) gives -20.
                tempY = GetCacheDynamicRectY(prevIndex);
                tempHeight = chatCell.GetCellHeigh();
            }
            else if (mDict_dRect.ContainsKey(prevIndex))
            {
                tempY = (int)(mDict_dRect[prevIndex].mRect.y - mDict_dRect[prevIndex].mRect.height);
                tempHeight = chatCell.GetCellHeigh();
            }
            if (tempHeight > 0)
            {
                // The row's old height is already in the panel height, so only the difference is added.
                int oldHeight = (int)chatCell.GetDRect().mRect.height;
                DynamicRect mRect = new DynamicRect(0, tempY, CellSize.x, tempHeight, chatCell.GetDRect().Index);
                mDict_dRect[chatCell.GetDRect().Index] = mRect;
                chatCell.SetDRect(mRect);
                UpdateChildTransformPos(chatCell);
                Debuger.LogError("从新计算y坐标22>> i>>" + chatCell.GetDRect().Index+">>"+ chatCell.GetDRect());

                //更新面板高度
                Vector2 sizeDetlaValue = mRectTransformContainer.sizeDelta;
                sizeDetlaValue = new Vector2(sizeDetlaValue.x,  sizeDetlaValue.y + tempHeight - oldHeight);
                mRectTransformContainer.sizeDelta = sizeDetlaValue;
                Debuger.LogError("333 mRectTransformContainer.sizeDelta>>" + mRectTransformContainer.sizeDelta);
                mScrollRect.vertical =   mRectTransformContainer.sizeDelta.y > mMaskSize.y;
            }
            
        }
    }

    /// <summary>
    /// 更新 面板可滑动的距离 并刷新
    /// </summary>
    public void UpdateScrollRectSizeDelta()
    {
        // Recomputes the height from scratch as the sum of every cached row height plus a gap at
        // top and bottom; for example, rows of 100, 250 and 100 with a gap of 10 give 470. Does
        // nothing while the cache is empty.
        if (mDict_dRect.Count > 0)
        {
            int count = mDict_dRect.Count;
            float tempY = 0;
            if (count <= 0)
            {
                tempY = this.CellSize.y;
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    tempY += (mDict_dRect[i].mRect.height);
                }
            }
            //需要加上首尾的间隙标识
            tempY += (RedPacketField.NormalSpaceHeigh * 2);
            Vector2 sizeDetlaValue = mRectTransformContainer.sizeDelta;
            sizeDetlaValue = new Vector2(sizeDetlaValue.x,  tempY);
            mRectTransformContainer.sizeDelta = sizeDetlaValue;
            mScrollRect.vertical = mRectTransformContainer.sizeDelta.y > mMaskSize.y;
        }
    }

    /// <summary>
    /// 动态缓存计算
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetCacheDynamicRectY(int index)
    {
        // Returns the bottom edge of row index, which is where the next row starts. A negative
        // index or an empty cache gives -20, the top of the first row, and an index past the end
        // is clamped to the last row. Example: row 2 at y -320 with height 150 gives -470.
        int DRectCount = mDict_dRect.Count;
        if (index < 0 || DRectCount <= 0)
        {
            return -20;
        }
        if (index >= DRectCount - 1)
        {
            index = DRectCount - 1;
        }
        float rectY = mDict_dRect[index].mRect.y - mDict_dRect[index].mRect.height;
        return (int)rectY;
    }

    private void ClearAllListRenderDr()
    {
        // Unbinding every cell frees all of them, so the next UpdateRender rebinds and refills the
        // visible rows.
        if (mList_items != null)
        {
            int length = mList_items.Count;
            for (int i = 0; i < length; i++)
            {
                ChatGameCell renderItem = mList_items[i];
                renderItem.SetDRect(null);
            }
        }
    }

    public IList GetDataProvider()
    {
        return mDataProviders;
    }

    /// <summary>
    /// Callable from the inspector menu once SetDataProvider has run. It resets the height to count
    /// times the fixed block size and unbinds the cells, without rebuilding the row rects.
    /// </summary>
    [ContextMenu("RefreshDataProvider")]
    public void RefreshDataProvider()
    {
        if (mDataProviders == null)
        {
            throw new Exception("dataProviders 为空！请先使用SetDataProvider ");
        }
        _SetListRenderSize(mDataProviders.Count);

        ClearAllListRenderDr();
    }


    /// <summary>
    /// IndexOf gives -1 for an object not in the list, and that value is passed on as is. The base
    /// LocateRenderItemAtIndex has an empty body, so this has no effect unless a subclass overrides
    /// it.
    /// </summary>
    public virtual void LocateRenderItemAtTarget(object target, float delay)
    {
        LocateRenderItemAtIndex(mDataProviders.IndexOf(target), delay);
    }

    public virtual void LocateRenderItemAtIndex(int index, float delay)
    {

    }


    private float tempAnchoredY;
    private float containerTopY;
    private bool rollUp;
    /// <summary>
    /// The running move tween, cleared when it finishes so StartMoveToPos can tell that none is
    /// active.
    /// </summary>
    protected Coroutine m_Coroutine;
    /// <summary>
    /// Tweens the anchored position from pos to v2Pos after each frame is drawn, using delay as the
    /// duration. Example: with delay 0.1 and 16 ms frames it takes about seven frames, the last one
    /// snapping exactly to v2Pos. A delay of zero or less snaps on the first frame.
    /// </summary>
    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool isMoving = true;
        float t = 0f;
        Vector2 curPos;
        while (isMoving)
        {
            //先等待渲染桢循环间隔
            yield return new WaitForEndOfFrame();

            t += Time.deltaTime;
            if (t >= delay)
            {
                curPos = v2Pos;
                isMoving = false;
                if (m_Coroutine != null)
                {
                    StopCoroutine(m_Coroutine);
                    m_Coroutine = null;
                }
            }
            else
            {
                curPos = Vector2.Lerp(pos, v2Pos, t / delay);
            }
            mRectTransformContainer.anchoredPosition = curPos;
        }
    }

    private Dictionary<int, DynamicRect> inOverlaps = new Dictionary<int, DynamicRect>();
    private int bottomNewIndex = -1;
    private int topNewIndex = -1;
    private DynamicInfinityItem2 item;
    /// <summary>
    /// Static, so the interval is shared by every instance.
    /// </summary>
    public static int framZhen = 8;
    /// <summary>
    /// Recycles cells each frame. It shifts the window by the scroll offset, collects the rows
    /// touching it, frees the cells whose rows left, then gives each visible row without a cell a
    /// free one with its data and position.
    /// </summary>
    protected void UpdateRender()
    {
        //获取mask
        mRectMask.y = -this.mMaskSize.y - this.mRectTransformContainer.anchoredPosition.y;
        //获取所重叠的子集
        inOverlaps = new Dictionary<int, DynamicRect>();
        // With an 800 mask and content at anchored y 300, the window spans y -1100 to -300; every
        // cached row overlapping it is collected.
        foreach (DynamicRect dRect in mDict_dRect.Values)
        {
            if (dRect.Overlaps(mRectMask))
            {
                inOverlaps.Add(dRect.Index, dRect);
            }
        }
        //检查已经被移除的Render
        int length = mList_items.Count;
        // Freeing comes before binding, so cells released this frame can serve newly visible rows.
        for (int i = 0; i < length; i++)
        {
            DynamicInfinityItem2 render = mList_items[i];
            if (render.GetDRect() != null && !inOverlaps.ContainsKey(render.GetDRect().Index))
            {
                render.SetDRect(null);
            }
        }

        //检查是否存在未被渲染的
        foreach (DynamicRect dRectInOverlaps in inOverlaps.Values)
        {
            var dyItem = GetDynmicItem(dRectInOverlaps);
            if (dyItem == null)
            {
                // Throws when no free cell is left. Data is set only when the row index lies
                // inside the list.
                ChatGameCell nullItem = GetNullDynmicItem();
                nullItem.SetDRect(dRectInOverlaps);
                //渲染UI
                if (mDataProviders != null && dRectInOverlaps.Index < mDataProviders.Count)
                {
                    nullItem.SetData(mDataProviders[dRectInOverlaps.Index]);
                }
                UpdateChildTransformPos(nullItem);
            }
        }
    }

    /// <summary>
    /// Returns the first cell with no row, and throws when every cell is bound, which happens if
    /// more rows overlap the window than the pool holds.
    /// </summary>
    private ChatGameCell GetNullDynmicItem()
    {
        int count = mList_items.Count;
        for (int i = 0; i < count; i++)
        {
            ChatGameCell item = mList_items[i];
            if (item.GetDRect() == null)
            {
                return item;
            }
        }
        throw new Exception("Error");
    }

    /// <summary>
    /// Returns the cell already bound to the row's index, or null.
    /// </summary>
    private DynamicInfinityItem2 GetDynmicItem(DynamicRect rect)
    {
        int count = mList_items.Count;
        for (int i = 0; i < count; i++)
        {
            var item = mList_items[i];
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
    /// UpdateRender runs every frame once data is set. The receive queue is drained on frames
    /// divisible by framZhen (frame 16 with the default 8), even before setup.
    /// </summary>
    private void Update()
    {
        if (mHasInited)
        {
            UpdateRender();
        }
        //每framZhen帧执行一次
        if (Time.frameCount % framZhen == 0)
        {
            //收包队列执行
            GroupDataMode.GetInstance().ExcuteReceiveDataQueue();
        }

    }
    private List<DynamicRect> activeDyRectList = new List<DynamicRect>();

}
