/*
 * Keeps one lazily created instance of each page class, found by reflection and cached by name,
 * and a back list whose last entry is the top. Pages report back through PopNode and
 * AddCurrentPage, and ClosePage re-shows the new top, so a page hidden by a HideOther page comes
 * back when that page closes.
 */
using System;
using System.Collections.Generic;
using MelneTia.UI;
using R_Tools;

/// <summary>
/// 页面管理：页面按类名创建并缓存；返回栈里是需要返回的页面，栈顶之下的页面在栈顶页面关闭时重新显示
/// </summary>
public class TTUIPageManager
{
    private static TTUIPageManager instance;

    public static TTUIPageManager GetInstance()
    {
        if (instance == null)
        {
            instance = new TTUIPageManager();
        }
        return instance;
    }

    private Dictionary<string, TTUIPage> allPages = new Dictionary<string, TTUIPage>();
    /// <summary>
    /// Index Count-1 is the top, and a page appears at most once because PopNode removes it before
    /// adding it again.
    /// </summary>
    private List<TTUIPage> backNodes = new List<TTUIPage>();
    /// <summary>
    /// Fixed-layer pages recorded by AddCurrentPage; they are removed only by ClosePageHide and
    /// HideAllUIPage.
    /// </summary>
    private List<TTUIPage> currentPages = new List<TTUIPage>();

    /// <summary>
    /// 按类名取页面，第一次取时创建；没有这个页面类则返回null
    /// </summary>
    TTUIPage GetPage(string pageName)
    {
        TTUIPage page;
        if (allPages.TryGetValue(pageName, out page))
        {
            return page;
        }
        // Only the assembly that defines TTUIPage is scanned, and only the simple class name is
        // matched, so with two same-named page classes the first one enumerated wins. A failed
        // lookup is not cached, so every later request scans and logs again.
        foreach (Type type in typeof(TTUIPage).Assembly.GetTypes())
        {
            if (type.Name == pageName && type.IsSubclassOf(typeof(TTUIPage)) && !type.IsAbstract)
            {
                page = (TTUIPage)Activator.CreateInstance(type);
                allPages.Add(pageName, page);
                return page;
            }
        }
        Debuger.LogError("没有页面：" + pageName);
        return null;
    }

    public void ShowPage(string pageName)
    {
        TTUIPage page = GetPage(pageName);
        if (page != null)
        {
            page.Show();
        }
    }

    /// <summary>
    /// 先设置页面数据再显示，页面在 Active 里读取
    /// </summary>
    public void ShowPageByNameAndData(string pageName, object pageData)
    {
        TTUIPage page = GetPage(pageName);
        if (page != null)
        {
            page.Data = pageData;
            page.Show();
        }
    }

    /// <summary>
    /// 关闭页面；它在返回栈顶时，重新显示它下面的页面
    /// </summary>
    public void ClosePage(string pageName)
    {
        TTUIPage page;
        if (!allPages.TryGetValue(pageName, out page))
        {
            return;
        }
        // Whether the page is on top is checked before it is removed. Example: with back list [A,
        // B], closing B leaves [A] and shows A, while closing A hides it and leaves B alone.
        bool isTop = backNodes.Count > 0 && backNodes[backNodes.Count - 1] == page;
        backNodes.Remove(page);
        page.Hide();
        if (isTop && backNodes.Count > 0)
        {
            backNodes[backNodes.Count - 1].Show();
        }
    }

    /// <summary>
    /// 只隐藏页面，不显示返回栈里的其它页面
    /// </summary>
    public void ClosePageHide(string pageName)
    {
        TTUIPage page;
        if (allPages.TryGetValue(pageName, out page))
        {
            backNodes.Remove(page);
            currentPages.Remove(page);
            page.Hide();
        }
    }

    public bool IsActive(string pageName)
    {
        TTUIPage page;
        return allPages.TryGetValue(pageName, out page) && page.isActive();
    }

    public Dictionary<string, TTUIPage> GetAllPages()
    {
        // Returns the live dictionary, so changes made by the caller change the cache.
        return allPages;
    }

    /// <summary>
    /// 隐藏所有活动页面，keepPages 的键是要保留的页面
    /// </summary>
    public void HideAllUIPage(Dictionary<string, string> keepPages)
    {
        foreach (KeyValuePair<string, TTUIPage> item in allPages)
        {
            // keepPages must not be null; only its keys are checked and its values are ignored.
            if (!keepPages.ContainsKey(item.Key) && item.Value.isActive())
            {
                backNodes.Remove(item.Value);
                currentPages.Remove(item.Value);
                item.Value.Hide();
            }
        }
    }

    /// <summary>
    /// 页面显示后入返回栈（已在栈里则移到栈顶）；栈顶是 HideOther 时隐藏栈里其它页面
    /// </summary>
    public void PopNode(TTUIPage page)
    {
        if (!page.CheckIfNeedBack())
        {
            return;
        }
        backNodes.Remove(page);
        backNodes.Add(page);
        if (page.mode == UIMode.HideOther)
        {
            // The loop starts below the new top, and hidden pages stay in the list so ClosePage
            // can show them again. Example: adding C in HideOther mode to [A, B] gives [A, B, C]
            // with A and B hidden, and closing C then shows B.
            for (int i = backNodes.Count - 2; i >= 0; i--)
            {
                if (backNodes[i].isActive())
                {
                    backNodes[i].Hide();
                }
            }
        }
    }

    /// <summary>
    /// 记录当前显示的固定层页面
    /// </summary>
    public void AddCurrentPage(TTUIPage page)
    {
        if (!currentPages.Contains(page))
        {
            currentPages.Add(page);
        }
    }
}
