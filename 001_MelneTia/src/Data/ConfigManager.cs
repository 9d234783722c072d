/*
 * Reads JSON tables from the Config folder under Util.DataPath and keeps each one in a static
 * field after the first read. Load reads the whole file synchronously and passes it through
 * DecryptDES when AppConst.DesMode is on. It then maps the text with LitJson. Language and
 * TipsCode rows are re-keyed by id, and DirCode maps straight to a province-to-cities dictionary.
 */
using System.Collections.Generic;
using System.IO;
using Framework;
using LitJson;

namespace Configuration
{
    /// <summary>
    /// 界面文本
    /// </summary>
    public class Language
    {
        public int id;
        public string Chinese;
        public string English;
    }

    /// <summary>
    /// 提示语
    /// </summary>
    public class TipsCode
    {
        public int id;
        public string erorrCode;
    }

    // 以下配置表只在 xLua 的 DelegateBridge 里出现
    public class IDWordsDesc { }
    public class Active { }
    public class GameRule { }
    public class HuType { }
    public class QuickChat { }
    public class SDKTips { }
    public class ShareInfo { }
}

/// <summary>
/// 配置表：数据目录 Config/ 下的json文件，读一次后缓存
/// </summary>
public static class ConfigManager
{
    static Dictionary<int, Configuration.Language> language;
    static Dictionary<int, Configuration.TipsCode> tipsCode;
    static Dictionary<string, List<string>> dirCode;

    static T Load<T>(string name)
    {
        // A missing file makes File.ReadAllText throw to the caller.
        string json = File.ReadAllText(Util.DataPath + "Config/" + name);
        if (AppConst.DesMode)
        {
            json = StringEncryption.DecryptDES(json, AppConst.Des_Key);
        }
        return JsonMapper.ToObject<T>(json);
    }

    public static Dictionary<int, Configuration.Language> GetLanguage()
    {
        if (language == null)
        {
            language = new Dictionary<int, Configuration.Language>();
            // Add throws on a repeated id, so ids in Language.txt must be unique.
            foreach (Configuration.Language row in Load<List<Configuration.Language>>("Language.txt"))
            {
                language.Add(row.id, row);
            }
        }
        return language;
    }

    public static Dictionary<int, Configuration.TipsCode> GetTipsCode()
    {
        if (tipsCode == null)
        {
            tipsCode = new Dictionary<int, Configuration.TipsCode>();
            foreach (Configuration.TipsCode row in Load<List<Configuration.TipsCode>>("TipsCode.txt"))
            {
                // TipsCode.txt ids must be unique for the same reason; AppFacade.CheckErorrCode
                // looks rows up by reply code.
                tipsCode.Add(row.id, row);
            }
        }
        return tipsCode;
    }

    /// <summary>
    /// 省 -> 市列表
    /// </summary>
    public static Dictionary<string, List<string>> GetDirCode()
    {
        if (dirCode == null)
        {
            // The file must be a JSON object whose values are string arrays, for example {"A":
            // ["x", "y"]}.
            dirCode = Load<Dictionary<string, List<string>>>("DirCode.txt");
        }
        return dirCode;
    }
}
