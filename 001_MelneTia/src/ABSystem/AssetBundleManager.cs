using System;
using System.Collections.Generic;
using UnityEngine;

namespace ABSystem
{
    public class AssetBundleInfo
    {
        public UnityEngine.Object mainObject;
    }

    /// <summary>
    /// 资源加载：资源名 "Assets.Art.HotPrefab.A.B.prefab" 对应文件 Assets/Art/HotPrefab/A/B.prefab，加载一次后缓存
    /// </summary>
    public class AssetBundleManager
    {
        public static AssetBundleManager Instance { get; } = new AssetBundleManager();

        private Dictionary<string, AssetBundleInfo> loaded = new Dictionary<string, AssetBundleInfo>();

        public void Load(string assetName, Action<AssetBundleInfo> callBack)
        {
            AssetBundleInfo info;
            if (!loaded.TryGetValue(assetName, out info))
            {
                int ext = assetName.LastIndexOf('.');
                string path = assetName.Substring(0, ext).Replace('.', '/') + assetName.Substring(ext);
                AssetBundle bundle = AssetBundle.LoadFromFile(Application.dataPath + "/" + path.Substring("Assets/".Length));
                if (bundle == null)
                {
                    return;
                }
                info = new AssetBundleInfo { mainObject = bundle.mainAsset };
                loaded[assetName] = info;
            }
            callBack(info);
        }
    }
}
