/*
 * Shows short-lived floating text tips. The panel prefab is loaded on demand through the asset
 * bundle manager under the popup root, and tips requested before it exists are queued and replayed
 * once it arrives. Each tip is a clone of the panel's Tip child, tinted, animated with DOTween and
 * destroyed after 1.5 seconds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 飘字提示：每条提示复制模板 Tip，按 FlyType 动画后销毁
/// </summary>
public class UIBoxPanel
{
    public static UIBoxPanel Instance { get; } = new UIBoxPanel();

    const float showTime = 1.5f;
    private GameObject gameObject;
    private GameObject tipItem;
    /// <summary>
    /// Stops a second load from starting while the first is in flight; tips requested in the
    /// meantime just join pending.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// 加载完成前要显示的提示
    /// </summary>
    private List<Action> pending = new List<Action>();

    /// <summary>
    /// 加载提示层，已加载则什么都不做
    /// </summary>
    public void InitPrefab()
    {
        if (gameObject != null || isLoading)
        {
            return;
        }
        isLoading = true;
        ABSystem.AssetBundleManager.Instance.Load("Assets.Art.HotPrefab.Common.UIBoxPanel.prefab", delegate (ABSystem.AssetBundleInfo info)
        {
            gameObject = GameObject.Instantiate(info.mainObject, TTUIRoot.Instance.popupRoot) as GameObject;
            gameObject.name = "UIBoxPanel";
            tipItem = gameObject.transform.Find("Tip").gameObject;
            isLoading = false;
            // These run after gameObject is set, so each queued call now takes the normal path
            // instead of queueing again.
            foreach (Action show in pending)
            {
                show();
            }
            pending.Clear();
        });
    }

    public void ShowTip(string text, FlyType type)
    {
        ShowTip(text, type, Color.white);
    }

    /// <summary>
    /// 黄字提示
    /// </summary>
    public void ShowYellow(string text)
    {
        ShowTip(text, FlyType.Fly_Down2Up, Color.yellow);
    }

    void ShowTip(string text, FlyType type, Color color)
    {
        if (gameObject == null)
        {
            pending.Add(() => ShowTip(text, type, color));
            InitPrefab();
            return;
        }
        // Moving the panel to the last sibling makes the tip layer draw above other popups under
        // the same parent.
        gameObject.transform.SetAsLastSibling();
        GameObject tip = GameObject.Instantiate(tipItem, gameObject.transform);
        tip.SetActive(true);
        Text tipText = tip.GetComponentInChildren<Text>();
        tipText.text = text;
        tipText.color = color;
        Transform trans = tip.transform;
        switch (type)
        {
            case FlyType.Fly_Down2Up:
                trans.DOLocalMoveY(trans.localPosition.y + 150f, showTime);
                break;
            // The tip pops in from zero scale over 0.2 s, then rises 150 units over the remaining
            // 1.3 s, and stops exactly when the clone is destroyed at 1.5 s.
            case FlyType.Fly_Down2UpScale:
                trans.DOScale(Vector3.zero, 0.2f).From();
                trans.DOLocalMoveY(trans.localPosition.y + 150f, showTime - 0.2f).SetDelay(0.2f);
                break;
            case FlyType.Fly_Scale:
                trans.DOScale(Vector3.zero, 0.2f).From();
                break;
        }
        // Any FlyType without a case is shown without animation but is still removed after
        // showTime.
        GameObject.Destroy(tip, showTime);
    }
}
