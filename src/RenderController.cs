/*
 * Controls how a role looks and what it does over time. RenderController keeps two bit masks over
 * the ShaderEffect flags: one for the effects that are on, one for every effect ever set. It
 * writes matching shader keywords into the materials of the role's child renderers, which it looks
 * up once and caches. It also swaps shaders, sets per-material values and starts DOTween timers
 * that restore the rim colour, fade the hurt colour, and fade and destroy afterimage copies.
 * RoleAction and its three subclasses are steps tied to a RoleController: Play starts a step,
 * Update advances it, ForceBreak and TryBreak stop it, and a step ends by calling the controller's
 * OnActionDone before its own callback.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.AI;

public class RenderController : MonoBehaviour
{
    /// <summary>
    /// The values are single bits (1, 2, 4, 8, 16), so effects combine with | and all five fit in
    /// the byte the methods below take. Each name is also the shader keyword that
    /// UpdateShaderEffect switches.
    /// </summary>
    public enum ShaderEffect
    {
        //精确度
        Cutoff = 1,
        //红色扰动
        Hurt = 2,
        //边缘光
        Rim = 4,
        //折射效果高度
        Transmit = 8,
        //高光
        Spec = 16
    }

    public enum ShaderType
    {
        DefaultType = 0,
        TransmitType = 1,
    }

    public delegate void FinishCallBack();
    public delegate void ResetCallBack();

    [HideInInspector]
    public Transform _trans;
    private Renderer[] renderers;

    /// <summary>
    /// Not read by any method here; the ghost timings below use their own literals.
    /// </summary>
    private float transTime = 1.5f;

    /// <summary>
    /// Effects that are on now, as ShaderEffect bits.
    /// </summary>
    private int curShaderEffects;
    /// <summary>
    /// Effects that have ever been set, on or off. Bits are only ever added, so once an effect is
    /// set, every later UpdateShaderEffect keeps writing its keyword.
    /// </summary>
    private int modShaderEffects;

    private float transHeight;

    private bool addRimEffect;
    private bool addHurtControl;

    private bool isGhostShadow;
    private Vector3 lastGhostPos = Vector3.zero;

    public ResetCallBack resetCallBack;
    public FinishCallBack finishCallBack;

    void Awake()
    {
        _trans = GetComponent<Transform>();
        // Awake expects a CharacterController on the role. The transmit height is that
        // controller's height in world units, e.g. height 2 at local y scale 1.5 gives 3.
        transHeight = GetComponent<CharacterController>().height * _trans.localScale.y;
    }

    public bool HasShaderEffect(byte effect)
    {
        // Passes only when every bit of effect is on. With Cutoff and Rim on (5), Rim (4) passes
        // but Rim|Hurt (6) does not, and 0 always passes.
        return (curShaderEffects & effect) == effect;
    }

    public bool IsEffectModify(byte effect)
    {
        return (modShaderEffects & effect) == effect;
    }

    public void SetShaderEffect(byte effect, bool value)
    {
        // Already in the requested state: return before marking the effect modified or touching
        // any material.
        if (HasShaderEffect(effect) == value)
        {
            return;
        }

        if (value)
        {
            curShaderEffects |= effect;
        }
        else
        {
            // effect widens to int before ~, so the mask keeps every other bit and clears only
            // this one.
            curShaderEffects = curShaderEffects & (~effect);
        }
        modShaderEffects |= effect;

        UpdateShaderEffect();
    }

    public void UpdateShaderEffect()
    {
        if (renderers == null)
        {
            // Renderers are cached on first use, so renderers added under the role later are never
            // updated. Reading r.material gives each renderer its own material instance.
            renderers = GetComponentsInChildren<Renderer>();
        }

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var r = renderers[i];
                if (r != null)
                {
                    // Only effects that were ever set are written. A never-set effect keeps
                    // whatever keyword state the material came with.
                    if (IsEffectModify((byte)ShaderEffect.Cutoff))
                    {
                        if (HasShaderEffect((byte)ShaderEffect.Cutoff))
                        {
                            r.material.EnableKeyword("Cutoff");
                        }
                        else
                        {
                            r.material.DisableKeyword("Cutoff");
                        }
                    }

                    if (IsEffectModify((byte)ShaderEffect.Hurt))
                    {
                        if (HasShaderEffect((byte)ShaderEffect.Hurt))
                        {
                            r.material.EnableKeyword("Hurt");
                        }
                        else
                        {
                            r.material.DisableKeyword("Hurt");
                        }
                    }

                    if (IsEffectModify((byte)ShaderEffect.Rim))
                    {
                        if (HasShaderEffect((byte)ShaderEffect.Rim))
                        {
                            r.material.EnableKeyword("Rim");
                        }
                        else
                        {
                            r.material.DisableKeyword("Rim");
                        }
                    }

                    if (IsEffectModify((byte)ShaderEffect.Transmit))
                    {
                        if (HasShaderEffect((byte)ShaderEffect.Transmit))
                        {
                            r.material.EnableKeyword("Transmit");
                        }
                        else
                        {
                            r.material.DisableKeyword("Transmit");
                        }
                    }

                    if (IsEffectModify((byte)ShaderEffect.Spec))
                    {
                        if (HasShaderEffect((byte)ShaderEffect.Spec))
                        {
                            r.material.EnableKeyword("Spec");
                        }
                        else
                        {
                            r.material.DisableKeyword("Spec");
                        }
                    }
                }
            }
        }
    }

    public void SetShaderType(ShaderType st)
    {
        Shader s = null;
        switch (st)
        {
            case ShaderType.DefaultType:
                // An unknown ShaderType also falls back to Role/Role.
                s = Shader.Find("Role/Role");
                break;
            case ShaderType.TransmitType:
                s = Shader.Find("Role/Transmit");
                break;
            default:
                s = Shader.Find("Role/Role");
                break;
        }

        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var r = renderers[i];
                // Renderers tagged Shadow keep their shader.
                if (r != null && r.gameObject.tag != "Shadow")
                {
                    r.material.shader = s;
                }
            }
        }
    }


    /// <summary>
    /// 受击扰动表面效果
    /// </summary>
    public void SetHurtSurfacePhase(float val)
    {
        // Switches the Hurt keyword on first (a no-op if it is already on), then writes the phase
        // to every cached renderer.
        SetShaderEffect((byte)ShaderEffect.Hurt, true);
        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var r = renderers[i];
                if (r != null)
                {
                    r.material.SetFloat("_Phase", val);
                }
            }
        }
    }

    /// <summary>
    /// 更新折射越界高度
    /// </summary>
    public void UpdateTransmitHeight(float percent)
    {
        // World height of the transmit edge: the role's y plus part of its height. E.g. y 0,
        // transHeight 3 and percent 0.5 give 1.5.
        float newH = _trans.position.y + transHeight * percent;
        for (int i = 0; i < renderers.Length; i++)
        {
            var r = renderers[i];
            if (r != null)
            {
                r.material.SetFloat("_Height", newH);
            }
        }
    }

    public void AddRimEffect(float time, Color c)
    {
        // A rim flash is ignored while a hurt fade or another rim flash is running, so it never
        // overwrites a colour that is still to be restored.
        if (addHurtControl || addRimEffect)
        {
            return;
        }

        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var r = renderers[i];
                // Only materials with the Rim keyword on take the flash colour. Each one captures
                // its own old colour and gets it back after time seconds.
                if (r != null && r.material.IsKeywordEnabled("Rim"))
                {
                    var oldColor = r.material.GetColor("_RimColor");
                    r.material.SetColor("_RimColor", c);
                    DOVirtual.DelayedCall(time, delegate()
                    {
                        r.material.SetColor("_RimColor", oldColor);
                    });
                }
            }

            // The busy flag clears on a separate timer of the same length as the colour restores.
            addRimEffect = true;
            DOVirtual.DelayedCall(time, delegate()
            {
                addRimEffect = false;
            });
        }
    }

    public void SetHurtControl(float time, Color c, bool forceUpdate)
    {
        // forceUpdate restarts the fade even while one is running. Without it, a second hit during
        // the fade is ignored.
        if (addHurtControl && !forceUpdate)
        {
            return;
        }

        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        Color c2 = c;
        c2.a = 0;
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var r = renderers[i];
                if (r != null)
                {
                    r.material.SetColor("_HurtControl", c);
                    // Sets the full colour at once, then tweens it to the same colour with alpha 0
                    // over time seconds.
                    r.material.DOColor(c2, "_HurtControl", time);
                }
            }

            // While this flag is set, AddRimEffect does nothing.
            addHurtControl = true;
            DOVirtual.DelayedCall(time, delegate()
            {
                addHurtControl = false;
            });
        }
    }

    public void OpenGhostShadow()
    {
        isGhostShadow = true;
        // The method is called by name: first after 0.05 s, then every 0.5 s, until the invoke is
        // cancelled.
        InvokeRepeating("SpawnGhost", 0.05f, 0.5f);
    }

    /// <summary>
    /// 生成残影
    /// </summary>
    private void SpawnGhost()
    {
        // No new ghost unless the role moved at least 0.3 units since the last one. lastGhostPos
        // starts at zero, so a role standing at the origin gets none until it moves.
        if ((lastGhostPos - transform.position).magnitude < 0.3f)
        {
            return;
        }

        var ghost = new GameObject("Ghost");
        SkinnedMeshRenderer[] skin = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int loop = 0; loop < skin.Length; loop++)
        {
            var bakeMesh = new Mesh();
            // Bakes the skinned mesh in its current pose into a new static mesh. That mesh is
            // destroyed with the ghost below.
            skin[loop].BakeMesh(bakeMesh);

            var ghostPart = new GameObject("GhostPart" + loop);
            var mf = ghostPart.AddComponent<MeshFilter>();
            //将模型的副本传给mesh变量
            mf.mesh = bakeMesh;          //重点
                                         //往 ghostPart实体上面添加网格过滤器


            //给 ghostPart 实体身上添加网格渲染器
            var mr = ghostPart.AddComponent<MeshRenderer>();
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;   //关闭投光.
            mr.receiveShadows = false;                                    //关闭接受投光.
            mr.material = skin[loop].material;
            //实体可以剪裁
            //材质.
            mr.material.shader = Shader.Find("Role/GhostShadow");
            //设置出来的效果.
            mr.material.SetColor("_ShowColor", Color.cyan);
            mr.material.SetColor("_RimColor", Color.gray);

            //拿到活体的位置.旋转值 缩放
            ghostPart.transform.localScale = skin[loop].transform.localScale;
            ghostPart.transform.localPosition = skin[loop].transform.localPosition; //实体的位置
            // The part copies the skin's local transform. SetParent with false keeps these values
            // local to the ghost, which is then placed at the role.
            ghostPart.transform.localRotation = skin[loop].transform.localRotation; //实体的旋转
                                                                                    //设置实体的父物体是 ghost
            ghostPart.transform.SetParent(ghost.transform, false);               //实体跟人物之间的层级关系.
                                                                                 //残影是跟人物一样.
        }

        ghost.transform.position = transform.position;                         //position值的设置.
        ghost.transform.rotation = transform.rotation;
        lastGhostPos = ghost.transform.position;
        //销毁残影
        DOVirtual.DelayedCall(1.5f - 0.2f, delegate ()
        {
            foreach (var mf in ghost.GetComponentsInChildren<MeshFilter>())
            {
                GameObject.Destroy(mf.sharedMesh);
                GameObject.Destroy(mf.GetComponent<MeshRenderer>().material);
            }
            GameObject.Destroy(ghost);
        });

        //调整残影透明度.
        DOVirtual.Float(1, 0f, 1.2f, delegate(float val)
        {
            UpdateGhostTransparent(ghost, val);
        });
    }

    private void UpdateGhostTransparent(GameObject obj, float percent)
    {
        var renders = obj.GetComponentsInChildren<Renderer>();
        if (renders != null)
        {
            for (int i = 0; i < renders.Length; i++)
            {
                var r = renders[i];
                if (r != null)
                {
                    for (int j = 0; j < r.materials.Length; j++)
                    {
                    }
                    r.material.SetFloat("_AdjustAlpha", percent);
                }
            }
        }
    }
}

/// <summary>
/// Base step. By default it does nothing, cannot be broken by TryBreak (returns false) and lets the
/// role move.
/// </summary>
public class RoleAction
{
    public RoleController _controller;

    public virtual void Play()
    {
        
    }

    public virtual void Update()
    {

    }

    public virtual void ForceBreak()
    {

    }

    public virtual bool TryBreak()
    {
        // False means the step refused to stop.
        return false;
    }

    public virtual bool CanMove()
    {
        return true;
    }
}


public class AnimationAction : RoleAction
{
    public string animationName;
    public Callback<bool> callback;
    public float transitionTime = 0.05f;
    public Bool_Callback isEndCall;
    /// <summary>
    /// Seconds left before the action ends, used only when isEndCall is null.
    /// </summary>
    public float protTime;

    /// <summary>
    /// Never changed in the code shown, so CanMove always reports false while an animation plays.
    /// </summary>
    private bool canMove = false;

    public AnimationAction(RoleController controller, string stateName, float time, Callback<bool> finishCall)
    {
        _controller = controller;
        animationName = stateName;
        callback = finishCall;
        protTime = time;
    }

    public override void Play()
    {
        // Crossfades only if layer 0 of the animator has the state. Otherwise the action ends at
        // once, unfinished.
        if (_controller._animator != null && _controller._animator.HasState(0, Animator.StringToHash(animationName)))
        {
            _controller._animator.CrossFade(animationName, transitionTime);
        }
        else
        {
            OnActionEnd(false);
        }
    }

    public override void Update()
    {
        // An end test, when set, decides alone and protTime is ignored. Otherwise protTime counts
        // down each frame, e.g. 0.1 s at 1/30 s per frame ends after about three frames plus one.
        if (isEndCall != null)
        {
            if (isEndCall())
            {
                OnActionEnd(true);
            }
        }
        else if (protTime > 0.001f)
        {
            protTime -= Time.deltaTime;
        }
        else
        {
            OnActionEnd(true);
        }
    }

    public override void ForceBreak()
    {
        OnActionEnd(false);
    }

    public override bool CanMove()
    {
        return canMove;
    }

    /// <summary>
    /// The controller hears first, then the callback; true means the action ran to its end.
    /// </summary>
    public void OnActionEnd(bool isFinish)
    {
        if (_controller != null)
        {
            _controller.OnActionDone();
        }

        if (callback != null)
        {
            callback(isFinish);
        }
    }
}

/// <summary>
/// Moves the role toward a target transform until it is within a set distance on the ground plane.
/// </summary>
public class ApproachAction : RoleAction
{
    Callback<bool> callback;
    Transform _target;
    float distance;

    public ApproachAction(RoleController controller, Transform target, float dist, Callback<bool> finishCall)
    {
        _controller = controller;
        // Stored squared so Update can compare it with SqrMagnitudeXZ without a square root. E.g.
        // dist 2 gives 4, and an offset of (3, 0, 1) gives 9 + 1 = 10, so the role keeps moving.
        distance = dist * dist;
        _target = target;
        callback = finishCall;
    }

    /// <summary>
    /// Nothing to start; movement begins on the first Update.
    /// </summary>
    public override void Play()
    {

    }

    public override bool CanMove()
    {
        return false;
    }

    public override bool TryBreak()
    {
        // Any break request stops the approach, unfinished, and reports success.
        ForceBreak();
        return true;
    }

    public override void ForceBreak()
    {
        OnActionEnd(false);
    }

    public override void Update()
    {
        if (_target != null)
        {
            Vector3 dir = _target.position - _controller.GetPosition();
            if (GameHelper.SqrMagnitudeXZ(dir) < distance)
            {
                OnActionEnd(true);
            }
            else 
            {
                // The whole offset, y included, is handed to MoveBy.
                _controller.MoveBy(dir);
            }
        }
        else
        {
            // The target is gone or destroyed, so the approach ends unfinished.
            OnActionEnd(false);
        }
    }

    public void OnActionEnd(bool isFinish)
    {
        // Movement stops before the controller and callback are told.
        _controller.StopMove();
        _controller.OnActionDone();

        if (callback != null)
        {
            callback(isFinish);
        }
    }
}

public class AutoMoveAction : RoleAction
{
    Vector3 targetPos;
    Callback<bool> callback;

    public AutoMoveAction(RoleController controller, Vector3 moveToPoint, Callback<bool> inCallback)
    {
        _controller = controller;
        callback = inCallback;
        targetPos = moveToPoint;
    }

    public override void Play()
    {
        // Movement is left to PathFinding. If it returns false the action ends at once,
        // unfinished.
        bool succ = _controller.PathFinding(targetPos);
        if (!succ)
        {
            Debug.LogError("Path Finding Error !");
            OnActionEnd(false);
        }
    }

    public override void ForceBreak()
    {
        OnActionEnd(false);
    }

    public override bool TryBreak()
    {
        ForceBreak();
        return true;
    }

    public override void Update()
    {
        Vector3 offset = targetPos - _controller.GetPosition();
        offset.y = 0;
        // Arrived when within 0.1 units on the ground plane; height is ignored.
        if (offset.magnitude < 0.1f)   //已经抵达目标位置
        {
            OnActionEnd(true);
        }
    }

    public void OnActionEnd(bool isFinish)
    {
        _controller.StopMove();
        _controller.OnActionDone();

        if (callback != null)
        {
            callback(isFinish);
        }
    }

    public override bool CanMove()
    {
        return false;
    }
}
