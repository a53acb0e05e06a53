/*
 * Component on loaded objects that remembers the names of the asset bundles its loads came from
 * and, when it is destroyed, passes each name to ResourceCache.RemoveBundelRef. Its load methods
 * forward to ResourceHelper and then record the bundle name on this node.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源节点
/// </summary>
public class ResourceNode : MonoBehaviour
{
    /// <summary>
    /// Lower-cased bundle names, each kept once however many loads used that bundle.
    /// </summary>
    private List<string> refAssets = new List<string>();

	void Awake () {
		
	}
	
	void Start () {
		
	}


    //添加AB包映射
    public void AddAssetRef(string assetName)
    {
        // Lower-casing makes names that differ only in case one entry.
        assetName = assetName.ToLower();
        // 节点已销毁(异步加载在OnDestroy之后完成), 直接释放引用
        if (this == null)
        {
            ResourceCache.RemoveBundelRef(assetName);
            return;
        }
        // A name already present is not added again, so OnDestroy releases each name once for this
        // node.
        string ss = refAssets.Find(s => s == assetName);
        if (ss == null)
        {
            refAssets.Add(assetName);
        }
    }
    #region 旧资源加载接口

    public Object LoadObject(string resourcePath)
    {
        return ResourceHelper.GetInstance().Load<Object>(resourcePath);
    }

    public GameObject LoadGameObject(string resourcePath)
    {
        return ResourceHelper.GetInstance().LoadGameObject(resourcePath,this);
    }
    #endregion

    #region 等价游戏对象加载
    public void LoadObjectAsync(string assetName, 
        Callback<UnityEngine.Object> resourceLoadedCall = null)
    {
        ResourceHelper.GetInstance().LoadObjectAsync(assetName, 
            (UnityEngine.Object obj, AssetBundle ab) =>
            {
                if (resourceLoadedCall != null)
                    resourceLoadedCall(obj);
                if (ab != null)
                    this.AddAssetRef(ab.name);
            });
    }

    /// <summary>
    /// The bundle name is recorded even when the asset is not a GameObject; then nothing is
    /// instantiated and resourceLoadedCall is not invoked.
    /// </summary>
    public void LoadGameObjectAsync(string resourcePath, 
        Callback<UnityEngine.GameObject> resourceLoadedCall = null)
    {
        ResourceHelper.GetInstance().LoadObjectAsync(resourcePath, (UnityEngine.Object obj, AssetBundle ab) =>
        {
            GameObject go = obj as GameObject;
            if (ab != null)
                this.AddAssetRef(ab.name);
            if (go == null)
                return;

            UnityEngine.GameObject gameobject = GameObject.Instantiate(go);
            if (resourceLoadedCall != null)
                resourceLoadedCall(gameobject);
        });
    }

    public Sprite LoadSprite(string resourcePath)
    {
        return ResourceHelper.GetInstance().Load<Sprite>(resourcePath, this);
    }

    /// <summary>
    /// resourceLoadedCall is invoked without a null check here and in LoadTextureAsync, so it must
    /// be non-null.
    /// </summary>
    public void LoadSpriteAsync(string resourcePath,
        Callback<Sprite> resourceLoadedCall)
    {
        ResourceHelper.GetInstance().LoadAsync<Sprite>(resourcePath, 
            (Sprite spr, AssetBundle ab) => {
            resourceLoadedCall(spr);
            if (ab != null)
                this.AddAssetRef(ab.name);
            });
    }

    public void LoadTextureAsync(string resourcePath, 
        Callback<Texture> resourceLoadedCall)
    {
        ResourceHelper.GetInstance().LoadAsync<UnityEngine.Texture>(resourcePath,
            (UnityEngine.Texture tex, AssetBundle ab) => {
            resourceLoadedCall(tex);
            if (ab != null)
                this.AddAssetRef(ab.name);
            });
    }
    #endregion

    private void OnDestroy()
    {
        // One RemoveBundelRef call per recorded name.
        for (int i = 0; i < refAssets.Count; i++)
        {
            ResourceCache.RemoveBundelRef(refAssets[i]);
        }
    }
}
