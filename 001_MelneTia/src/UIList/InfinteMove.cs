/*
 * Shows a list that scrolls upward without end. InitData rebuilds one clone of the template per
 * data item, stacked itemHeight apart. Update then moves the container up, and each time it passes
 * one item height it steps back and moves the top row to the bottom. InfiniteMoveItem receives
 * each item's data, and subclasses override SetValue to show it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 循环滚动列表的一项
/// </summary>
public class InfiniteMoveItem : MonoBehaviour
{
    protected object data;

    public void Init(object value)
    {
        SetValue(value);
    }

    protected virtual void SetValue(object value)
    {
        data = value;
    }
}

/// <summary>
/// 循环向上滚动的列表：每项由模板 item 复制，滚出顶部的项移到末尾
/// </summary>
public class InfinteMove : MonoBehaviour
{
    public GameObject item;
    public float itemHeight = 40f;
    public float speed = 30f;

    private RectTransform rect;

    /// <summary>
    /// Needs the template to carry an InfiniteMoveItem; rows are placed from y 0 downward, e.g. the
    /// third at -80 with the default height.
    /// </summary>
    public void InitData(IList datas)
    {
        rect = GetComponent<RectTransform>();
        // Destroy takes effect at the end of the frame, so the old children are still in the
        // hierarchy while the new ones are added.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < datas.Count; i++)
        {
            GameObject go = Instantiate(item, transform);
            go.SetActive(true);
            go.transform.localPosition = new Vector3(0, -i * itemHeight, 0);
            go.GetComponent<InfiniteMoveItem>().Init(datas[i]);
        }
        rect.anchoredPosition = Vector2.zero;
    }

    void Update()
    {
        // Scrolling waits until InitData has run and at least two rows exist.
        if (rect == null || transform.childCount < 2)
        {
            return;
        }
        Vector2 pos = rect.anchoredPosition;
        pos.y += speed * Time.deltaTime;
        // With speed 30 and itemHeight 40, y goes from 39 to 42 in a 0.1 s frame and wraps to 2.
        // Each row moves up 40 to offset that drop, so nothing jumps on screen.
        if (pos.y >= itemHeight)
        {
            pos.y -= itemHeight;
            // 滚出顶部的第一项接到最后
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                child.localPosition = new Vector3(0, child.localPosition.y + itemHeight, 0);
            }
            Transform first = transform.GetChild(0);
            // The top row goes below the last row, and becoming the last sibling keeps child order
            // the same as screen order for the next wrap.
            first.localPosition = new Vector3(0, -(transform.childCount - 1) * itemHeight, 0);
            first.SetAsLastSibling();
        }
        rect.anchoredPosition = pos;
    }
}
