/*
 * Wraps one dial segment: the constructor finds its icon and label children, and SetValue toggles
 * the icon and sets the label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckItemInfo
{
    private Image infoImg;
    private Text moneyText;

    public LuckItemInfo(Transform tra)
    {
        infoImg = tra.Find("InfoImg").GetComponent<Image>();
        moneyText = tra.Find("InfoText").GetComponent<Text>();
    }

    public void SetValue(bool isShow, string money)
    {
        infoImg.gameObject.SetActive(isShow);
        moneyText.text = money;
    }

}
