// A small replacement of the xLua plug-in (not xLua's code): C# handles on Lua values. The generated
// methods of the program's half of XLua.DelegateBridge call Lua functions through this half.
using System;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua
{
    /// <summary>A Lua value kept alive for C# by a reference in the registry.</summary>
    public abstract class LuaBase : IDisposable
    {
        public LuaEnv luaEnv;
        public int luaReference;

        protected LuaBase(int reference, LuaEnv env)
        {
            luaReference = reference;
            luaEnv = env;
        }

        /// <summary>Drops the reference, so that Lua may collect the value.</summary>
        public virtual void Dispose()
        {
            lock (luaEnv.luaEnvLock)
            {
                if (luaEnv.rawL != IntPtr.Zero && luaReference > 0)
                    KLua.FromIntPtr(luaEnv.rawL).Unref(LuaRegistry.Index, luaReference);
                luaReference = 0;
            }
        }
    }

    /// <summary>A Lua table held by C#; pushing it back to Lua gives the same table.</summary>
    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaEnv env) : base(reference, env)
        {
        }
    }

    public abstract class DelegateBridgeBase : LuaBase
    {
        /// <summary>Registry reference of the error handler that calls through this bridge use.</summary>
        public int errorFuncRef;

        protected DelegateBridgeBase(int reference, LuaEnv env) : base(reference, env)
        {
            errorFuncRef = env.errorFuncRef;
        }
    }

    /// <summary>A Lua function that C# calls, with the call sequence of the generated methods.</summary>
    public partial class DelegateBridge : DelegateBridgeBase
    {
        public DelegateBridge(int reference, LuaEnv env) : base(reference, env)
        {
        }

        /// <summary>lua_pcall; on an error the stack goes back to below the handler and a LuaException is thrown.</summary>
        public void PCall(IntPtr L, int nArgs, int nResults, int errFunc)
        {
            KLua l = KLua.FromIntPtr(L);
            if (l.PCall(nArgs, nResults, errFunc) != LuaStatus.OK)
                LuaEnv.ThrowError(l, errFunc - 1);
        }
    }
}
