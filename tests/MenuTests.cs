// The menus, each through the screens as the game opens them, driven by the host's
// finger and clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test boots into the login screen, clicks through the menus and advances the clock, then
/// checks text, sprites, audio and PlayerPrefs.
/// </summary>
public class MenuTests : GameTest
{
    const string Login = "LoginUI/Panel/";
    const string Shop = "SkinUI/Panel/";
    const string Ready = "StartReadyUI/Panel/";
    /// <summary>
    /// The sign-in day is stored as the day of the year; Today - 1 seeds yesterday's sign-in.
    /// </summary>
    static int Today => DateTime.Now.DayOfYear;

    /// <summary>
    /// Audio sources are children of the "Audios" object.
    /// </summary>
    static AudioSource Audio(string name) => GameObject.Find("Audios/" + name).GetComponent<AudioSource>();

    /// <summary>
    /// Picks a mode and starts with the ready screen's default choices.
    /// </summary>
    void StartGame(string modeButton)
    {
        Click(Login + modeButton);
        Click(Ready + "startBtn");
    }

    [Fact]
    public void Boot_loads_the_tables_and_the_saved_data_then_opens_the_login_screen()
    {
        PlayerPrefs.SetInt("Gold", 77);
        Boot();
        DataManager data = DataManager.GetInstance();
        // Expected rows: rank 1 pays 50, sign-in day 7 pays 100 and level 2 moves at 5.5. There is
        // no hole row for level 11.
        Assert.Equal(50, data.GetRewardData(1).CurrencyReward);
        Assert.Equal(100, data.GetSignRewardData(7).CurrencyReward);
        Assert.Equal(5.5f, data.GetHoleData(2).MoveSpeed);
        Assert.Null(data.GetHoleData(11));
        Assert.Equal(77, Player.gold);
        Assert.Equal("77", TextAt(Login + "goldBg/goldText"));
    }

    [Fact]
    public void Test_mode_opens_the_touch_controls_and_the_game_hud()
    {
        // A GameMain with isTest set that exists before Boot makes the game open straight into the
        // touch controls and the HUD. Get keeps returning that first instance.
        var first = new GameObject("GameMain").AddComponent<GameMain>();
        first.isTest = true;
        Boot();
        Assert.True(Shown("TouchUI"));
        Assert.True(Shown("GameUI"));
        Assert.False(Shown("LoginUI"));
        Assert.Same(first, GameMain.Get());
    }

    [Fact]
    public void Login_shows_the_logo_then_name_gold_and_skin_and_counts_the_day()
    {
        // This test builds its own host and boots it directly, so the logo is still up on the
        // first frame; it hides after 3 s.
        host = new Host(System.IO.TextWriter.Null);
        host.Boot();
        Assert.True(Shown("LoginUI/Logo"));
        Assert.False(Shown("LoginUI/Panel"));
        Run(3);
        Assert.False(Shown("LoginUI/Logo"));
        string name = TextAt(Login + "nameBg/nameText");
        Assert.Contains(name, DataManager.GetInstance().nameData.config_name);
        Assert.Equal("0", TextAt(Login + "goldBg/goldText"));
        Assert.Equal("hole0", SpriteAt(Login + "holePic"));
        Assert.True(Shown(Login + "adBtn"));
        Assert.True(Audio("AudioBGM").isPlaying);
        Assert.Equal("UI_bg", Audio("AudioBGM").clip.name);
        // The first login counts as day 1.
        Assert.Equal(1, Player.curLoginDay);
    }

    [Fact]
    public void Rename_picks_a_name_from_the_table_and_saves_it()
    {
        Boot();
        List<string> names = DataManager.GetInstance().nameData.config_name;
        var seen = new HashSet<string>();
        // Twenty renames each pick a table name other than the first and save it as "ShowName". At
        // least two distinct names must come up.
        for (int i = 0; i < 20; i++)
        {
            Click(Login + "nameBg/renameBtn");
            string name = TextAt(Login + "nameBg/nameText");
            Assert.Contains(name, names);
            Assert.NotEqual(names[0], name);
            Assert.Equal(name, PlayerPrefs.GetString("ShowName"));
            seen.Add(name);
        }
        Assert.True(seen.Count > 1);
    }

