/*
 * Sets up a splineMove component from inspector fields and exposes start, stop, pause and resume.
 * Awake ensures a splineMove exists and copies speed, start point, direction, loop mode and path
 * into it. Start records the spawn position in Born, which MoveShapeManager uses when it respawns
 * the object.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using SWS;
using DG.Tweening;

public class MoveShape : MonoBehaviour {

    public navMove NavMove;
    public NavMeshAgent NMA;
    public splineMove SplineMove;
    public GameObject[] Prefabs;
    public int StartPoint;
    public float Speed;
    public PathManager PathManager;
    public bool IsReverse;
    public int Flag = -1;
    public bool IsLoop = true;
    public bool IsOnStart = true;
    public bool IsMoveToPath = true;
    public Vector3 Born;
	// Use this for initialization 
	void Awake () {
        SplineMove = GetComponent<splineMove>();
        if (SplineMove == null)
        {
            SplineMove = gameObject.AddComponent<splineMove>();
        }
        
        // A non-positive Speed keeps the component's own speed.
        if (Speed > 0)
            SplineMove.speed = Speed;
        SplineMove.startPoint = StartPoint;
        SplineMove.reverse = IsReverse;
        SplineMove.onStart = IsOnStart;
        SplineMove.moveToPath = IsMoveToPath;

        // When looping is off, the shape goes back and forth along the path.
        if (IsLoop)
        {
            SplineMove.loopType = splineMove.LoopType.loop;
        }
        else
        {
            SplineMove.loopType = splineMove.LoopType.pingPong;
        }
        SplineMove.pathType = PathType.Linear;//路径行走模式为直线

        // When the component is added by AddComponent, Awake runs before the caller sets
        // PathManager, so StartMove sets the path again.
        SplineMove.SetPath(PathManager);

    }
	
	void Start () {
        Born = transform.position;
	}

    public void StartMove()
    {
        // Unlike Awake, this copies Speed even when it is zero.
        SplineMove.speed = Speed;
        SplineMove.SetPath(PathManager);
    }
    
    public void StopMove()
    {
        SplineMove.Stop();
    }

    public void PauseMove()
    {
        SplineMove.Pause(9999);
    }

    IEnumerator DoResumeMove()
    {
        yield return new WaitForSeconds(2);
        // Rotation is reset to identity, after a two-second wait, before movement resumes.
        transform.rotation = Quaternion.identity;
        SplineMove.Resume();
    }

    public void ResumeMove()
    {
        StartCoroutine(DoResumeMove());
    }

}
