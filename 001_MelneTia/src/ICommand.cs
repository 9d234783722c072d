/// <summary>
/// 命令接口类
/// </summary>
public interface ICommand
{
    /// <summary>
    /// 执行命令
    /// </summary>
    /// <param name="message"></param>
    void Execute(IMessage message);
}
