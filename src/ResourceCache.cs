/*
 * Reference-counts loaded AssetBundles by name. When a bundle's count reaches zero it is unloaded
 * together with its assets, and one reference is released on each of its dependencies. Global
 * cache groups pin bundles: a bundle named in a group gets one extra reference when it is cached
 * or, if already cached, when it is first named, and removing the last group naming it releases
 * that reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceCache {

    public class BundleCache {
        public AssetBundle assetBundle;
        public int refCount;
        /// <summary>
        /// Each dependency is released once when this bundle's count reaches zero.
        /// </summary>
        List<BundleCache> depenList;

        public void SetDepenBundles(List<BundleCache> depenList) {
            // Replaces any previously set dependency list.
            this.depenList = depenList;
        }

        public void AddDepenBundle(BundleCache depen) {
            if (depenList == null) {
                depenList = new List<BundleCache>();
            }
            depenList.Add(depen);
        }

        public void RemoveDepenBundleRef() {
            if (depenList == null) {
                return;
            }
            for (int i = 0; i < depenList.Count; i++) {
                RemoveBundelRef(depenList[i]);
            }
        }
    }

    /// <summary>
    /// Maps a group name to the bundle names added through AddGlobalCache, which RemoveGlobalCache
    /// releases together.
    /// </summary>
    static Dictionary<string, List<string>> globalCacheGroups = new Dictionary<string, List<string>>();
    /// <summary>
    /// Bundle names currently pinned by a group, with the number of times each was added;
    /// AddBundelRef checks only whether the key exists.
    /// </summary>
    static Dictionary<string, int> globalCacheCounter = new Dictionary<string, int>();
    static Dictionary<string, BundleCache> bundleDict = new Dictionary<string, BundleCache>();

    
    // bundle manager
    public static AssetBundle GetBundle(string bundleName) {
        BundleCache bundleCache = null;
        if (bundleDict.TryGetValue(bundleName, out bundleCache)) {
            return bundleCache.assetBundle;
        }
        return null;
    }

    public static BundleCache AddBundelRef(AssetBundle assetBundle) {
        BundleCache bundleCache = null;
        // Keyed by assetBundle.name, so a repeat load of the same bundle only raises the count.
        if (!bundleDict.TryGetValue(assetBundle.name, out bundleCache)) {
            bundleCache = new BundleCache();
            bundleCache.assetBundle = assetBundle;
            bundleCache.refCount = 1;
            // 有globalCache缓存则开始引用计数增加
            if (globalCacheCounter.ContainsKey(assetBundle.name)) {
                // Example: a bundle pinned by a group and loaded once starts at 2. Releasing the
                // load leaves 1 and keeps it loaded until RemoveGlobalCache drops it to 0. Here the
                // extra reference is added only when the entry is first created.
                bundleCache.refCount++;
            }
            bundleDict.Add(assetBundle.name, bundleCache);
        } else {
            bundleCache.refCount++;
        }
        return bundleCache;
    }

    public static BundleCache AddBundelDepenRef(AssetBundle assetBundle, List<BundleCache> depenList) {
        if (assetBundle == null) {
            Debug.LogError("BundleCache AddBundelDepenRef:null assetBundle");
            return null;
        }
        BundleCache currentCache = AddBundelRef(assetBundle);
        if (depenList == null) {
            return currentCache;
        }
        // The dependency list is attached as given; this method adds no references to the
        // dependencies themselves.
        currentCache.SetDepenBundles(depenList);
        return currentCache;
    }
        
    public static void RemoveBundelRef(string bundleName) {
        if (bundleName == null) {
            return;
        }
        BundleCache bundleCache = null;
        // Unknown names are ignored.
        if (bundleDict.TryGetValue(bundleName, out bundleCache)) {
            RemoveBundelRef(bundleCache);
        }
    }

    public static void RemoveBundelRef(BundleCache bundleCache) {
        if (bundleCache == null) {
            return;
        }
        
        bundleCache.refCount--;

        // Only the exact step to zero unloads. Dependencies are released first and the entry is
        // removed, then Unload(true) also destroys objects loaded from the bundle.
        if (bundleCache.refCount == 0) {
            // 减少依赖AssetBundle
            bundleCache.RemoveDepenBundleRef();
            bundleDict.Remove(bundleCache.assetBundle.name);
            bundleCache.assetBundle.Unload(true);
        }
    }

    public static int GetCacheCount() {
        return bundleDict.Count;
    }

    /// <summary>
    /// One line per cached bundle, in the form "RefCount:N|| name".
    /// </summary>
    public static string DumpCacheInfo() {
        string info = string.Empty;
        foreach (KeyValuePair<string, BundleCache> pair in bundleDict) {
            info += "RefCount:" + pair.Value.refCount + "|| " + pair.Key + "\n";
        }
        return info;        
    }

    /// <summary>
    /// Returns the live dictionary, so changes made by the caller act on the cache itself.
    /// </summary>
    public static Dictionary<string, BundleCache> GetDict() {
        return bundleDict;
    }

    public static void AddGlobalCache(string groupName, string path) {
        // 非ABLoad,则不需要引用计数器将不会被加载
        if (!Singleton<ResourceHelper>.GetInstance().UseReleaseResource()) {
            return;
        }
        // Paths that map to no bundle name are skipped.
        string bundleName = Singleton<ResourceHelper>.GetInstance().ResPathToABName(path);
        if (bundleName == null) {
            return;
        }
        List<string> bundleList = null;
        if (!globalCacheGroups.TryGetValue(groupName, out bundleList)) {
            bundleList = new List<string>();
            globalCacheGroups.Add(groupName, bundleList);
        }
        // Adding the same path twice lists the bundle twice in the group and raises its counter
        // twice.
        bundleList.Add(bundleName);

        if (globalCacheCounter.ContainsKey(bundleName)) {
            globalCacheCounter[bundleName]++;
        } else {
            globalCacheCounter.Add(bundleName, 1);
            // 已加载的bundle在首次被缓存组引用时增加引用计数
            BundleCache bundleCache = null;
            if (bundleDict.TryGetValue(bundleName, out bundleCache)) {
                bundleCache.refCount++;
            }
        }
    }

    public static void RemoveGlobalCache(string groupName) {
        List<string> bundleList = null;
        if (globalCacheGroups.TryGetValue(groupName, out bundleList)) {
            for (int i = 0; i < bundleList.Count; i++) {
                // Each list entry lowers the counter once; the pin's one reference is released
                // when no group names the bundle any more.
                if (--globalCacheCounter[bundleList[i]] == 0) {
                    globalCacheCounter.Remove(bundleList[i]);
                    RemoveBundelRef(bundleList[i]);
                }
            }
            globalCacheGroups.Remove(groupName);
        }
    }
}
