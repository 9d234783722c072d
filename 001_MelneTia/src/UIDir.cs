/*
 * Shows a two-step region picker: a scrolling list of provinces built from the province-to-cities
 * table that ConfigManager supplies, then, after a province is tapped, a scrolling list of its
 * cities. Awake wires the buttons and loads the table, and Active uses the page Data to decide
 * which list is visible. Province buttons lead into the city list, and city buttons close or hide
 * it. Province entries are built once and kept, while city entries are pooled and relabelled for
 * each province.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using MelneTia.UI;

/// <summary>
/// 地区选择弹窗
/// </summary>
public class UIDir : TTUIPage
{
    #region UI组件
    Button cancelBtn;
    Input inputName;
    Text number;

    /// <summary>
    /// 地址
    /// </summary>
    Button dirBtn;
    GameObject itemPrefab;
    Transform provinceitemPar;
    Transform cityitemPar;
    Transform provinceDir;
    Transform cityDir;
    /// <summary>
    /// 省组件列表
    /// </summary>
    List<Text> dirText = new List<Text>();
    List<Text> dirCityText = new List<Text>();
    /// <summary>
    /// 存放省市字典的数据结构；e.g：Hubei：武汉市，襄阳市，孝感市
    /// </summary>
    public Dictionary<string, List<string>> DirDic = new Dictionary<string, List<string>>();
    #endregion
    public UIDir() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal, UIMove.None)
    {
        uiPath = "UIDir.prefab";
    }
    /// <summary>
    /// 组件初始化
    /// </summary>
    /// <param name="go"></param>
    public override void Awake(GameObject go)
    {
        
        base.Awake(go);
        InitComponent();
        // Replaces the empty dictionary the field starts with, and the province list is built from
        // whatever this holds at the first OnDirClick.
        DirDic = ConfigManager.GetDirCode();
    }
    void InitComponent()
    {
        string provincePath = "Bg/ProvinceScrollView/Viewport/";
        string cityPath = "Bg/CityScrollView/Viewport/";
        provinceDir = GetComponeent("Transform", "Bg/ProvinceScrollView") as Transform;
        dirBtn = GetComponeent("Button", "Bg/Dir/Button") as Button;
        dirBtn.onClick.AddListener(OnDirClick);
        // The one item template sits in the province viewport but is cloned into both the province
        // and the city content.
        itemPrefab = (GetComponeent("Transform", provincePath + "ItemPrefab")).gameObject;
        provinceitemPar = GetComponeent("Transform", provincePath + "Content") as Transform;
        cityitemPar = GetComponeent("Transform", cityPath + "Content") as Transform;
        cityDir = GetComponeent("Transform", "Bg/CityScrollView") as Transform;
        cancelBtn = GetComponeent("Button", "Bg/Top/CancelBtn") as Button;
        cancelBtn.onClick.AddListener(Hide);
    }
    /// <summary>
    /// 激活选择省列表UI
    /// </summary>
    public override void Active()
    {
        base.Active();
        // Data must hold a boxed EnumManager.DirType because the cast unboxes it; with no Data,
        // both lists keep whatever visibility they already have.
        if (Data != null)
        {
            if ((EnumManager.DirType)Data == EnumManager.DirType.OnlyShowDir)
            {
                //隐藏市列表
                cityDir.gameObject.SetActive(false);
                OnDirClick();
            }
            else
            {
                provinceDir.gameObject.SetActive(false);
                cityDir.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Also wired to the address button, so the province list can be reopened, and repeated calls
    /// reuse the entries built the first time.
    /// </summary>
    void OnDirClick()
    {
        InitProvinceNum();
        provinceDir.gameObject.SetActive(true);
    }
    void OnCityClick(string city)
    {
        this.cityDir.gameObject.SetActive(false);
        Debug.Log("点击：" + city);
        if (Data != null && (EnumManager.DirType)Data == EnumManager.DirType.OnlyShowDir)
        {
            //显示地址后，直接关闭弹窗
            Hide();
        }
        else
        {
            this.cityDir.gameObject.SetActive(false);
        }
    }

    void InitProvinceNum()
    {
        // Province entries depend only on DirDic, so once any exist they are not rebuilt.
        if (dirText.Count > 0)
        {
            return;
        }
        foreach (KeyValuePair<string, List<string>> item in DirDic)
        {
            Transform itemPar = UnityEngine.Object.Instantiate(itemPrefab, provinceitemPar).transform;
            Text dirTextTemp = ((itemPar.Find("Text")).GetComponent("Text")) as Text;
            Button btn = itemPar.transform.GetComponent<Button>();
            // The foreach variable is fresh on each pass, so each button sends its own province
            // key.
            btn.onClick.AddListener(() => { OnClickShowCity(item.Key); });
            dirTextTemp.text = item.Key;
            dirText.Add(dirTextTemp);
            itemPar.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 显示市列表，隐藏省列表
    /// </summary>
    /// <param name="province"></param>
    void OnClickShowCity(string province)
    {
        Debug.Log("点击：" + province);
        provinceDir.gameObject.SetActive(false);

        InitCityNum(province);
        cityDir.gameObject.SetActive(true);

    }
    /// <summary>
    /// 初始化市列表
    /// </summary>
    void InitCityNum(string province)
    {
        // Throws KeyNotFoundException for a province missing from DirDic; the only caller passes
        // keys taken from DirDic itself.
        int cityNum = DirDic[province].Count;

        // Pooled entries are reused across provinces: with 3 pooled and a 5-city province, entries
        // 3 and 4 are created below and 0 to 2 relabelled; with 5 pooled and a 2-city province, 0
        // and 1 are relabelled and 2 to 4 hidden.
        int pooledCount = dirCityText.Count;
        if (pooledCount < cityNum)
        {

            for (int i = pooledCount; i < cityNum; i++)
            {
                // Copied so each closure keeps its own index rather than the loop's final value.
                int temp_i = i;
                {
                    Transform itemPar = UnityEngine.Object.Instantiate(itemPrefab, cityitemPar).transform;
                    Text dirTextTemp = ((itemPar.Find("Text")).GetComponent("Text")) as Text;
                    Button btn = itemPar.transform.GetComponent<Button>();
                    btn.onClick.AddListener(() => { OnCityClick(DirDic[province][temp_i]); });
                    dirTextTemp.text = DirDic[province][i];
                    dirCityText.Add(dirTextTemp);
                    itemPar.gameObject.SetActive(true);
                }
            }
        }
        // Only covers entries that existed before this call, since entries just created already
        // carry this province's text and handler.
        for (int i = 0; i < pooledCount; i++)
        {
            int temp_i = i;
            if (i < DirDic[province].Count)
            {
                dirCityText[i].text = DirDic[province][i];
                dirCityText[i].transform.parent.gameObject.SetActive(true);
                Button btn = dirCityText[i].transform.parent.GetComponent<Button>();
                // Drops the handler bound for the previous province before binding the current
                // one, otherwise one tap would fire both.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => { OnCityClick(DirDic[province][temp_i]); });
            }
            else
            {
                dirCityText[i].transform.parent.gameObject.SetActive(false);
            }
        }

    }
}
