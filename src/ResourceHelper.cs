/*
 * Resolves resource paths to asset bundles through a JSON map read from Resources and a bundle
 * manifest, then loads assets either synchronously or through a throttled asynchronous queue.
 * Synchronous loads walk the full dependency list, load each missing bundle from StreamingAssets
 * and pass the bundles to ResourceCache. Asynchronous loads build a ResourceRequest that counts
 * down one arrival per bundle. Bundles already returned by ResourceCache.GetBundle arrive at once;
 * the rest become AssetProcessor entries, which Update, registered with GameManager in Init,
 * starts and polls at most six at a time. Init must run before any release-mode load, since it
 * fills resourceMap and assetBundleManifest. When UseReleaseResource is false, every load method
 * returns null or does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 资源管理器
/// </summary>
public class ResourceHelper : Singleton<ResourceHelper>
{
    /// <summary>
    /// One entry of the resource map: resPath is the lookup key, abName picks the bundle, and
    /// resName is the asset name passed to LoadAsset inside that bundle.
    /// </summary>
    [System.Serializable]
    public class ResourceInfo
    {
        public string resName;
        public string resPath;
        public string abName;
    }

    /// <summary>
    /// Wraps the list in an object because JsonUtility.FromJson needs an object at the top level,
    /// not a bare array.
    /// </summary>
    [System.Serializable]
    public class ResourceInfoList
    {
        public List<ResourceInfo> infoList = new List<ResourceInfo>();
    }

    /// <summary>
    /// One asynchronous bundle file load, either waiting or in flight. callback may hold several
    /// combined delegates when other requests ask for the same bundle name while it loads.
    /// </summary>
    public class AssetProcessor
    {
        public string assetBundelName;
        public Callback<AssetBundle> callback;
        public AssetBundleCreateRequest request;
    }

    /// <summary>
    /// Upper bound on entries in loadingProcessorList; EnqueueProcessor and Update only start a new
    /// file load while the list is below this.
    /// </summary>
    private const int maxConcurrent = 6;
    private AssetBundleManifest assetBundleManifest = null;
    /// <summary>
    /// Processors held back by the limit, taken in arrival order by Update.
    /// </summary>
    private Queue<AssetProcessor> waitingProcessorQueue = new Queue<AssetProcessor>();
    /// <summary>
    /// Processors with an AssetBundleCreateRequest in flight, polled by Update.
    /// </summary>
    private List<AssetProcessor> loadingProcessorList = new List<AssetProcessor>();
    private Dictionary<string, ResourceInfo> resourceMap = new Dictionary<string, ResourceInfo>();

    /// <summary>
    /// Keeps each ResourceRequest referenced until its last bundle arrives; OnAssetLoaded removes
    /// it.
    /// </summary>
    private static List<ResourceRequest> resourceRequestList = new List<ResourceRequest>();
    /// <summary>
    /// Scratch list for LoadMainAssetBundle, cleared on every call and copied before ResourceCache
    /// gets it.
    /// </summary>
    private static List<ResourceCache.BundleCache> cacheBundles = new List<ResourceCache.BundleCache>();

    /// <summary>
    /// Tracks one asynchronous load of a bundle plus all its dependencies; loadingDeepCount starts
    /// at the number of bundles to wait for.
    /// </summary>
    public class ResourceRequest
    {
        public string assetBundelName;
        public int loadingDeepCount;
        public Callback<AssetBundle> allAssetLoadedCall;
        private AssetBundle mainBundle;
        private List<ResourceCache.BundleCache> depenBundles;

        /// <summary>
        /// Called once per bundle in the request, either at once or from Update. The bundle whose
        /// name equals assetBundelName becomes mainBundle; every other non-null bundle is passed to
        /// AddBundelRef and kept in depenBundles. A null bundle still counts down, so a failed file
        /// does not stall the request. Example: a main bundle with two dependencies starts at 3; on
        /// the third call the count hits 0, the dependencies are linked to the main bundle, the
        /// callback fires and the request leaves resourceRequestList.
        /// </summary>
        public void OnAssetLoaded(AssetBundle bundle)
        {
            if (bundle != null && assetBundelName == bundle.name)
            {
                mainBundle = bundle;
            }
            else if (bundle != null)
            {
                if (depenBundles == null)
                    depenBundles = new List<ResourceCache.BundleCache>();

                ResourceCache.BundleCache cell = ResourceCache.AddBundelRef(bundle);
                depenBundles.Add(cell);
            }

            loadingDeepCount--;
            if (loadingDeepCount == 0)
            {
                // If the main bundle never arrived non-null, the callback receives null; the
                // asynchronous loaders log a warning in that case.
                ResourceCache.AddBundelDepenRef(mainBundle, depenBundles);
                allAssetLoadedCall(mainBundle);
                ResourceHelper.resourceRequestList.Remove(this);
            }
        }
    }

    public bool Init()
    {
        // In this mode Init loads nothing, so resourceMap and the manifest stay empty.
        if(!UseReleaseResource())
        {
            return true;
        }

        Debug.Log("Resource Init");
        resourceMap.Clear();
        string json = Resources.Load("Data/ResourceMap").ToString();
        ResourceInfoList resourceList = JsonUtility.FromJson<ResourceInfoList>(json);
        // Dictionary.Add throws on a repeated key, so each resPath must appear only once in the
        // map.
        resourceList.infoList.ForEach(x => resourceMap.Add(x.resPath, x));

        string path = "StandaloneWindows";
        #region Code对应平台的ab包
        // The value assigned in this region decides which platform's manifest bundle is read from
        // StreamingAssets.
        path = "Android";
        #endregion
        AssetBundle manifest = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + path);
        assetBundleManifest = manifest.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        // Unload(false) frees the manifest bundle itself but keeps the AssetBundleManifest already
        // loaded from it usable.
        manifest.Unload(false);

        // Queued asynchronous loads are started and polled only through this per-frame hook.
        GameManager.GetInstance().AddUpdateDelegate(Update);
        return true;
    }

    #region 旧资源加载接口
    /// <summary>
    /// 加载预制体
    /// </summary>
    /// <param name="resourcePath"></param>
    /// <returns></returns>
    public GameObject LoadPrefab(string resourcePath)
    {
        return ResourceHelper.GetInstance().Load<GameObject>(resourcePath);
    }

    /// <summary>
    /// 加载游戏物体
    /// </summary>
    /// <param name="resourcePath"></param>
    /// <returns></returns>
    public GameObject LoadGameObject(string resourcePath, ResourceNode resNode = null)
    {
        if (resourcePath == null || resourcePath.Length == 0)
        {
            return null;
        }

        if(this.UseReleaseResource())
        {
            ResourceInfo node = GetResourceNode(resourcePath);
            if (node == null)
                return null;

            AssetBundle bundle = LoadMainAssetBundle(node.abName);
            if (bundle == null)
            {
                Debug.LogWarning(string.Format("Can not found assetbundle by name:{0}", node.abName));
                return null;
            }

            GameObject prefab = (GameObject)bundle.LoadAsset(node.resName, typeof(GameObject));
            if (prefab == null)
            {
                return null;
            }

            GameObject gameobject = GameObject.Instantiate(prefab);
            // The bundle name is recorded either on the caller's node or on a new ResourceNode on
            // the instance, so destroying that node later hands the name to
            // ResourceCache.RemoveBundelRef.
            if(resNode != null)
            {
                resNode.AddAssetRef(bundle.name);
            }
            else
            {
                ResourceNode newNode = gameobject.AddComponent<ResourceNode>();
                newNode.AddAssetRef(bundle.name);
            }           
            return gameobject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Synchronous path. A main bundle already in ResourceCache only gains a reference. Otherwise
    /// each dependency from GetDependenciesNames is taken from the cache or loaded from
    /// StreamingAssets, referenced and collected, and a missing one is logged and skipped. The main
    /// bundle is then loaded from file and linked to the collected dependencies. The result is null
    /// when that file fails to load, and the callers log it.
    /// </summary>
    private AssetBundle LoadMainAssetBundle(string assetBundleName)
    {
        cacheBundles.Clear();

        AssetBundle bundle = ResourceCache.GetBundle(assetBundleName);
        if (bundle != null)
        {
            ResourceCache.AddBundelRef(bundle);
            return bundle;
        }

        ResourceCache.BundleCache cache = null;
        List<string> depenNames = GetDependenciesNames(assetBundleName);
        for(int i = 0;i<depenNames.Count;i++)
        {
            bundle = ResourceCache.GetBundle(depenNames[i]);
            if(bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" +depenNames[i]);
                if (bundle == null)
                {
                    Debug.LogErrorFormat("LoadMainAssetBundle:asset name {0} lost depen asset bundle {1}", 
                        assetBundleName, depenNames[i]);
                    continue;
                }
            }
            cache = ResourceCache.AddBundelRef(bundle);
            cacheBundles.Add(cache);
        }

        bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + assetBundleName);
        // A copy is passed because the static cacheBundles is cleared on the next call.
        ResourceCache.AddBundelDepenRef(bundle, new List<ResourceCache.BundleCache>(cacheBundles));
        return bundle;
    }

    //加载资源
    public T Load<T>(string resourcePath, ResourceNode resNode = null) where T : UnityEngine.Object
    {
        // Null or empty paths return null before any map lookup.
        if (resourcePath == null || resourcePath.Length == 0)
        {
            return null;
        }
        if(this.UseReleaseResource())
        {
            ResourceInfo node = GetResourceNode(resourcePath);
            if (node == null)
                return null;

            AssetBundle bundle = LoadMainAssetBundle(node.abName);            
            if (bundle == null)
            {
                Debug.LogWarning(string.Format("Can not found assetbundle by name:{0}", node.abName));
                return null;
            }

            // Passing typeof(T) filters by type, so an asset with this name but another type
            // yields null.
            UnityEngine.Object asset = bundle.LoadAsset(node.resName, typeof(T));
            if (asset == null)
                return null;

            // Unlike LoadGameObject, no ResourceNode is added when resNode is null, so no node
            // records the bundle name.
            if (resNode != null)
            {
                resNode.AddAssetRef(bundle.name);
            }
            return asset as T;
        }
        else
        {
            return null;
        }
    }
    #endregion

    #region 新加载接口
    //异步加载GameObject
    public void LoadGameObjectAsync(string resourcePath, bool addResNode, Callback<GameObject> resourceLoadedCall)
    {
        // When the loaded asset is not a GameObject, resourceLoadedCall is never invoked. When
        // addResNode is false, no node records the bundle name.
        LoadObjectAsync(resourcePath, (UnityEngine.Object obj, AssetBundle ab) =>
                {
                    GameObject go = obj as GameObject;
                    if (go == null)
                    {
                        return;
                    }
                    else
                    {
                        GameObject gameObject = GameObject.Instantiate(go);
                        if (addResNode)
                        {
                            ResourceNode resNode = gameObject.AddComponent<ResourceNode>();
                            if (ab != null)
                                resNode.AddAssetRef(ab.name);
                        }
                        resourceLoadedCall(gameObject);
                    }
                });
    }

    //异步加载抽象类
    public void LoadObjectAsync(string resourcePath,
        Callback<UnityEngine.Object, AssetBundle> resourceLoadedCall)
    {
        // An empty path, non-release mode, an unknown path, a missing bundle or a missing asset
        // all end without calling resourceLoadedCall, so callers must not rely on it running. When
        // every bundle is cached the callback runs inside this call; otherwise it runs later from
        // Update.
        if (resourcePath == null || resourcePath.Length == 0)
        {
            return;
        }

        if(UseReleaseResource())
        {
            ResourceInfo node = GetResourceNode(resourcePath);
            if (node == null)
                return;

            LoadMainAssetBundleAsync(node.abName, (AssetBundle assetBundle) =>
            {
                if (assetBundle == null)
                {
                    Debug.LogWarning(string.Format("Can not found assetbundle by name:<{0}>", node.abName));
                    return;
                }

                // Loading without a type returns an asset of any type with this name.
                UnityEngine.Object asset = assetBundle.LoadAsset(node.resName);
                if (asset != null)
                {
                    if (resourceLoadedCall != null)
                        resourceLoadedCall(asset, assetBundle);
                }
                else
                {
                    Debug.LogWarning(string.Format("Can not load asset <{0}> from asset bundle <{1}>",
                        node.resName, node.abName));
                }
            });
        }
    }

    //异步加载抽象类
    public void LoadAsync<T>(string resourcePath,
        Callback<T, AssetBundle> resourceLoadedCall) where T : UnityEngine.Object
    {
        // Same flow as LoadObjectAsync, but the asset is requested as T, so a same-named asset of
        // another type is reported as not loadable.
        if (resourcePath == null || resourcePath.Length == 0)
        {
            return;
        }
        if(UseReleaseResource())
        {
            ResourceInfo node = GetResourceNode(resourcePath);
            if (node == null)
                return;

            LoadMainAssetBundleAsync(node.abName, (AssetBundle assetBundle) =>
            {
                if (assetBundle == null)
                {
                    Debug.LogWarning(string.Format("Can not found assetbundle by name:<{0}>", node.abName));
                    return;
                }
                T asset = assetBundle.LoadAsset<T>(node.resName);
                if (asset != null)
                {
                    if (resourceLoadedCall != null)
                        resourceLoadedCall(asset, assetBundle);
                }
                else
                {
                    Debug.LogWarning(string.Format("Can not load asset <{0}> from asset bundle <{1}>",
                        node.resName, node.abName));
                }
            });
        }
    }

    //异步加载AssetBundle资源
    private void LoadMainAssetBundleAsync(string assetBundleName, Callback<AssetBundle> allAssetLoadedCall)
    {
        // A cached main bundle is referenced and handed back at once without visiting its
        // dependencies; otherwise a full dependency request is built.
        AssetBundle bundle = ResourceCache.GetBundle(assetBundleName);
        if (bundle != null)
        {
            ResourceCache.AddBundelRef(bundle);
            allAssetLoadedCall(bundle);
            return;
        }
        this.CreateProcessorDeep(assetBundleName, allAssetLoadedCall);
    }

    //异步加载策略对象
    private void CreateProcessorDeep(string assetBundleName, 
        Callback<AssetBundle> allAssetLoadedCall)
    {
        // GetDependenciesNames returns the shared _depenNames list, so the main name is appended
        // to that list. Example: main "ui" with dependencies "common" and "font" gives common,
        // font, ui, and a count of 3.
        List<string> depenNames = GetDependenciesNames(assetBundleName);
        depenNames.Add(assetBundleName);
        ResourceRequest request = new ResourceRequest();
        request.assetBundelName = assetBundleName;
        request.loadingDeepCount = depenNames.Count;
        request.allAssetLoadedCall = allAssetLoadedCall;
        resourceRequestList.Add(request);

        AssetBundle bundle = null;
        for (int i = 0; i < depenNames.Count; ++i)
        {
            bundle = ResourceCache.GetBundle(depenNames[i]);
            // Cached bundles count down at once; every other bundle gets its own processor whose
            // callback is this request's OnAssetLoaded.
            if (bundle == null)
            {
                AssetProcessor processor = new AssetProcessor();
                processor.assetBundelName = depenNames[i];
                processor.callback = new Callback<AssetBundle>(request.OnAssetLoaded);
                this.EnqueueProcessor(processor);
            }
            else
            {
                request.OnAssetLoaded(bundle);
            }
        }
    }

    //加载策略队列
    private void EnqueueProcessor(AssetProcessor processor)
    {
        // Starts the load at once while fewer than maxConcurrent are in flight; otherwise Update
        // starts it later.
        if (loadingProcessorList.Count < maxConcurrent)
        {
            ProcessorExcute(processor);
        }
        else
        {
            waitingProcessorQueue.Enqueue(processor);
        }
    }

    //策略执行
    private void ProcessorExcute(AssetProcessor processor)
    {
        // If a load of the same bundle name is already in flight, the new callback is combined
        // onto it, so one file read serves both requests and the list does not grow; otherwise a
        // LoadFromFileAsync is started and tracked.
        AssetProcessor loadingProcessor = null;
        if (loadingProcessorList.Count > 0)
            loadingProcessor = loadingProcessorList.Find((AssetProcessor p) =>
            {
                return processor.assetBundelName == p.assetBundelName;
            });

        if (loadingProcessor == null)
        {
            processor.request = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/" + processor.assetBundelName);
            loadingProcessorList.Add(processor);
        }
        else
        {
            loadingProcessor.callback += processor.callback;
        }
    }

    /// <summary>
    /// First moves waiting processors into flight while room remains; a waiting processor whose
    /// bundle has since appeared in ResourceCache is answered directly. Then polls every in-flight
    /// request and fires the combined callback of each finished one with its bundle, which is null
    /// if the file failed.
    /// </summary>
    public void Update()
    {
        AssetProcessor handlingAsset = null;
        while (loadingProcessorList.Count < maxConcurrent && waitingProcessorQueue.Count > 0)
        {
            handlingAsset = waitingProcessorQueue.Dequeue();

            AssetBundle bundle = ResourceCache.GetBundle(handlingAsset.assetBundelName);
            if (bundle != null)
            {
                handlingAsset.callback(bundle);
            }
            else
            {
                ProcessorExcute(handlingAsset);
            }
        }

        for (int i = 0; i < loadingProcessorList.Count;)
        {
            handlingAsset = loadingProcessorList[i];
            if (handlingAsset.request.isDone)
            {
                handlingAsset.callback(handlingAsset.request.assetBundle);
                // Removed by index after the callback; a callback that starts new loads only
                // appends to the list, so i still points at this entry, and i advances only when
                // nothing is removed so no entry is skipped.
                loadingProcessorList.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
    #endregion

    #region 对AssetBundle的操作

    /// <summary>
    /// Shared result buffer; a list returned by GetDependenciesNames stays valid only until the
    /// next call.
    /// </summary>
    private List<string> _depenNames = new List<string>();
    /// <summary>
    /// 获得所有依赖项
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <returns></returns>
    private List<string> GetDependenciesNames(string assetBundleName)
    {
        // Collects transitive dependencies depth-first, deepest first, each name once, without the
        // bundle itself. Example: A depends on B and B on C; walking A visits B, which adds C
        // first, then B is added, giving C, B.
        _depenNames.Clear();
        GetDependenciesDeep(assetBundleName);
        return _depenNames;
    }

    //递归调用
    private void GetDependenciesDeep(string assetBundleName)
    {
        string[] depenNames = assetBundleManifest.GetDirectDependencies(assetBundleName);
        if (depenNames != null && depenNames.Length > 0)
        {
            for (int i = 0; i < depenNames.Length; i++)
            {
                GetDependenciesDeep(depenNames[i]);
                if (!_depenNames.Contains(depenNames[i]))
                {
                    _depenNames.Add(depenNames[i]);
                }
            }
        }
    }

    #endregion
    //是否使用打包资源
    public bool UseReleaseResource()
    {
        // In the Windows editor the choice comes from GameMain's useReleaseResource flag, false
        // when GameMain.Get() returns null; on every other platform the result is true.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (GameMain.Get() != null)
                return GameMain.Get().useReleaseResource;
            else
                return false;
        }
        return true;
    }

    //通过资源节点获取
    private ResourceInfo GetResourceNode(string resPath)
    {
        // Logs and returns null for an unknown path; every load method stops when it gets null.
        if (!resourceMap.ContainsKey(resPath))
        {
            Debug.LogWarning("Can not find asset bundle path in resource map by path:" +resPath);
            return null;
        }
        return resourceMap[resPath];
    }

    /// <summary>
    /// Same lookup as GetResourceNode, returning only the bundle name.
    /// </summary>
    public string ResPathToABName(string resPath)
    {
        if (!resourceMap.ContainsKey(resPath))
        {
            Debug.LogWarning("Can not find asset bundle path in resource map by path:" +resPath);
            return null;
        }
        return resourceMap[resPath].abName;
    }
}
