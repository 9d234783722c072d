/*
 * Base for a recycled list item: SetDRect assigns its DynamicRect and shows the item only when
 * that is non-null, and SetData stores data, then calls OnUpdateDataHandler and OnRenderer.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
//-------------------------------------

/// <summary>
/// 滑动Item
/// </summary>
public class DynamicInfinityItem2 : MonoBehaviour
{
    public delegate void OnSelect(DynamicInfinityItem2 item);
    public delegate void OnUpdateData(DynamicInfinityItem2 item);

    public OnSelect OnSelectHandler;
    public OnUpdateData OnUpdateDataHandler;

    protected DynamicRect mDRect;
    protected System.Object mData;

    // 框架处理，一般不需要外部调用
    public void SetDRect(DynamicRect value)
    {
        mDRect = value;

        gameObject.SetActive(value != null);
    }

    // 框架处理，一般不需要外部调用
    public DynamicRect GetDRect()
    {
        return mDRect;
    }

    // 设置这个Item的数据
    // <data> 数据
    public void SetData(System.Object data)
    {
        // Null is ignored, so the previous data and display stay.
        if (data == null)
            return;

        mData = data;

        if (OnUpdateDataHandler != null)
            OnUpdateDataHandler(this);

        OnRenderer();
    }

    // 显示这个Item所必需要显示的组件，只有这些显示的组件才会去计算数据和消耗内存
    protected virtual void OnRenderer()
    {

    }

    // 抓去这个Item的数据
    public System.Object GetData()
    {
        return mData;
    }

    /// <summary>
    /// Fixed default row height that subclasses may override.
    /// </summary>
    public virtual int GetCellHeigh()
    {
        return 115;
    }

    // 抓去这个Item的数据，并转换成指定类型
    public T GetData<T>()
    {
        // Throws InvalidCastException when the stored data is not a T.
        return (T)mData;
    }
}
