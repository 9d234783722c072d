using MelneTia.UI;
using UnityEngine.UI;

/// <summary>
/// 返佣页：属于更大的程序，这份代码里没有它的视图；EarningsDataMode 只写它的总额
/// </summary>
public class UIWalletEarnings : TTUIPage
{
    public Text totalMoneyText;

    public UIWalletEarnings() : base(UIType.Fixed, UIMode.DoNothing, UICollider.Normal, UIMove.RightToLeft)
    {
        uiPath = "UserCentre.UIWalletEarnings.prefab";
    }
}
