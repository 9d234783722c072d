using UnityEngine.UI;

/// <summary>
/// 圆形头像
/// </summary>
public class CircleImage : Image
{
}
