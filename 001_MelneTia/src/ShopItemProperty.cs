/*
 * Binds a shop card transform to one GoodInfos entry, filling in its image, name and points text
 * and activating the card on construction. Clicking the card background opens the UIShopingInfo
 * page with the same goods data. Hide deactivates the card and clears its fields.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShopItemProperty {

    private GoodInfos goodsInfo;

    private Transform patpent;
    private Transform transform;
    private Image image;
    private Text nameText;
    private Text jifenText;
    private Button btn;

    public ShopItemProperty(Transform transform, GoodInfos goodsInfo)
    {
        this.patpent = transform.parent;
        this.transform = transform;
        this.goodsInfo = goodsInfo;

        image = transform.Find("BgMask/bg").GetComponent("Image") as Image;

        nameText = transform.Find("ShopName").GetComponent("Text") as Text;
        jifenText = transform.Find("JiFen").GetComponent("Text") as Text;

        btn = transform.Find("BgMask/bg").GetComponent("Button") as Button;
        btn.onClick.AddListener(OnClickButton);

        image.sprite = goodsInfo.goodsSpr;
        nameText.text = goodsInfo.name;
        // The literal suffix is appended with no separator, so a jifen of 50 displays as 50
        // followed directly by the suffix.
        jifenText.text = goodsInfo.jifen+"积分";

        transform.gameObject.SetActive(true);
    }



    public void Hide()
    {
        transform.gameObject.SetActive(false);

        image.sprite = null;
        nameText.text = null;
        jifenText.text = null;

    }

    public void OnClickButton()
    {
        TTUIPageManager.GetInstance().ShowPageByNameAndData("UIShopingInfo", goodsInfo);
    }

}
