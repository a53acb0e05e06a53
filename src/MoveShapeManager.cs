/*
 * Spawns moving cars and pedestrians along SWS paths and respawns the ones that were killed. Start
 * runs Init, which starts one delayed Create coroutine per requested instance, and then starts the
 * endless ReCreate loop. Kill stops and disables a shape and queues it, and ReCreate reactivates
 * queued shapes at their Born position. The AddCar and AddPeople inspector flags each spawn one
 * random extra through GetRandom and DoPath, then reset themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SWS;
using DG.Tweening;

public class MoveShapeManager : MonoBehaviour {
    public static MoveShapeManager Instance;
    
    //车数值
    public GameObject[] CarPrefabs;
    public PathManager[] CarPaths;
    /// <summary>
    /// CarCounts[i] instances are spawned on CarPaths[i], so CarPaths must be at least as long as
    /// CarCounts. PeopleCounts and PeoplePaths follow the same rule.
    /// </summary>
    public int[] CarCounts;
    //行人数值
    public GameObject[] PeoplePrefabs;
    public PathManager[] PeoplePaths;
    public int[] PeopleCounts;

    public bool AddCar;
    public bool AddPeople;
    
    //记录车对象
    Queue<MoveShape> mMoveShapeQue = new Queue<MoveShape>();
    
    void Awake()
    {
        Instance = this;
    }
    
    // Use this for initialization
    void Start () {
        Init();
        StartCoroutine(ReCreate());
	}
    
    /// <summary>
    /// 随机一个创建
    /// </summary>
    void Init()
    {
        for (int i = 0; i < PeopleCounts.Length; i++)
        {
            var count = PeopleCounts[i];
            for (int j = 0; j < count; j++)
            {
                // Pedestrians get flag 1 and speed 1, and cars get flag -1 and speed 2.
                StartCoroutine(Create(1, PeoplePrefabs, PeoplePaths[i], 1f));
            }
        }
        for (int i = 0; i < CarCounts.Length; i++)
        {
            var count = CarCounts[i];
            for (int j = 0; j < count; j++)
            {
                StartCoroutine(Create(-1, CarPrefabs, CarPaths[i], 2f));
            }
        }
    }
    
    public void GetRandomCar()
    {
        GetRandom(CarPrefabs, CarPaths,true);
    }

    public void GetRandomPeople()
    {
        // The integer Random.Range(0, 2) returns 0 or 1, so a new pedestrian moves half the time.
        GetRandom(PeoplePrefabs, PeoplePaths, Random.Range(0,2) > 0 ? true : false);
    }

    void GetRandom(GameObject[] prefabs, PathManager[] pm,bool isMove = true)
    {
        int index = Random.Range(0, prefabs.Length);
        var prefab = prefabs[index];
        GameObject go = GameObject.Instantiate(prefab);
        // AddComponent runs MoveShape.Awake immediately, so SplineMove exists before DoPath uses
        // it.
        var ms = go.AddComponent<MoveShape>();
        ms.Prefabs = prefabs;
        StartCoroutine(DoPath(ms, pm, isMove));
    }

    /// <summary>
    /// 创建一次路径
    /// </summary>
    /// <param name="ms"></param>
    /// <param name="pm"></param>
    IEnumerator DoPath(MoveShape ms, PathManager[] pm, bool isMove)
    {
        yield return new WaitForEndOfFrame();
        ms.SplineMove.pathType = PathType.Linear;
        int index = Random.Range(0, pm.Length);
        var path = pm[index];
        ms.SplineMove.SetPath(path);
        // The integer range excludes its upper bound, so the start point is a valid waypoint
        // index.
        ms.SplineMove.startPoint = Random.Range(0, path.waypoints.Length);
        ms.SplineMove.loopType = splineMove.LoopType.loop;

        if (isMove)
        {
            ms.SplineMove.StartMove();
        }
        else
        {
            yield return new WaitForEndOfFrame();
            ms.StopMove();
        }
    }

	// Update is called once per frame
	void Update () {
        
        if (AddCar)
        {
            GetRandomCar();
            AddCar = false;
        }
        if (AddPeople)
        {
            GetRandomPeople();
            AddPeople = false;
        }
	}
    
    /// <summary>
    /// 破坏
    /// </summary>
    /// <param name="go"></param>
    public bool Kill(GameObject go)
    {
        if (go == null) return false;
        var ms = go.GetComponent<MoveShape>();
        // Objects without a MoveShape return false, and ItemInfo.Kill then destroys them.
        if (ms == null) return false;
        ms.StopMove();
        ms.gameObject.SetActive(false);
        mMoveShapeQue.Enqueue(ms);
        return true;
    }

    IEnumerator ReCreate()
    {
        WaitForEndOfFrame end = new WaitForEndOfFrame();
        WaitForSeconds wait_5s = new WaitForSeconds(5);
        // The loop never ends. Each respawn waits 5 seconds after a non-empty queue is seen, so
        // three shapes killed together come back at about 5, 10 and 15 seconds.
        while (true)
        {
            if (mMoveShapeQue.Count > 0)
            {
                yield return wait_5s;
                var ms = mMoveShapeQue.Dequeue();
                ms.transform.position = ms.Born;
                ms.transform.rotation = Quaternion.identity;
                ms.gameObject.SetActive(true);
                // Movement restarts only if a path is assigned.
                if (ms.SplineMove.pathContainer != null)
                {
                    ms.SplineMove.StartMove();
                }
            }
            else
            {
                yield return end;
            }
        }
    }

    IEnumerator Create(int flag, GameObject[] prefabs,PathManager path, float speed)
    {
        yield return new WaitForEndOfFrame();
        int startPoint = Random.Range(0, path.waypoints.Length);
        var prefab = prefabs[Random.Range(0, prefabs.Length)];
        // The object is placed on the chosen waypoint, and the same index becomes the start point
        // so movement begins there.
        GameObject go = GameObject.Instantiate(prefab, path.waypoints[startPoint].position, Quaternion.identity);
        var ms = go.AddComponent<MoveShape>();
        ms.Prefabs = prefabs;
        ms.Flag = flag;
        ms.Speed = speed;
        ms.PathManager = path;
        ms.SplineMove.startPoint = startPoint;
        ms.StartMove();
    }
}
