/*
 * Lets C# code call one referenced Lua function through typed methods, each method matching one
 * parameter and return signature. Every method runs the same sequence under luaEnv.luaEnvLock.
 * First pcall_prepare pushes the error handler and the target function and returns the handler's
 * stack index. Then the arguments are pushed in order, each converted according to its C# type,
 * and PCall runs the function with a fixed argument and result count. Any single result is read
 * from errFunc + 1, and lua_settop drops everything the call left. The Lua state, translator,
 * errorFuncRef and luaReference are shared, so these steps must stay inside the lock and in this
 * order.
 */
using XLua;
using System.Collections.Generic;
using Configuration;


namespace XLua
{
    public partial class DelegateBridge : DelegateBridgeBase
    {
        
        /// <summary>
        /// Calls the Lua function with one argument and returns its one result as
        /// Dictionary&lt;int, IDWordsDesc&gt;. Worked trace: with 3 slots in use beforehand,
        /// pcall_prepare puts the handler at 4 and the function at 5 and returns 4. p0 lands at 6.
        /// After PCall, the function and its argument are replaced by the result at 5, which is
        /// errFunc + 1. Then lua_settop(L, 3) brings the stack back to its old height.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, IDWordsDesc> __Gen_Delegate_Imp144(object p0)
        {
            // The lock covers the whole push, call and pop sequence because the Lua stack is one
            // shared structure. A call interleaved from another thread would shift every index
            // computed from errFunc.
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                // errFunc is the stack index of the pushed error handler, and every later index in
                // the method is relative to it. It must therefore be taken before anything else is
                // pushed.
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                // PushAny picks the Lua representation from the runtime type of p0, which is why
                // the parameter can be typed as plain object.
                translator.PushAny(L, p0);
                
                // The argument count 1 must equal the number of values pushed after pcall_prepare.
                // The single requested result is what leaves the return value at errFunc + 1.
                PCall(L, 1, 1, errFunc);
                
                
                // GetObject converts the Lua value at errFunc + 1 into the requested dictionary
                // type, and the cast narrows the returned object to the declared type.
                System.Collections.Generic.Dictionary<int, IDWordsDesc> __gen_ret = (System.Collections.Generic.Dictionary<int, IDWordsDesc>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, IDWordsDesc>));
                // Setting the top to errFunc - 1 removes the handler and the result in one step,
                // leaving the stack as it was before pcall_prepare. The converted value is already
                // held in __gen_ret, so nothing is lost.
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Follows the same one-argument, one-result path as the IDWordsDesc method but converts
        /// the result to Dictionary&lt;int, Active&gt;. If the parameter list here changes, the
        /// count passed to PCall has to change with it.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Active> __Gen_Delegate_Imp145(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                // With the function at errFunc + 1 and p0 at errFunc + 2, the count 1 tells the
                // call exactly one argument sits above the function.
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, Active> __gen_ret = (System.Collections.Generic.Dictionary<int, Active>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, Active>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns the Lua function's result for p0 as Dictionary&lt;int, GameRule&gt;. Only one
        /// result slot is requested, so only one value reaches errFunc + 1 for conversion.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, GameRule> __Gen_Delegate_Imp146(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, GameRule> __gen_ret = (System.Collections.Generic.Dictionary<int, GameRule>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, GameRule>));
                // The top is lowered only after the result has been converted, since the
                // conversion reads the slot this call removes.
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Takes one object argument and returns Dictionary&lt;int, HuType&gt;. The argument is
        /// pushed after pcall_prepare, so it sits directly above the function, which is the layout
        /// PCall expects.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, HuType> __Gen_Delegate_Imp147(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, HuType> __gen_ret = (System.Collections.Generic.Dictionary<int, HuType>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, HuType>));
                // The top goes to errFunc - 1 rather than errFunc because the handler also has to
                // be removed. Otherwise each call would leave one extra slot behind, and repeated
                // calls would grow the stack by one each time.
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Converts the single Lua result for p0 into Dictionary&lt;int, Language&gt;, using the
        /// same stack positions as the other one-argument methods.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Language> __Gen_Delegate_Imp148(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                // The requested type is passed to GetObject, so the conversion targets
                // Dictionary<int, Language> and not whatever type the value would map to by
                // default.
                System.Collections.Generic.Dictionary<int, Language> __gen_ret = (System.Collections.Generic.Dictionary<int, Language>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, Language>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// One-argument call returning Dictionary&lt;int, QuickChat&gt;. Its layout is handler at
        /// errFunc, function and then result at errFunc + 1, and p0 at errFunc + 2.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, QuickChat> __Gen_Delegate_Imp149(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, QuickChat> __gen_ret = (System.Collections.Generic.Dictionary<int, QuickChat>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, QuickChat>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns the Lua result for p0 as Dictionary&lt;int, SDKTips&gt;. The stack is restored
        /// to its pre-call height before returning.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, SDKTips> __Gen_Delegate_Imp150(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, SDKTips> __gen_ret = (System.Collections.Generic.Dictionary<int, SDKTips>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, SDKTips>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// One-argument call whose result is converted to Dictionary&lt;int, ShareInfo&gt;. As
        /// elsewhere, the lock is held until the stack is restored, so the result slot cannot be
        /// overwritten between the call and the conversion.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, ShareInfo> __Gen_Delegate_Imp151(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, ShareInfo> __gen_ret = (System.Collections.Generic.Dictionary<int, ShareInfo>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, ShareInfo>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns Dictionary&lt;int, TipsCode&gt; built from the Lua function's single result for
        /// p0.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, TipsCode> __Gen_Delegate_Imp152(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, TipsCode> __gen_ret = (System.Collections.Generic.Dictionary<int, TipsCode>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, TipsCode>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns the result as int[] through GetObject rather than xlua_tointeger, because the
        /// whole Lua value is converted into an array type, not read as one number.
        /// </summary>
        public int[] __Gen_Delegate_Imp153(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                int[] __gen_ret = (int[])translator.GetObject(L, errFunc + 1, typeof(int[]));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Pushes two object arguments in the order p0 then p1, so they arrive as the Lua
        /// function's first and second parameters, and the 2 passed to PCall must match. With
        /// errFunc 4, p0 sits at 6 and p1 at 7, and the ConnectSuccess result ends up at 5.
        /// </summary>
        public ConnectSuccess __Gen_Delegate_Imp154(object p0, object p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                translator.PushAny(L, p1);
                
                // Two arguments and one result. After the call, slots 6 and 7 from the example are
                // gone and only the result remains above the handler.
                PCall(L, 2, 1, errFunc);
                
                
                ConnectSuccess __gen_ret = (ConnectSuccess)translator.GetObject(L, errFunc + 1, typeof(ConnectSuccess));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Takes no arguments, so nothing is pushed between pcall_prepare and PCall and the
        /// argument count is 0. The result still lands at errFunc + 1 because it replaces the
        /// function in that slot.
        /// </summary>
        public GroupDataMode __Gen_Delegate_Imp155()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                GroupDataMode __gen_ret = (GroupDataMode)translator.GetObject(L, errFunc + 1, typeof(GroupDataMode));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// One-argument call whose result is converted to GroupPlayInfo.
        /// </summary>
        public GroupPlayInfo __Gen_Delegate_Imp156(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                GroupPlayInfo __gen_ret = (GroupPlayInfo)translator.GetObject(L, errFunc + 1, typeof(GroupPlayInfo));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Also returns GroupPlayInfo but takes an extra int, so the argument count is 2. The int
        /// is pushed directly as a Lua integer without passing through the translator.
        /// </summary>
        public GroupPlayInfo __Gen_Delegate_Imp157(object p0, int p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                // p1 goes on the stack after p0, which keeps the Lua parameter order the same as
                // the C# parameter order.
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                
                PCall(L, 2, 1, errFunc);
                
                
                GroupPlayInfo __gen_ret = (GroupPlayInfo)translator.GetObject(L, errFunc + 1, typeof(GroupPlayInfo));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns Dictionary&lt;int, FriendGroupOneMemberInfo&gt; from the Lua result for p0,
        /// using the one-argument layout.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, FriendGroupOneMemberInfo> __Gen_Delegate_Imp158(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                System.Collections.Generic.Dictionary<int, FriendGroupOneMemberInfo> __gen_ret = (System.Collections.Generic.Dictionary<int, FriendGroupOneMemberInfo>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.Dictionary<int, FriendGroupOneMemberInfo>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// One object argument and one result, converted to FriendGroupOneInfo.
        /// </summary>
        public FriendGroupOneInfo __Gen_Delegate_Imp159(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                FriendGroupOneInfo __gen_ret = (FriendGroupOneInfo)translator.GetObject(L, errFunc + 1, typeof(FriendGroupOneInfo));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Pushes an object and an int, then converts the single result to LeaveGroupPlayer. The
        /// int reaches Lua as an integer value through xlua_pushinteger.
        /// </summary>
        public LeaveGroupPlayer __Gen_Delegate_Imp160(object p0, int p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                
                PCall(L, 2, 1, errFunc);
                
                
                LeaveGroupPlayer __gen_ret = (LeaveGroupPlayer)translator.GetObject(L, errFunc + 1, typeof(LeaveGroupPlayer));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Same object-plus-int shape as the LeaveGroupPlayer method, but the result is converted
        /// to FriendGroupOneMemberInfo.
        /// </summary>
        public FriendGroupOneMemberInfo __Gen_Delegate_Imp161(object p0, int p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                
                PCall(L, 2, 1, errFunc);
                
                
                FriendGroupOneMemberInfo __gen_ret = (FriendGroupOneMemberInfo)translator.GetObject(L, errFunc + 1, typeof(FriendGroupOneMemberInfo));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns nothing and requests 0 results, so after PCall only the handler remains above
        /// the original stack, and lua_settop(L, errFunc - 1) removes just that. The four arguments
        /// are an object, two integers and a boolean.
        /// </summary>
        public void __Gen_Delegate_Imp162(object p0, int p1, int p2, bool p3)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                LuaDLL.Lua.xlua_pushinteger(L, p2);
                // p3 is pushed as a Lua boolean, so the Lua function receives true or false and
                // not a wrapped C# value.
                LuaDLL.Lua.lua_pushboolean(L, p3);
                
                // The argument count 4 matches the four pushes above, and the 0 means no slot is
                // read back before the stack is reset.
                PCall(L, 4, 0, errFunc);
                
                
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
            }
        }
        
        /// <summary>
        /// Returns an int read straight off the stack with xlua_tointeger, so the result involves
        /// no translator lookup. The arguments are an object, an int, and two more objects.
        /// </summary>
        public int __Gen_Delegate_Imp163(object p0, int p1, object p2, object p3)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                // The stack order is p0, p1, p2, p3 no matter which push call each one uses.
                // Mixing translator pushes with the integer push keeps every parameter in its
                // position.
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                translator.PushAny(L, p2);
                translator.PushAny(L, p3);
                
                PCall(L, 4, 1, errFunc);
                
                
                // The int must be read before lua_settop. Once the top drops to errFunc - 1, the
                // slot at errFunc + 1 no longer holds the result.
                int __gen_ret = LuaDLL.Lua.xlua_tointeger(L, errFunc + 1);
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns nothing and passes two objects and a long to the Lua function.
        /// </summary>
        public void __Gen_Delegate_Imp164(object p0, object p1, long p2)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                translator.PushAny(L, p1);
                // lua_pushint64 keeps all 64 bits of p2. A value such as 2^53 + 1, which is
                // 9007199254740993, would become 9007199254740992 if it went through a double.
                LuaDLL.Lua.lua_pushint64(L, p2);
                
                PCall(L, 3, 0, errFunc);
                
                
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
            }
        }
        
        /// <summary>
        /// Calls the Lua function with no arguments and converts the result to AppFacade.
        /// </summary>
        public AppFacade __Gen_Delegate_Imp165()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                AppFacade __gen_ret = (AppFacade)translator.GetObject(L, errFunc + 1, typeof(AppFacade));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Also returns AppFacade, but passes p0, so its argument count is 1 instead of 0.
        /// </summary>
        public AppFacade __Gen_Delegate_Imp166(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                AppFacade __gen_ret = (AppFacade)translator.GetObject(L, errFunc + 1, typeof(AppFacade));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Passes p0 and converts the single Lua result to Framework.ResourceManager.
        /// </summary>
        public Framework.ResourceManager __Gen_Delegate_Imp167(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                Framework.ResourceManager __gen_ret = (Framework.ResourceManager)translator.GetObject(L, errFunc + 1, typeof(Framework.ResourceManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// One-argument call returning Framework.NetworkManager, with the same stack handling as
        /// the other single-result methods.
        /// </summary>
        public Framework.NetworkManager __Gen_Delegate_Imp168(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                Framework.NetworkManager __gen_ret = (Framework.NetworkManager)translator.GetObject(L, errFunc + 1, typeof(Framework.NetworkManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Converts the Lua result for p0 into Framework.TimerManager.
        /// </summary>
        public Framework.TimerManager __Gen_Delegate_Imp169(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                Framework.TimerManager __gen_ret = (Framework.TimerManager)translator.GetObject(L, errFunc + 1, typeof(Framework.TimerManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Converts the Lua result for p0 into Framework.ThreadManager. The luaEnvLock only
        /// serializes use of the Lua state and says nothing about the returned object.
        /// </summary>
        public Framework.ThreadManager __Gen_Delegate_Imp170(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                Framework.ThreadManager __gen_ret = (Framework.ThreadManager)translator.GetObject(L, errFunc + 1, typeof(Framework.ThreadManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Converts the Lua result for p0 into Framework.ObjectPoolManager.
        /// </summary>
        public Framework.ObjectPoolManager __Gen_Delegate_Imp171(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                Framework.ObjectPoolManager __gen_ret = (Framework.ObjectPoolManager)translator.GetObject(L, errFunc + 1, typeof(Framework.ObjectPoolManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Calls the Lua function with no arguments and converts the result to the IController
        /// interface type.
        /// </summary>
        public IController __Gen_Delegate_Imp172()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                // The conversion targets an interface type, so GetObject is asked for IController
                // rather than a concrete class.
                IController __gen_ret = (IController)translator.GetObject(L, errFunc + 1, typeof(IController));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Passes p0 and returns the result as UnityEngine.GameObject.
        /// </summary>
        public UnityEngine.GameObject __Gen_Delegate_Imp173(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                UnityEngine.GameObject __gen_ret = (UnityEngine.GameObject)translator.GetObject(L, errFunc + 1, typeof(UnityEngine.GameObject));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Expands p2 into separate arguments instead of passing one table, so each element becomes
        /// its own Lua argument after p0 and p1. For example, a three-element p2 gives 2 + 3 = 5
        /// arguments. A null p2 gives 2, and so does an empty array.
        /// </summary>
        public void __Gen_Delegate_Imp174(object p0, object p1, string[] p2)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                translator.PushAny(L, p1);
                // The null check guards the loop. The same null test reappears in the count given
                // to PCall, so the two always agree.
                if (p2 != null) {
                    for (int __gen_i = 0; __gen_i < p2.Length; __gen_i++) {
                        LuaDLL.Lua.lua_pushstring(L, p2[__gen_i]);
                    }
                    
                }
                
                // The count is the two fixed arguments plus however many strings the loop pushed.
                // This keeps the count equal to the number of values above the function.
                PCall(L, 2 + (p2 == null ? 0 : p2.Length), 0, errFunc);
                
                
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
            }
        }
        
        /// <summary>
        /// Takes one fixed object and spreads p1's strings after it. With a two-element p1 the call
        /// gets 1 + 2 = 3 arguments, and with a null p1 it gets 1.
        /// </summary>
        public void __Gen_Delegate_Imp175(object p0, string[] p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                if (p1 != null) {
                    for (int __gen_i = 0; __gen_i < p1.Length; __gen_i++) {
                        LuaDLL.Lua.lua_pushstring(L, p1[__gen_i]);
                    }
                    
                }
                
                // Computed the same way as the loop above, so a null or empty p1 leaves just p0 as
                // the single argument.
                PCall(L, 1 + (p1 == null ? 0 : p1.Length), 0, errFunc);
                
                
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
            }
        }
        
        /// <summary>
        /// Passes two objects and converts the result to UnityEngine.Component.
        /// </summary>
        public UnityEngine.Component __Gen_Delegate_Imp176(object p0, object p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                translator.PushAny(L, p1);
                
                PCall(L, 2, 1, errFunc);
                
                
                UnityEngine.Component __gen_ret = (UnityEngine.Component)translator.GetObject(L, errFunc + 1, typeof(UnityEngine.Component));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Asks GetObject for typeof(object), so the Lua result comes back using the translator's
        /// default mapping for its Lua type, with no cast afterwards.
        /// </summary>
        public object __Gen_Delegate_Imp177(object p0)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                
                PCall(L, 1, 1, errFunc);
                
                
                object __gen_ret = translator.GetObject(L, errFunc + 1, typeof(object));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to SDKManager.
        /// </summary>
        public SDKManager __Gen_Delegate_Imp178()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                SDKManager __gen_ret = (SDKManager)translator.GetObject(L, errFunc + 1, typeof(SDKManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Returns nothing and passes p0 plus three floats, four arguments in all. lua_pushnumber
        /// takes a double, so each float widens to a Lua number without loss.
        /// </summary>
        public void __Gen_Delegate_Imp179(object p0, float p1, float p2, float p3)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                LuaDLL.Lua.lua_pushnumber(L, p1);
                LuaDLL.Lua.lua_pushnumber(L, p2);
                LuaDLL.Lua.lua_pushnumber(L, p3);
                
                PCall(L, 4, 0, errFunc);
                
                
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
            }
        }
        
        /// <summary>
        /// Returns an IEnumerator converted from the Lua result. The float and bool parameters are
        /// pushed as a Lua number and a boolean, in that order, after p0.
        /// </summary>
        public System.Collections.IEnumerator __Gen_Delegate_Imp180(object p0, float p1, bool p2)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                LuaDLL.Lua.lua_pushnumber(L, p1);
                LuaDLL.Lua.lua_pushboolean(L, p2);
                
                // Three arguments in total: p0, the number and the boolean.
                PCall(L, 3, 1, errFunc);
                
                
                System.Collections.IEnumerator __gen_ret = (System.Collections.IEnumerator)translator.GetObject(L, errFunc + 1, typeof(System.Collections.IEnumerator));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to PayManager.
        /// </summary>
        public PayManager __Gen_Delegate_Imp181()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                PayManager __gen_ret = (PayManager)translator.GetObject(L, errFunc + 1, typeof(PayManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Passes two objects and an int, three arguments in all, and converts the result to
        /// System.Collections.IEnumerator.
        /// </summary>
        public System.Collections.IEnumerator __Gen_Delegate_Imp182(object p0, object p1, int p2)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                translator.PushAny(L, p1);
                LuaDLL.Lua.xlua_pushinteger(L, p2);
                
                PCall(L, 3, 1, errFunc);
                
                
                System.Collections.IEnumerator __gen_ret = (System.Collections.IEnumerator)translator.GetObject(L, errFunc + 1, typeof(System.Collections.IEnumerator));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call; the result is converted to BuyCoinInfoMangance.
        /// </summary>
        public BuyCoinInfoMangance __Gen_Delegate_Imp183()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                BuyCoinInfoMangance __gen_ret = (BuyCoinInfoMangance)translator.GetObject(L, errFunc + 1, typeof(BuyCoinInfoMangance));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// Passes p0 and an int, and converts the single result into List&lt;GoodInfo&gt;.
        /// </summary>
        public System.Collections.Generic.List<GoodInfo> __Gen_Delegate_Imp184(object p0, int p1)
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                translator.PushAny(L, p0);
                // p1 is pushed as a Lua integer and becomes the function's second parameter.
                LuaDLL.Lua.xlua_pushinteger(L, p1);
                
                PCall(L, 2, 1, errFunc);
                
                
                System.Collections.Generic.List<GoodInfo> __gen_ret = (System.Collections.Generic.List<GoodInfo>)translator.GetObject(L, errFunc + 1, typeof(System.Collections.Generic.List<GoodInfo>));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to BuyInfoManager.
        /// </summary>
        public BuyInfoManager __Gen_Delegate_Imp185()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                BuyInfoManager __gen_ret = (BuyInfoManager)translator.GetObject(L, errFunc + 1, typeof(BuyInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to GameInfoManager.
        /// </summary>
        public GameInfoManager __Gen_Delegate_Imp186()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                GameInfoManager __gen_ret = (GameInfoManager)translator.GetObject(L, errFunc + 1, typeof(GameInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to InviteNumInfoManager.
        /// </summary>
        public InviteNumInfoManager __Gen_Delegate_Imp187()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                InviteNumInfoManager __gen_ret = (InviteNumInfoManager)translator.GetObject(L, errFunc + 1, typeof(InviteNumInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to LuckydrawInfoManager.
        /// </summary>
        public LuckydrawInfoManager __Gen_Delegate_Imp188()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                LuckydrawInfoManager __gen_ret = (LuckydrawInfoManager)translator.GetObject(L, errFunc + 1, typeof(LuckydrawInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to NoticeInfoManager.
        /// </summary>
        public NoticeInfoManager __Gen_Delegate_Imp189()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                NoticeInfoManager __gen_ret = (NoticeInfoManager)translator.GetObject(L, errFunc + 1, typeof(NoticeInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
        /// <summary>
        /// No-argument call whose result is converted to RankInfoManager. As in every method here,
        /// the stack is reset to errFunc - 1 before the value is returned.
        /// </summary>
        public RankInfoManager __Gen_Delegate_Imp190()
        {
            lock (luaEnv.luaEnvLock) {
                System.IntPtr L = luaEnv.rawL;
                int errFunc = LuaDLL.Lua.pcall_prepare(L, errorFuncRef, luaReference);
                ObjectTranslator translator = luaEnv.translator;
                
                PCall(L, 0, 1, errFunc);
                
                
                RankInfoManager __gen_ret = (RankInfoManager)translator.GetObject(L, errFunc + 1, typeof(RankInfoManager));
                LuaDLL.Lua.lua_settop(L, errFunc - 1);
                return __gen_ret;
            }
        }
        
    }
}
