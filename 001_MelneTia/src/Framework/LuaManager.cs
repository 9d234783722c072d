/*
 * Wraps a single xLua LuaEnv behind a lazily created singleton, and reads Lua files from
 * Util.DataPath.
 */
using System.IO;
using XLua;

namespace Framework
{
    /// <summary>
    /// 全局唯一的Lua虚拟机
    /// </summary>
    public class LuaManager
    {
        private static LuaManager instance;
        private LuaEnv luaEnv = new LuaEnv();

        public static LuaManager GetInstance()
        {
            if (instance == null)
            {
                instance = new LuaManager();
            }
            return instance;
        }

        public object[] DoString(string chunk)
        {
            return luaEnv.DoString(chunk);
        }
    }

    /// <summary>
    /// 读取Lua文件：路径相对于数据目录
    /// </summary>
    public class LuaFileUtils
    {
        public static LuaFileUtils Instance { get; } = new LuaFileUtils();

        public byte[] ReadFile(string fileName)
        {
            // Path.Combine returns fileName alone if it is rooted, so an absolute path bypasses
            // the data directory.
            return File.ReadAllBytes(Path.Combine(Util.DataPath, fileName));
        }
    }
}
