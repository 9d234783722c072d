/*
 * Small static helpers shared across the client: component lookup by child path, MD5 hex digests,
 * fixed-length char buffers, Unix time in milliseconds, and the StreamingAssets-based data path.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using R_Tools;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 通用工具：查找组件、md5、定长字符数组、时间与路径
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 按路径查找子节点上的组件（组件以类型名给出）；路径为空时取节点本身
        /// </summary>
        public static Component Get(string component, Transform root, string path)
        {
            Transform node = string.IsNullOrEmpty(path) ? root : root.Find(path);
            if (node == null)
            {
                Debuger.LogError("Util.Get: 找不到节点 " + root.name + "/" + path);
                return null;
            }
            // GetComponent with a type-name string returns null when no such component is on the
            // node, and this branch logs nothing.
            return node.GetComponent(component);
        }

        public static Component Get(string component, GameObject root, string path)
        {
            return Get(component, root.transform, path);
        }

        public static T Get<T>(Transform root, string path) where T : Component
        {
            // Only the short type name is used, so the lookup matches the class name and ignores
            // the namespace.
            return Get(typeof(T).Name, root, path) as T;
        }

        public static T Get<T>(GameObject root, string path) where T : Component
        {
            return Get<T>(root.transform, path);
        }

        /// <summary>
        /// 32位小写md5
        /// </summary>
        public static string md5(string source)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(source));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, e.g. 10 becomes
                // "0a", giving 32 characters in all.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 定长字符数组：超出截断，不足补0
        /// </summary>
        public static char[] GetStringLenght(string str, int length)
        {
            // Example: ("abc", 5) gives a, b, c, \0, \0, and ("abcdef", 4) gives abcd. A null str
            // yields all zeros, and a negative length makes the array allocation throw.
            char[] chars = new char[length];
            if (str != null)
            {
                str.CopyTo(0, chars, 0, Math.Min(str.Length, length));
            }
            return chars;
        }

        /// <summary>
        /// 当前时间（1970年起的毫秒数）
        /// </summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 数据目录（配置表所在）
        /// </summary>
        public static string DataPath
        {
            get { return Application.streamingAssetsPath + "/"; }
        }

        /// <summary>
        /// 包内资源目录
        /// </summary>
        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }
    }
}
