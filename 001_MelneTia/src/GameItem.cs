/*
 * Drives one game entry in a list. Awake finds the icon, name text and two buttons under fixed
 * child paths and wires the buttons. SetValue fills and shows the entry, and Hide clears and hides
 * it so it can be reused. Opening goes ahead only when the index equals GameIndex_SaoLei.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class GameItem : MonoBehaviour
{

    private Button BtnRuler;
    private Button ButOpen;
    private Text gameName;
    private Image image;

    /// <summary>
    /// Must be set before a click, because OnClickOpen compares it against the static indices.
    /// </summary>
    [HideInInspector]
    public  int gameIndex;

    public   static int GameIndex_SaoLei=10;
    public   static int GameIndex_BaiRennn=11;
    public   static int GameIndex_BaiJiaLe=12;

    // Use this for initialization

    public void Awake()
    {
        image = Util.Get("Image", transform, "Bg/Head/Image") as Image;

        BtnRuler = Util.Get("Button", transform, "Bg/BtnRuler") as Button;
        BtnRuler.onClick.AddListener(()=> { OnClickRuler(); });
        ButOpen = Util.Get("Button", transform, "Bg/ButOpen") as Button;
        ButOpen.onClick.AddListener(()=> { OnClickOpen(); });

        gameName = Util.Get("Text", transform, "Bg/Name") as Text;

    }
    
    private void OnClickOpen()
    {
        // With the default values, only gameIndex 10 opens the crowd list; 11, 12 and every other
        // value show the tip instead.
        if(gameIndex==GameIndex_SaoLei)
        {
            GroupDataMode.GetInstance().OpenCrowdList();
        }
        else
        {
            UIBoxPanel.Instance.ShowTip("暂未开放，敬请期待！", FlyType.Fly_Down2Up);
        }
    }

    private void OnClickRuler()
    {
        TTUIPageManager.GetInstance().ShowPage("UIGameRuler");
    }

    public void SetValue(Sprite sp, string name)
    {
        gameName.text = name;
        image.sprite = sp;
        transform.gameObject.SetActive(true);
    }

    public void Hide()
    {
        transform.gameObject.SetActive(false);
        gameName.text=string.Empty;
        image.sprite =null;
    }
}
