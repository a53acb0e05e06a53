// The services the screens and the level call: audio, resource loading and its bundle
// counts, scene loading, the UI framework and GameManager's frame delegates.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class ServiceTests : GameTest
{
    const string ClickSound = "Assets/Art/Sound/button_click.mp3", MenuMusic = "Assets/Art/Sound/UI_bg.mp3";
    const string Pause = "Assets/Prefabs/UI/PauseUI.prefab";

    /// <summary>
    /// A child name missing under Audios makes GameObject.Find return null, and this throws.
    /// </summary>
    static AudioSource Source(string name) => GameObject.Find("Audios/" + name).GetComponent<AudioSource>();
    /// <summary>
    /// The cache dump is compared as a whole string before and after a call, and searched for
    /// "RefCount:n|| bundle" fragments that give each bundle's reference count.
    /// </summary>
    static string Counts => ResourceCache.DumpCacheInfo();

    // A frame as GameMain runs it: the engine's, then GameManager's update (delegates and queue).
    internal static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Step(Host.FrameTime);
            GameManager.GetInstance().OnUpdate();
        }
    }

    [Fact]
    public void Music_loads_once_per_path_and_the_volumes_reach_the_sources()
    {
        Boot();
        AudioManager audio = AudioManager.GetInstance();
        AudioSource bgm = Source("AudioBGM");
        // Snapshot taken after boot: replaying the menu music must leave the dump identical, which
        // shows that the path is not loaded a second time.
        string counts = Counts;
        audio.StopBGM();
        audio.PlayBGM(MenuMusic);
        Assert.True(bgm.isPlaying);
        Assert.Equal(counts, Counts);
        // A different path replaces the clip on the same source, and the source is expected to
        // loop it.
        audio.PlayBGM("Assets/Art/Sound/game_bgm.mp3");
        Assert.Equal("game_bgm", bgm.clip.name);
        Assert.True(bgm.loop && bgm.isPlaying);

        // Music volume reaches only the AudioBGM source, while effect volume reaches both the 2D
        // and 3D sources.
        audio.SetMusicVolume(0.3f);
        audio.SetEffectVolume(0.6f);
        Assert.Equal(0.3f, bgm.volume);
        Assert.Equal(0.6f, Source("Audio2D").volume);
        Assert.Equal(0.6f, Source("Audio3D").volume);
    }

    [Fact]
    public void Sounds_in_space_are_limited_per_clip_and_per_group_and_their_sources_are_pooled()
    {
        Boot();
        AudioManager audio = AudioManager.GetInstance();
        Transform pool = GameObject.Find("Audios/AudioPool").transform;
        // Counts the pooled sources that are playing right now, across every child of AudioPool.
        int Playing() => Array.FindAll(pool.GetComponentsInChildren<AudioSource>(), s => s.isPlaying).Length;
        // Three plays of one clip at (0,0,0), (1,1,1) and (2,2,2): only two sound, so the limit
        // per clip is two, and the second pooled source is expected at (1,1,1).
        for (int i = 0; i < 3; i++) audio.PlayAudio3D(ClickSound, Vector3.one * i);
        Assert.Equal(2, Playing());
        Assert.Equal(new Vector3(1, 1, 1), pool.GetChild(1).position);
        // After 1.1 seconds both clicks have ended; the next play takes an idle source, so the
        // pool keeps its two children.
        Run(1.1f);
        Assert.Equal(0, Playing());
        audio.PlayAudio3D(ClickSound, Vector3.zero);
        Assert.Equal(2, pool.childCount);

        // Twelve at once (unknown paths play nothing but count until the next frame): then a
        // group already sounding is refused, a new group and group 0 are not.
        foreach (string path in new[] { MenuMusic, MenuMusic, "Assets/Art/Sound/game_bgm.mp3", ClickSound })
            audio.PlayAudio3D(path, Vector3.zero);
        for (int i = 0; i < 7; i++) audio.PlayAudio3D("none" + i, Vector3.zero);
        audio.PlayAudio3D("grouped", Vector3.zero, 5);
        audio.PlayAudio3D("refused", Vector3.zero, 5);
        audio.PlayAudio3D("free", Vector3.zero, 0);
        Assert.Equal(14, pool.childCount);
        // The five expected to sound are the click from above plus the four real clips just
        // requested; the unknown paths and the group calls add children but make no sound.
        Assert.Equal(5, Playing());
    }

    [Fact]
    public void An_async_load_opens_the_bundle_with_its_dependencies_and_its_node_releases_them()
    {
        // No Boot here: Init alone prepares the helper, and frames are driven by Frames so that
        // GameManager's update finishes the async work.
        ResourceHelper res = ResourceHelper.GetInstance();
        res.Init();
        GameObject view = null;
        // The callback does not run inside the call; view stays null until frames have run.
        res.LoadGameObjectAsync(Pause, true, go => view = go);
        Assert.Null(view);
        Frames(3);
        Assert.Equal("PauseUI(Clone)", view.name);
        // The view's own bundle and its dependency ui/common are each counted once.
        Assert.Contains("RefCount:1|| ui/views", Counts);
        Assert.Contains("RefCount:1|| ui/common", Counts);

        Sprite sprite = null;
        // The sprite is checked without stepping any frame, so this load is expected to complete
        // inside the call.
        view.GetComponent<ResourceNode>().LoadSpriteAsync("Assets/Art/UI/Common/num3.png", s => sprite = s);
        Assert.Equal("num3", sprite.name);
        Object.Destroy(view);
        // One frame lets the Destroy take effect; the node's release then brings the cache count
        // to zero.
        Frames(1);
        Assert.Equal(0, ResourceCache.GetCacheCount());

        // A node destroyed before its load ends lets the bundle go when the load ends.
        var node = new GameObject("node").AddComponent<ResourceNode>();
        node.LoadSpriteAsync("Assets/Art/UI/Skin/hole1.png", s => sprite = s);
        Object.DestroyImmediate(node.gameObject);
        // The node is destroyed before the load's frames have run; the load still delivers its
        // sprite, and then nothing is left in the cache.
        Frames(2);
        Assert.Equal("hole1", sprite.name);
        Assert.Equal(0, ResourceCache.GetCacheCount());
    }

    [Fact]
    public void A_loaded_bundle_is_counted_once_per_load_and_keeps_its_own_dependencies()
    {
        ResourceHelper res = ResourceHelper.GetInstance();
        res.Init();
        var node = new GameObject("node").AddComponent<ResourceNode>();
        // Passing a node ties this load's bundle references to that node; the sprite load below
        // passes none.
        Assert.Equal("PauseUI", res.Load<GameObject>(Pause, node).name);
        Assert.Equal("hole1", res.Load<Sprite>("Assets/Art/UI/Skin/hole1.png").name);
        Assert.Contains("RefCount:1|| ui/views", Counts);
        Assert.Contains("RefCount:1|| ui/common", Counts);
        // A path missing from the resource map gives null and a warning instead of an exception.
        Assert.Null(res.Load<Sprite>("Assets/Art/nothing.png"));
        Assert.Contains("Warning: Can not find asset bundle path in resource map by path:Assets/Art/nothing.png", logs);

        Object.DestroyImmediate(node.gameObject);
        // Destroying the node releases ui/views and its dependency ui/common, while ui/skin,
        // loaded without a node, stays open.
        Assert.Null(ResourceCache.GetBundle("ui/views"));
        Assert.Null(ResourceCache.GetBundle("ui/common"));
        Assert.NotNull(ResourceCache.GetBundle("ui/skin"));
    }

    [Fact]
    public void At_most_six_bundles_load_at_once_the_rest_wait_their_turn_and_a_missing_one_ends_its_load()
    {
        // A project of eight one-asset bundles.
        string assets = Path.Combine(dataDir, "Assets"), streaming = Path.Combine(assets, "StreamingAssets");
        Directory.CreateDirectory(Path.Combine(assets, "Resources", "Data"));
        Directory.CreateDirectory(streaming);
        var map = new List<string>();
        for (int i = 0; i < 8; i++)
        {
            File.WriteAllText(Path.Combine(assets, "a" + i + ".txt"), "asset " + i);
            // Each bundle file b<i> in StreamingAssets names the single asset it holds, and the
            // map entry links asset a<i> to bundle b<i>.
            File.WriteAllText(Path.Combine(streaming, "b" + i), "Assets/a" + i + ".txt");
            map.Add("{\"resName\":\"a" + i + "\",\"resPath\":\"a" + i + "\",\"abName\":\"b" + i + "\"}");
        }
        // a8 is mapped to b8, but no b8 file is written, so its load can only fail.
        map.Add("{\"resName\":\"a8\",\"resPath\":\"a8\",\"abName\":\"b8\"}");
        File.WriteAllText(Path.Combine(assets, "Resources", "Data", "ResourceMap.json"), "{\"infoList\":[" + string.Join(",", map) + "]}");
        // This manifest makes b0 depend on b7, so a0's load opens two bundles.
        File.WriteAllText(Path.Combine(streaming, "Android"), "b0: b7\n");
        // The previous value is kept so that the finally block restores it even when an assertion
        // fails.
        string before = Environment.GetEnvironmentVariable("UNITY_ASSETS");
        Environment.SetEnvironmentVariable("UNITY_ASSETS", assets);
        try
        {
            ResourceHelper res = ResourceHelper.GetInstance();
            res.Init();
            var loaded = new List<string>();
            for (int i = 0; i < 8; i++) res.LoadAsync<TextAsset>("a" + i, (text, ab) => loaded.Add(text.text));
            // a0 takes b7 and b0: six bundles open at once serve a0 to a4; then b7, already open,
            // serves a7 at once, and b5 and b6 open in the next frame.
            Frames(1);
            Assert.Equal(new[] { "asset 0", "asset 1", "asset 2", "asset 3", "asset 4" }, loaded);
            Frames(1);
            Assert.Equal("asset 7", loaded[5]);
            Frames(1);
            Assert.Equal(8, loaded.Count);
            // b7 is counted twice, once as a0's dependency and once for a7's own load.
            Assert.Contains("RefCount:2|| b7", Counts);

            // b8 is not in the folder: its load ends with a warning and the frames go on.
            res.LoadAsync<TextAsset>("a8", (text, ab) => loaded.Add(text.text));
            Frames(2);
            Assert.Contains("Warning: Can not found assetbundle by name:<b8>", logs);
            Assert.Equal(8, loaded.Count);
        }
        finally { Environment.SetEnvironmentVariable("UNITY_ASSETS", before); }
    }

    [Fact]
    public void A_cache_group_pins_its_bundles_until_the_last_group_naming_them_is_removed()
    {
        const string Hole2 = "Assets/Art/UI/Skin/hole2.png";
        ResourceHelper res = ResourceHelper.GetInstance();
        res.Init();
        // The unknown path in the same group adds nothing, and the cache count reaches zero once
        // the group is removed.
        ResourceCache.AddGlobalCache("skins", Hole2);
        ResourceCache.AddGlobalCache("skins", "Assets/Art/nothing.png");
        // shop names the same bundle and is removed at once; skins still names it, so it stays
        // pinned.
        ResourceCache.AddGlobalCache("shop", Hole2);
        ResourceCache.RemoveGlobalCache("shop");
        var node = new GameObject("node").AddComponent<ResourceNode>();
        node.LoadSprite(Hole2);
        // Two references: one from the skins group and one from the node's load.
        Assert.Contains("RefCount:2|| ui/skin", Counts);
        Object.DestroyImmediate(node.gameObject);
        Assert.Contains("RefCount:1|| ui/skin", Counts);
        ResourceCache.RemoveGlobalCache("skins");
        Assert.Equal(0, ResourceCache.GetCacheCount());

        // Pinning a bundle already loaded, twice, holds it once; removing the group leaves the load's reference.
        node = new GameObject("node").AddComponent<ResourceNode>();
        node.LoadSprite(Hole2);
        ResourceCache.AddGlobalCache("shop", Hole2);
        ResourceCache.AddGlobalCache("shop", Hole2);
        Assert.Contains("RefCount:2|| ui/skin", Counts);
        ResourceCache.RemoveGlobalCache("shop");
        Assert.Contains("RefCount:1|| ui/skin", Counts);
    }

    [Fact]
    public void An_async_scene_load_reports_progress_finishes_once_and_refuses_a_second_load()
    {
        var old = new GameObject("old");
        var progress = new List<float>();
        int finished = 0, other = 0;
        // A second load while the first is running is refused with a warning, and its callback is
        // never run.
        SceneLoader.LoadSceneAsync("Level", () => finished++, p => progress.Add(p));
        SceneLoader.LoadSceneAsync("Other", () => other++);
        Assert.Contains("Warning: SceneLoader is working.", logs);
        Frames(6);
        Assert.Equal(1, finished);
        Assert.Equal(0, other);
        // The single-scene load destroys objects of the old scene.
        Assert.True(old == null);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal(1, progress[progress.Count - 1]);
        // A SortedSet drops duplicates, so equal counts mean no progress value was reported twice;
        // the last reported value is 1.
        Assert.Equal(progress.Count, new SortedSet<float>(progress).Count);

        var kept = new GameObject("kept");
        // The additive load keeps existing objects and leaves Level as the active scene.
        SceneLoader.LoadSceneAsyncAdd("Extra", () => other++);
        Frames(7);
        Assert.Equal(1, other);
        Assert.True(kept != null);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
    }

    // A view with a close animation, built in place of a prefab.
    class PanelUI : UIBase<PanelUI>
    {
        public int starts, ends;
        /// <summary>
        /// mCloseStyle names the animation clip that is played on close; Load builds the view
        /// instead of loading a prefab.
        /// </summary>
        public PanelUI() { mName = "PanelUI"; mCloseStyle = "close"; }
        public override void OnStart() => starts++;
        public override void OnDestory() => ends++;
        public override GameObject Load()
        {
            var go = new GameObject("PanelUI", typeof(RectTransform), typeof(Animation));
            // The 0.5 s clip length sets when the close ends: it has not finished after 0.3 s and
            // has after 0.6 s.
            go.GetComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "close");
            return go;
        }
    }

    [Fact]
    public void A_view_opens_once_closes_after_its_animation_and_clear_closes_every_view()
    {
        Boot();
        var canvas = GameObject.Find("UI/Canvas").transform;
        var panel = new PanelUI();
        panel.Open();
        // The second Open on an open view does nothing, so OnStart runs once.
        panel.Open();
        Assert.Equal(1, panel.starts);
        Assert.Same(canvas, panel.GetRootRect().parent);
        // The count of two includes a view that was already open before this panel.
        Assert.Equal(2, UIManager.GetInstance().GetUINumber());

        bool closed = false;
        panel.Close(false, () => closed = true);
        Run(0.3f);
        Assert.False(closed);
        Assert.NotNull(UIManager.GetInstance().FindUI("PanelUI"));
        Run(0.3f);
        Assert.True(closed && !panel.isOpen);
        Assert.Equal(1, panel.ends);
        Assert.Null(UIManager.GetInstance().FindUI("PanelUI"));

        panel.Open();
        Assert.Equal("LoginUI(Clone)", UIPrefabs.GetInstance<LoginUI>().name);
        // Clear closes every view, including the LoginUI prefab instance, and empties the canvas.
        UIManager.GetInstance().Clear();
        Assert.Equal(0, UIManager.GetInstance().GetUINumber());
        Assert.Equal(0, canvas.childCount);
        Assert.False(panel.isOpen || LoginUI.GetInstance().isOpen);
    }

    [Fact]
    public void Game_manager_runs_each_added_late_and_fixed_delegate_from_the_frame()
    {
        new GameObject("GameMain").AddComponent<GameMain>();
        Engine.Step(0.02f);
        GameManager manager = GameManager.GetInstance();
        int late = 0, fixedSteps = 0;
        Callback onLate = () => late++, onFixed = () => fixedSteps++;
        manager.AddLateUpdateDelegate(onLate);
        // The same delegate is added twice, and each registration is expected to be called.
        manager.AddLateUpdateDelegate(onLate);
        manager.AddFixedUpdateDelegate(onFixed);
        // A 0.1 s step is one frame but five fixed steps of 0.02 s, so late reaches 2 from the
        // duplicate registration and fixedSteps reaches 5.
        Engine.Step(0.1f);
        Assert.Equal(2, late);
        Assert.Equal(5, fixedSteps);
        // Removing once drops one of the two registrations, so late rises by only one in the next
        // frame, while fixed updates stop.
        manager.RemoveLateUpdateDelegate(onLate);
        manager.RemoveFixedUpdateDelegate(onFixed);
        Engine.Step(0.1f);
        Assert.Equal(3, late);
        Assert.Equal(5, fixedSteps);
    }
}
