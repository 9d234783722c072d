/// <summary>
/// 滑动Item：各列表的格子基类，即 DynamicInfinityItem2
/// </summary>
public class DynamicInfinityItem : DynamicInfinityItem2
{
}
