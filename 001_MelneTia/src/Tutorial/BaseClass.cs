/*
 * Exposes a static field and method and an instance property and method to XLua, each method
 * logging its value.
 */
namespace Tutorial
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class BaseClass
    {
        public int BMF { get; set; }
        /// <summary>
        /// Shared by every instance; starts at 1.
        /// </summary>
        public static int BSF = 1;

        public static void BSFunc()
        {
            UnityEngine.Debug.Log("Driven Static Func, BSF = " + BSF);
        }

        public void BMFunc()
        {
            UnityEngine.Debug.Log("Driven Member Func, BMF = " + BMF);
        }
    }
}
