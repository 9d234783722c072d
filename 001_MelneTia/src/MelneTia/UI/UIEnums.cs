namespace MelneTia.UI
{
    /// <summary>
    /// 页面所在的容器层
    /// </summary>
    public enum UIType
    {
        Normal,
        Fixed,
        PopUp,
        None,
    }

    /// <summary>
    /// 页面弹出方式：HideOther 隐藏返回栈里在它之下的页面；NoNeedBack 与 None 不入返回栈
    /// </summary>
    public enum UIMode
    {
        DoNothing,
        HideOther,
        NoNeedBack,
        None,
    }

    public enum UICollider
    {
        None,
        Normal,
    }

    /// <summary>
    /// 页面显示时的位移动画
    /// </summary>
    public enum UIMove
    {
        None,
        FromTop,
        RightToLeft,
        Scale,
    }
}
