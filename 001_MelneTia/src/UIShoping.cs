/*
 * Builds a shopping page with a goods grid and an image carousel, each filled from its own web
 * request started in Awake. The goods request shows the loading page, parses the list, starts one
 * icon download per goods and waits for every callback before laying out slots and closing the
 * loading page. Slots are cloned two to a row from a hidden template, and each is bound in list
 * order to one goods entry through shopItemProperties. The carousel request collects image URLs
 * and, when at least one arrives, hands them to the PageView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelneTia.UI;
using Framework;
using LitJson;

/// <summary>
/// 猜你喜欢界面
/// </summary>
public class UIShoping : TTUIPage
{
    #region UI组件
    //分页控件Toggle组
    ToggleGroup toggleGroup;
    //分页控件Toggle宿主
    Transform togglePar;
    //广告图片宿主
    Transform adPar;
    //子物品宿主
    Transform shopItemPar;
    //Toggle组件
    GameObject togPrefab;
    //广告组件
    GameObject adPrefab;
    //子物品组件
    GameObject shopItemPrefab;

    //Content宿主初始位置
    Vector3 contentVec;

    public PageView pageView;
    #endregion

    /// <summary>
    /// 在线服务器抓取轮播广告图片
    /// </summary>
    public string[] gameShowIcons;

    /// <summary>
    /// Stays null until a goods download succeeds, and slot creation indexes into its list.
    /// </summary>
    GoodsInfos goodsInfos;

    /// <summary>
    /// One entry per created slot, and entry i holds goods i of the list.
    /// </summary>
    List<ShopItemProperty> shopItemProperties = new List<ShopItemProperty>();

    public UIShoping() : base(UIType.Normal, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UIShoping.UIShoping.prefab";
    }

    /// <summary>
    /// 打开界面，初始化组件并加载商品列表与轮播图片
    /// </summary>
    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
        StarIE(GetGoodsInfos(AppConst.GoodIconsUrl));
        InitGameShowIcons();
    }
    IEnumerator GetGoodsInfos(string goodIconsUrl)
    {
        // The loading page is closed at the end on both the success and the error path.
        ShowPage("UILoading");
        WWW www = new WWW(goodIconsUrl);
        yield return www;
        if (www.error == null)
        {
            goodsInfos = JsonMapper.ToObject<GoodsInfos>(www.text.Trim());
            int loadedCount = 0;
            for (int i = 0; i < goodsInfos.list.Length; i++)
            {
                // Declared inside the loop, so each download callback writes into its own goods
                // entry.
                GoodInfos goodInfos = goodsInfos.list[i];
                int len = goodInfos.showIcons.Length;
                goodInfos.sprite = new Sprite[len];
                // The icon URL is the list's shared root plus the goods' own icon path, and the
                // root is also copied onto each entry.
                string goodsIconUrl = goodsInfos.iconRoot + goodInfos.goodsIcon;
                goodInfos.iconRoot = goodsInfos.iconRoot;
                StarIE(CommonTool.LoadSprit(goodsIconUrl, (o) =>
                {
                    goodInfos.goodsSpr = o;
                    // Completions are counted rather than awaited one by one, since each download
                    // runs as its own coroutine.
                    loadedCount++;
                }));
            }
            // With an empty list, loadedCount and the length are both 0, so the wait ends at once.
            yield return new WaitUntil(() => { return loadedCount == goodsInfos.list.Length; });
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("加载商品列表失败", FlyType.Fly_Down2Up);
        }
        // After a failed request this is null, so no slots are laid out.
        if (goodsInfos != null)
        {
            InitShopItemNum(goodsInfos.list.Length);
        }

        TTUIPageManager.GetInstance().ClosePage("UILoading");
    }
    /// <summary>
    /// 每次打开界面执行，重置展示内容位置
    /// </summary>
    public override void Active()
    {
        base.Active();
        //展示界面的初始位置
        shopItemPar.GetComponent<RectTransform>().anchoredPosition3D = contentVec;
    }
    void InitComponent()
    {

        string path = "Bg/ContenPanel/Viewport/";
        pageView = GetComponeent("PageView", "Bg/ContenPanel/Viewport/Content/Activity/ScrollView") as PageView;
        togglePar = GetComponeent("Transform", path + "Content/Activity/ScrollView/Viewport/PageNum") as Transform;
        togPrefab = GetComponeent("Transform", "Bg/ContenPanel/Prepare/ToggleItem").gameObject;
        // Templates are hidden so that only their clones show.
        togPrefab.SetActive(false);
        toggleGroup = togglePar.GetComponent("ToggleGroup") as ToggleGroup;
        adPar = GetComponeent("Transform", path + "Content/Activity/ScrollView/Viewport/Content") as Transform;
        adPrefab = GetComponeent("Transform", "Bg/ContenPanel/Prepare/ImageItem").gameObject;
        adPrefab.SetActive(false);

        shopItemPar = GetComponeent("Transform", path + "Content") as Transform;
        // Recorded once here so Active can restore it each time the page opens.
        contentVec = shopItemPar.GetComponent<RectTransform>().anchoredPosition3D;
        shopItemPrefab = GetComponeent("Transform", "Bg/ContenPanel/Prepare/SubtItem").gameObject;
        shopItemPrefab.SetActive(false);
        // Clones start with every slot inactive, so a slot that InstateShopItem skips on an odd
        // last row stays hidden.
        for (int i = 0; i < shopItemPrefab.transform.childCount; i++)
        {
            shopItemPrefab.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    void Init()
    {
        pageView.InitCellCountByImageUrl(gameShowIcons, adPrefab, adPar, togPrefab, togglePar);
        // PageView builds the page-number toggles, but their container is hidden afterwards.
        togglePar.gameObject.SetActive(false);
    }
    void InitGameShowIcons()
    {
        // Stays null when the response lacks a data key or holds an empty data array, and Init is
        // then not called.
        gameShowIcons = null;
        string url = string.Format(AppConst.shopWeb, "shop.txt");
        TTUIRoot.Instance.StartCoroutine(CommonTool.RequestWWW(url, www =>
        {
            Debug.Log("请求商城展示轮播图片>>" + www.text.Trim());
            JsonData data = JsonMapper.ToObject(www.text);
            if (data.Keys.Contains("data"))
            {
                JsonData iconUrls = data["data"];
                int len = iconUrls.Count;
                if (len > 0)
                {
                    gameShowIcons = new string[len];
                    for (int i = 0; i < len; i++)
                    {
                        // Each entry is expanded through the same shopWeb format as the list file
                        // itself.
                        gameShowIcons[i] = string.Format(AppConst.shopWeb, iconUrls[i].ToString());
                    }
                    Init();
                }
            }
        }));
    }

    void InitShopItemNum(int num)
    {
        // Only the difference is created or hidden. E.g. 3 existing and 7 wanted creates 4; 7
        // existing and 3 wanted hides entries from index 3 on.
        if (num > shopItemProperties.Count)
        {
            num -= shopItemProperties.Count;
            InstateShopItem(num);
        }
        else
        {
            // Also reached when num equals the current count, in which case nothing is hidden.
            HideShopItem(num);
        }
    }
    void InstateShopItem(int num)
    {
        // Two goods per row, rounded up: 5 goods give 5/2 = 2 rows, and the remainder of 1 adds a
        // third.
        int rowCount = num / 2;
        int remainder = num % 2;
        if (remainder != 0)
        {
            rowCount += 1;
        }
        for (int i = 0; i < rowCount; i++)
        {
            Transform itemPar = UnityEngine.Object.Instantiate(shopItemPrefab, shopItemPar).transform;
            itemPar.gameObject.SetActive(true);
            int childCount = itemPar.childCount;
            for (int j = 0; j < childCount; j++)
            {
                // On an odd count the last slot of the final row gets no goods, so with 5 goods
                // and two slots per row, row 2 fills only slot 0.
                if (remainder != 0 && i == rowCount - 1 && j == childCount - 1)
                {
                    continue;
                }
                else
                {
                    Transform tran = itemPar.GetChild(j);
                    // Each new slot takes the next goods after the existing items, so with 2 slots
                    // and none existing row 1, slot 0 maps to goods 2.
                    ShopItemProperty shopItemProperty = new ShopItemProperty(tran, goodsInfos.list[shopItemProperties.Count]);
                    shopItemProperties.Add(shopItemProperty);
                }
            }
        }
    }
    void HideShopItem(int num)
    {
        int count = shopItemProperties.Count;
        for (int i = num; i < count; i++)
        {
            // Only entries from index num onward are hidden, and the first num stay as they are.
            shopItemProperties[i].Hide();
        }
    }
}