    [Fact]
    public void Browsing_walks_the_owned_skins_only_and_saves_the_choice()
    {
        // Skins 0, 1 and 3 are owned. Right moves 0 to 1 to 3 and skips 2, and both ends stay put
        // when pressed again.
        PlayerPrefs.SetInt("SkinLocked1", 1);
        PlayerPrefs.SetInt("SkinLocked3", 1);
        Boot();
        Click(Login + "leftBtn");
        Assert.Equal("hole0", SpriteAt(Login + "holePic"));
        Click(Login + "rightBtn");
        Assert.Equal("hole1", SpriteAt(Login + "holePic"));
        Click(Login + "rightBtn");
        Assert.Equal("hole3", SpriteAt(Login + "holePic"));
        Click(Login + "rightBtn");
        Assert.Equal("hole3", SpriteAt(Login + "holePic"));
        Click(Login + "leftBtn");
        Assert.Equal("hole1", SpriteAt(Login + "holePic"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkinId"));
    }

    [Fact]
    public void Options_switch_music_and_sound_and_apply_them_to_the_volumes()
    {
        Boot();
        Click(Login + "optionBtn");
        Assert.True(host.Find("OptionUI/Panel/musicToggle").GetComponent<Toggle>().isOn);
        // Turning music off saves Music as 0 and mutes the BGM. Turning sound off mutes both the
        // 2D and 3D sources.
        Click("OptionUI/Panel/musicToggle");
        Assert.False(host.Find("OptionUI/Panel/musicToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Assert.Equal(0, Audio("AudioBGM").volume);
        Click("OptionUI/Panel/soundToggle");
        Assert.Equal(0, Audio("Audio2D").volume);
        Assert.Equal(0, Audio("Audio3D").volume);
        Click("OptionUI/Panel/exitBtn");
        Assert.False(Shown("OptionUI"));
    }

    [Fact]
    public void A_gold_skin_is_bought_and_used_and_the_login_screen_shows_it()
    {
        PlayerPrefs.SetInt("Gold", 500);
        Boot();
        Click(Login + "skinBtn");
        Assert.True(Shown(Shop + "Center/useBtn"));
        Assert.False(Shown(Shop + "Center/unlockBtn"));
        // Each -600 drag scrolls the shop one skin to the right. Skin 1 costs 300, so 500 gold
        // leaves 200.
        host.Drag(Shop + "Center/Scroll View", -600, 0);
        Assert.Equal("name1", SpriteAt(Shop + "Center/nameBg/name"));
        Assert.Equal("300", TextAt(Shop + "Center/unlockBtn/moneyText"));
        Click(Shop + "Center/unlockBtn");
        Assert.Equal("200", TextAt(Shop + "goldBg/goldText"));
        Assert.Equal(200, PlayerPrefs.GetInt("Gold"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkinLocked1"));
        Assert.Equal("购买熔岩黑洞成功", LastTip());
        // Using the skin closes the shop and saves SkinId 1, and the login screen shows it.
        Click(Shop + "Center/useBtn");
        Assert.False(Shown("SkinUI"));
        Assert.Equal("hole1", SpriteAt(Login + "holePic"));
        Assert.Equal("200", TextAt(Login + "goldBg/goldText"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkinId"));
    }

    [Fact]
    public void Locked_skins_keep_to_their_unlock_rules()
    {
        PlayerPrefs.SetInt("SingleModeNum", 10);
        PlayerPrefs.SetInt("LiveModeNum", 3);
        Boot();
        Click(Login + "skinBtn");
        host.Drag(Shop + "Center/Scroll View", -600, 0);
        // Starting with no gold, the gold-priced skin 1 is refused with a tip.
        Click(Shop + "Center/unlockBtn");
        Assert.Equal("钻石不足，无法购买", LastTip());

        host.Drag(Shop + "Center/Scroll View", -600, 0);
        // Skin 2 is priced in money. Half a second after the tap it is still locked and its unlock
        // button remains.
        Assert.Equal("6元", TextAt(Shop + "Center/unlockBtn/moneyText"));
        Click(Shop + "Center/unlockBtn");
        Run(0.5f);
        Assert.True(Shown(Shop + "Center/unlockBtn"));
        Assert.Equal(0, Player.isSkinLock[2]);

        host.Drag(Shop + "Center/Scroll View", -600, 0);
        // Skin 3 shows red 1/7 progress and a FREE button, and tapping it gives the "not yet" tip.
        Assert.EndsWith("<color=#FF0000>(1/7)</color>", TextAt(Shop + "Center/getDesc"));
        Assert.Equal("FREE", TextAt(Shop + "Center/unlockBtn/moneyText"));
        Click(Shop + "Center/unlockBtn");
        Assert.Equal("还没到可以免费领取的时间哦", LastTip());

        host.Drag(Shop + "Center/Scroll View", -600, 0);
        // Skin 4's condition shows as met, so its free unlock works and saves SkinLocked4.
        Assert.EndsWith("<color=#00FF00>(已达成)</color>", TextAt(Shop + "Center/getDesc"));
        Click(Shop + "Center/unlockBtn");
        Assert.True(Shown(Shop + "Center/useBtn"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkinLocked4"));

        host.Drag(Shop + "Center/Scroll View", -600, 0);
        // Skin 5 needs ten last-one-standing rounds; with LiveModeNum at 3 it stays locked.
        Click(Shop + "Center/unlockBtn");
        Assert.Equal("要进行10局吃鸡模式才可以领取哦", LastTip());
        Assert.Equal(0, Player.isSkinLock[5]);
    }

    [Fact]
    public void Sign_in_pays_once_a_day_and_marks_the_day()
    {
        Boot();
        Click(Login + "signBtn");
        Assert.False(Shown("SignInUI/Panel/gou1"));
        // The first sign-in pays 10, ticks day 1 and stores today. A second tap the same day only
        // shows a tip.
        Click("SignInUI/Panel/okBtn");
        Assert.True(Shown("SignInUI/Panel/gou1"));
        Assert.False(Shown("SignInUI/Panel/gou2"));
        Assert.Equal(10, Player.gold);
        Assert.Equal("10", TextAt(Login + "goldBg/goldText"));
        Assert.Equal(Today, PlayerPrefs.GetInt("GetSignTime"));
        Click("SignInUI/Panel/okBtn");
        Assert.Equal("请明天再来签到领取吧", LastTip());
        Assert.Equal(10, Player.gold);
        Assert.Equal(1, PlayerPrefs.GetInt("CurGetSignDay"));
    }

    [Fact]
    public void A_finished_week_starts_again_the_next_day()
    {
        // A full week signed yesterday resets to day 0 when the sign-in screen opens. The next
        // sign-in is day 1 and pays 10.
        PlayerPrefs.SetInt("CurGetSignDay", 7);
        PlayerPrefs.SetInt("GetSignTime", Today - 1);
        Boot();
        Click(Login + "signBtn");
        Assert.False(Shown("SignInUI/Panel/gou7"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurGetSignDay"));
        Click("SignInUI/Panel/okBtn");
        Assert.Equal(1, Player.curGetSignDay);
        Assert.Equal(10, Player.gold);
    }

    [Fact]
    public void The_double_offer_pays_twice_the_day_once_after_its_ad()
    {
        PlayerPrefs.SetInt("CurGetSignDay", 2);
        PlayerPrefs.SetInt("GetSignTime", Today - 1);
        Boot();
        Click(Login + "signBtn");
        // Day 3's doubled offer shows 60, so the day pays 30. The gold arrives only about 3.5 s
        // after confirming.
        Click("SignInUI/Panel/doubleBtn");
        Assert.Equal("60", TextAt("AdOnlineUI/Panel/money"));
        Assert.True(Shown("AdOnlineUI/Panel/bg2"));
        Click("AdOnlineUI/Panel/sureBtn");
        Assert.False(Shown("AdOnlineUI"));
        Assert.Equal(0, Player.gold);
        Run(3.5f);
        Assert.Equal(60, Player.gold);
        Assert.Equal(3, PlayerPrefs.GetInt("CurGetSignDay"));
        Assert.True(Shown("SignInUI/Panel/gou3"));
        // Once today is taken, the double button shows the tip and does not open the offer.
        Click("SignInUI/Panel/doubleBtn");
        Assert.False(Shown("AdOnlineUI"));
        Assert.Equal("请明天再来签到领取吧", LastTip());
    }

    [Fact]
    public void The_login_ad_offer_pays_20_gold_five_seconds_after_its_ad()
    {
        Boot();
        // This offer shows 20 with the first background. The button hides by 3.5 s, nothing is
        // paid at 7.5 s and 20 arrives by 9 s.
        Click(Login + "adBtn");
        Assert.Equal("20", TextAt("AdOnlineUI/Panel/money"));
        Assert.True(Shown("AdOnlineUI/Panel/bg1"));
        Click("AdOnlineUI/Panel/sureBtn");
        Run(3.5f);
        Assert.False(Shown(Login + "adBtn"));
        Run(4);
        Assert.Equal(0, Player.gold);
        Run(1.5f);
        Assert.Equal(20, Player.gold);
        Assert.Equal("20", TextAt(Login + "goldBg/goldText"));
        Assert.Equal("恭喜获得点击奖励20钻石", LastTip());
    }

    [Fact]
    public void Setup_prices_the_choices_rolls_back_what_gold_cannot_pay_and_starts()
    {
        PlayerPrefs.SetInt("Gold", 100);
        Boot();
        Click(Login + "startBtn1");
        // The first start mode is selected by default.
        Assert.True(Shown(Ready + "btn1/gou"));
        Click(Ready + "btn2");
        Assert.True(Shown(Ready + "btn2/gou"));
        Click(Ready + "Toggle2");
        Assert.True(host.Find(Ready + "Toggle2").GetComponent<Toggle>().isOn);
        // Toggle1 can't be paid after btn2 and Toggle2, so it is switched back off with a tip.
        Click(Ready + "Toggle1");
        Assert.False(host.Find(Ready + "Toggle1").GetComponent<Toggle>().isOn);
        Assert.Equal("钻石不足，不能使用【寻如疾风】", LastTip());
        Click(Ready + "startBtn");
        Assert.False(Shown("StartReadyUI"));
        // Starting spends 80 of the 100 gold on the chosen mode and boost.
        Assert.Equal(20, PlayerPrefs.GetInt("Gold"));
        Assert.Equal(GameMode.LiveMode, Player.gameMode);
        Assert.Equal(StartMode.Perfect, Player.startMode);
        Assert.Equal(2, Player.hasBuff);
        Assert.True(Shown("LoadingUI"));
    }

    [Fact]
    public void Perfect_needs_30_gold_and_dream_comes_with_an_ad()
    {
        PlayerPrefs.SetInt("Gold", 20);
        Boot();
        Click(Login + "startBtn");
        // With 20 gold the second start mode is refused and the first stays selected.
        Click(Ready + "btn2");
        Assert.Equal("钻石不足，不能开启完美开局", LastTip());
        Assert.True(Shown(Ready + "btn1/gou"));
        // The third mode is selected only about 3.5 s after the tap, and it costs no gold.
        Click(Ready + "btn3");
        Assert.True(Shown(Ready + "btn1/gou"));
        Run(3.5f);
        Assert.True(Shown(Ready + "btn3/gou"));
        Assert.False(Shown(Ready + "btn1/gou"));
        Click(Ready + "startBtn");
        Assert.Equal(StartMode.Dream, Player.startMode);
        Assert.Equal(20, Player.gold);
    }

    [Fact]
    public void Loading_shows_the_mode_and_progress_then_the_game_hud_an_ad_and_the_music()
    {
        Boot();
        StartGame("startBtn1");
        Assert.Equal("绝地求生，活到最后就是赢家", TextAt("LoadingUI/Panel/progressBg/Text"));
        // After 0.1 s loading is partway, with a fill between 0.01 and 0.99 and a percent label.
        Run(0.1f);
        float progress = host.Find("LoadingUI/Panel/progress").GetComponent<Image>().fillAmount;
        Assert.InRange(progress, 0.01f, 0.99f);
        Assert.EndsWith("%", TextAt("LoadingUI/Panel/progress/Text"));
        Run(1);
        Assert.Equal("Level/Game", SceneManager.GetActiveScene().name);
        Assert.False(Shown("LoadingUI"));
        Assert.True(Shown("TouchUI"));
        // A last-one-standing round starts with a live count of 5. The type 1 ad is logged and the
        // BGM switches to "game_bgm".
        Assert.Equal("5", TextAt("GameUI/Panel/LiveBg/num"));
        Assert.Contains("[PhoneSdk] ad shown, type 1", logs);
        Assert.Equal("game_bgm", Audio("AudioBGM").clip.name);
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void Pause_resumes_or_goes_back_to_the_menu_and_a_second_round_plays_like_the_first()
    {
        Boot();
        StartGame("startBtn");
        Run(1.5f);
        Click("GameUI/Panel/pauseBtn");
        Click("PauseUI/Panel/resumeBtn");
        Assert.False(Shown("PauseUI"));
        Assert.True(Shown("GameUI"));
        Click("GameUI/Panel/pauseBtn");
        // Back returns to the login scene within 3.5 s and hides the HUD and the touch controls.
        Click("PauseUI/Panel/backBtn");
        Run(3.5f);
        Assert.Equal("Level/Login", SceneManager.GetActiveScene().name);
        Assert.False(Shown("GameUI"));
        Assert.False(Shown("TouchUI"));

        StartGame("startBtn");
        Run(4);
        // The second round's camera must have exactly one ProCamera2D component, and it must
        // target the player's hole.
        var cameras = Camera.main.GetComponents<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
        Assert.Single(cameras);
        Assert.Same(LevelManager.Instance.CurSelfHole.transform, cameras[0].CameraTargets[0].TargetTransform);
        Run(152);
        Assert.True(Shown("GameOverUI"));
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    /// <summary>A free-for-all round with no items whose holes get the given names and scores.</summary>
    LevelManager PlayLevel(params (string name, int exp, bool player)[] holes)
    {
        // Expects exactly one entry marked as the player; the other entries become robots.
        LevelScene.robots = holes.Length - 1;
        LevelScene.itemsPerPoint = 0;
        StartGame("startBtn");
        Run(1.5f);
        List<PlayerController> robots = LevelManager.Instance.holesContainer.FindAll(h => !h.isPlayer);
        foreach (var h in holes)
        {
            // The player entry takes CurSelfHole and each other entry takes the last robot left.
            // Removing each hole once it is used keeps two entries from getting the same one.
            PlayerController pc = h.player ? LevelManager.Instance.CurSelfHole : robots[robots.Count - 1];
            robots.Remove(pc);
            pc.playerName = h.name;
            pc.CurrentExp = h.exp;
        }
        return LevelManager.Instance;
    }

    [Fact]
    public void Game_over_ranks_the_holes_marks_the_player_and_pays_its_reward()
    {
        Boot();
        // Sorted by experience the order is Me 50, Bob 30, Ann 10. The Score cells show the rank
        // rewards 50, 40 and 30, and only the player's row has the frame.
        PlayLevel(("Bob", 30, false), ("Me", 50, true), ("Ann", 10, false)).GameOver();
        const string Rank = "GameOverUI/Panel/bg/RankPanel/";
        Assert.Equal(new[] { "Me", "Bob", "Ann" }, new[] { TextAt(Rank + "Rank1/Name"), TextAt(Rank + "Rank2/Name"), TextAt(Rank + "Rank3/Name") });
        Assert.Equal(new[] { "50", "40", "30" }, new[] { TextAt(Rank + "Rank1/Score"), TextAt(Rank + "Rank2/Score"), TextAt(Rank + "Rank3/Score") });
        Assert.True(Shown(Rank + "Rank1/kuang"));
        Assert.False(Shown(Rank + "Rank2/kuang"));
        Assert.False(Shown(Rank + "Rank4/kuang"));
        Click("GameOverUI/Panel/bg/sureBtn");
        // Confirming first place pays 50 gold before the return to the login screen.
        Assert.Equal(50, PlayerPrefs.GetInt("Gold"));
        Run(3.5f);
        Assert.Equal("Level/Login", SceneManager.GetActiveScene().name);
        Assert.True(Shown(Login + "startBtn"));
    }

    [Fact]
    public void The_double_offer_credits_its_amount_after_the_ad_and_returns_to_the_menu()
    {
        Boot();
        PlayLevel(("Bob", 30, false), ("Me", 20, true)).GameOver();
        Click("GameOverUI/Panel/bg/doubleBtn");
        // In second place the double offer shows 160. It is credited 3.5 s after confirming, and
        // the login screen returns 3.5 s after that.
        Assert.Equal("160", TextAt("AdOnlineUI/Panel/money"));
        Click("AdOnlineUI/Panel/sureBtn");
        Assert.True(Shown("GameOverUI"));
        Run(3.5f);
        Assert.Equal(160, Player.gold);
        Assert.False(Shown("GameOverUI"));
        Run(3.5f);
        Assert.True(Shown(Login + "startBtn"));
    }

    [Fact]
    public void A_tip_rises_and_vanishes_and_a_message_box_answers_ok_or_close()
    {
        Boot();
        // A tip rising 200 over 3 s is expected at about 100 after 1.5 s, and it is destroyed by
        // 3.1 s.
        TipsManager.GetInstance().ShowTips("hello", 200, 3);
        Transform tip = host.Find("FloatTipsUI").transform;
        Run(1.5f);
        Assert.InRange(tip.localPosition.y, 90, 110);
        Run(1.6f);
        Assert.True(tip == null);

        var answers = new List<string>();
        // Confirm calls the first callback and exit calls the second, and each closes the box.
        TipsManager.GetInstance().ShowMessageBox("Title", "Text", () => answers.Add("ok"), () => answers.Add("close"));
        Assert.Equal("Text", TextAt("MessageBoxUI/Panel/Text"));
        Click("MessageBoxUI/Panel/sureBtn");
        Assert.False(Shown("MessageBoxUI"));
        TipsManager.GetInstance().ShowMessageBox("Title", "Text", () => answers.Add("ok"), () => answers.Add("close"));
        Click("MessageBoxUI/Panel/exitBtn");
        Assert.Equal(new[] { "ok", "close" }, answers);
    }

    [Fact]
    public void Quitting_and_starting_again_keeps_gold_name_skin_sound_and_sign_in()
    {
        // With only skin 2 owned, one press of right selects it.
        PlayerPrefs.SetInt("SkinLocked2", 1);
        Boot();
        Click(Login + "rightBtn");
        Click(Login + "signBtn");
        Click("SignInUI/Panel/okBtn");
        Click("SignInUI/Panel/exitBtn");
        Click(Login + "optionBtn");
        Click("OptionUI/Panel/soundToggle");
        string name = TextAt(Login + "nameBg/nameText");

        // After Restart and Boot, the name, the 10 gold, skin 2 and the muted sound all persist
        // while music stays on. The sign-in for today still counts as taken.
        Restart();
        Boot();
        Assert.Equal(name, TextAt(Login + "nameBg/nameText"));
        Assert.Equal("10", TextAt(Login + "goldBg/goldText"));
        Assert.Equal("hole2", SpriteAt(Login + "holePic"));
        Assert.Equal(0, Audio("Audio2D").volume);
        Assert.Equal(1, Audio("AudioBGM").volume);
        Click(Login + "signBtn");
        Assert.True(Shown("SignInUI/Panel/gou1"));
        Click("SignInUI/Panel/okBtn");
        Assert.Equal("请明天再来签到领取吧", LastTip());
    }
}
