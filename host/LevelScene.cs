// What the Level/Game scene holds (the scene itself is not written): the level manager with its
// spawn points and weighted robot prefabs, the holes' prefabs with their sensors and skin child,
// the city's items of levels 1 to 3 around each spawn point, the enemy arrows, a road with its
// car, the camera's follow and see-through parts and the HUD's float panel. The host builds it
// when Level/Game loads.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;
using SWS;

/// <summary>
/// Build makes every object of the scene in one pass and returns fields holding the manager, the
/// two robot templates, the enemy monitor and the car manager.
/// </summary>
public class LevelScene
{
    /// <summary>The robots and the items around each spawn point of the rounds to come.</summary>
    public static int robots = 4, itemsPerPoint = 8;
    /// <summary>
    /// Levels are cycled by index. With 8 items per point, each point gets four level 1, two level
    /// 2 and two level 3 items.
    /// </summary>
    static readonly int[] itemLevels = { 1, 2, 1, 3, 1, 2, 1, 3 };

    public LevelManager manager;
    public GameObject normalRobot, hardRobot;
    public EnemyPositionMonitor monitor;
    public MoveShapeManager shapes;
    Transform prefabs;

    public static LevelScene Build()
    {
        var level = new LevelScene();
        level.prefabs = new GameObject("Prefabs").transform;
        // The parent is inactive, so the holes and the car built under it stay inactive in the
        // hierarchy as templates.
        level.prefabs.gameObject.SetActive(false);

        GameObject player = level.Hole("PlayerHole", typeof(MainController), typeof(PlayerController), "Player");
        level.normalRobot = level.Hole("NormalRobot", typeof(AIController), typeof(NormalRobot), "Enemy");
        level.hardRobot = level.Hole("HardRobot", typeof(AIController), typeof(HardRobot), "Enemy");
        var normal = level.normalRobot.GetComponent<NormalRobot>();
        // The two robots get the same ranges (2 to 4) and weights (0.5).
        normal.targetLockRange = new Vector2(2, 4);
        normal.attackWeight = 0.5f;
        var hard = level.hardRobot.GetComponent<HardRobot>();
        hard.targetLockRange = hard.attackLockRange = hard.lockPlayerRange = new Vector2(2, 4);
        hard.closeTargetWeight = hard.attackWeight = 0.5f;

        var go = new GameObject("LevelManager");
        LevelManager manager = level.manager = go.AddComponent<LevelManager>();
        // A 3 s ready time, alarms at 60 and 30, and each alarm menu shown for 3.
        manager.readyTime = 3;
        manager.firstAlarmTime = 60;
        manager.secondAlarmTime = 30;
        manager.lenghtOfAlarmTimeMenuShow = 3;
        manager.enemyCount = robots;
        manager.playerPrefab = player;
        // One more point than robots, 40 units apart along x: for 4 robots, x = 0, 40, 80, 120 and
        // 160.
        manager.createPositions = new Transform[robots + 1];
        for (int i = 0; i <= robots; i++)
        {
            manager.createPositions[i] = new GameObject("Create" + i).transform;
            manager.createPositions[i].position = new Vector3(40 * i, 0, 0);
            for (int j = 0; j < itemsPerPoint; j++)
            {
                int itemLevel = itemLevels[j % itemLevels.Length];
                // Items stand in a ring of radius 2.5, 45° apart for 8 items. Score is 3 × level²,
                // so levels 1, 2 and 3 score 3, 12 and 27; e.g. j = 3 is level 3 at 135°.
                double angle = j * 2 * Math.PI / itemsPerPoint;
                Item(itemLevel, 3 * itemLevel * itemLevel, manager.createPositions[i].position + 2.5f * new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle)));
            }
        }
        // One spawn rule for levels 1 to 10, picking either robot with equal weight.
        manager.enemySpawnConfig.Add(new LevelManager.SpawnWeightConfig
        {
            levelMin = 1,
            levelMax = 10,
            enemyConfig = new[]
            {
                new LevelManager.EnemyConfig { prefab = level.normalRobot, weight = 1 },
                new LevelManager.EnemyConfig { prefab = level.hardRobot, weight = 1 },
            },
        });

        // Found by path, so the UI/Canvas object must already exist when the scene loads.
        var canvas = GameObject.Find("UI/Canvas").transform;
        var floatPanel = new GameObject("FloatPanel", typeof(RectTransform));
        floatPanel.transform.SetParent(canvas, false);

        var uiCamera = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
        uiCamera.orthographic = true;
        level.monitor = new GameObject("EnemyPositionMonitor").AddComponent<EnemyPositionMonitor>();
        level.monitor.uiCamera = uiCamera;
        level.monitor.viewPortRange = new Vector4(0.1f, 0.9f, 0.1f, 0.9f);
        // Three arrows, each with an image, an Icon child, a Direction child and one Enemy config.
        for (int i = 0; i < 3; i++)
        {
            var arrow = new GameObject("Arrow" + i, typeof(RectTransform)).AddComponent<EnemyMonitorItem>();
            arrow.transform.SetParent(floatPanel.transform, false);
            arrow.arrow = arrow.gameObject.AddComponent<Image>();
            arrow.icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
            arrow.icon.transform.SetParent(arrow.transform, false);
            arrow.directionItem = new GameObject("Direction", typeof(RectTransform)).transform;
            arrow.directionItem.SetParent(arrow.transform, false);
            // The arrow sprite covers a whole blank 8 × 8 texture.
            arrow.configs = new[] { new EnemyMonitorItem.MonitorConfig { type = PositionMonitorTargetType.Enemy, arrow = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero) } };
            level.monitor.instanceList.Add(arrow);
        }

        var road = new GameObject("Road").AddComponent<PathManager>();
        // Three waypoints at x = -100, -90 and -80, z = -100, well away from the spawn points on z
        // = 0.
        road.waypoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            road.waypoints[i] = new GameObject("Waypoint" + i).transform;
            road.waypoints[i].SetParent(road.transform);
            road.waypoints[i].position = new Vector3(-100 + 10 * i, 0, -100);
        }
        // The car is a level 1 item worth 5. Moving it under the inactive parent makes it a
        // template, used once on the one road.
        GameObject car = Item(1, 5);
        car.transform.SetParent(level.prefabs);
        level.shapes = new GameObject("MoveShapeManager").AddComponent<MoveShapeManager>();
        level.shapes.CarPrefabs = new[] { car };
        level.shapes.CarPaths = new[] { road };
        level.shapes.CarCounts = new[] { 1 };

        // The main camera is reused, so the follow and helper parts are added anew on each load.
        // It sits 20 up and 10 back, pitched down 60°, and follows on the XZ plane.
        GameObject camera = Camera.main.gameObject;
        camera.transform.position = new Vector3(0, 20, -10);
        camera.transform.rotation = Quaternion.Euler(60, 0, 0);
        camera.AddComponent<ProCamera2D>().Axis = MovementAxis.XZ;
        camera.AddComponent<CameraHelper>();
        return level;
    }

    /// <summary>
    /// Builds one hole template under the inactive parent: tag, role controller, hole behaviour,
    /// head info, trigger body, an empty skin child and two sensors.
    /// </summary>
    GameObject Hole(string name, Type controller, Type brain, string tag)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(prefabs);
        // The role controller is made in its Start, which must come before the hole's own Start.
        go.AddComponent(controller);
        // The cast needs brain to derive from PlayerController; any other type throws
        // InvalidCastException here.
        var hole = (PlayerController)go.AddComponent(brain);
        go.AddComponent<HeadInfoUI>();
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1, 0.2f, 1);
        // A flat 1 × 0.2 × 1 trigger on a kinematic rigidbody; a rigidbody is needed for trigger
        // events.
        go.AddComponent<Rigidbody>().isKinematic = true;
        new GameObject("skin").transform.SetParent(go.transform, false);
        // Both sensors hang below the hole: the target box spans y -7 to 1, and the destroy box
        // spans -4.5 to -3.5.
        hole.targetSensor = Sensor(go, "TargetSensor", new Vector3(0, -3, 0), new Vector3(1, 8, 1));
        hole.destroySensor = Sensor(go, "DestroySensor", new Vector3(0, -4, 0), Vector3.one);
        hole.targetTags = new[] { "Item" };
        hole.targetLayer = 9;
        return go;
    }

    /// <summary>
    /// Adds a trigger box child whose centre and size are in the hole's local space, with a sensor
    /// that only watches Item tags.
    /// </summary>
    static SensorController Sensor(GameObject hole, string name, Vector3 center, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.SetParent(hole.transform, false);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = center;
        box.size = size;
        var sensor = go.AddComponent<SensorController>();
        sensor.targetTags = new[] { "Item" };
        return sensor;
    }

    /// <summary>An item of the city: eaten by holes of its level or above, worth its score.</summary>
    public static GameObject Item(int level, int score, Vector3 position = default)
    {
        var go = new GameObject("Item") { tag = "Item" };
        // Lifts the item half a unit, so the default unit box collider rests on the given ground
        // point.
        go.transform.position = position + new Vector3(0, 0.5f, 0);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>();
        var info = go.AddComponent<ItemInfo>();
        info.eatLevel = level;
        info.score = score;
        return go;
    }
}
