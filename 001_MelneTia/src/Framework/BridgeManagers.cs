namespace Framework
{
    // 以下管理器只在 xLua 的 DelegateBridge 里出现
    public class ResourceManager { }
    public class TimerManager { }
    public class ThreadManager { }
    public class ObjectPoolManager { }
}
