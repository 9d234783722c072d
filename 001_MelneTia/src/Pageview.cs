/*
 * Turns a horizontal ScrollRect into a paged carousel with one indicator toggle per page and a
 * timed auto-advance. Either init method builds the page objects and dots, fills posList with one
 * normalized scroll stop per page, jumps to page 0 and restarts the timer. Update feeds
 * LoopPlayGongGao, which every delayTime seconds tweens to the next stop or jumps back to the
 * first. A drag pauses auto-play, and on release the position is pushed further by sensitivity,
 * snapped to the nearest stop, and auto-play resumes. Every page change goes through pageTo, which
 * hands the index to SetPageIndex to raise OnPageChanged and update the dots.
 */
using DG.Tweening;
using MelneTia.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// The view's own RectTransform; its width is taken as the width of one page when building
    /// posList.
    /// </summary>
    private RectTransform _rectWidth;
    private ScrollRect rect;
    /// <summary>
    /// Normalized stops where stop i is i/(n-1). For example, 4 pages on a 300-wide view give size
    /// 900 and stops 0, 1/3, 2/3 and 1.
    /// </summary>
    private List<float> posList = new List<float>();
    private int currentPageIndex;
    public Action<int> OnPageChanged;
    public RectTransform content;
    /// <summary>
    /// Seconds for an auto-advance tween; a drag snap takes 0.2 of this.
    /// </summary>
    public float smooting = 1;
    /// <summary>
    /// Multiplier on the drag distance that is added to the release position before snapping.
    /// </summary>
    public float sensitivity;

    public void Awake()
    {
        rect = transform.GetComponent<ScrollRect>();
        _rectWidth = GetComponent<RectTransform>();
        posList.Clear();
        // With horizontal PreferredSize the content width follows its children, so the normalized
        // stops line up with the pages.
        if (content.GetComponent<ContentSizeFitter>() == null)
        {
            content.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        // Both the dots and the content stay hidden until an init method shows them, so pageNum
        // and content must be assigned before Awake.
        pageNum.SetActive(false);
        content.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初始化页数
    /// </summary>
    public void InitCellCountByImageUrl(string[] imageUrls, GameObject childImg, Transform imgParent, GameObject togPrefab, Transform togPar)
    {
        // Adds one image cell and one dot per URL, and each image is loaded by a coroutine started
        // on TTUIRoot.Instance.
        int imageStrCount = imageUrls.Length;
        pageToggles.Clear();
        showImages.Clear();
        //清空之前生成过的图片
        CommonTool.HideAllUIGridChild(imgParent.gameObject);
        CommonTool.HideAllUIGridChild(togPar.gameObject);

        //开始显示图片
        for (int i = 0; i < imageStrCount; i++)
        {
            GameObject iconObj = CommonTool.GetUIGridChildByChildPrefab(imgParent.gameObject, childImg);
            // The cell prefab must have a child named "img" that holds an Image.
            Image image = iconObj.transform.Find("img").GetComponent<Image>();
            iconObj.SetActive(true);
            showImages.Add(image);
            TTUIRoot.Instance.StartCoroutine(CommonTool.LoadImg(imageUrls[i], image.gameObject));
            GameObject pageIndic = CommonTool.GetUIGridChildByChildPrefab(togPar.gameObject, togPrefab);
            Toggle toggle = pageIndic.GetComponent("Toggle") as Toggle;
            pageIndic.SetActive(true);
            pageToggles.Add(toggle);
            toggle.group = togPar.GetComponent<ToggleGroup>();
        }

        pageNum.SetActive(true);
        content.gameObject.SetActive(true);
        //计算每个节点坐标
        posList.Clear();

        // With one URL, size is 0 and the single stop is 0. With no URLs, posList stays empty and
        // pageTo(0, 0) only logs a warning.
        float size = _rectWidth.rect.width * (imageStrCount - 1); //等于滚动的总距离
        Debug.Log(size);
        for (int i = 0; i < imageStrCount; i++)
        {//每个位置 = （内容宽度 * 下标 / 滚动总长度）
            posList.Add(size > 0 ? _rectWidth.rect.width * i / size : 0);
        }
        // SetPageIndex refreshes the dots only when the index changes, so this call selects a dot
        // even when pageTo(0, 0) leaves the index at 0.
        ShowPagePoint(currentPageIndex, posList.Count);
        pageTo(0, 0);

        Debug.LogError("PageView InitCellCount >>>>>>>>>>>>>>>>>>>" + posList.Count);
        StartLoop(true);
    }

    List<Toggle> pageToggles = new List<Toggle>();
    public List<Image> showImages = new List<Image>();
    public GameObject pageNum;

    /// <summary>
    /// 初始化页数
    /// </summary>
    public void InitCellCount(int childCount, GameObject adPrefab, Transform adPar, GameObject togPrefab, Transform togPar)
    {
        // Repeated calls with the same count keep the existing pages, position and timer.
        if (pageToggles.Count == childCount)
        {
            return;
        }
        pageToggles.Clear();
        showImages.Clear();
        //清空之前生成过的图片
        CommonTool.HideAllUIGridChild(adPar.gameObject);
        CommonTool.HideAllUIGridChild(togPar.gameObject);
        //不够就添加
        if (pageToggles.Count < childCount)
        {
            int difChildCount = childCount - pageToggles.Count;
            for (int i = 0; i < difChildCount; i++)
            {
                GameObject adObj = CommonTool.GetUIGridChildByChildPrefab(adPar.gameObject, adPrefab);
                // Here the prefab root itself carries the Image.
                Image image = adObj.GetComponent("Image") as Image;
                adObj.SetActive(true);
                showImages.Add(image);

                GameObject pageIndic = CommonTool.GetUIGridChildByChildPrefab(togPar.gameObject, togPrefab);
                Toggle toggle = pageIndic.GetComponent("Toggle") as Toggle;
                pageIndic.SetActive(true);
                pageToggles.Add(toggle);
                toggle.group = togPar.GetComponent<ToggleGroup>();
            }
        }
        else
        {
            for (int i = childCount; i < pageToggles.Count; i++)
            {
                pageToggles[i].gameObject.SetActive(false);
                showImages[i].gameObject.SetActive(false);
            }
        }

        pageNum.SetActive(true);
        content.gameObject.SetActive(true);
        //计算每个节点坐标
        posList.Clear();
        float size = _rectWidth.rect.width * (childCount - 1); //等于滚动的总距离
        Debug.Log(size);
        for (int i = 0; i < childCount; i++)
        {//每个位置 = （内容宽度 * 下标 / 滚动总长度）
            posList.Add(size > 0 ? _rectWidth.rect.width * i / size : 0);
        }
        ShowPagePoint(currentPageIndex, posList.Count);
        pageTo(0, 0);

        Debug.LogError("PageView InitCellCount >>>>>>>>>>>>>>>>>>>" + posList.Count);
        StartLoop(true);
    }

    /// <summary>
    /// 显示当前页
    /// </summary>
    /// <param name="targetIndex">当前页</param>
    /// <param name="maxCount">最大页</param>
    public void ShowPagePoint(int targetIndex, int maxCount)
    {
        // A negative index selects the first dot.
        if (targetIndex < 0)
        {
            targetIndex = 0;
        }
        int count = pageToggles.Count;
        // Turning one toggle on lets the shared ToggleGroup turn off the rest. When there are more
        // pages than dots, every dot is hidden instead.
        if (maxCount <= count)
        {
            // No dot is there to select with no pages, or for a page of an earlier, longer init.
            if (targetIndex < count)
                pageToggles[targetIndex].isOn = true;
        }
        else
        {
            Debug.LogWarning("===================");
            for (int i = 0; i < count; i++)//超出就隐藏所有的点
                pageToggles[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The timer counts every frame even while dragging; loopPlay only decides whether a page turn
    /// happens.
    /// </summary>
    void Update()
    {
        LoopPlayGongGao();
    }

    public void pageTo(int index, float durationScale)
    {
        // An out-of-range index leaves both the position and the page unchanged.
        if (index >= 0 && index < posList.Count)
        {
            if (durationScale > 0)
            {
                // Duration is smooting times durationScale, so callers pass 1 for auto-advance and 0.2 for
                // a drag snap.
                DOTween.To(() => rect.horizontalNormalizedPosition,
                        x => rect.horizontalNormalizedPosition = x, posList[index], smooting * durationScale).SetAutoKill();
            }
            else
            {
                // Zero or negative durationScale jumps straight to the stop with no tween.
                rect.horizontalNormalizedPosition = posList[index];
            }
            // The index is set when the tween starts, not when it ends, so OnPageChanged fires at
            // the start of the move.
            SetPageIndex(index);
        }
        else
        {
            Debug.LogWarning("页码不存在");
        }
    }

    void SetPageIndex(int index)
    {
        // Asking for the current page raises no event and leaves the dots unchanged.
        if (currentPageIndex != index)
        {
            currentPageIndex = index;
            if (OnPageChanged != null)
            {
                OnPageChanged(index);
            }
            ShowPagePoint(currentPageIndex, posList.Count);
        }
    }

    float startDragHorizontal;
    public void OnBeginDrag(PointerEventData eventData)
    {
        StartLoop(false);
        startDragHorizontal = rect.horizontalNormalizedPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        //根据拖拽的方向，加快速度
        float posX = rect.horizontalNormalizedPosition;
        // For example, a drag from 0.3 to 0.4 with sensitivity 2 gives 0.6. Among the stops 0,
        // 1/3, 2/3 and 1 that snaps to page 2. Ties keep the lower index because the comparison is
        // a strict less-than.
        posX = posX + (posX - startDragHorizontal) * sensitivity;
        posX = posX < 1 ? posX : 1;
        posX = posX > 0 ? posX : 0;
        // Starts from posList[0], so an init method must have produced at least one page.
        int targetIndex = 0;
        float offsetX = Mathf.Abs(posList[targetIndex] - posX);
        for (int i = 1; i < posList.Count; i++)
        {
            float ofX = Mathf.Abs(posList[i] - posX);
            if (ofX < offsetX)
            {
                targetIndex = i;
                offsetX = ofX;
            }
        }
        pageTo(targetIndex, 0.2f);
        // Restarting clears the timer, so the next auto-advance comes a full delayTime after
        // release.
        StartLoop(true);
    }

    bool loopPlay = true;
    float lastPlayTime;
    /// <summary>
    /// Seconds between automatic page turns.
    /// </summary>
    float delayTime = 3f;

    /// <summary>
    /// 是否开启自动播放
    /// </summary>
    /// <param name="loop">标记</param>
    public void StartLoop(bool loop)
    {
        // Every start or stop restarts the countdown from zero.
        lastPlayTime = 0;
        loopPlay = loop;
    }

    /// <summary>
    /// 循环滚动
    /// </summary>
    public void LoopPlayGongGao()
    {
        lastPlayTime += Time.deltaTime;
        if (lastPlayTime >= delayTime)
        {
            lastPlayTime = 0;
            if (loopPlay)
            {
                // From the last page it jumps to page 0 without a tween, rather than scrolling
                // back across every page.
                int nextIndex = currentPageIndex + 1;
                if (nextIndex >= posList.Count)
                {
                    nextIndex = 0;
                    pageTo(nextIndex, 0f);
                }
                else
                {
                    pageTo(nextIndex, 1f);
                }
            }
        }
    }
}
