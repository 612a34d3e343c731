// Stand-in for the weather system's common part (nd.Weather.Common): a small working replacement
// of its results, asset loading and cache, builders, frame-driven coroutines and scene light control.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace nd.Weather.Common
{
    public class AsyncResult<T>
    {
        public bool IsSuccess { get; private set; }

        public string ErrorMsg { get; private set; }

        public T Object { get; private set; }

        public static AsyncResult<T> GetSuccess(T obj)
        {
            return new AsyncResult<T> { IsSuccess = true, Object = obj };
        }

        public static AsyncResult<T> GetFailed(string msg)
        {
            return new AsyncResult<T> { ErrorMsg = msg };
        }
    }

    public interface IAssetLoader
    {
        void LoadText(string resId, Action<AsyncResult<string>> completeCb, Action<float> progressCb = null);

        void LoadTexture(string resId, Action<AsyncResult<Texture2D>> completeCb, Action<float> progressCb = null);

        void LoadAssetBundle<T>(string resId, Action<AsyncResult<T[]>> completeCb, Action<float> progressCb = null) where T : UnityEngine.Object;
    }

    /// <summary>
    /// Loads from a local file path; a missing file gives a failed result.
    /// </summary>
    public class LocalLoader : IAssetLoader
    {
        public void LoadText(string path, Action<AsyncResult<string>> completeCb, Action<float> progressCb = null)
        {
            Load(path, File.ReadAllText, completeCb, progressCb);
        }

        public void LoadTexture(string path, Action<AsyncResult<Texture2D>> completeCb, Action<float> progressCb = null)
        {
            Load(path, p => new Texture2D(File.ReadAllBytes(p)), completeCb, progressCb);
        }

        public void LoadAssetBundle<T>(string path, Action<AsyncResult<T[]>> completeCb, Action<float> progressCb = null) where T : UnityEngine.Object
        {
            Load(path, p => AssetBundle.LoadFromFile(p).LoadAllAssets<T>(), completeCb, progressCb);
        }

        static void Load<T>(string path, Func<string, T> read, Action<AsyncResult<T>> completeCb, Action<float> progressCb)
        {
            if (!File.Exists(path))
            {
                completeCb?.Invoke(AsyncResult<T>.GetFailed(path + " not found"));
                return;
            }
            T asset = read(path);
            progressCb?.Invoke(1);
            completeCb?.Invoke(AsyncResult<T>.GetSuccess(asset));
        }
    }

    /// <summary>
    /// Loads through its loader and keeps each loaded asset by resource id, so a later load of the
    /// same id is answered from the cache.
    /// </summary>
    public class AssetCacheManager
    {
        readonly IAssetLoader _loader;
        readonly Dictionary<string, object> _assets = new Dictionary<string, object>();

        /// <summary>
        /// fallbackLoader is not used by this stand-in; the module passes none.
        /// </summary>
        public AssetCacheManager(IAssetLoader loader, IAssetLoader fallbackLoader)
        {
            _loader = loader;
        }

        public void LoadText(string resId, Action<AsyncResult<string>> completeCb)
        {
            Load<string>(resId, _loader.LoadText, completeCb);
        }

        public void LoadTexture(string resId, Action<AsyncResult<Texture2D>> completeCb)
        {
            Load<Texture2D>(resId, _loader.LoadTexture, completeCb);
        }

        void Load<T>(string resId, Action<string, Action<AsyncResult<T>>, Action<float>> load, Action<AsyncResult<T>> completeCb)
        {
            if (_assets.TryGetValue(resId, out object asset) && asset is T cached)
            {
                completeCb(AsyncResult<T>.GetSuccess(cached));
                return;
            }
            load(resId, result =>
            {
                if (result.IsSuccess)
                    _assets[resId] = result.Object;
                completeCb(result);
            }, null);
        }
    }

    public interface IWeatherControl
    {
    }

    public class WeatherManager
    {
        public static WeatherManager instance { get; } = new WeatherManager();

        /// <summary>
        /// The builder whose Open last succeeded; null after its Close.
        /// </summary>
        public WeatherBuilder currentBuilder { get; internal set; }

        public T CreateBuilder<T>(AssetCacheManager assetManager) where T : WeatherBuilder, new()
        {
            return new T { assetManager = assetManager };
        }
    }

    /// <summary>
    /// Opens a weather from a resource; the builder keeps the sky of its last successful Open.
    /// </summary>
    public abstract class WeatherBuilder
    {
        internal AssetCacheManager assetManager;
        protected GameObject sky;

        /// <summary>
        /// The stand-in loads at once from the local cache, so progress is never reported.
        /// </summary>
        public void Open(string guid, Action<AsyncResult<IWeatherControl>> callback, Action<float> progress)
        {
            Build(guid, result =>
            {
                if (result.IsSuccess)
                    WeatherManager.instance.currentBuilder = this;
                callback?.Invoke(result);
            });
        }

        protected abstract void Build(string guid, Action<AsyncResult<IWeatherControl>> callback);

        public void Close()
        {
            UnityEngine.Object.Destroy(sky);
            WeatherManager.instance.currentBuilder = null;
        }
    }

    /// <summary>
    /// Runs repeating actions, one step in each frame that the engine runs.
    /// </summary>
    public class CoroutineHelper : MonoBehaviour
    {
        public interface ICoroutine
        {
            void Break();
        }

        class Task : ICoroutine
        {
            public Func<bool> action;
            public float wait;
            public bool done;

            public void Break()
            {
                done = true;
            }
        }

        static CoroutineHelper _instance;
        readonly List<Task> _tasks = new List<Task>();

        public static CoroutineHelper Instance
        {
            get
            {
                if (!_instance)
                    _instance = new GameObject("CoroutineHelper").AddComponent<CoroutineHelper>();
                return _instance;
            }
        }

        /// <summary>
        /// After delay seconds, action runs once each frame until it returns true or is broken.
        /// </summary>
        public ICoroutine Repeate(Func<bool> action, float delay)
        {
            var task = new Task { action = action, wait = delay };
            _tasks.Add(task);
            return task;
        }

        void Update()
        {
            foreach (var task in _tasks.ToArray())
            {
                task.wait -= Time.deltaTime;
                if (!task.done && task.wait <= 0 && task.action())
                    task.done = true;
            }
            _tasks.RemoveAll(task => task.done);
        }
    }

    [Flags]
    public enum IgnoreLightType
    {
        None = 0,
        Spot = 1 << (int)LightType.Spot,
        Directional = 1 << (int)LightType.Directional,
        Point = 1 << (int)LightType.Point,
        Area = 1 << (int)LightType.Area,
    }

    /// <summary>
    /// Hides the scene's own lights while a weather lights the scene, and lights them again.
    /// </summary>
    public class LightControl
    {
        public static LightControl Instance { get; } = new LightControl();

        readonly List<Light> _captured = new List<Light>();
        Light[] _weatherLights = new Light[0];

        /// <summary>
        /// Records the enabled scene lights that are neither of an ignored type nor the weather's own.
        /// </summary>
        public void CaptureLights(IgnoreLightType ignoreType)
        {
            foreach (var light in UnityEngine.Object.FindObjectsOfType<Light>())
            {
                var lightType = (IgnoreLightType)(1 << (int)light.type);
                if (light.enabled && (ignoreType & lightType) == 0 && Array.IndexOf(_weatherLights, light) < 0)
                    _captured.Add(light);
            }
        }

        public void LightHide()
        {
            SetCapturedEnabled(false);
        }

        /// <summary>
        /// Lights the recorded lights again; unless keepCaptured, the record is then forgotten.
        /// </summary>
        public void ResumeLights(bool keepCaptured)
        {
            SetCapturedEnabled(true);
            if (!keepCaptured)
                _captured.Clear();
        }

        public void SetWeatherLights(Light[] lights)
        {
            _weatherLights = lights;
        }

        void SetCapturedEnabled(bool enabled)
        {
            foreach (var light in _captured)
            {
                if (light)
                    light.enabled = enabled;
            }
        }
    }
}
