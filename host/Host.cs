// The Unity player's part, standing in for the engine's own player: it sets up the boot scene
// (a GameMain object, UI/Canvas and Main Camera), runs frames, and hands a finger's clicks and
// drags to the UI. Each of the game's scenes holds its own canvas and camera; the scenes are not
// written, so the host keeps its canvas and camera across loads, empties the canvas and takes the
// last scene's parts off the camera when a scene replaces the last one, as that scene's fresh
// canvas and camera would be, and builds what the Level/Game scene holds (LevelScene).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    public const float FrameTime = 1f / 30;
    readonly TextWriter output;
    RectTransform canvas;

    /// <summary>The objects of the Level/Game scene last loaded.</summary>
    public LevelScene Level { get; private set; }

    public bool Quit { get; private set; }

    public Host(TextWriter output)
    {
        this.output = output;
        Application.quitting += () => Quit = true;
    }

    /// <summary>Sets up the boot scene and runs its first frame, where GameMain starts the game.</summary>
    public void Boot()
    {
        var ui = new GameObject("UI");
        Object.DontDestroyOnLoad(ui);
        var canvasObject = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas = (RectTransform)canvasObject.transform;
        canvas.SetParent(ui.transform, false);
        canvas.anchorMin = canvas.anchorMax = Vector2.zero;
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);

        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        Object.DontDestroyOnLoad(camera);
        Object.DontDestroyOnLoad(new GameObject("EventSystem", typeof(EventSystem)));
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (mode != LoadSceneMode.Single) return;
            foreach (Transform child in canvas) Object.DestroyImmediate(child.gameObject);
            foreach (MonoBehaviour part in camera.GetComponents<MonoBehaviour>()) Object.DestroyImmediate(part);
            if (scene.name == "Level/Game") Level = LevelScene.Build();
        };

        new GameObject("GameMain", typeof(GameMain));
        Engine.Step(FrameTime);
    }

    /// <summary>Runs one typed command; false when the host should stop.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        int needed = words[0] == "drag" ? 4 : words[0] == "click" || words[0] == "wait" ? 2 : 1;
        if (words.Length < needed)
        {
            output.WriteLine("missing argument (try help)");
            return true;
        }
        try
        {
            switch (words[0])
            {
                case "click": Click(string.Join(" ", words, 1, words.Length - 1)); break;
                case "drag":
                    int n = words.Length;
                    Drag(string.Join(" ", words, 1, n - 3), float.Parse(words[n - 2], CultureInfo.InvariantCulture), float.Parse(words[n - 1], CultureInfo.InvariantCulture));
                    break;
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show": output.Write(Show()); break;
                case "help": output.WriteLine(Help); break;
                case "quit": return false;
                default: output.WriteLine("unknown command: " + words[0] + " (try help)"); break;
            }
        }
        catch (FormatException) { output.WriteLine("not a number (try help)"); }
        return !Quit;
    }

    public const string Help =
        "click PATH          click the UI object at PATH below UI/Canvas (see show)\n" +
        "drag PATH DX DY     drag it by DX, DY screen pixels\n" +
        "wait SECONDS        let the game run that long\n" +
        "show                list the active UI (path, text, sprite, toggle state) and the music\n" +
        "help                this list\n" +
        "quit                stop";

    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Engine.Step(FrameTime);
    }

    /// <summary>The active object at PATH below UI/Canvas; "(Clone)" may be left out of a name.</summary>
    public GameObject Find(string path)
    {
        Transform t = canvas;
        foreach (string part in path.Split('/'))
        {
            Transform next = null;
            foreach (Transform child in t)
                if (child.gameObject.activeInHierarchy && (child.name == part || child.name == part + "(Clone)")) { next = child; break; }
            if (next == null) return null;
            t = next;
        }
        return t.gameObject;
    }

    GameObject FindOrSay(string path)
    {
        GameObject go = Find(path);
        if (go == null) output.WriteLine("no active UI object at " + path);
        return go;
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        var rt = go.transform as RectTransform;
        return rt == null ? Vector2.zero : (Vector2)rt.TransformPoint(rt.rect.center);
    }

    public void Click(string path)
    {
        GameObject go = FindOrSay(path);
        if (go == null) return;
        var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
        data.pressPosition = data.position;
        GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        Engine.Step(FrameTime);
    }

    public void Drag(string path, float dx, float dy)
    {
        GameObject go = FindOrSay(path);
        if (go == null) return;
        const int steps = 5;
        var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
        data.pressPosition = data.position;
        GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
        data.dragging = true;
        for (int i = 0; i < steps; i++)
        {
            data.delta = new Vector2(dx, dy) / steps;
            data.position += data.delta;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            Engine.Step(FrameTime);
        }
        ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
        data.dragging = false;
        ExecuteEvents.Execute(pressed ?? go, data, ExecuteEvents.pointerUpHandler);
        Engine.Step(FrameTime);
    }

    /// <summary>One line per active object below UI/Canvas: path, text, sprite and toggle state; then the music playing.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        foreach (Transform child in canvas) ShowTree(child, child.name, sb);
        AudioSource music = GameObject.Find("Audios/AudioBGM")?.GetComponent<AudioSource>();
        if (music != null && music.isPlaying) sb.Append("music: ").AppendLine(music.clip.name);
        return sb.ToString();
    }

    static void ShowTree(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(path);
        var text = t.GetComponent<Text>();
        if (text != null) sb.Append("  text=\"").Append(text.text).Append('"');
        var image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) sb.Append("  sprite=").Append(image.sprite.name);
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? "  [on]" : "  [off]");
        sb.AppendLine();
        foreach (Transform child in t) ShowTree(child, path + "/" + child.name, sb);
    }
}
