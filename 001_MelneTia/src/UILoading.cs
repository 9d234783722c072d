/*
 * Popup spinner. Active kills any running rotation and countdown, then starts an endless linear
 * spin of Circle and a countdown coroutine. The coroutine hides the page after about ten seconds
 * unless Hide runs first. Hide stops both.
 */
using System.Collections;
using System.Collections.Generic;
using MelneTia.UI;
using DG.Tweening;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : TTUIPage
{
    Transform Circle;
    Text text;
    Tweener tween;

    int rotateTime = 10;
    Coroutine OverTime;
    public UILoading()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None, UIMove.None)
    {
        uiPath = "UILoading.prefab";
    }

    public override void Active()
    {
        base.Active();
        // Reset on every showing so that each showing gets the full ten-second timeout.
        rotateTime = 10;
        if (tween != null && tween.IsActive())
        {
            tween.Kill();
        }
        if (OverTime != null)
        {
            TTUIRoot.Instance.StopCoroutine(OverTime);
        }
        OverTime = null;
        tween = null;
        // Because of From, the circle turns from 360 degrees to its current angle once per second,
        // and SetLoops(-1) repeats this without end.
        tween = Circle.DOLocalRotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).From().SetEase(Ease.Linear).SetLoops(-1);
        OverTime = TTUIRoot.Instance.StartCoroutine(HideLoding());
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        Circle = Util.Get("Transform", go, "Circle") as Transform;
        text = Util.Get("Text", go, "Text") as Text;
    }

    public override void Hide()
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill();
        }
        if (OverTime != null)
        {
            TTUIRoot.Instance.StopCoroutine(OverTime);
        }

        OverTime = null;
        base.Hide();
    }

    IEnumerator HideLoding()
    {
        // Takes one tick per second, so starting from 10 the page hides after about ten seconds.
        while (rotateTime > 0)
        {
            yield return new WaitForSeconds(1f);
            rotateTime--;
        }
        Hide();
    }
}
