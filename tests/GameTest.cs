// Base of every test: the game keeps static singletons, so each test starts from the statics as
// they were before any test ran, with its own saved-data folder, and tests run one at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new GUID names a temp folder for each test, so saved data never passes from one test to
    /// another; Dispose deletes it.
    /// </summary>
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Filled by the handler Restart adds. A message of type Log is kept as is; other types get a
    /// prefix such as "Warning: ".
    /// </summary>
    protected readonly List<string> logs = new List<string>();

    protected Host host;

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        // Restart runs before any test body, so each test begins from the first snapshot of the
        // statics.
        Restart();
    }

    /// <summary>Quits the game: every static goes back to how a fresh start finds it, saved data stays.</summary>
    protected void Restart()
    {
        StaticState.Restore();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", dataDir);
        // Restore puts the event's static backing field back to its first-seen value. That drops
        // handlers from earlier tests, or from before a mid-test Restart, so this handler is added
        // after it and logs are not recorded twice.
        Application.logMessageReceived += (message, stack, type) => logs.Add(type == LogType.Log ? message : type + ": " + message);
    }

    /// <summary>Starts the game through the host and waits until the login menu shows.</summary>
    protected void Boot()
    {
        host = new Host(TextWriter.Null);
        host.Boot();
        // Three seconds of frames give the game time to reach the login menu.
        Run(3);
    }

    protected void Click(string path)
    {
        // Checking first makes a test fail with the missing path named, rather than somewhere
        // inside host.Click.
        Assert.True(host.Find(path) != null, "no active " + path);
        host.Click(path);
    }

    protected bool Shown(string path) => host.Find(path) != null;
    /// <summary>
    /// Unlike Click, these helpers do not check the path: a path that finds nothing throws a
    /// NullReferenceException.
    /// </summary>
    protected string TextAt(string path) => host.Find(path).GetComponent<Text>().text;
    protected string SpriteAt(string path) => host.Find(path).GetComponent<Image>().sprite.name;
    protected static PlayerData Player => PlayerData.GetInstance();

    protected static string LastTip()
    {
        string tip = null;
        // Canvas children are scanned in order and each FloatTipsUI match overwrites tip, so the
        // last one in child order wins. When none is shown the result is null.
        foreach (Transform t in GameObject.Find("UI/Canvas").transform)
            if (t.name.StartsWith("FloatTipsUI")) tip = t.Find("Panel/name").GetComponent<Text>().text;
        return tip;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", null);
        Directory.Delete(dataDir, true);
    }

    /// <summary>Runs frames of 1/30 s for the given game time.</summary>
    protected static void Run(float seconds)
    {
        // The 1e-4 margin keeps rounding in the summed float from adding a frame. With 1/30 s
        // frames, Run(3) sums to just under 3 after 90 steps; that is not below 2.9999, so it
        // stops at 90 rather than 91.
        for (float t = 0; t < seconds - 1e-4f; t += Host.FrameTime) Engine.Step(Host.FrameTime);
    }
}

/// <summary>Puts every static field of the game, the stand-ins and the host back as it was first seen.</summary>
static class StaticState
{
    /// <summary>
    /// One static field as first seen. items holds the contents when the value is a collection:
    /// entries for a dictionary, elements for another ICollection, and an empty array for a
    /// System.Collections.Generic type with a parameterless Clear. It stays null otherwise.
    /// </summary>
    class Saved
    {
        public FieldInfo field;
        public object value;
        public object[] items;
    }

    static List<Saved> saved;

    public static void Restore()
    {
        // The snapshot is taken on the first Restore, which the first test's constructor makes
        // before any test code runs.
        if (saved == null) saved = Snapshot();
        foreach (Saved s in saved)
        {
            // Readonly fields keep the object they hold; for those only the contents are put back
            // below. Other fields get their first value back and then have its contents restored
            // too, since that same object may have been changed.
            if (!s.field.IsInitOnly) s.field.SetValue(null, s.value);
            if (s.items == null) continue;
            // Arrays keep their length, so the saved elements are copied back over the live ones
            // in place.
            if (s.value is Array array) { s.items.CopyTo(array, 0); continue; }
            if (s.value is IDictionary dict)
            {
                dict.Clear();
                foreach (DictionaryEntry e in s.items) dict.Add(e.Key, e.Value);
                continue;
            }
            if (s.value is IList list)
            {
                list.Clear();
                foreach (object item in s.items) list.Add(item);
                continue;
            }
            // What is left here is an ICollection that is neither an array, a dictionary nor a
            // list, such as a Queue, or a generic type saved with empty items. Only one that was
            // empty when first seen can be restored, by calling its Clear.
            if (s.items.Length > 0) throw new InvalidOperationException("can't restore " + s.field.DeclaringType + "." + s.field.Name);
            s.value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(s.value, null);
        }
    }

    static List<Saved> Snapshot()
    {
        var types = new HashSet<Type>();
        foreach (Assembly a in new[] { typeof(GameMain).Assembly, typeof(UnityEngine.Object).Assembly, typeof(Host).Assembly })
            foreach (Type t in a.GetTypes())
                for (Type b = t; b != null && b.Assembly == a; b = b.BaseType)
                    if (!b.IsGenericTypeDefinition && !b.Name.Contains("<") && !b.IsInterface && !b.IsEnum) types.Add(b);
        var list = new List<Saved>();
        foreach (Type t in types)
        {
            // Running the static constructor first makes the snapshot record initialised values
            // and not defaults.
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            // DeclaredOnly saves each field once, under the type that declares it.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants have no storage to read back or set.
                if (f.IsLiteral) continue;
                var s = new Saved { field = f, value = f.GetValue(null) };
                if (s.value is IDictionary dict)
                {
                    var entries = new List<object>();
                    foreach (DictionaryEntry e in dict) entries.Add(e);
                    s.items = entries.ToArray();
                }
                else if (s.value is ICollection c && !(s.value is string))
                {
                    s.items = new object[c.Count];
                    c.CopyTo(s.items, 0);
                }
                else if (s.value != null && s.value.GetType().GetMethod("Clear", Type.EmptyTypes) != null && s.value.GetType().Namespace == "System.Collections.Generic")
                    s.items = new object[0];
                // A readonly field that holds no collection can be neither reset nor refilled, so
                // it is left out.
                if (f.IsInitOnly && s.items == null) continue;
                list.Add(s);
            }
        }
        return list;
    }
}
