/// <summary>
/// DetailInfinityList 的一行；这份代码里没有给它绑定数据的页面
/// </summary>
public class DetailItem : DynamicInfinityItem
{
}
