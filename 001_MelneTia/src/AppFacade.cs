/*
 * Gives global access, by type name, to components on the scene object named GameManager, and
 * caches each lookup. It also turns nonzero server reply codes into a logged error plus a tip
 * page. GetManager finds the component by its type name and stores it, and the generic overload
 * casts that result. CheckErorrCode reads the TipsCode table through ConfigManager and opens the
 * UIDisplayTips page with the matching text.
 */
using System.Collections.Generic;
using MySocket;
using R_Tools;
using UnityEngine;

/// <summary>
/// 管理器基类：挂在 GameManager 物体上
/// </summary>
public class Manager : MonoBehaviour
{
}

/// <summary>
/// 消息接口
/// </summary>
public interface IMessage
{
}

/// <summary>
/// 控制器接口
/// </summary>
public interface IController
{
}

/// <summary>
/// 程序门面：按名字取 GameManager 物体上的管理器
/// </summary>
public class AppFacade
{
    private static AppFacade instance;
    public static AppFacade Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AppFacade();
            }
            return instance;
        }
    }

    /// <summary>
    /// Maps a type name to its component; an entry holds null when the last lookup found nothing.
    /// </summary>
    private Dictionary<string, Component> managers = new Dictionary<string, Component>();

    public object GetManager(string typeName)
    {
        Component manager;
        // A cached entry that is null, or whose component was destroyed (Unity's == treats it as
        // null), triggers a fresh lookup. A missing GameManager is therefore searched for again on
        // each call.
        if (!managers.TryGetValue(typeName, out manager) || manager == null)
        {
            GameObject go = GameObject.Find("GameManager");
            manager = go == null ? null : go.GetComponent(typeName);
            managers[typeName] = manager;
        }
        return manager;
    }

    public T GetManager<T>(string typeName) where T : class
    {
        // Returns null when the component is missing or is not a T.
        return GetManager(typeName) as T;
    }

    /// <summary>
    /// 消息返回码不为0时记下错误，并把 TipsCode 表里该码的文字提示给用户
    /// </summary>
    public static void CheckErorrCode(MsgHead head)
    {
        if (head.uHandleCode != 0)
        {
            Debuger.LogError(string.Format("消息 {0}/{1} 错误码：{2}", head.uMainID, head.uAssistantID, head.uHandleCode));
            Configuration.TipsCode tip;
            // A code with no row in TipsCode is only logged, and no page is shown.
            if (ConfigManager.GetTipsCode().TryGetValue((int)head.uHandleCode, out tip))
            {
                TTUIPageManager.GetInstance().ShowPageByNameAndData("UIDisplayTips", tip.erorrCode);
            }
        }
    }
}
