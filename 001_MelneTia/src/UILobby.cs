using UnityEngine;
using UnityEngine.UI;
using Framework;
using MelneTia.UI;

/// <summary>
/// 大厅：登录后显示，进入游戏大厅与菜单
/// </summary>
public class UILobby : TTUIPage
{
    public UILobby() : base(UIType.Normal, UIMode.HideOther, UICollider.None, UIMove.None)
    {
        uiPath = "UILobby.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        Util.Get<Button>(gameObject, "Bg/BtnGame").onClick.AddListener(() => ShowPage("UIGame"));
        Util.Get<Button>(gameObject, "Bg/BtnMenue").onClick.AddListener(() => ShowPage("UIMenue"));
    }
}
