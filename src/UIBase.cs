/*
 * Generic base for UI windows, one lazily created static instance per window type T. Open
 * registers the window with UIManager, instantiates the prefab named by mName, parents it under
 * the canvas and plays the optional open animation before OnStart. Close plays the close clip when
 * present and delays teardown by its length through DOTween; teardown unregisters updates, calls
 * OnDestory, removes the window from UIManager and destroys the root.
 */
using DG.Tweening;
using UnityEngine;

public class UIBase<T> : IUIBase where T : new()
{
    /// <summary>
    /// Each closed UIBase&lt;T&gt; type has its own static field, so every window type keeps a
    /// separate instance.
    /// </summary>
    private static T instance;
    public bool isOpen;
    protected string mName;
    protected string mOpenStyle;
    protected string mCloseStyle;
    protected GameObject mGORoot;
    protected RectTransform mRectRoot;
    protected Animation mAnim;

    public UIBase()
    {
    }

    public static T GetInstance() 
    {
        if(instance == null)
        {
            instance = new T();
        }
        return instance;
    }

    //UI打开
    public void Open()
    {
        // Nothing happens when UIManager.AddUI returns false.
        if(UIManager.GetInstance().AddUI(this.mName, this))
        {
            mGORoot = this.Load();
            if (mGORoot != null)
            {
                UIManager.GetInstance().AddUI(mName, this);
                mRectRoot = mGORoot.GetComponent<RectTransform>();
                mRectRoot.SetParent(UIManager.GetInstance().GetCanvasRect(), false);
                mRectRoot.localScale = Vector3.one;
                isOpen = true;

                mAnim = mGORoot.GetComponent<UnityEngine.Animation>();
                if (mAnim && mOpenStyle != null)
                {
                    mAnim.Play(mOpenStyle);
                }

                OnStart();
            }
        }
    }

    //加载UI
    public virtual GameObject Load()
    {
        // Example: mName "Login" gives "Assets/Prefabs/UI/Login.prefab", which must be a key of
        // the resource map; outside release mode Load returns null and the window does not open.
        string pathStr = string.Format("Assets/Prefabs/UI/{0}.prefab", mName);
        GameObject prefab = ResourceHelper.GetInstance().Load<GameObject>(pathStr);
        if(prefab)
            return GameObject.Instantiate(prefab);
        return null;
    }

    //UI关闭
    public virtual void Close(bool isImmediateClose = false, Callback call = null)
    {
        Close(mCloseStyle, isImmediateClose, call);
    }

    //关闭
    public void Close(string closeStyle, bool isImmediateClose = false, Callback call = null)
    {
        // The animated path needs an Animation component, a style, no immediate request and a clip
        // of that name; otherwise teardown runs at once. The delay is the clip length in seconds.
        if (mAnim && closeStyle != null && !isImmediateClose 
            && mAnim.GetClip(closeStyle) != null)
        {
            mAnim.Play(closeStyle);
            DOVirtual.DelayedCall(mAnim[closeStyle].length, () =>
            {
                _close(call);
            });
        }
        else
        {
            _close(call);
        }
    }

    //直接关闭
    private void _close(Callback call)
        {
            UnregisterUpdate();
            OnDestory();
            
            if (mGORoot != null)
            {
                UIManager.GetInstance().RemoveUI(mName);
                GameObject.Destroy(mGORoot);
                mGORoot = null;
                mRectRoot = null;
            }
            if (call != null)
            {
                call();
            }
            // isOpen is cleared only after the callback has run.
            isOpen = false;
        }

    //显示隐藏
    public void SetActive(bool active)
    {
        if (mGORoot)
        {
            mGORoot.gameObject.SetActive(active);
        }
    }

    //获得矩形结点
    public RectTransform GetRootRect()
    {
        return mRectRoot;
    }
    //获得窗口名字
    public string GetUIName()
    {
        return mName;
    }

    public virtual void OnStart()
    {

    }

    public virtual void OnUpdate()
    {

    }

    public virtual void OnDestory()
    {

    }

    //每帧更新
    public void RegisterUpdate()
    {
        UIManager.GetInstance().AddUpdateDelegate(this.OnUpdate);
    }

    //注销每帧更新刷新
    public void UnregisterUpdate()
    {
        UIManager.GetInstance().RemoveUpdateDelegate(this.OnUpdate);
    }
}
