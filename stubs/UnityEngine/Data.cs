// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, JsonUtility and WWW.
// PlayerPrefs are kept in a JSON file under Application.persistentDataPath, written on each change,
// so a restart sees what was saved. JsonUtility reads and writes fields through System.Text.Json.
// WWW makes a real HTTP GET with HttpClient and is done when the answer or the error is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string s_File;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json writes public fields and public settable properties, but no private
        /// fields. Here a private [SerializeField] field is left out and a public property is
        /// written, while Unity's JsonUtility keeps the first and skips the second.
        /// </summary>
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            IgnoreReadOnlyProperties = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static string ToJson(object obj) => obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<string> m_Request;

        public WWW(string url)
        {
            m_Request = s_Client.GetStringAsync(url);
        }

        public bool isDone => m_Request.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string text => m_Request.IsCompletedSuccessfully ? m_Request.Result : string.Empty;
        public string error => !m_Request.IsCompleted || m_Request.IsCompletedSuccessfully ? null
            : (m_Request.Exception?.GetBaseException().Message ?? "Request cancelled");
        /// <summary>
        /// Dispose does nothing in this stub, so the request runs on to its end, unlike Unity,
        /// where Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
