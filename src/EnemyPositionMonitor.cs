/*
 * Shows edge-of-screen indicators for registered targets that lie outside the main camera's view.
 * Targets are added and removed through AddTarget and RemoveTarget. While monitoring is on, each
 * LateUpdate first places pooled indicator items from the lists built in the previous pass, then
 * rebuilds those lists from the current targets. Items beyond the number of off-screen targets are
 * hidden, and turning monitoring off hides all of them. Awake sets the static instance and
 * OnDisable clears it; otherwise Instance finds it with a scene search.
 */
using UnityEngine; 
using System.Collections.Generic;
using DG.Tweening;

public class EnemyPositionMonitor : MonoBehaviour {
    /// <summary>
    /// Indicator pool. Item i is shown only while at least i+1 off-screen targets were found, so
    /// off-screen targets beyond the pool size get no indicator.
    /// </summary>
    public List<EnemyMonitorItem> instanceList;
    public Camera mainCamera;
    public Camera uiCamera;
    public Transform testCube;
	/// <summary>
	/// Clamp bounds in the UI camera's 0..1 viewport space: x and y limit the horizontal value, z
	/// and w the vertical one.
	/// </summary>
	public Vector4 viewPortRange;
	public float planeDistance;
	public float updateTime = 0.2f;
	public int Distance = 650;
	public bool enableDebug;
	public Transform centerTarget;
    
    private bool enableMonitor;
	private List<IPositionMonitorTarget> currentMonitorTargets;
	/// <summary>
	/// These three lists run in parallel: index i of each describes the same off-screen target, and
	/// LateUpdate always clears and fills them together.
	/// </summary>
	private List<Vector3> positionList;
	private List<Vector3> directionList;
	private List<PositionMonitorTargetType> typeList;
	private static EnemyPositionMonitor instance;

    public bool EnableMonitor {
        get {
            return enableMonitor;
        }
        set {
            // Acts only on a real change. Disabling hides every active item here because
            // UpdateDirection stops running and would not hide them.
            if (enableMonitor != value) {
                enableMonitor = value;
                if (!enableMonitor) {
                    for (int i = 0; i < instanceList.Count; i++) {
                        EnemyMonitorItem item = instanceList[i];
                        if (item.gameObject.activeSelf) {
                            item.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    public static EnemyPositionMonitor Instance {
		get {
			// Unity's overloaded bool check also treats a destroyed instance as missing, so the
			// scene is searched again.
			if (!instance) {
                instance = FindObjectOfType(typeof(EnemyPositionMonitor)) as EnemyPositionMonitor;
                if (!instance) {
                    Debug.Log("Can not find EnemyPositionMonitor instance");
                }
			}
			return instance;
		}
	}

	void Awake() {
		// Creates the lists before any AddTarget call can reach them.
		instance = this;
		currentMonitorTargets = new List<IPositionMonitorTarget>();
		positionList = new List<Vector3>();
		directionList = new List<Vector3>();
		typeList = new List<PositionMonitorTargetType>();
	}

	void OnDisable() {
		// After this, the next Instance access searches the scene again.
		instance = null;
	}

	void Start() {
		mainCamera = Camera.main;
	}

	/// <summary>
	/// Reads the lists from the previous LateUpdate pass. For example, with two off-screen targets
	/// and four items, items 0 and 1 are placed and items 2 and 3 are hidden.
	/// </summary>
	void UpdateDirection() {
		for (int i = 0; i < instanceList.Count; i++) {
			EnemyMonitorItem trackingObject = instanceList[i];
			if (directionList.Count != 0 && directionList.Count > i) {
				if (!trackingObject.gameObject.activeSelf)
					trackingObject.gameObject.SetActive(true);
				Vector3 position = positionList[i];
				position.z = 0;
				trackingObject.transform.position = position;
				// Replaces the world position set just above, leaving the item at direction times
				// Distance from its parent. For example, direction (0.5, 0, 0) with Distance 650
				// gives local x 325.
				trackingObject.transform.localPosition = directionList[i] * Distance;
				trackingObject.UpdateDirectionItem(directionList[i]);
				trackingObject.Init(typeList[i]);
			    // Moves the item to the end of its siblings so it renders over them.
			    trackingObject.transform.SetAsLastSibling();
			}
			else {
				if (trackingObject.gameObject.activeSelf)
					trackingObject.gameObject.SetActive(false);
			}
		}
	}

    void LateUpdate() {
        if (enableMonitor) {
            // Items are placed before the lists are rebuilt, so they always trail the targets by
            // one frame.
            UpdateDirection();
            positionList.Clear();
            directionList.Clear();
            typeList.Clear();
            var xAxis = Vector3.right;
            var yAxis = Vector3.forward;
            for (int i = 0; i < currentMonitorTargets.Count; i++) {
                var target = currentMonitorTargets[i];
                Vector3 pos3d = target.TargetPosition;
                // Height is dropped so the test uses the point on the ground plane.
                pos3d.y = 0;
                var viewportPoint = mainCamera.WorldToViewportPoint(pos3d);
                // Only targets outside the 0..1 viewport square get an indicator.
                if (!(viewportPoint.x >= 0 && viewportPoint.x <= 1 && viewportPoint.y >= 0 && viewportPoint.y <= 1)) {
                    viewportPoint.z = planeDistance;
                    Vector3 currentPoint = centerTarget.position;
                    Vector3 dir = pos3d - currentPoint;
                    dir.Normalize();
                    // World X and Z stand in for screen x and y. Halving keeps the offset within
                    // half a viewport. For example, a target straight along +X gives viewDir (0.5,
                    // 0, 0), then direction (1, 0.5, 0), which is then clamped by viewPortRange.
                    float xProjLength = Vector3.Dot(dir, xAxis);
                    float yProjLength = Vector3.Dot(dir, yAxis);
                    Vector3 viewDir = new Vector3(xProjLength * 0.5f, yProjLength * 0.5f, 0);

                    Vector3 direction = new Vector3(0.5f, 0.5f, 0) + viewDir;
                    direction.x = Mathf.Clamp(direction.x, viewPortRange.x, viewPortRange.y);
                    direction.y = Mathf.Clamp(direction.y, viewPortRange.z, viewPortRange.w);
                    var newPos = uiCamera.ViewportToWorldPoint(direction);
                    positionList.Add(newPos);
                    // The unclamped viewDir is stored, so the item's local offset and direction
                    // ignore the clamp applied to the point in positionList.
                    directionList.Add(viewDir);
                    typeList.Add(target.MonitorType);
                }
            }
        }
    }


    public void AddTarget(IPositionMonitorTarget enemy) {
        // Duplicate registrations are ignored, with membership decided by the target's Equals.
        if (!currentMonitorTargets.Contains(enemy)) {
            currentMonitorTargets.Add(enemy);
        }
    }

    public void RemoveTarget(IPositionMonitorTarget enemy) {
        // Removing a target that is not registered does nothing.
        if (currentMonitorTargets.Contains(enemy)) {
            currentMonitorTargets.Remove(enemy);
        }
    }
}
