/*
 * Every method logs its argument; TestFunc and TestFunc2 each pair public overloads with a private
 * double overload, and the class is marked for XLua.
 */
namespace Tutorial
{

    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PrivateOverrideClass
    {
        public void TestFunc(int i)
        {
            UnityEngine.Debug.Log("TestFunc(int i), i = " + i);
        }

        public void TestFunc(string i)
        {
            UnityEngine.Debug.Log("TestFunc(string i), i = " + i);
        }

        /// <summary>
        /// Private, so C# callers outside this class choose between only the int and string
        /// overloads of TestFunc.
        /// </summary>
        private void TestFunc(double i)
        {
            UnityEngine.Debug.Log("TestFunc(double i), i = " + i);
        }

        public void TestFunc3(int i)
        {
            UnityEngine.Debug.Log("TestFunc(int i), i = " + i);
        }

        public void TestFunc2(string i)
        {
            UnityEngine.Debug.Log("TestFunc(string i), i = " + i);
        }

        private void TestFunc2(double i)
        {
            UnityEngine.Debug.Log("TestFunc(double i), i = " + i);
        }

    }
}
