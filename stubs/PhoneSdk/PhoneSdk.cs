// Stand-in for the phone's side of the game: Unity's Android bridge (AndroidJavaClass,
// AndroidJavaObject, UnityPlayer.currentActivity) and the SDK's native activity, an ad and billing
// service. Nothing is shown or sold: a rewarded ad "plays" for AdSeconds and then calls back the
// name it was given with its reward; a purchase answers unpaid. Answers reach the game as the
// phone's do, through UnitySendMessage to a GameObject on the main thread.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal object m_Native;
        internal AndroidJavaObject(object native) { m_Native = native; }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

        object Invoke(string methodName, object[] args)
        {
            MethodInfo m = m_Native.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            if (m == null || m.GetParameters().Length != args.Length)
                throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(m_Native, args);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_ClassName;
        public AndroidJavaClass(string className) : base(null) { m_ClassName = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject(PhoneSdk.SdkActivity.Current);
            throw new Exception("java.lang.NoSuchFieldError: " + m_ClassName + "." + fieldName);
        }
    }
}

namespace PhoneSdk
{
    using UnityEngine;

    /// <summary>The SDK's activity: ads (type 1 a banner or interstitial, type 2 a rewarded video) and payment.</summary>
    public class SdkActivity
    {
        static SdkActivity s_Current;
        public static SdkActivity Current => s_Current ?? (s_Current = new SdkActivity());

        /// <summary>How long a rewarded ad plays before it pays.</summary>
        public static float AdSeconds = 3;
        /// <summary>The answer the billing service gives; tests alone may set it.</summary>
        public static bool Paid;

        readonly List<(float time, string method, string message)> m_Pending = new List<(float, string, string)>();

        SdkActivity()
        {
            var go = new GameObject("[PhoneSdk]");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<MessagePump>().activity = this;
        }

        public bool IsOpenAd() => true;
        public bool IsHaveInterstitialAd() => true;

        public void ShowAd(string json)
        {
            JsonElement info = JsonDocument.Parse(json).RootElement;
            int adType = info.GetProperty("adType").GetInt32();
            int jewelNum = info.GetProperty("jewelNum").GetInt32();
            string funcName = info.GetProperty("funcName").GetString();
            Debug.Log("[PhoneSdk] ad shown, type " + adType + (string.IsNullOrEmpty(funcName) ? "" : ", pays " + jewelNum + " to " + funcName));
            if (adType == 2 && !string.IsNullOrEmpty(funcName))
                UnitySendMessage(AdSeconds, funcName, jewelNum.ToString());
        }

        public void HideAd(int adType) => Debug.Log("[PhoneSdk] ad hidden, type " + adType);

        public void JumpToJudge() => Debug.Log("[PhoneSdk] store rating page opened");

        public void Buy(string json)
        {
            string payCode = JsonDocument.Parse(json).RootElement.GetProperty("payCode").GetString();
            Debug.Log("[PhoneSdk] purchase of " + payCode + (Paid ? ": paid" : ": not paid"));
            UnitySendMessage(0, Paid ? "OnPaySuccess" : "OnPayFail", payCode);
        }

        void UnitySendMessage(float delay, string method, string message) =>
            m_Pending.Add((Time.realtimeSinceStartup + delay, method, message));

        /// <summary>Hands the activity's answers to the "Sdk" object on the main thread, frame by frame.</summary>
        class MessagePump : MonoBehaviour
        {
            public SdkActivity activity;

            void Update()
            {
                foreach (var m in activity.m_Pending.ToArray())
                {
                    if (m.time > Time.realtimeSinceStartup) continue;
                    activity.m_Pending.Remove(m);
                    GameObject sdk = GameObject.Find("Sdk");
                    if (sdk != null) sdk.SendMessage(m.method, m.message);
                }
            }
        }
    }
}
