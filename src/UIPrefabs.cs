/*
 * Loads UI prefabs by name from Assets/Prefabs/UI through ResourceHelper, caches each loaded
 * prefab, and returns a fresh instance on every call. A prefab that fails to load is not cached,
 * so later calls try again and return null in the meantime.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPrefabs
{
    private static Dictionary<string, GameObject> mDict = new Dictionary<string, GameObject>();

    public static GameObject GetInstance<T>()
    {
        // Uses the type's name after the last dot, so A.B.Panel looks up Panel.
        string[] names = typeof(T).ToString().Split('.');
        return GetInstance(names[names.Length-1]);
    }

    public static GameObject GetInstance(string name)
    {
        GameObject res = null;

        if (!mDict.ContainsKey(name))
        {
            //这里实现读取prefab方法 Load和Unload
            string pfName = string.Format("Assets/Prefabs/UI/{0}.prefab", name);
            GameObject baseprefab = Singleton<ResourceHelper>.GetInstance().Load<GameObject>(pfName, null);
            if (baseprefab != null)
                mDict[name] = baseprefab;
        }

        if (mDict.ContainsKey(name))
        {
            res = GameObject.Instantiate(mDict[name]);
        }

        return res;
    }

}
