/*
 * Holds one cell's area in content coordinates, where rows go down as negative y, and tests it
 * against the mask rectangle.
 */
using UnityEngine;

/// <summary>
/// 列表一项的范围：mRect 的 y 是项的上沿（向下为负），mEndRect 是同一项以下沿为 y 的范围，用于和遮罩比较
/// </summary>
public class DynamicRect
{
    public Rect mRect;
    public Rect mEndRect;
    public int Index;

    public DynamicRect(float x, float y, float width, float height, int index)
    {
        Index = index;
        mRect = new Rect(x, y, width, height);
        // Moving y down by one height makes the Rect run from the cell's bottom up to its top, the
        // upward form that Rect.Overlaps compares.
        mEndRect = new Rect(x, y - height, width, height);
    }

    public bool Overlaps(Rect otherRect)
    {
        return mEndRect.Overlaps(otherRect);
    }
}
