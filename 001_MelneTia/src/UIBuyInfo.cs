/*
 * Runs a pop-up purchase page that keeps a list of BuyItem rows cloned from a hidden template
 * under the scroll content. On Awake it binds the buttons and price texts, then InitNum sizes the
 * rows to a target count by cloning more rows or hiding trailing ones. The back button hides the
 * page, and the address button opens the UIDir page in show-all mode.
 */
using MelneTia.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBuyInfo : TTUIPage {

    Button cancelBtn;
    Button buyBtn;
    Button addAdBtn;

    Text toalPrice;
    Text singlePrice;
    Text carriagePrice;
    Text singleToalPrice;

    Transform itemPar;
    GameObject itemPrefab;

    List<BuyItem> buyItems = new List<BuyItem>();

    public UIBuyInfo()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {

        uiPath = "UIBuyInfo.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
        InitNum(1);
    }

    private void InitComponent()
    {
        string commeon = "Bg/ScrollView/Viewport/";

        addAdBtn = GetComponeent("Button", commeon+"Content/Dir/Button") as Button;
        addAdBtn.onClick.AddListener(OnAddClick);

        buyBtn = GetComponeent("Button", "Bg/Bottom/BuyBtn") as Button;
        buyBtn.onClick.AddListener(OnBuyClick);

        toalPrice = GetComponeent("Text", "Bg/Bottom/Text/Text") as Text;
        singlePrice = GetComponeent("Text", "Bg/Cost/Cost") as Text;
        carriagePrice = GetComponeent("Text", "Bg/CarriageCost/Cost") as Text;
        singleToalPrice = GetComponeent("Text", "Bg/CostToal/Cost") as Text;

        itemPrefab = GetComponeent("Transform", commeon + "Item").gameObject;
        // The template stays inactive so it never shows on its own; each clone is activated by the
        // BuyItem constructor.
        itemPrefab.SetActive(false);
        itemPar = GetComponeent("Transform", commeon + "Content") as Transform;

        cancelBtn = GetComponeent("Button", "Bg/TopPanel/BtnBack") as Button;
        cancelBtn.onClick.AddListener(Hide);
    }

    /// <summary>
    /// Moves the row list toward num. With 3 rows, InitNum(1) hides rows 1 and 2; with 0 rows, it
    /// clones 1. Hidden rows stay in buyItems, so they still count later.
    /// </summary>
    private void InitNum(int num)
    {
        int count = buyItems.Count;
        if (num > count)
        {
            num -= count;
            InstateShopItem(num);
        }
        else
        {
            num = count- num;
            HideShopItem(num);
        }

    }

    private void InstateShopItem(int num)
    {
        for (int i = 0; i < num; i++)
        {
            Transform transform = GameObject.Instantiate(itemPrefab, itemPar).transform;
            // Each clone takes the loop index as its name and the index times 1000 as its price,
            // so the first row of every call reads 0 and 0.
            BuyItem buyItem = new BuyItem(transform, i.ToString(), (i*1000)+string.Empty,null);
            buyItems.Add(buyItem);
        }
    }

    private void HideShopItem(int num)
    {
        int count = buyItems.Count;
        int index = count - num;
        for (int i = index; i < count; i++)    
        {
            buyItems[i].Hide();
        }
    }

    private void OnBuyClick()
    { 

    }


    private void OnAddClick()
    {
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDir", EnumManager.DirType.ShowAll);
    }
}
