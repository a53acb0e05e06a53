/*
 * Drives a robot that chooses between chasing lower-level holes, moving to targets and fleeing,
 * and revises its choice on timers. Each OnUpdate takes exactly one branch. When dead, it roams
 * toward a far target. Otherwise it chases a locked hole, or else follows a locked target, or else
 * picks a new goal. changeTargetTimer ends the current chase and attackTimer delays the next hole
 * search. Every move is clamped to ±142 on x and z.
 */
using UnityEngine;
using System.Collections.Generic;

public class HardRobot : BaseRobot {
    /// <summary>
    /// Minimum (x) and maximum (y) seconds fed to Random.Range for a target lock, and for the
    /// cooldown after dropping a hole that is no longer lower level.
    /// </summary>
    public Vector2 targetLockRange;
    /// <summary>
    /// Minimum and maximum seconds before the next hole search, used after the chased hole dies.
    /// </summary>
    public Vector2 attackLockRange;
    /// <summary>
    /// Used both as the chase length when a hole is picked and as the cooldown after a lock on a
    /// player hole expires.
    /// </summary>
    public Vector2 lockPlayerRange;
    [Range(0, 1)]
    public float closeTargetWeight;
    [Range(0, 1)]
    public float attackWeight;
    /// <summary>
    /// Time.time after which FindClosestHole may run. It starts at 0, so the first search is
    /// allowed at once.
    /// </summary>
    float attackTimer;
    /// <summary>
    /// Set while fleeing to the furthest target. It blocks another flee until the current lock
    /// expires.
    /// </summary>
    bool runAway;
    bool attackOver;
    PlayerController targetHole;
    protected override void OnStart() {
        base.OnStart();
        // Rolled once for the robot's lifetime. When true, the no-hole branch always takes the
        // closest target.
        attackOver = Random.Range(0f, 1f) > attackWeight;
    }
    protected override void OnUpdate() {
        UpdateWaitTimer();
        if (isDead) {
            // The target is dropped every frame while dead, so only farTarget drives movement.
            target = null;
        }
        if (isDead) {
            // A new far target is picked only after the previous lock has expired and cleared it.
            if (farTarget == null) {
                farTarget = FindFurthestTarget();
                if (farTarget != null) {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
            if (farTarget) {
                var t = Vector3.MoveTowards(this.transform.position, farTarget.position, Time.deltaTime * moveSpeed);
                var p = this.transform.position;
                t.y = p.y;
                SetDirection(t - p);
                // The clamp comes after SetDirection, so facing uses the unclamped step.
                t.x = Mathf.Clamp(t.x, -142f, 142f);
                t.z = Mathf.Clamp(t.z, -142f, 142f);
                this.transform.position = t;
                if (changeTargetTimer - Time.time < 0) {
                    farTarget = null;
                }
            }
        }
        else {
            if (targetHole != null) {
                if (targetHole.IsDead) {
                    targetHole = null;
                    attackTimer = Time.time + Random.Range(attackLockRange.x, attackLockRange.y);
                }
                else if (targetHole.GetLevel() < currentLevel) {
                    var t = Vector3.MoveTowards(this.transform.position, targetHole.transform.position, Time.deltaTime * moveSpeed);
                    var p = this.transform.position;
                    t.y = p.y;
                    SetDirection(t - p);
                    t.x = Mathf.Clamp(t.x, -142f, 142f);
                    t.z = Mathf.Clamp(t.z, -142f, 142f);
                    this.transform.position = t;
                    if (changeTargetTimer - Time.time < 0) {
                        // The cooldown before the next hole search depends on whether the
                        // abandoned hole is the player.
                        if (targetHole.isPlayer) {
                            attackTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
                        }
                        else {
                            attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        }
                        targetHole = null;
                    }
                }
                else {
                    targetHole = null;
                    attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
            else if (target != null) {
                var t = Vector3.MoveTowards(this.transform.position, target.position, Time.deltaTime * moveSpeed);
                var p = this.transform.position;
                t.y = p.y;
                SetDirection(t - p);
                t.x = Mathf.Clamp(t.x, -142f, 142f);
                t.z = Mathf.Clamp(t.z, -142f, 142f);
                this.transform.position = t;
                if (changeTargetTimer - Time.time < 0) {
                    target = null;
                    ReleaseCloseTarget();
                    if (runAway) {
                        runAway = false;
                    }
                }
                // Checked every frame of a target chase. The !runAway guard stops the robot from
                // picking a new flee target each frame.
                if (AreHoleAround() && !runAway) {
                    target = FindFurthestTarget();
                    if (target != null) {
                        changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        runAway = true;
                    }
                }
            }
            else {
                // Before attackTimer passes, targetHole stays null and the same frame falls
                // through to picking a target.
                if (attackTimer - Time.time < 0) {
                    targetHole = FindClosestHole();
                }
                if (targetHole != null) {
                    // For holes that are not robots, a nearer target wins. For example, a target 5
                    // units away beats a hole 12 units away, since 25 < 144 in squared distance.
                    if (!(targetHole is BaseRobot)) {
                        var closestTarget = FindClosestTarget();
                        if (closestTarget) {
                            if ((closestTarget.position - this.transform.position).sqrMagnitude < (targetHole.transform.position - this.transform.position).sqrMagnitude) {
                                targetHole = null;
                                target = closestTarget;
                            }
                        }
                    }
                    // This also runs when the hole was swapped for a target, so that target's lock
                    // uses lockPlayerRange.
                    changeTargetTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
                }
                else if (attackOver) {
                    target = FindClosestTarget();
                    if (target != null) {
                        changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                    }
                }
                else {
                    var res = Random.Range(0f, 1f);
                    if (res < closeTargetWeight) {
                        target = FindClosestTarget();
                        if (target != null) {
                            changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        }
                    }
                    else {
                        target = FindFurthestTarget();
                        if (target != null) {
                            changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the nearest hole that is not this robot, is alive, has a level below currentLevel
    /// and is within 20 units. Returns null if the list is null or no hole qualifies.
    /// </summary>
    PlayerController FindClosestHole() {
        // 搜索最近的target(洞)，与FindClostestTarget方法相同，只是查找的列表不同
        List<PlayerController> targets = LevelManager.Instance.holesContainer;
        if (targets == null) {
            return null;
        }
        PlayerController closestTarget = null;
        float closestDis = float.MaxValue;
        foreach (var t in targets) {
            if (t == null || t == this)
                continue;
            if (t.GetLevel() >= currentLevel) {
                continue;
            }
            if (t.IsDead) {
                continue;
            }
            float dis = (t.transform.position - this.transform.position).sqrMagnitude;
            // A tie with the current best is skipped, so the earlier hole in the list is kept.
            if (dis >= closestDis) {
                continue;
            }
            // Compares squared distances. A hole 15 units away (225 ≤ 400) is kept, while one 25
            // units away (625) is skipped.
            if (dis > 20 * 20) {
                continue;
            }
            closestDis = dis;
            closestTarget = t;
        }
        return closestTarget;
    }
}
