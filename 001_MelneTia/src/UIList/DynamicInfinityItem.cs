using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DynamicInfinityItem : MonoBehaviour
{
    public delegate void OnSelect(DynamicInfinityItem item);
    public delegate void OnUpdateData(DynamicInfinityItem item);

    public OnSelect OnSelectHandler;
    public OnUpdateData OnUpdateDataHandler;

    protected DynamicRect mDRect;
    protected System.Object mData;

    public void SetDRect(DynamicRect value)
    {
        mDRect = value;

        gameObject.SetActive(value == null ? false : true);
    }

    public DynamicRect GetDRect()
    {
        return mDRect;
    }

    public void SetData(System.Object data)
    {
        if (data == null)
            return;

        mData = data;

        if (OnUpdateDataHandler != null)
            OnUpdateDataHandler(this);

        OnRenderer();
    }

    protected virtual void OnRenderer()
    {

    }

    public System.Object GetData()
    {
        return mData;
    }

    public virtual int GetCellHeigh()
    {
        return 115;
    }

    public T GetData<T>()
    {
        return (T)mData;
    }
}
