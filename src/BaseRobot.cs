/*
 * Drives a computer-controlled hole that moves toward items listed in
 * LevelManager.Instance.elementContainer. FindFurthestTarget and GoToFurthestTarget wander toward
 * the furthest eligible item for up to five seconds. FindClosestTarget instead picks the nearest
 * reachable item and locks it until ReleaseCloseTarget. SetDirection turns the robot each step and
 * flags the target as reached once the step is almost zero; UpdateWaitTimer then waits maxWaitTime
 * seconds, raises the held item's robotRequireSize and clears the target deadline. The robot
 * registers with EnemyPositionMonitor on start and, when it dies, either revives after four
 * seconds or unregisters and is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseRobot : PlayerController,IPositionMonitorTarget
{
	/// <summary>
	/// Absolute Time.time deadline for dropping farTarget; zero counts as already expired, so
	/// resetting it forces a new pick on the next GoToFurthestTarget call.
	/// </summary>
	protected float changeTargetTimer = 0f;


	protected Transform target = null;
	protected Transform farTarget = null;
    protected ItemInfo closeEatableTarget = null;

    /// <summary>
    /// Set by SetDirection when movement stalls; while it is true, SetDirection ignores new
    /// directions until UpdateWaitTimer clears it after maxWaitTime.
    /// </summary>
    private bool reachTarget = false;
	private float waitTimer = 0f;
	public float maxWaitTime = 1;
	public float holeCloseDistance = 5f;

    public Vector3 TargetPosition
    {
        get
        {
            return transform.position;
        }
    }

    public PositionMonitorTargetType MonitorType
    {
        get
        {
            return PositionMonitorTargetType.Enemy;
        }
    }

    IEnumerator DelayRevive()
	{
		yield return new WaitForSeconds(4f);

		ItemRevive();
	}

	protected void UpdateWaitTimer()
	{
		if(reachTarget)
		{
			waitTimer += Time.deltaTime;

			if(waitTimer > maxWaitTime)
			{
				// Raising robotRequireSize makes both find methods skip this item for any robot
				// whose currentLevel is below the new value.
				if(closeEatableTarget != null && closeEatableTarget.gameObject != null)closeEatableTarget.robotRequireSize ++;

				reachTarget = false;
				changeTargetTimer = 0f;
			}
		}

	}

	protected void SetDirection(Vector3 dir)
	{
        if (!reachTarget)
        {
            // A squared length under 0.0001 means a step shorter than 0.01 units, which happens
            // once MoveTowards has arrived at the target.
            if (dir.sqrMagnitude < 0.0001f)
            {
                reachTarget = true;
                waitTimer = 0f;
            }
            else
            {
                transform.forward = dir;
            }
        }
	}

    #region implemented abstract members of PlayerController

    /// <summary>
    /// Robots are marked as non-players and tracked by EnemyPositionMonitor, which reads
    /// TargetPosition and MonitorType from them.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
		isPlayer = false;
        EnemyPositionMonitor.Instance.AddTarget(this);
    }

    #endregion

    protected void GoToFurthestTarget()
	{
		if(farTarget == null)
		{
			farTarget = FindFurthestTarget ();
			if (farTarget)
				changeTargetTimer = Time.time + 5f;
		}
		else
		{
			// Step length is moveSpeed times deltaTime; e.g. moveSpeed 10 at 0.02 s per frame
			// moves 0.2 units, or less when the target is closer than that.
			Vector3 pos = Vector3.MoveTowards(transform.position, farTarget.position , Time.deltaTime * moveSpeed);

			pos.y = transform.position.y;
			SetDirection(pos - transform.position);

			//边界检测
			pos.x = Mathf.Clamp(pos.x, -152f, 152f); 
			// The clamp is applied after the direction is set, so the robot still faces the target
			// even when the fixed x/z rectangle stops the move.
			pos.z = Mathf.Clamp(pos.z, -136f, 136f);
			transform.position = pos;

			// After the five-second deadline the target is cleared, so the next call picks a fresh
			// furthest item.
			if(changeTargetTimer - Time.time < 0)
			{
				farTarget = null;
			}


		}
	}

	protected Transform FindFurthestTarget()
	{
        //	根据等级生成食物
        List<ItemInfo> elementContainer = LevelManager.Instance.elementContainer;

        if (elementContainer == null) return null;
		//已经超出范围的数据删除
		List<int> removeIndex = LevelManager.Instance.removedIndex;
		// removedIndex is a list owned by LevelManager; each search clears it and refills it with
		// indices of dead items or items above currentLevel, so only the latest search's result
		// survives.
		removeIndex.Clear ();

		ItemInfo furthestTarget = null;
		// Starting at float.MinValue lets the first eligible item win.
		float maxDistance = float.MinValue;

		int n = elementContainer.Count;

		Vector3 pos = transform.position;

		for(int i = 0; i < n; i ++)
        {
			ItemInfo item = elementContainer[i];
			if (item.isDead || item.eatLevel > currentLevel) 
			{
				removeIndex.Add (i);
				continue;
			}

			if (!item.unlocked) continue;
            if (item.robotRequireSize > currentLevel)   //小于等级起始大小的目标不追踪
                continue;

			Transform tran = item.transform;
			Vector3 p = tran.position;
			// Items more than 2 units above the robot are not chased.
			if(p.y - transform.position.y > 2) continue;

			// Squared distances keep the ordering without a square root.
			float distance = (p - pos).sqrMagnitude;
			if(distance >  maxDistance)
			{
				furthestTarget = item;
				maxDistance = distance;
			}
		}

        return furthestTarget ? furthestTarget.transform : null;
	}

	//找到可以直接到达的最近目标
	protected Transform FindClosestTarget()
	{
        //	根据等级生成食物
        List<ItemInfo> elementContainer = LevelManager.Instance.elementContainer;
		// Same filtering as FindFurthestTarget but keeps the nearest item and also skips
		// hole-locked ones; with <= a tie goes to the later item in the list.
		if (elementContainer == null) return null;

		//已经超出范围的数据删除
		List<int> removeIndex = LevelManager.Instance.removedIndex;
		removeIndex.Clear ();

		ItemInfo closestTarget = null;
		float minDistance = float.MaxValue;

		int n = elementContainer.Count;

		Vector3 pos = transform.position;

		for(int i = 0; i < n; i ++)
		{
			ItemInfo item = elementContainer[i];
			if (item.isDead || item.eatLevel > currentLevel) 
			{
				removeIndex.Add (i);
				continue;
			}

			if (!item.unlocked || item.holeLocked)  continue;
			if (item.robotRequireSize > currentLevel)   //小于等级起始大小的目标不追踪
				continue;

			Transform tran = item.transform;

			float distance = (tran.position - pos).sqrMagnitude;
			if(distance <= minDistance)
			{
				closestTarget = item;
				minDistance = distance;
			}
		}

		// The chosen item is locked and kept in closeEatableTarget so ReleaseCloseTarget can
		// unlock it.
		if (closestTarget != null) {
			this.closeEatableTarget = closestTarget;
			this.closeEatableTarget.LockTarget (true);
		}

        return closestTarget ? closestTarget.transform : null;
	}

	protected virtual void ReleaseCloseTarget()
	{
		if (this.closeEatableTarget != null)
		{
			this.closeEatableTarget.LockTarget (false);
			this.closeEatableTarget = null;
		}
	}

    protected bool AreHoleAround()
	{
        List<PlayerController> holePlayer = LevelManager.Instance.holesContainer;
        if (holePlayer == null) return false;


		PlayerController closestPlayer = null;

        float minDistance = float.MaxValue;
        // Squared radius scaled by holeSize; e.g. holeCloseDistance 5 and holeSize 2 give 100, so
        // holes within 10 units count.
        float dis = holeCloseDistance * holeCloseDistance * holeSize * holeSize;

        foreach (PlayerController player in holePlayer)
        {
            // Only other holes with a higher level than this robot count.
            if (player == null || player == this || player.GetLevel() <= currentLevel) continue;

            float r = (player.transform.position - transform.position).sqrMagnitude;
            if (r > dis) continue;
            if (r <= minDistance)
            {
                closestPlayer = player;
                minDistance = r;
            }
        }

        return closestPlayer != null;
	}

    public override void ItemDie()
    {
        base.ItemDie();

        // With isCanRevive the robot comes back through ItemRevive after four seconds; otherwise
        // it leaves the monitor and its GameObject is deactivated.
        if(isCanRevive)StartCoroutine(DelayRevive());
        else
        {
            EnemyPositionMonitor.Instance.RemoveTarget(this);
            gameObject.SetActive(false);
        }
    }
}
