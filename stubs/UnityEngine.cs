// Stand-in for the Unity engine (UnityEngine): a plain replacement that lets the module's code run
// outside Unity. Nothing is drawn; scene objects, components, their destruction and the frame loop
// behave as the module relies on. The host's part runs a frame with Time.RunFrame(deltaTime).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Scene objects (GameObjects and their components) that are not destroyed yet.
        /// </summary>
        internal static readonly List<Object> live = new List<Object>();
        bool _destroyed;

        public string name { get; set; }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once (the engine waits for the frame's end); a GameObject takes its
        /// components and children with it, and each MonoBehaviour gets OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            obj._destroyed = true;
            live.Remove(obj);
            obj.OnDestroyed();
        }

        internal virtual void OnDestroyed()
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return live.OfType<T>().ToArray();
        }

        /// <summary>
        /// Calls an engine message (Update, OnDestroy) on obj when its class declares it.
        /// </summary>
        internal static void SendMessage(object obj, string method)
        {
            obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null)?.Invoke(obj, null);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            live.Add(component);
            return component;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components first, then its children's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()))
                .ToArray();
        }

        internal override void OnDestroyed()
        {
            foreach (var component in components.ToArray())
                Destroy(component);
            foreach (var child in transform.children.ToArray())
                Destroy(child.gameObject);
            transform.SetParent(null, true);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override void OnDestroyed()
        {
            gameObject.components.Remove(this);
            SendMessage(this, "OnDestroy");
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        /// <summary>
        /// The stand-in keeps no positions, so worldPositionStays changes nothing.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3,
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; }
    }

    public class Texture2D : Object
    {
        public Texture2D(byte[] imageBytes)
        {
            this.imageBytes = imageBytes;
        }

        /// <summary>
        /// The bytes of the image file the texture was made from; nothing is decoded.
        /// </summary>
        public byte[] imageBytes { get; }
    }

    public class Shader : Object { }

    public class Material : Object { }

    public class Cubemap : Object { }

    public class Flare : Object { }

    public class AudioClip : Object { }

    /// <summary>
    /// A bundle file of this stand-in is text, one asset a line: the engine type's name, a space,
    /// the asset's name (for example "Material SkyMaterial").
    /// </summary>
    public sealed class AssetBundle : Object
    {
        string[] _lines;

        public static AssetBundle LoadFromFile(string path)
        {
            return new AssetBundle { _lines = File.ReadAllLines(path) };
        }

        /// <summary>
        /// Makes each asset of the bundle whose type is T or derives from it.
        /// </summary>
        public T[] LoadAllAssets<T>() where T : Object
        {
            var assets = new List<T>();
            foreach (var line in _lines)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var type = typeof(Object).Assembly.GetType("UnityEngine." + parts[0]);
                if (type == null || !typeof(T).IsAssignableFrom(type))
                    continue;
                var asset = (T)Activator.CreateInstance(type);
                asset.name = parts.Length > 1 ? parts[1] : "";
                assets.Add(asset);
            }
            return assets.ToArray();
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public static implicit operator Color32(Color c)
        {
            return new Color32 { r = ToByte(c.r), g = ToByte(c.g), b = ToByte(c.b), a = ToByte(c.a) };
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        static byte ToByte(float channel)
        {
            return (byte)Math.Round(Mathf.Clamp01(channel) * 255);
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>
        /// Wraps t into 0..length.
        /// </summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        /// <summary>
        /// Blends two angles in degrees along the shorter arc.
        /// </summary>
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360f);
            if (delta > 180f)
                delta -= 360f;
            return a + delta * Clamp01(t);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        /// <summary>
        /// The host's part runs one frame: deltaTime is set, then each live, enabled MonoBehaviour
        /// that declares Update gets it once.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour && behaviour.enabled)
                    Object.SendMessage(behaviour, "Update");
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The StreamingAssets folder beside the running program.
        /// </summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
