using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Lets the user drag the button inside its parent rect. On release it slides to the nearest edge,
/// and two taps with no drag between them invoke doubleClick.
/// </summary>
public class FloatButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{

    /// <summary>
    /// UI Canvas
    /// </summary>
    private RectTransform canvas;
    /// <summary>
    /// RectTransform of the object registered to the mouse event
    /// </summary>
    private RectTransform imgRect;
    /// <summary>
    ///  Offset to draw
    /// </summary>
    private Vector2 offset = new Vector3();
    /// <summary>
    /// Narrow size magnification ratio of the registered object
    /// </summary>
    private Vector3 imgReduceScale = new Vector3(0.8f, 0.8f, 1f);
    /// <summary>
    /// Original scale of registration object
    /// </summary>
    private Vector3 imgNormalScale = new Vector3(1, 1, 1);
    /// <summary>
    /// UI screen半径
    /// </summary>
    private Vector2 screenSize = new Vector2(1366 / 2, 768 / 2);
    /// <summary>
    /// Double click event handler
    /// </summary>
    public Action doubleClick;
    /// <summary>
    /// Number of clicks
    /// </summary>
    private int hitCount = 0;

    /// <summary>
    /// Is it being dragged?
    /// </summary>
    private bool isDraging = false;

    protected Coroutine m_Coroutine;

    /// <summary>
    /// Called when clicked
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        //Convert to UI screen position
        Vector2 v1 = eventData.position;
        Vector2 v2 = new Vector2();

        //If you can convert, do the following
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, v1, eventData.enterEventCamera, out v2))
        {
            //Calculate the offset (because the part touched is not the center position)
            offset = imgRect.anchoredPosition - v2;
            // Counts only presses that map into the canvas. OnDrag resets the count, so it reaches
            // 2 only with no drag in between. There is no time limit between the two taps.
            hitCount++;
        }

    }

    /// <summary>
    /// Called on drag
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        hitCount = 0;
        isDraging = true;
        //Convert to UI screen position
        Vector2 fromScreenPoint = eventData.position;
        Vector2 v2 = new Vector2();
        //If you can convert, do the following
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, fromScreenPoint, eventData.enterEventCamera, out v2))
        {
            //Move while adding offset
            Vector2 to = offset + v2;
            //Restrict the move to the screen
            if (to.y >= -screenSize.y && to.y <= screenSize.y && to.x >= -screenSize.x && to.x <= screenSize.x)
                imgRect.anchoredPosition = to;   
        }
    }

    /// <summary>
    /// Mouse up
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        offset = Vector2.zero;
        if (isDraging)
        {
            isDraging = false;
        }
        else
        {
            // The second undragged release fires the callback and restarts the count. A release
            // after a drag fires nothing.
            if (hitCount == 2)
            {
                hitCount = 0;
                if (doubleClick != null)
                    doubleClick(); //發送雙擊事件
            }
        }

        Vector2 pos = imgRect.anchoredPosition;
        //find nearest position
        float dist1 = Math.Abs(pos.y - screenSize.y);
        // Distances to the top, bottom, left and right edges, in that order. The switch below
        // relies on this index order. Example: screenSize (683, 384) and pos (600, 100) give 284,
        // 484, 1283 and 83, so the right edge wins.
        float dist2 = Math.Abs(pos.y - -screenSize.y);
        float dist3 = Math.Abs(pos.x - -1 * screenSize.x);
        float dist4 = Math.Abs(pos.x - 1 * screenSize.x);
        float[] dategroup = new float[] { dist1, dist2, dist3, dist4 };

        int index = 0;
        float minValue = 0;
        for (int i = 0; i < dategroup.Length; i++)
        {
            if (i == 0)
            {
                minValue = dategroup[i];
                index = i;
            }
            else
            {
                if (dategroup[i] < minValue)
                {
                    minValue = dategroup[i];
                    index = i;
                }
            }
        }

        var rectImage = imgRect.rect;
        // Half the width is the inset on every edge, so the button's center never lands exactly on
        // the border.
        float halfWidth = rectImage.width / 2;   
        Vector2 endPos = Vector2.zero;
        switch (index)
        {
            case 0:
                // Only the axis facing the chosen edge changes. The other coordinate is kept from
                // the release point.
                endPos = new Vector2(pos.x, screenSize.y - halfWidth);
                break;
            case 1:
                endPos = new Vector2(pos.x, -screenSize.y + halfWidth);
                break;
            case 2:
                endPos = new Vector2(-screenSize.x + halfWidth, pos.y);
                break;
            case 3:
                endPos = new Vector2(screenSize.x - halfWidth, pos.y);
                break;
        }
        //Move to nearest position
        StartMoveToPos(pos, endPos, 0.2f);
    }

    /// <summary>
    /// 設置默認位置
    /// </summary>
    public void SetDefaultPos()
    {
        // This sets canvas, imgRect and the bounds, which the pointer handlers depend on. Bounds
        // are half the parent's size, replacing the 1366x768 defaults.
        imgRect = GetComponent<RectTransform>();
        RectTransform parent = transform.parent.GetComponent<RectTransform>();
        print("Screen.width>>"+ parent.rect.width + ", Screen.height>>"+ parent.rect.height);
        screenSize.x = parent.rect.width / 2;
        screenSize.y = parent.rect.height / 2;
        canvas = transform.parent.GetComponent<RectTransform>();
        var startPos = imgRect.anchoredPosition;
        var endPos = Vector2.zero;
        endPos.x = screenSize.x - imgRect.rect.width / 2;
        // The default spot is three quarters of the way down from center. For a 768-high parent
        // that is y = -288.
        endPos.y = -screenSize.y * 0.75f;
        StartMoveToPos(startPos, endPos, 0.2f);
    }

    #region 位移动画

    public void StartMoveToPos(Vector2 startPos, Vector2 v2Pos, float delay)
    {

        // Stops any running slide first, so two coroutines never write anchoredPosition in the
        // same frame.
        if (m_Coroutine != null)
        {
            base.StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = base.StartCoroutine(TweenMoveToPos(startPos, v2Pos, delay));
    }

    protected IEnumerator TweenMoveToPos(Vector2 pos, Vector2 v2Pos, float delay)
    {
        bool isCycle = true;
        float t = 0;
        while (isCycle)
        {
            t += Time.deltaTime;
            Vector2 vec2;
            // The last step writes the exact target rather than a lerp value. In the else branch
            // t/delay stays below 1.
            if (t >= delay)
            {
                vec2 = v2Pos;
                isCycle = false;
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            else
            {
                vec2 = Vector2.Lerp(pos, v2Pos, t / delay);
            }
            imgRect.anchoredPosition = vec2;
            // Advances one step per rendered frame, so the slide takes about delay seconds
            // whatever the frame rate.
            yield return new WaitForEndOfFrame();
        }
    }

    #endregion

    /// <summary>
    /// Raise the end drag event
    /// </summary>
    /// <param name="eventData"> Data associated with the event</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        offset = Vector2.zero;
    }
    public void OnPointerEnter(PointerEventData eventData) {
    }
    public void OnPointerExit(PointerEventData eventData) {
    }
}
