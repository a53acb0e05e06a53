// The level: rounds started from the menu over the scene's objects, which the host
// builds (LevelScene).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots the game, starts a round through the same menu clicks a player would use,
/// advances the host clock with Run or Steps, and then checks the level's state, the HUD text and
/// the saved prefs.
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Prefix for paths under the in-game panel, used with TextAt, Shown and SpriteAt.
    /// </summary>
    const string Hud = "GameUI/Panel/";
    /// <summary>
    /// Set by Play once the round has started, so only tests that call Play may read it.
    /// </summary>
    LevelScene level;
    /// <summary>
    /// Manager and Me read the singleton on every access, so after Restart and a second Play they
    /// follow the new round's manager and hole.
    /// </summary>
    static LevelManager Manager => LevelManager.Instance;
    static PlayerController Me => LevelManager.Instance.CurSelfHole;

    /// <summary>Starts a round of the mode from the menu, with no items but those a test places;
    /// setup changes the scene's objects, which the host builds when the scene loads.</summary>
    void Play(string modeButton, int enemies = 2, Action<LevelScene> setup = null, string boost = null)
    {
        // Both values are static and are set before Boot, so the scene built on load picks them
        // up. With itemsPerPoint at 0 the map starts empty, and the only items present are the
        // ones a test places with LevelScene.Item.
        LevelScene.robots = enemies;
        LevelScene.itemsPerPoint = 0;
        Boot();
        // The handler fires on every scene load but acts only for "Level/Game". By then the host
        // has built host.Level, so setup can change prefabs before any hole spawns.
        if (setup != null)
            SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Level/Game") setup(host.Level); };
        // Login, then the ready screen, then start. A boost toggle is clicked on the ready screen
        // before start, so it is paid for with the round.
        Click("LoginUI/Panel/" + modeButton);
        if (boost != null) Click("StartReadyUI/Panel/" + boost);
        Click("StartReadyUI/Panel/startBtn");
        // One second lets loading finish and the game scene become active; the ready countdown is
        // still running at this point.
        Run(1);
        level = host.Level;
        // Holes that are not the player, in container order; with enemies set to 1 only robots[0]
        // exists.
        robots = Manager.holesContainer.FindAll(h => !h.isPlayer);
        // Setup fails here if any log line begins with "Exception", even when the test's own
        // asserts would pass.
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    /// <summary>Runs until the ready countdown is over and the holes may move.</summary>
    void Go() => Run(3);

    /// <summary>
    /// Advances the engine in 0.1 s steps instead of one long Run. The loop runs while t is below
    /// seconds, so Steps(152) makes about 1520 steps, give or take one for float rounding.
    /// </summary>
    static void Steps(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f) Engine.Step(0.1f);
    }

    List<PlayerController> robots;

    /// <summary>
    /// Scans the floating head panels and returns the first whose name text equals the hole's
    /// playerName. It returns null if none matches.
    /// </summary>
    static Transform HeadOf(PlayerController hole)
    {
        foreach (Transform head in GameObject.Find("UI/Canvas/FloatPanel").transform)
            if (head.name.StartsWith("HeadInfoUI") && head.Find("Panel/name").GetComponent<Text>().text == hole.playerName) return head;
        return null;
    }

    /// <summary>
    /// Moves the component's object to (x, z) at height 0.01, just above the ground.
    /// </summary>
    static void Place(Component c, float x, float z) => c.transform.position = new Vector3(x, 0.01f, z);

    [Fact]
    public void A_free_for_all_round_runs_its_clock_and_ends_in_the_ranking_with_rewards()
    {
        // The default two enemies plus the player make three holes on a 150 s clock.
        Play("startBtn");
        Assert.Equal(150, Manager.oneRoundTime);
        Assert.Equal(3, Manager.holesContainer.Count);
        Assert.Equal(40, DataManager.GetInstance().nameData.config_name.Count);
        Assert.False(Manager.isStart);
        Go();
        Assert.True(Manager.isStart);
        Assert.Equal(1, Handheld.vibrations);
        // Experience of 1000 still shows as "50" in the ranking, and second place shows "40". The
        // Score cells therefore hold the rank's reward, not the hole's experience.
        Me.CurrentExp = 1000;
        // 152 s of steps passes the 150 s clock, so the round ends without any call to GameOver.
        Steps(152);
        Assert.True(Manager.isGameOver);
        Assert.Equal(Me.playerName, TextAt("GameOverUI/Panel/bg/RankPanel/Rank1/Name"));
        Assert.Equal("50", TextAt("GameOverUI/Panel/bg/RankPanel/Rank1/Score"));
        Assert.True(Shown("GameOverUI/Panel/bg/RankPanel/Rank1/kuang"));
        Assert.Equal("40", TextAt("GameOverUI/Panel/bg/RankPanel/Rank2/Score"));
        Assert.Contains("[PhoneSdk] store rating page opened", logs);
    }

    [Fact]
    public void A_solo_round_pays_30_for_a_new_record_and_10_otherwise()
    {
        // A record of 5 is seeded so that a score of 8 beats it. That pays 30 gold, saves 8 and
        // raises SingleModeNum to 1.
        PlayerPrefs.SetInt("RecordScore", 5);
        Play("startBtn2");
        Assert.Equal(240, Manager.oneRoundTime);
        Assert.Single(Manager.holesContainer);
        Me.CurrentExp = 8;
        Manager.GameOver();
        Assert.Equal(30, Player.gold);
        Assert.Equal(8, PlayerPrefs.GetInt("RecordScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("SingleModeNum"));
        Assert.Contains("当前8分", TextAt("MessageBoxUI/Panel/Text"));
        Click("MessageBoxUI/Panel/sureBtn");
        Run(1);
        Assert.Equal("Level/Login", SceneManager.GetActiveScene().name);

        // Gold and prefs survive Restart. A score of 3 against the record of 8 pays 10, so gold
        // goes from 30 to 40, the record stays 8 and the count reaches 2.
        Restart();
        Play("startBtn2");
        Me.CurrentExp = 3;
        Manager.GameOver();
        Assert.Equal(40, Player.gold);
        Assert.Equal(8, PlayerPrefs.GetInt("RecordScore"));
        Assert.Equal(2, PlayerPrefs.GetInt("SingleModeNum"));
    }

    [Fact]
    public void Last_one_standing_is_won_when_every_robot_is_gone()
    {
        // Last-one-standing with two robots: the live counter starts at 3.
        Play("startBtn1");
        Go();
        Assert.Equal("3", TextAt(Hud + "LiveBg/num"));
        // A dead robot is hidden and the counter drops to 2. The round goes on until the last
        // robot dies, which wins and pays 30.
        robots[0].ItemDie();
        Assert.Equal("2", TextAt(Hud + "LiveBg/num"));
        Assert.False(robots[0].gameObject.activeSelf);
        Assert.False(Manager.isGameOver);
        robots[1].ItemDie();
        Assert.True(Manager.isGameOver);
        Assert.Equal("胜利", TextAt("MessageBoxUI/Panel/Title"));
        Assert.Equal(30, Player.gold);
        Assert.Equal(1, PlayerPrefs.GetInt("LiveModeNum"));
        Assert.True(Shown("GameOverUI"));
    }

    [Fact]
    public void Last_one_standing_is_lost_when_the_player_dies()
    {
        Play("startBtn1");
        Go();
        // The player's death alone ends the round, and the message reports third place of three.
        Me.ItemDie();
        Assert.True(Manager.isGameOver);
        Assert.Equal("失败", TextAt("MessageBoxUI/Panel/Title"));
        Assert.Contains("当前第3名", TextAt("MessageBoxUI/Panel/Text"));
        // A robot dying after game over must not show the type 2 ad a second time.
        robots[0].ItemDie();
        Assert.Single(logs.FindAll(l => l == "[PhoneSdk] ad shown, type 2"));
        // Six seconds later the player has not revived and no gold has been paid for the loss.
        Run(6);
        Assert.True(Me.IsDead);
        Assert.Equal(0, Player.gold);
    }

    [Fact]
    public void Axes_and_joystick_move_the_player_relative_to_the_camera()
    {
        Play("startBtn");
        Go();
        Vector3 start = Me.transform.position;
        // One second at full vertical axis, then 0.5 s released, moves the hole 5.5 to 6.2 units
        // along +z with no x drift.
        Input.SetAxis("Vertical", 1);
        Run(1);
        Input.SetAxis("Vertical", 0);
        Run(0.5f);
        Assert.InRange(Me.transform.position.z - start.z, 5.5f, 6.2f);
        Assert.InRange(Me.transform.position.x - start.x, -0.01f, 0.01f);

        // With the camera yawed 90 degrees, its right vector is -z. A leftward drag of -100
        // therefore moves the hole toward +z, which shows input is mapped through the camera.
        Camera.main.transform.rotation = Quaternion.Euler(60, 90, 0);
        start = Me.transform.position;
        host.Drag("TouchUI/LeftPanel", -100, 0);
        Run(0.5f);
        Assert.InRange(Me.transform.position.z - start.z, 1.5f, 2.2f);
        Assert.InRange(Me.transform.position.x - start.x, -0.01f, 0.01f);
        // Half a second after the drag the displacement is unchanged, so a drag moves the hole
        // once and does not keep it going.
        Run(0.5f);
        Assert.InRange(Me.transform.position.z - start.z, 1.5f, 2.2f);

        // Doubling cameraScale leaves the drag distance in the same 1.5 to 2.2 range.
        GameManager.cameraScale = 2;
        start = Me.transform.position;
        host.Drag("TouchUI/LeftPanel", -100, 0);
        Run(0.5f);
        Assert.InRange(Me.transform.position.z - start.z, 1.5f, 2.2f);
        Assert.InRange(Me.transform.position.x - start.x, -0.01f, 0.01f);
        // Joystick-only mode hides the right touch panel.
        TouchUI.GetInstance().ShowJoystickOnly(true);
        Assert.False(Shown("TouchUI/RightPanel"));
    }

    [Fact]
    public void An_item_over_the_hole_falls_is_eaten_and_levels_the_hole_up()
    {
        Play("startBtn2");
        Go();
        // The level-2 item sits 0.3 units off centre and the level-1 item sits at the centre. Only
        // the small one can fall at first.
        GameObject big = LevelScene.Item(2, 5, Me.transform.position + new Vector3(0.3f, 0, 0));
        GameObject item = LevelScene.Item(1, 10, Me.transform.position);
        Run(0.3f);
        // After 0.3 s the small item has dropped below 0.4 and been moved to layer 9.
        Assert.True(item.transform.position.y < 0.4f);
        Assert.Equal(9, item.layer);
        Run(1.5f);
        Assert.True(item == null);
        // Ten experience lifts the hole to level 2, with scale 3.6 and the move speed from that
        // level's row in the hole table.
        Assert.Equal(10, Me.CurrentExp);
        Assert.Equal(2, Me.currentLevel);
        Assert.Equal(new Vector3(3.6f, 3.6f, 3.6f), Me.transform.localScale);
        Assert.Equal(DataManager.GetInstance().GetHoleData(2).MoveSpeed, Me.moveSpeed);
        Assert.Equal("1", TextAt(Hud + "EatNum"));
        Assert.Equal("10", TextAt(Hud + "RecordBg/num2"));
        Assert.True(Shown(Hud + "LvUpBg"));
        Assert.Equal("2", HeadOf(Me).Find("Panel/icon/lv").GetComponent<Text>().text);
        // After the level-up the level-2 item falls too, adding 5 for a total of 15, and the
        // camera settles at a height of about 24.
        Run(2);
        Assert.InRange(Camera.main.transform.position.y, 23.9f, 24.1f);
        Assert.True(big == null);
        Assert.Equal(15, Me.CurrentExp);
    }

    [Fact]
    public void The_second_boost_adds_half_the_experience_and_a_bigger_item_stays_put()
    {
        PlayerPrefs.SetInt("Gold", 50);
        // Toggle2 is paid from the seeded 50 gold. An item worth 4 then gives 6, which is 4 plus
        // half of 4.
        Play("startBtn2", boost: "Toggle2");
        Go();
        GameObject big = LevelScene.Item(3, 50, Me.transform.position);
        GameObject item = LevelScene.Item(1, 4, Me.transform.position);
        Run(2);
        Assert.True(item == null);
        Assert.Equal(6, Me.CurrentExp);
        // A level-3 item is not eaten by a level-1 hole and stays at its resting height of 0.5.
        Assert.True(big != null);
        Assert.InRange(big.transform.position.y, 0.49f, 0.51f);
    }

    [Fact]
    public void A_bigger_hole_eats_a_smaller_one_near_it_and_the_player_revives()
    {
        Play("startBtn", 1);
        Go();
        PlayerController robot = robots[0];
        // A level-2 robot placed one unit away eats the level-1 player within 0.2 s. The test
        // accepts either 5 or 10 as the robot's gain.
        robot.SetLevel(2);
        Place(robot, Me.transform.position.x + 1, Me.transform.position.z);
        Run(0.2f);
        Assert.True(Me.IsDead);
        Assert.Contains(robot.CurrentExp, new[] { 5, 10 });
        Assert.Equal(Vector3.zero, Me.transform.localScale);
        Assert.True(Shown(Hud + "DieAlert"));
        Assert.False(HeadOf(Me).gameObject.activeSelf);
        // About five seconds after death the player is back at scale 1.8 and the death alert is
        // gone.
        Run(5.2f);
        Assert.False(Me.IsDead);
        Assert.Equal(new Vector3(1.8f, 1.8f, 1.8f), Me.transform.localScale);
        Assert.False(Shown(Hud + "DieAlert"));

        Me.SetLevel(5);
        // The reward is read before the robot is eaten, so the player's experience and the tip can
        // be compared with it afterwards.
        int reward = robot.GetRewardExp();
        Place(robot, Me.transform.position.x + 1, Me.transform.position.z);
        Run(0.2f);
        Assert.True(robot.IsDead);
        Assert.Equal(reward, Me.CurrentExp);
        Assert.Equal("吞噬<color=#FF0000>" + robot.playerName + "</color>获得<color=#00FF00>" + reward + "</color>分", LastTip());
        // An eaten robot comes back active within 4.2 s.
        Run(4.2f);
        Assert.False(robot.IsDead);
        Assert.True(robot.gameObject.activeSelf);
    }

    [Fact]
    public void A_normal_robot_chases_the_closest_item_and_flees_a_bigger_hole()
    {
        Play("startBtn", 1, l =>
        {
            // Setup runs before spawning, so the only enemy prefab is the normal robot, and with
            // attackWeight 0 it goes after items rather than holes.
            l.manager.enemySpawnConfig[0].enemyConfig = new[] { new LevelManager.EnemyConfig { prefab = l.normalRobot, weight = 1 } };
            l.normalRobot.GetComponent<NormalRobot>().attackWeight = 0;
        });
        PlayerController robot = robots[0];
        Place(robot, 0, 50);
        Place(Me, 200, 200);
        // The near item is 10 units from the robot and the far one is 60. After 2.5 s only the
        // near one must be gone; the test accepts 3 or 6 experience for it.
        GameObject near = LevelScene.Item(1, 3, new Vector3(10, 0, 50));
        LevelScene.Item(1, 3, new Vector3(-60, 0, 50));
        Go();
        Run(2.5f);
        Assert.True(near == null);
        Assert.Contains(robot.CurrentExp, new[] { 3, 6 });

        // A level-3 player placed 4 units away makes the robot move off, so the gap grows by more
        // than 2 units in one second.
        Me.SetLevel(3);
        Place(Me, robot.transform.position.x + 4, robot.transform.position.z);
        float before = Vector3.Distance(robot.transform.position, Me.transform.position);
        Run(1);
        Assert.True(Vector3.Distance(robot.transform.position, Me.transform.position) > before + 2);
    }

    [Fact]
    public void A_hard_robot_hunts_a_smaller_hole_nearby()
    {
        Play("startBtn", 1, l =>
            l.manager.enemySpawnConfig[0].enemyConfig = new[] { new LevelManager.EnemyConfig { prefab = l.hardRobot, weight = 1 } });
        PlayerController robot = robots[0];
        Place(robot, 0, 0);
        Place(Me, 12, 0);
        // A level-3 hard robot 12 units from the level-1 player reaches it and eats it within 3 s,
        // gaining at least 5.
        robot.SetLevel(3);
        Go();
        Run(3);
        Assert.True(Me.IsDead);
        Assert.True(robot.CurrentExp >= 5);
    }

    [Fact]
    public void A_hard_robot_that_does_not_attack_chases_the_closest_item()
    {
        Play("startBtn", 1, l =>
        {
            l.manager.enemySpawnConfig[0].enemyConfig = new[] { new LevelManager.EnemyConfig { prefab = l.hardRobot, weight = 1 } };
            // This changes the prefab, not the spawned robot, which is why it is done inside
            // setup.
            l.hardRobot.GetComponent<HardRobot>().attackWeight = 0;
        });
        Place(robots[0], 0, 50);
        Place(Me, 200, 200);
        GameObject near = LevelScene.Item(1, 3, new Vector3(10, 0, 50));
        Go();
        Run(2.5f);
        Assert.True(near == null);
    }

    [Fact]
    public void Items_recorded_out_of_reach_are_dropped_from_the_list_once()
    {
        Play("startBtn2");
        var placed = new List<ItemInfo>();
        // Four level-3 items at x 50, 55, 60 and 65 are out of a level-1 hole's reach, so none of
        // them gets eaten during the test.
        for (int i = 0; i < 4; i++) placed.Add(LevelScene.Item(3, 5, new Vector3(50 + 5 * i, 0, 50)).GetComponent<ItemInfo>());
        Run(0.1f);
        List<ItemInfo> items = Manager.elementContainer;
        // The indices of items 0 and 2 are recorded, then RemoveUnusedItem is called twice. Items
        // 1 and 3 must remain in order, so the second call removes nothing.
        Manager.removedIndex.AddRange(new[] { items.IndexOf(placed[0]), items.IndexOf(placed[2]) });
        Manager.RemoveUnusedItem();
        Manager.RemoveUnusedItem();
        Assert.Equal(new[] { placed[1], placed[3] }, items.FindAll(placed.Contains));
    }

    [Fact]
    public void The_hud_shows_the_countdown_clock_ranks_and_alarms()
    {
        Play("startBtn");
        // Before Go the ready alert shows the mode title and the "num3" countdown sprite.
        Assert.True(Shown(Hud + "ReadyAlert"));
        Assert.Equal("超级大乱斗", TextAt(Hud + "ReadyAlert/bg/Text"));
        Assert.Equal("num3", SpriteAt(Hud + "ReadyAlert/num"));
        Go();
        Assert.False(Shown(Hud + "ReadyAlert"));
        Run(1);
        // From 150 s, "02:28" means two seconds of round time have been counted.
        Assert.Equal("02:28", TextAt(Hud + "TimeText"));
        // The robot's 20 outranks the player's 5, so the player is second and the robot fills the
        // first row.
        robots[0].CurrentExp = 20;
        Me.ExpUp(5);
        Assert.Equal("2", TextAt(Hud + "RankBg/SelfPanel/Rank"));
        Assert.Equal("5", TextAt(Hud + "RankBg/SelfPanel/Score"));
        Assert.Equal("20", TextAt(Hud + "RankBg/PlayePanel/Player1/Score"));
        Assert.Equal(Me.playerName, TextAt(Hud + "RankBg/PlayePanel/Player2/Name"));
        // After 119 more seconds under a minute is left: the time alert shows and the clock reads
        // "00:". The alert hides again 3.5 s later.
        Steps(119);
        Assert.True(Shown(Hud + "TimeAlerts"));
        Assert.StartsWith("00:", TextAt(Hud + "TimeText"));
        Run(3.5f);
        Assert.False(Shown(Hud + "TimeAlerts"));

        GameUI hud = GameUI.GetInstance();
        // The dictionary is keyed by playerName and holds one entry per hole.
        Assert.Equal(3, hud.playersDictionary.Count);
        hud.UpdatePlayerInfo(Me.playerName, 7);
        Assert.Equal(7, hud.playersDictionary[Me.playerName].Score);
        hud.RemovePlayerInfo(Me.playerName);
        Assert.False(hud.playersDictionary.ContainsKey(Me.playerName));
    }

    [Fact]
    public void Head_info_follows_its_hole_on_screen()
    {
        Play("startBtn");
        Go();
        Transform head = HeadOf(Me);
        Vector3 screen = Camera.main.WorldToScreenPoint(Me.transform.position);
        // The head sits at the hole's screen point measured from the screen centre, raised by 200.
        // Its x still matches after the hole moves.
        Assert.Equal(screen.x - Screen.width / 2, head.localPosition.x, 2);
        Assert.Equal(screen.y - Screen.height / 2 + 200, head.localPosition.y, 2);
        Input.SetAxis("Horizontal", 1);
        Run(0.5f);
        screen = Camera.main.WorldToScreenPoint(Me.transform.position);
        Assert.Equal(screen.x - Screen.width / 2, head.localPosition.x, 2);
    }

    [Fact]
    public void An_enemy_off_screen_gets_an_arrow_pointing_its_way()
    {
        Play("startBtn", 1);
        PlayerController robot = robots[0];
        Go();
        // A robot 60 units to the left is off screen. Arrow 0 turns on and points left with up.x
        // below -0.9, while arrow 1 stays off.
        Place(robot, Me.transform.position.x - 60, Me.transform.position.z);
        Run(0.2f);
        EnemyMonitorItem arrow = level.monitor.instanceList[0];
        Assert.True(arrow.gameObject.activeSelf);
        Assert.False(level.monitor.instanceList[1].gameObject.activeSelf);
        Assert.True(arrow.directionItem.up.x < -0.9f);
        Assert.NotNull(arrow.arrow.sprite);
        // Once the robot is back near the player, the arrow is hidden again.
        Place(robot, Me.transform.position.x + 1, Me.transform.position.z + 3);
        Run(0.2f);
        Assert.False(arrow.gameObject.activeSelf);
    }

    [Fact]
    public void Moving_shapes_walk_their_path_stop_while_falling_and_come_back_after_being_eaten()
    {
        Play("startBtn");
        MoveShape car = UnityEngine.Object.FindObjectOfType<MoveShape>();
        Assert.NotNull(car);
        Vector3 a = car.transform.position;
        Run(1);
        // A moving shape covers more than 1.5 units in one second.
        Assert.True(Vector3.Distance(a, car.transform.position) > 1.5f);

        // While falling its x stays fixed, and after StopFallDown it moves again.
        car.GetComponent<ItemInfo>().StartFallDown(9);
        a = car.transform.position;
        Run(1);
        Assert.Equal(a.x, car.transform.position.x, 3);
        car.GetComponent<ItemInfo>().StopFallDown(0);
        Run(2.5f);
        Assert.NotEqual(a.x, car.transform.position.x, 3);

        // A killed shape stays hidden at 4.5 s and is back by 5.5 s.
        car.GetComponent<ItemInfo>().Kill();
        Assert.False(car.gameObject.activeSelf);
        Run(4.5f);
        Assert.False(car.gameObject.activeSelf);
        Run(1);
        Assert.True(car.gameObject.activeSelf);
        UnityEngine.Object.DestroyImmediate(car.gameObject);
        // After the car is destroyed, AddCar spawns a new one within half a second, and the new
        // car moves like the first.
        level.shapes.AddCar = true;
        Run(0.5f);
        car = UnityEngine.Object.FindObjectOfType<MoveShape>();
        a = car.transform.position;
        Run(1);
        Assert.True(Vector3.Distance(a, car.transform.position) > 1.5f);
    }

    [Fact]
    public void A_big_item_between_camera_and_player_is_ghosted_then_restored()
    {
        Play("startBtn");
        Go();
        Vector3 middle = (Camera.main.transform.position + Me.transform.position) / 2;
        // A level-4 item halfway between the camera and the player, with a 4-unit collider, blocks
        // the view.
        GameObject wall = LevelScene.Item(4, 50, new Vector3(middle.x, middle.y - 0.5f, middle.z));
        wall.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        GameObject low = LevelScene.Item(1, 5, new Vector3(middle.x + 0.5f, middle.y - 0.5f, middle.z));
        Run(0.2f);
        // Only the large item switches to the ghost shader. Moving it 50 units away brings back
        // "Mobile/Diffuse".
        Assert.Equal("Custom/Ghost", wall.GetComponent<MeshRenderer>().material.shader.name);
        Assert.NotEqual("Custom/Ghost", low.GetComponent<MeshRenderer>().material.shader.name);
        wall.transform.position += new Vector3(50, 0, 0);
        Run(0.2f);
        Assert.Equal("Mobile/Diffuse", wall.GetComponent<MeshRenderer>().material.shader.name);
    }
}
