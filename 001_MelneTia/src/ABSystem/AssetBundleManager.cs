/*
 * Loads an asset bundle from a file under the project data folder in the background and hands the
 * bundle's main asset to a callback. The shared Instance lazily creates one host GameObject whose
 * component runs each load as a coroutine, because the manager itself is not a MonoBehaviour. A
 * dotted asset name is turned into a file path and the bundle is opened asynchronously. The
 * callback fires only when a bundle was actually opened.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ABSystem
{
    public class AssetBundleInfo
    {
        /// <summary>
        /// Holds the bundle's main asset as read by LoadAsync.
        /// </summary>
        public UnityEngine.Object mainObject;
    }

    /// <summary>
    /// 异步加载资源：资源名 "Assets.Art.HotPrefab.A.B.prefab" 对应文件 Assets/Art/HotPrefab/A/B.prefab，
    /// 加载完成后（下一帧起）回调
    /// </summary>
    public class AssetBundleManager
    {
        public static AssetBundleManager Instance { get; } = new AssetBundleManager();

        class Loader : MonoBehaviour { }

        private Loader loader;

        public void Load(string assetName, Action<AssetBundleInfo> callBack)
        {
            // Unity's == reports a destroyed component as null, so the host object is built again
            // if it was destroyed.
            if (loader == null)
            {
                loader = new GameObject("AssetBundleManager").AddComponent<Loader>();
            }
            loader.StartCoroutine(LoadAsync(assetName, callBack));
        }

        IEnumerator LoadAsync(string assetName, Action<AssetBundleInfo> callBack)
        {
            // Worked example: for "Assets.Art.HotPrefab.A.B.prefab", ext is the index of the last
            // dot. The middle "Art.HotPrefab.A.B" becomes "Art/HotPrefab/A/B", and ".prefab" is
            // appended unchanged. The name must start with "Assets." and have a dot after that
            // prefix, or Substring throws.
            int ext = assetName.LastIndexOf('.');
            string path = assetName.Substring("Assets.".Length, ext - "Assets.".Length).Replace('.', '/') + assetName.Substring(ext);
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Application.dataPath + "/" + path);
            yield return request;
            // If the file could not be opened as a bundle, the callback is never invoked, so the
            // caller hears nothing.
            if (request.assetBundle != null)
            {
                callBack(new AssetBundleInfo { mainObject = request.assetBundle.mainAsset });
            }
        }
    }
}
