/*
 * Extension methods, marked for XLua, that log and return the DMF or BMF value, and call
 * GenericMethod with string.
 */
using UnityEngine;

namespace Tutorial
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public static class DrivenClassExtensions
    {
        public static int GetSomeData(this DrivenClass obj)
        {
            UnityEngine.Debug.Log("GetSomeData ret = " + obj.DMF);
            return obj.DMF;
        }

        public static int GetSomeBaseData(this BaseClass obj)
        {
            UnityEngine.Debug.Log("GetSomeBaseData ret = " + obj.BMF);
            return obj.BMF;
        }

        public static void GenericMethodOfString(this DrivenClass obj)
        {
            // Fixes the type argument to string, so callers get a method with no type parameter.
            obj.GenericMethod<string>();
        }
    }
}
