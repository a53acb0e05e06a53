/*
 * Holds the data for an edible world item and controls its physics. The rigidbody stays kinematic
 * without gravity until a fall starts. Start freezes the body, checks the unlock state, registers
 * with LevelManager and collects renderers. StartFallDown and StopFallDown switch physics and
 * shaders and pause or resume any MoveShape. Kill hands moving shapes to MoveShapeManager's
 * respawn queue and otherwise unregisters and destroys the object. Equality and hashing use the
 * instance id captured in Start.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemInfo : MonoBehaviour, IEqualityComparer, IEqualityComparer<ItemInfo>, IEquatable<ItemInfo> {
    // 道具属性
    public int eatLevel;    // 需要下落的坑的级数
    public int score;   // 得分
    public bool isRevivable;    // 是否可复活
    public string itemId;   // 对应的Item表ID
    public Material lockedMaterial; // 无法吃掉时的锁定材质
    public int robotRequireSize;    // 机器人可以吃掉的最小道具大小

    internal bool isDead;   // 是否死亡
    internal bool unlocked; // 是否可吃
    
    internal bool holeLocked;  // 下落锁定
    public Vector3 TargetPosition { 
        get { 
            return transform.position; 
        } 
    }
    protected float fallDownTimer;

    protected bool isFalling;
    public bool IsFalling {
        get {
            return isFalling;
        }
    }
    protected Rigidbody selfRig;

    bool posFrozen;

    List<Renderer> rendererList = new List<Renderer>();

    /// <summary>
    /// Stays 0 until Start runs, so two items that have not started yet compare equal.
    /// </summary>
    int guid;

    void Start() {
        guid = GetInstanceID();
        selfRig = GetComponent<Rigidbody>();
        if (selfRig == null) {
            selfRig = GetComponentInChildren<Rigidbody>();
        }
        // With no rigidbody at all, Start stops here and skips the unlock check, OnStart,
        // registration and renderer collection.
        if (selfRig == null) {
            return;
        }
        selfRig.useGravity = false;
        selfRig.isKinematic = true;
        posFrozen = true;
        unlocked = CheckUnlock(itemId);
        OnStart();
        LevelManager.Instance.RegisterElement(this);

        // Renderers are gathered last, so a ChangeShader call before Start completes changes
        // nothing.
        gameObject.GetComponentsInChildren<Renderer>(rendererList);
    }
    protected virtual void OnStart() {

    }

    public int GetRewardExp() {
        return score;
    }

    public int GetItemLevel() {
        return eatLevel;
    }

    public void LockTarget(bool flag) {
        holeLocked = flag;
    }
    public virtual void ItemDie() {

    }
    public bool StartFallDown(int layer) {
        // Movement is paused before the unlock check, so a locked item also ends up paused while
        // the method returns false.
        var ms = GetComponent<MoveShape>();
        if (ms != null) {
            ms.PauseMove();
        }
        if (!unlocked) {
            return false;
        }
        if (posFrozen) {
            selfRig.useGravity = true;
            selfRig.isKinematic = false;
            // Wakes a sleeping body so gravity acts immediately.
            if (selfRig.IsSleeping()) {
                selfRig.WakeUp();
            }
            ChangeShader("Custom/MD2");
        }
        isFalling = true;
        return true;
    }


    public void StopFallDown(int layer) {
        selfRig.useGravity = false;
        selfRig.isKinematic = true;
        posFrozen = true;
        ChangeShader("Mobile/Diffuse");
        isFalling = false;
        var ms = GetComponent<MoveShape>();
        // Dead items stay stopped.
        if (ms != null && !isDead) {
            ms.ResumeMove();
        }
    }

    public virtual bool CheckUnlock(string itemId) {
        return true;
    }

    public void Kill() {
        isDead = true;
        selfRig.useGravity = false;
        selfRig.isKinematic = true;
        posFrozen = true;
        isFalling = false;
        // MoveShapeManager.Kill returns true only for objects with a MoveShape, which it disables
        // and queues for respawn. All other objects are unregistered and destroyed.
        var moveShapeDead = MoveShapeManager.Instance.Kill(this.gameObject);
        if (moveShapeDead == false) {
            LevelManager.Instance.UnregisterElement(this);
            Destroy(gameObject);
        }
    }

    public bool Equals(object x, object y) {
        return (x as ItemInfo).guid == (y as ItemInfo).guid;
    }
    /// <summary>
    /// Hashes use the same guid as Equals, so equal items land in the same bucket.
    /// </summary>
    public int GetHashCode(object obj) {
        return (obj as ItemInfo).guid.GetHashCode();
    }

    public bool Equals(ItemInfo x, ItemInfo y) {
        return x.guid == y.guid;
    }

    public int GetHashCode(ItemInfo obj) {
        return obj.guid.GetHashCode();
    }

    public bool Equals(ItemInfo other) {
        return guid == other.guid;
    }

    public void ChangeShader(string shaderName) {
        var shader = Shader.Find(shaderName);
        if (shader == null) {
            return;
        }
        for (int i = 0; i < rendererList.Count; i++) {
            // Each renderer's material instance is updated, and a shader that is already applied
            // is not assigned again.
            if (rendererList[i].material.shader != shader) {
                rendererList[i].material.shader = shader;
            }
        }
    }
}
