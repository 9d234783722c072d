// A small replacement of the xLua plug-in (not xLua's code): the attributes that the scripts put on
// their classes. Nothing is generated from them here; they only mark what xLua would bind or patch.
using System;

namespace XLua
{
    /// <summary>How the code for a class that Lua calls would be generated; No binds it by reflection.</summary>
    public enum GenFlag
    {
        No = 0,
    }

    /// <summary>Marks a type that Lua code calls into.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Delegate, Inherited = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }

    /// <summary>Marks a class whose methods a Lua hot-fix may replace.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class HotfixAttribute : Attribute
    {
    }
}
