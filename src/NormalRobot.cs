/*
 * Drives a simpler robot. When dead, it calls GoToFurthestTarget. Otherwise it moves toward a
 * locked target until the lock timer expires, and flees once to the furthest target when
 * AreHoleAround reports holes. New targets are always the closest when attackOver is true, and
 * otherwise closest or furthest with a 70/30 split. Each step is clamped to ±142 on x and z.
 */
using UnityEngine;

public class NormalRobot : BaseRobot {
    public Vector2 targetLockRange;
    [Range(0, 1)]
    public float attackWeight;

    bool runAway;
    bool attackOver;
    protected override void OnStart() {
        base.OnStart();
        // Rolled once per robot: true with probability 1 - attackWeight.
        attackOver = Random.Range(0f, 1f) > attackWeight;
    }
    protected override void OnUpdate() {
        UpdateWaitTimer();
        if (isDead) {
            // 向最远目标逃窜
            GoToFurthestTarget();
        }
        else {

            if (target != null) {
                var t = Vector3.MoveTowards(this.transform.position, target.position, Time.deltaTime * moveSpeed);
                var p = this.transform.position;
                t.y = p.y;
                SetDirection(t - p);
                t.x = Mathf.Clamp(t.x, -142f, 142f);
                t.z = Mathf.Clamp(t.z, -142f, 142f);
                this.transform.position = t;
                // When the lock expires, the target is dropped and runAway is cleared, so a later
                // flee is possible.
                if (changeTargetTimer - Time.time < 0) {
                    target = null;
                    ReleaseCloseTarget();
                    if (runAway) {
                        runAway = false;
                    }
                }
                // Checked every frame of a chase. The !runAway guard keeps a flee from being
                // re-picked each frame.
                if (AreHoleAround() && !runAway) {
                    target = FindFurthestTarget();
                    if (target != null) {
                        changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        runAway = true;
                    }
                }
            }
            else {
                if (attackOver) {
                    target = FindClosestTarget();
                }
                else {
                    var res = Random.Range(0f, 1f);
                    // A 70% chance of the closest target and 30% of the furthest.
                    if (res < 0.7f) {
                        target = FindClosestTarget();
                    }
                    else {
                        target = FindFurthestTarget();
                    }
                }
                // If no target is found, no lock is set and the choice is retried the next frame.
                if (target != null) {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
        }
    }
}
