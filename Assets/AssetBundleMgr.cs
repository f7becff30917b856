/*
 * Loads asset bundles from the streaming assets folder and keeps a reference count for each
 * bundle, keyed by name in a dictionary. The manifest is read only when first needed, by loading
 * the bundle named "StreamingAssets" and reading its AssetBundleManifest asset. LoadBundle uses
 * that manifest to load each dependency before the bundle it asked for. Loading a name that is
 * already present only raises its count, and UnLoadBundle lowers it, disposing the bundle at zero.
 * The asset lookups work only on bundles that are already in the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class AssetBundleMgr : LordeTra.SingletonClass<AssetBundleMgr>
{
    public   string                               releativeBuildPath = "Assets/BundleRes/";
    public   string                               releativeSavedPath = "Assets/StreamingAssets/";
    private AssetBundleManifest                   m_MainAssetBundleManifest;
    private Dictionary<string, ABInfo>            bundles            = new Dictionary<string, ABInfo>();

    public AssetBundleManifest mainAssetBundleManifest
    {
        get
        {
            // On first access this loads the manifest bundle and reads the manifest from it, then
            // caches the result.
            if (m_MainAssetBundleManifest == null)
            {
                LoadOneBundle("StreamingAssets");
                m_MainAssetBundleManifest = LoadAssetFromBundle<AssetBundleManifest>("StreamingAssets", "AssetBundleManifest");
            }
            return m_MainAssetBundleManifest;
        }
    }
    public string buildAssetBundlePath
    {
        get
        {
            return Application.dataPath + "/BundleRes";
        }
    }
    public string savedAssetBundlePath
    {
        get
        {
            return Application.streamingAssetsPath + "/";
        }
    }
    public void LoadBundle(string bundleName, bool loadallAssets = true)
    {
        // The dependencies named by the manifest are loaded first, then the bundle itself.
        string[] dependencies = mainAssetBundleManifest.GetAllDependencies(bundleName);
        foreach (var dependency in dependencies)
        {
            if(!string.IsNullOrEmpty(dependency))
            LoadOneBundle(dependency);
        }
        LoadOneBundle(bundleName);
    }
    void LoadOneBundle(string bundleName, bool loadAllAssets = true)
    {
        // "StreamingAssets" keeps its case because the manifest getter looks it up by that exact
        // name; any other name is lower-cased, so "UI/Main" is stored as "ui/main".
        if (!bundleName.Equals("StreamingAssets"))
        {
            bundleName = bundleName.ToLower();
        }
        ABInfo inAB;
        // A repeated load only raises the count and reads no file, so each load needs a matching
        // UnLoadBundle.
        if (bundles.TryGetValue(bundleName, out inAB))
        {
            inAB.refCount++;
            return;
        }
        // The path is the streaming assets folder plus the key, for example
        // "<streamingAssets>/ui/main".
        string path = Path.Combine(savedAssetBundlePath, bundleName);
        AssetBundle bundle = AssetBundle.LoadFromFile(path);
        inAB = new ABInfo(bundleName, bundle);
        bundles.Add(bundleName, inAB);
        if (loadAllAssets)
        {
            bundle.LoadAllAssets();
        }
    }
    public void UnLoadBundle(string bundleName)
    {
        // The name is used as given, without lower-casing, so it matches only a key in the form
        // LoadOneBundle stored; an unknown name does nothing.
        if (bundles.TryGetValue(bundleName, out ABInfo inAB))
        {
            inAB.refCount--;
            // The bundle is disposed and its key removed only when the count reaches exactly zero.
            if (inAB.refCount == 0)
            {
                inAB.Dispose();
                bundles.Remove(bundleName);
            }
        }
    }
    public T LoadAssetFromBundle<T>(string bundleName, string prefab) where T : UnityEngine.Object
    {
        ABInfo inAB;
        // When the bundle is not loaded, this logs an error naming the bundle and the asset and
        // returns null.
        if (bundles.TryGetValue(bundleName, out inAB))
        {
            return inAB.assetBundle.LoadAsset<T>(prefab);
        }
        Debug.LogError(string.Format("获取{0}上的资源{1}出错", bundleName, prefab));
        return null;
    }
    public Object[] LoadAllAssetsFromBundle(string bundleName)
    {
        ABInfo inAB;
        if (bundles.TryGetValue(bundleName, out inAB))
        {
            return inAB.assetBundle.LoadAllAssets();
        }
        return null;
    }
    public AssetBundleRequest LoadAssetsFromBundleAsyn(string bundleName)
    {
        ABInfo inAB;
        // Returns null when the bundle is not loaded, so callers must check before waiting on the
        // request.
        if (bundles.TryGetValue(bundleName, out inAB))
        {
            return inAB.assetBundle.LoadAllAssetsAsync();
        }
        return null;
    }
}
