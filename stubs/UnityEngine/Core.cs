// Stand-in for the Unity engine: the core types (Object, values, time, input, application settings).
// Only the members that the app and the player use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

#pragma warning disable 660, 661
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool IsDestroyed { get { return destroyed; } }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroyed at the end of the frame once the delay has passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Runtime.QueueDestroy(obj, Time.time + t);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Runtime.Instantiate(original, parent);
        }

        /// <summary>
        /// Unity's Object.ToString gives the name followed by the type in brackets; this stub gives
        /// the name alone.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
#pragma warning restore 660, 661

    public static class Debug
    {
        /// <summary>Where log lines go; the player keeps them off the screen it prints.</summary>
        public static System.IO.TextWriter Output = Console.Error;

        public static void Log(object message) { Output.WriteLine("Log: " + message); }
        public static void LogError(object message) { Output.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Output.WriteLine("Exception: " + e); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Runtime.keysDown.Contains(key);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is a fixed value here; in Unity it is read from the player's build settings.
        /// </summary>
        public static string version = "1.0";
        public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "persistent");
        public static string streamingAssetsPath = System.IO.Path.Combine(Environment.CurrentDirectory, "StreamingAssets");
        /// <summary>
        /// This is a plain field that keeps this value unless it is set; Unity's property is
        /// read-only and reports the device's current network.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>True once the app has asked to quit; the player then ends.</summary>
        public static bool quitting { get; internal set; }

        /// <summary>
        /// Unity closes the player outside the editor; this stub only raises the quitting flag and
        /// prints a line.
        /// </summary>
        public static void Quit()
        {
            quitting = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; }
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Math.Sign(target - current) * maxDelta;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

#pragma warning disable 660, 661
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        /// <summary>Approximate, as Unity compares vectors.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float dist = d.magnitude;
            if (dist <= maxDistanceDelta || dist == 0f) return target;
            return current + d / dist * maxDistanceDelta;
        }

        /// <summary>
        /// Unity prints each part with a fixed number of decimals; this stub prints the plain float
        /// text.
        /// </summary>
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }
#pragma warning restore 660, 661

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        /// <summary>
        /// Unity always gives the RGBA form with fixed decimals; this stub gives the words red,
        /// blue or white for those three colours.
        /// </summary>
        public override string ToString()
        {
            if (r == 1 && g == 0 && b == 0) return "red";
            if (r == 0 && g == 0 && b == 1) return "blue";
            if (r == 1 && g == 1 && b == 1) return "white";
            return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        public bool isDone { get { return done; } internal set { done = value; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Object o;
            return Runtime.prefabs.TryGetValue(path, out o) ? o as T : null;
        }
    }
}
