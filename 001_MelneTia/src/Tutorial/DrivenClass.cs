namespace Tutorial
{
    /// <summary>
    /// Derives from BaseClass, so BaseClass's members and extension methods apply to it too.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class DrivenClass : BaseClass
    {
        public int DMF { get; set; }

        public void GenericMethod<T>()
        {
            UnityEngine.Debug.Log("GenericMethod<" + typeof(T) + ">, DMF = " + DMF);
        }
    }
}
