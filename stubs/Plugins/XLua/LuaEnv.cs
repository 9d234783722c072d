// A small replacement of the xLua plug-in (not xLua's code): one Lua 5.4 state (KeraLua) that runs
// chunks, hands Lua functions to C# as DelegateBridge objects and sends Lua's print to Debug.Log.
using System;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua
{
    /// <summary>An error raised by Lua code; the message is Lua's, followed by Lua's traceback.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public class LuaEnv : IDisposable
    {
        /// <summary>Taken around every use of the state; Lua itself is not thread safe.</summary>
        public readonly object luaEnvLock = new object();
        /// <summary>The main thread of the state; Zero once disposed.</summary>
        public IntPtr rawL;
        public ObjectTranslator translator;
        /// <summary>Registry reference of the handler that pcalls use: it adds the traceback to the message.</summary>
        public int errorFuncRef;

        static readonly LuaFunction log = Log;
        KLua state;

        const string Boot = @"
            local log = ...
            print = function(...)
                local t = table.pack(...)
                for i = 1, t.n do t[i] = tostring(t[i]) end
                local err = log(table.concat(t, '\t', 1, t.n))
                if err then error(err, 2) end
            end
            return function(e) return debug.traceback(tostring(e), 2) end";

        public LuaEnv()
        {
            state = new KLua(true) { Encoding = System.Text.Encoding.UTF8 };
            rawL = state.Handle;
            translator = new ObjectTranslator(this, state);
            if (state.LoadString(Boot, "xlua") != LuaStatus.OK)
                ThrowError(state, 0);
            state.PushCFunction(log);
            if (state.PCall(1, 1, 0) != LuaStatus.OK)
                ThrowError(state, 0);
            errorFuncRef = state.Ref(LuaRegistry.Index);
        }

        /// <summary>Runs a chunk and returns what it returns, read as C# objects (a function as a DelegateBridge).</summary>
        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            lock (luaEnvLock)
            {
                if (state == null)
                    throw new ObjectDisposedException(nameof(LuaEnv));
                int oldTop = state.GetTop();
                state.RawGetInteger(LuaRegistry.Index, errorFuncRef);
                if (state.LoadString(chunk, chunkName) != LuaStatus.OK || state.PCall(0, -1, oldTop + 1) != LuaStatus.OK)
                    ThrowError(state, oldTop);
                try
                {
                    var results = new object[state.GetTop() - oldTop - 1];
                    for (int i = 0; i < results.Length; i++)
                        results[i] = translator.GetObject(rawL, oldTop + 2 + i, typeof(object));
                    return results;
                }
                finally
                {
                    state.SetTop(oldTop);
                }
            }
        }

        /// <summary>Takes the error message off the stack, cuts the stack back to oldTop and throws it.</summary>
        internal static void ThrowError(KLua l, int oldTop)
        {
            string message = l.Type(-1) == LuaType.String ? l.ToString(-1, false) : "error object is a " + l.TypeName(-1);
            l.SetTop(oldTop);
            throw new LuaException(message);
        }

        /// <summary>Closes the state; the objects that Lua held are let go.</summary>
        public void Dispose()
        {
            lock (luaEnvLock)
            {
                if (state == null)
                    return;
                rawL = IntPtr.Zero;
                state.Dispose();
                state = null;
                translator.Clear();
            }
        }

        /// <summary>print's way out: one string in, nil or the text of a C# exception back.</summary>
        static int Log(IntPtr L)
        {
            KLua l = KLua.FromIntPtr(L);
            try
            {
                UnityEngine.Debug.Log("LUA: " + l.ToString(1, false));
                return 0;
            }
            catch (Exception e)
            {
                l.PushString(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }
    }
}
