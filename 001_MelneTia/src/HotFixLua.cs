/*
 * Runs Lua scripts named in one comma-separated string: each path is read through LuaFileUtils,
 * decoded as UTF-8 and executed by the shared LuaManager, in list order.
 */
using Framework;
using UnityEngine;
using System.Text;
using System;

public class HotFixLua
{
    LuaManager _luaManeger;
    public HotFixLua()
    {

        _luaManeger = LuaManager.GetInstance();
    }
    
    public void SetHotFixLua(string _text)
    {
        Debug.LogError("==============SetHotFixLua===============");
        string[] _luaPath = _text.Split(","[0]);

        for (int i = 0; i < _luaPath.Length; i++)
        {
            // Skips blank entries, such as the last one produced by "a.lua,".
            if (_luaPath[i] == string.Empty)
            {
                continue;
            }
            byte[] _msg = LuaFileUtils.Instance.ReadFile(_luaPath[i]);
            string _lua = System.Text.Encoding.UTF8.GetString(_msg);
            _luaManeger.DoString(_lua);
        }

    }

}
