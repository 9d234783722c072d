/// <summary>
/// 视图接口
/// </summary>
public interface IView
{
    /// <summary>
    /// 接收到消息的处理
    /// </summary>
    /// <param name="message"></param>
    void OnMessage(IMessage message);
}
