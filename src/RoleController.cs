/*
 * Drives one in-game character. It holds the character's GameObject, renderers, Animator and
 * NavMeshAgent, and each frame it advances the current RoleAction, then movement, then rotation.
 * Movement is a small state machine on moveState, where moveAmount is a target point for PointMove
 * and PathFinding but a remaining offset for Direction. Manual steps are applied only through
 * NavMeshAgent.Move, while PathFinding lets the agent follow its own path and only watches for
 * arrival. Init must run to hook Update into GameManager, and SetGameObject and AddNavAgent must
 * run before moving or path-finding.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoleController {
    public string uid;
    public GameObject _go;
    public GameObject _skinObject;
    public Transform _trans;
    public Animator _animator;
    public UnityEngine.AI.NavMeshAgent _navAgent;
    public UnityEngine.AI.NavMeshPath _navPath;
    public ResourceNode _resNode;
    /// <summary>
    /// Pooled list filled by SetGameObject and handed back to ListPool in Destroy; ChangeShader and
    /// ChangeMaterial act only on the renderers captured here.
    /// </summary>
    public List<Renderer> rendererList = ListPool<Renderer>.Get();
    /// <summary>
    /// Holds the last state set by SetRendererEnable, so a repeated call with the same value does
    /// nothing.
    /// </summary>
    public bool rendererEnable = true;
    public Shader replaceShader;

    RoleAction curAction;
    bool fightingState;
    public bool moveSync;
    static float blendChangePerFrame = 0.2f;
    float idleRunBlend;
    float fightingBlend;
    /// <summary>
    /// Degrees per second used by UpdateRotation; a 90 degree smooth turn takes 0.25 seconds.
    /// </summary>
    static float angularSpeed = 360;

    /// <summary>
    /// Set by a Smooth LookAtDir and cleared by UpdateRotation once the role is within one degree
    /// of targetRotation.
    /// </summary>
    bool smoothLookAt;
    public MoveState moveState;
    Quaternion targetRotation;
    /// <summary>
    /// Target world point in PointMove and PathFinding, remaining offset in Direction; StopMove
    /// zeroes it.
    /// </summary>
    Vector3 moveAmount;
    Vector3 curMove;
    /// <summary>
    /// Shared scratch list reused by every ChangeMaterial call and cleared before each fill.
    /// </summary>
    static List<Material> tempMaterials = new List<Material>();

    public float defaultMoveSpeed = 10;
    /// <summary>
    /// Effective speed, normally defaultMoveSpeed times moveSpeedScale; MoveBy can override it
    /// until StopMove recomputes it.
    /// </summary>
    public float currentMoveSpeed = 10;
    public float moveSpeedScale = 1;

    public enum MoveState {
        None = 0,
        Direction = 1,
        Blink = 2,
        PointMove = 3,
        PathFinding = 4,
    }

    public enum RotationType {
        None = 0,
        ImmediateFront = 1,
        ImmediateBack = 2,
        Smooth = 3,
    }

    public void Init() {
        // Update is added on every call, so calling Init twice runs Update twice per frame.
        Singleton<GameManager>.GetInstance().AddUpdateDelegate(Update);
    }

    public void SetGameObject(GameObject go) {
        // A null object is ignored and the previous references stay in place.
        if (go == null) {
            return;
        }
        _go = go;
        _trans = go.GetComponent<Transform>();
        _resNode = go.GetComponent<ResourceNode>();
        go.GetComponentsInChildren<Renderer>(rendererList);
    }

    public void AddNavAgent() {
        // An existing agent is reused, and the settings below are applied either way. The speed is
        // copied here, and PathFinding sets it again from defaultMoveSpeed and its scale.
        _navAgent = _go.GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (_navAgent == null) {
            _navAgent = _go.AddComponent<UnityEngine.AI.NavMeshAgent>();
        }
        _navAgent.speed = currentMoveSpeed;
        _navAgent.angularSpeed = 720;
        _navAgent.acceleration = 100;
        _navAgent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;
        // PathFinding and GetNavPathLength write into this path, so they need AddNavAgent to have
        // run first.
        _navPath = new UnityEngine.AI.NavMeshPath();
    }

    public void DisableNavAgent() {
        _navAgent = _go.GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (_navAgent != null) {
            _navAgent.enabled = false;
        }
    }

    public void Destroy() {
        Singleton<GameManager>.GetInstance().RemoveUpdateDelegate(Update);
        // rendererList goes back to the pool here and must not be used afterwards.
        ListPool<Renderer>.Release(rendererList);
        GameObject.Destroy(_go);
    }

    public void SetRendererEnable(bool enable) {
        if (rendererEnable == enable || _go == null) {
            return;
        }
        // Collects renderers afresh into a temporary pooled list rather than rendererList, so
        // renderers added under the object after SetGameObject are toggled too.
        List<Renderer> rendererList = ListPool<Renderer>.Get();
        _go.GetComponentsInChildren<Renderer>(rendererList);
        for (int i = 0; i < rendererList.Count; i++) {
            rendererList[i].enabled = enable;
        }
        rendererEnable = enable;
        ListPool<Renderer>.Release(rendererList);
    }

    // 换Shader
    public void ChangeShader(string shaderName) {
        if (_go == null) {
            return;
        }
        // An unknown shader name leaves the materials and replaceShader untouched.
        Shader shader = Shader.Find(shaderName);
        if (shader == null) {
            return;
        }
        replaceShader = shader;
        for (int i = 0; i < rendererList.Count; i++) {
            rendererList[i].material.shader = shader;
        }
    }

    public Material[] ChangeMaterial(Material material) {
        if (_go == null || material == null) {
            return null;
        }
        // Each renderer gets the material, and the material read back from the renderer is
        // collected. ToArray returns a new array, so the result stays valid after the next call
        // clears tempMaterials.
        tempMaterials.Clear();
        for (int i = 0; i < rendererList.Count; i++) {
            rendererList[i].material = material;
            tempMaterials.Add(rendererList[i].material);
        }
        return tempMaterials.ToArray();
    }

    public void CreateShadow(string resPath) {
        // Loads the shadow prefab through ResourceHelper with this role's ResourceNode. The
        // instance is parented under the role at local z offset 0.08 with unit scale.
        GameObject prefab = Singleton<ResourceHelper>.GetInstance().Load<GameObject>(resPath, _resNode);
        GameObject shadow = Object.Instantiate(prefab);
        shadow.name = "Shadow";
        shadow.transform.SetParent(_trans);
        shadow.transform.localPosition = Vector3.zero + new Vector3(0, 0, 0.08f);
        shadow.transform.localScale = new Vector3(1, 1, 1);
    }

    public void Update() {
        // The action updates first, so an action that stops or redirects movement takes effect in
        // the same frame's UpdateMove.
        if (curAction != null) {
            curAction.Update();
        }
        UpdateMove();
        UpdateRotation();
    }

    public void SetMoveSpeed(float moveSpeed) {
        defaultMoveSpeed = moveSpeed;
        // Example: a default of 10 with scale 0.5 gives 5. SetMoveSpeedScale recomputes the same
        // way from the stored default.
        currentMoveSpeed = defaultMoveSpeed * moveSpeedScale;
    }

    public void SetMoveSpeedScale(float scale) {
        moveSpeedScale = scale;
        currentMoveSpeed = defaultMoveSpeed * moveSpeedScale;
    }

    public void UpdateMove() {
        // curMove is reset each frame and only PointMove and Direction fill it. PathFinding and
        // None therefore return below without calling Move, and the agent drives itself along its
        // path.
        curMove = Vector3.zero;
        switch (moveState) {
            case MoveState.PointMove:
                UpdatePointMove();
                break;
            case MoveState.Direction:
                UpdateDirectMove();
                break;
            case MoveState.PathFinding:
                UpdatePathFinding();
                break;
            default:
                break;
        }
        if (curMove == Vector3.zero) {
            return;
        }
        // The step is applied only through the agent. A role without an agent on the NavMesh does
        // not move in PointMove or Direction, though Direction still consumes its offset.
        if (_navAgent != null && _navAgent.isOnNavMesh && moveState != MoveState.Blink) {
            _navAgent.Move(curMove);
        }
    }

    public void UpdateRotation() {
        if (smoothLookAt) {
            _trans.rotation = Quaternion.RotateTowards(_trans.rotation, targetRotation, angularSpeed * Time.deltaTime);
            // RotateTowards never overshoots, so the final frames land on targetRotation before
            // the flag clears.
            if (Quaternion.Angle(_trans.rotation, targetRotation) < 1) {
                smoothLookAt = false;
            }
        }
    }

    public void UpdatePointMove() {
        // Step length and direction use the full 3D offset, while the stop test compares
        // GameHelper.SqrMagnitudeXZ with 0.1. Example: a target 3 units away at speed 10 and
        // deltaTime 0.02 gives a 0.2 step, and the last step is clamped to the remaining distance.
        Vector3 dir = moveAmount - _trans.position;
        float dirScale = GameHelper.SqrMagnitudeXZ(dir);
        if (dirScale > 0.1f) {
            float moveLen = Mathf.Min(dir.magnitude, currentMoveSpeed * Time.deltaTime);
            curMove = (moveAmount - _trans.position).normalized * moveLen;
        } else {
            StopMove();
        }
    }

    public void UpdateDirectMove() {
        // Example: MoveBy((0,0,1)) at speed 10 and deltaTime 0.02 moves 0.2 per frame. After five
        // frames the remainder is zero, and on the sixth frame this test (length at most 0.1)
        // calls StopMove.
        if (moveAmount.sqrMagnitude > 0.01f) {
            float moveLen = Mathf.Min(moveAmount.magnitude, currentMoveSpeed * Time.deltaTime);
            curMove = moveAmount.normalized * moveLen;
            moveAmount -= curMove;
        } else {
            StopMove();
        }
    }

    public void UpdatePathFinding() {
        // Only arrival is checked here, while the agent moves itself along the path set in
        // PathFinding. Arrival means GameHelper.MagnitudeXZ to the final path corner is below 0.1.
        float distance = GameHelper.MagnitudeXZ(_trans.position - moveAmount);
        if (distance < 0.1f) {
            _navAgent.ResetPath();
            StopMove();
        }
    }

    public void OnActionDone() {
        // Clearing curAction lets IsStandIdle and CanMove report the role as free again.
        curAction = null;
    }

    public bool IsPlayingAnimation(string animationName) {
        if (_animator == null) {
            return false;
        }
        // Checks animator layer 0 only: the current state, or the destination state while a
        // transition is running.
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
            return true;
        }else if (_animator.IsInTransition(0)) {
            if (_animator.GetNextAnimatorStateInfo(0).IsName(animationName)) {
                return true;
            }
        }
        return false;
    }

    public void PlayAction(RoleAction action) {
        // The previous action is force-broken before the new one starts, so at most one action is
        // held.
        if (curAction != null) {
            curAction.ForceBreak();
        }
        curAction = action;
        curAction.Play();
    }

    public void PlayAnimationAction(string animationName, float time, Callback<bool> finishCall = null) {
        AnimationAction action = new AnimationAction(this, animationName, time, finishCall);
        PlayAction(action);
    }

    public void PlayLoopAnimation(string animationName, Bool_Callback isEndCall, Callback<bool> finishCall = null) {
        // Passes time 0 and sets isEndCall on the action; how those are used is decided by
        // AnimationAction.
        AnimationAction action = new AnimationAction(this, animationName, 0, finishCall);
        action.isEndCall = isEndCall;
        PlayAction(action);
    }

    public void ForceAnimation(string animationName) {
        if (_animator != null) {
            // A name missing from layer 0 is ignored instead of being cross-faded. The 0.05 value
            // is a normalized transition duration.
            if (_animator.HasState(0, Animator.StringToHash(animationName))) {
                _animator.CrossFade(animationName, 0.05f);
            }
        }
    }

    public void MoveTo(Vector3 moveToPoint) {
        MoveTo(moveToPoint, RotationType.ImmediateFront);
    }

    public void MoveTo(Vector3 moveToPoint, RotationType rotType) {
        // Clears any nav path so the agent does not keep following it while the role steps toward
        // the point.
        if (_navAgent != null && _navAgent.hasPath) {
            _navAgent.ResetPath();
        }
        moveState = MoveState.PointMove;
        if (rotType != RotationType.None) {
            // Facing is computed from the current position before moveAmount changes.
            LookAtDir(moveToPoint - GetPosition(), rotType);
        }
        moveAmount = moveToPoint;
    }

    public bool PathFinding(Vector3 moveToPoint) {
        return PathFinding(moveToPoint, 1);
    }

    public bool PathFinding(Vector3 moveToPoint, float speedScale) {
        // If the exact target has no path, the nearest NavMesh point within 50 units in any area
        // is used instead. If no such point exists, false is returned and the move state is left
        // unchanged.
        if (!_navAgent.CalculatePath(moveToPoint, _navPath)) {
            if (UnityEngine.AI.NavMesh.SamplePosition(moveToPoint, out tempNavHit, 50, -1)) {
                _navAgent.CalculatePath(tempNavHit.position, _navPath);
            } else {
                return false;
            }
        }
        _navAgent.speed = defaultMoveSpeed * speedScale;
        _navAgent.SetPath(_navPath);
        moveState = MoveState.PathFinding;
        // moveAmount takes the path's last corner, which UpdatePathFinding uses as the arrival
        // point.
        moveAmount = GetNavAgentTarget();
        return true;
    }

    /// <summary>
    /// Static scratch hit shared by every RoleController for SamplePosition.
    /// </summary>
    static UnityEngine.AI.NavMeshHit tempNavHit;

    public Vector3 GetNavAgentTarget() {
        // With no corners the role's own position is returned, so moveAmount equals the position
        // and UpdatePathFinding ends the move at once.
        if (_navAgent.path != null && _navAgent.path.corners.Length > 0) {
            return _navAgent.path.corners[_navAgent.path.corners.Length - 1];
        }
        return GetPosition();
    }

    public Vector3[] GetNavAgentPathPoints() {
        if (_navAgent.path != null && _navAgent.path.corners != null) {
            return _navAgent.path.corners;
        }
        return null;
    }

    public float GetNavPathLength(Vector3 targetPos) {
        float total = 0.0f;
        if (_navAgent.CalculatePath(targetPos, _navPath)) {
            // Puts the current position in front of the corners and the target at the end, then
            // sums the segment lengths. Where the corners already start and end at those points,
            // the extra segments add zero. Example: a straight path from (0,0,0) to (3,0,4) gives
            // 5. The result is 0 when no path can be calculated.
            Vector3[] corners = new Vector3[_navPath.corners.Length + 2];
            corners[0] = _trans.position;
            corners[corners.Length - 1] = targetPos;
            for (int i = 0; i < _navPath.corners.Length; i++) {
                corners[i + 1] = _navPath.corners[i];
            }
            for (int i = 0; i < corners.Length - 1; i++) {
                total += Vector3.Distance(corners[i], corners[i + 1]);
            }
        }
        return total;
    }

    public void MoveBy(Vector3 moveOffset) {
        MoveBy(moveOffset, RotationType.ImmediateFront, currentMoveSpeed);
    }

    public void MoveBy(Vector3 moveOffset, float speed) {
        MoveBy(moveOffset, RotationType.ImmediateFront, speed);
    }

    public void MoveBy(Vector3 moveOffset, RotationType rotType, float speed) {
        // While moveState is Blink, MoveBy requests are ignored.
        if (moveState == MoveState.Blink) {
            return;
        }
        // 防止参数会被赋值成0
        if (speed > 0.01f) {
            // The override lasts until StopMove restores defaultMoveSpeed times moveSpeedScale.
            currentMoveSpeed = speed;
        }
        if (_navAgent != null && _navAgent.hasPath) {
            _navAgent.ResetPath();
        }
        moveState = MoveState.Direction;
        if (rotType != RotationType.None) {
            LookAtDir(moveOffset, rotType);
        }
        moveAmount = moveOffset;
    }

    public void LookAtPoint(Vector3 point) {
        LookAtDir(point - _trans.position, RotationType.ImmediateFront);
    }

    public void SmoothLookAt(Vector3 dir) {
        LookAtDir(dir, RotationType.Smooth);
    }

    public void LookAtDir(Vector3 dir, RotationType rotType) {
        // A zero direction leaves both the rotation and targetRotation unchanged.
        if (dir == Vector3.zero) {
            return;
        }
        switch (rotType) {
            case RotationType.ImmediateFront:
                targetRotation = Quaternion.LookRotation(dir);
                _trans.rotation = targetRotation;
                break;
            case RotationType.ImmediateBack:
                // ImmediateBack faces opposite to dir.
                targetRotation = Quaternion.LookRotation(-dir);
                _trans.rotation = targetRotation;
                break;
            case RotationType.Smooth:
                targetRotation = Quaternion.LookRotation(dir);
                // Smooth only records the target, and UpdateRotation turns the transform over the
                // following frames.
                smoothLookAt = true;
                break;
            default:
                break;
        }
    }

    public void StopMove() {
        moveState = MoveState.None;
        moveAmount = Vector3.zero;
        if (_navAgent != null && _navAgent.hasPath) {
            _navAgent.ResetPath();
        }
        // Undoes any speed override set by MoveBy.
        currentMoveSpeed = defaultMoveSpeed * moveSpeedScale;
    }

    public bool IsStandIdle() {
        if (curAction == null && moveState == MoveState.None) {
            return true;
        }else {
            return false;
        }
    }

    public bool TryMove() {
        // TryBreak is reached only when CanMove is false, which means curAction is set.
        if (CanMove() || curAction.TryBreak()) {
            return true;
        }
        return false;
    }

    public bool CanMove() {
        if (curAction == null || curAction.CanMove()) {
            return true;
        }
        return false;
    }

    public Vector3 GetPosition() {
        return _trans.position;
    }

    public void SetPosition(Vector3 position) {
        if (_navAgent != null) {
            // The agent is switched off for the teleport and back on, so it takes up the new
            // transform position instead of its old one.
            _navAgent.enabled = false;
            _trans.position = position;
            _navAgent.enabled = true;
        }else {
            _trans.position = position;
        }
    }

    public RoleAction GetCurrentAction() {
        return curAction;
    }

}
