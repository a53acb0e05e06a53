/*
 * A singleton that holds the scene's UI canvas and a registry of open UI objects keyed by name.
 * OnStart and Reset both look up the canvas object and cache its RectTransform and Canvas, and
 * GetCanvasRect repeats that lookup while the cached rect is null. Callers register each UI under
 * a unique name and can find its root rect by name. Clear closes every registered UI, empties the
 * registry and detaches the canvas's children, while OnUpdate forwards a per-frame call to the
 * subscribed delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    //Canvas矩阵缩放系数改变时，会收到UIManager.GetCanvasRect().rect.size矩阵值的影响
    private GameObject _canvasObject;
    private GameObject _UICamera;
    private RectTransform _canvasRect;
    public Canvas _canvas;
    //  里面存放的都是目前存在的UI  UI的名字 --- UIBase = 代码里面new出来的UI界面
    private Dictionary<string, IUIBase> mUIBases = new Dictionary<string, IUIBase>();

    public void OnStart()
    {
        // Find takes a path here, so the canvas must be an active child named Canvas under a root
        // object named UI; otherwise the cached references stay as they were.
        _canvasObject = GameObject.Find("UI/Canvas");  
        if (_canvasObject != null)
        {
            _canvasRect = _canvasObject.GetComponent<RectTransform>();
            _canvas = _canvasObject.GetComponent<Canvas>();
        }
    }

    public void Reset()
    {
        _canvasObject = GameObject.Find("UI/Canvas");
        if (_canvasObject != null)
        {
            _canvasRect = _canvasObject.GetComponent<RectTransform>();
            _canvas = _canvasObject.GetComponent<Canvas>();
        }
    }
    public GameObject GetCanvasObj()
    {
        return _canvasObject;
    }

    // 获取Canvas的scale
    public float GetCanvasScale()
    {
        if(_canvas != null)
        {
            return _canvas.scaleFactor;
        }
        // Falls back to 1 when no Canvas was found, so anything scaled by this value stays
        // unchanged.
        return 1f;
    }

    // 获取CanvasRect 用于计算UI长宽高
    public RectTransform GetCanvasRect()
    {
        if(_canvasRect == null)
        {
            Reset();
        }
        return _canvasRect;
    }
    // 把UI添加到 管理容器里
    public bool AddUI(string UIName, IUIBase UIInstance)
    {
        // A name that is already registered keeps its first instance, and the call returns false.
        if (!mUIBases.ContainsKey(UIName))
        {
            mUIBases.Add(UIName, UIInstance);
            return true;
        }
        return false;
    }

    // 从管理容器里删除一个有名字的UI
    public void RemoveUI(string UIName)
    {
        mUIBases.Remove(UIName);
    }

    public int GetUINumber()
    {
        return mUIBases.Count;
    }

    public void OnUpdate()
    {
        // Invoking a delegate with no subscribers would throw, so the null check is required.
        if (mUpdateDelegate != null)
        {
            mUpdateDelegate();
        }
    }

    public void AddUpdateDelegate(UpdateDelegate inDelegete)
    {
        mUpdateDelegate += inDelegete;
    }

    public void RemoveUpdateDelegate(UpdateDelegate inDelegete)
    {
        mUpdateDelegate -= inDelegete;
    }

    public delegate void UpdateDelegate();

    private UpdateDelegate mUpdateDelegate;

    public void Clear()
    {
        // Closing works on a copy, so the dictionary is not being enumerated while each Close
        // runs.
        List<IUIBase> uiList = new List<IUIBase>();
        // Clear()不能在foreach中调用
        foreach (IUIBase inUIBase in mUIBases.Values)
        {
            uiList.Add(inUIBase);
        }
        for (int i = 0; i < uiList.Count; i++)
        {
            uiList[i].Close(true, null);
        }
        mUIBases.Clear();

        if (_canvasRect != null)
        {
            // DetachChildren unparents the canvas's children without destroying them.
            _canvasRect.DetachChildren();
        }
    }

    // 找到UI
    public RectTransform FindUI(string UIName)
    {
        if (!mUIBases.ContainsKey(UIName))
        {
            return null;
        }
        return mUIBases[UIName].GetRootRect();
    }

}
