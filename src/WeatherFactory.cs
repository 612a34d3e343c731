/*
 * Turns a resource ID into a loaded sky, either dynamic weather or a static skybox, for the
 * resource-packaging factory interface. Load first resumes and recaptures scene lights through
 * LightControl. It then fetches a JSON config and decides which kind of sky the config describes.
 * It opens the matching module through the weather provider and parents it under a new root
 * GameObject, which the callback receives. Each root is recorded with its resource ID so
 * GetBuildParam can return that ID later, and only the newest root's WeatherDestoryCheck keeps its
 * flag untouched. The class also builds presentation controllers from an existing module object or
 * control.
 */
using CustomTypeInterface;
using nd.Weather.Common;
using nd.Weather.Tenkoku;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Tenkoku.Core;
using Tomato.Modularity;
using UnityEngine;
using VLResFactory;

namespace WeatherModule
{
    /// <summary>
    /// 实现与资源打包模块的接口，实现对打包过程中资源引用类型动态天空的支持，不属于动态天空自身内容。
    /// </summary>
    [Module(ModuleName = "WeatherModule", OnDemand = true)]
    public class WeatherFactory : ICustomTypeFactory, IModule
    {
        #region 变量
        /// <summary>
        /// Holds the object that Instance creates on first access; objects made directly with the
        /// public constructor are not stored here.
        /// </summary>
        private static WeatherFactory _instance;
        /// <summary>
        /// Style template GUID of the latest dynamic weather load; it is set once the template file
        /// is ready but before the module opens, so it holds the GUID even if opening then fails.
        /// </summary>
        private string _weatherResGuid;
        /// <summary>
        /// Module object of the latest dynamic weather, moved under its DynamicWeather_ root;
        /// static skybox loads leave it unchanged.
        /// </summary>
        private GameObject _moduleGo;
        /// <summary>
        /// Control returned by OpenNdrTenkoku for the latest successful dynamic load; each
        /// successful dynamic load replaces it.
        /// </summary>
        private WeatherSystemControl _control;
        private bool _init = false;
        private WeatherProvider _provider;
        /// <summary>
        /// Maps every root object created by a successful Load to the resource ID it was loaded
        /// from; GetBuildParam reads this map.
        /// </summary>
        readonly Dictionary<GameObject, string> _objectDict = new Dictionary<GameObject, string>();
        string _downloadPath = Application.streamingAssetsPath + "/cache/file/";
        /// <summary>
        /// Check component on the most recent root; the next successful load clears its
        /// isExitLastWeatherOnDestory before a new root's check takes its place.
        /// </summary>
        private WeatherDestoryCheck _lastDestoryCheck;
        #endregion

        #region 动态天空载入
        public WeatherFactory()
        {
            // The provider is taken once, when the object is built.
            _provider = WeatherProvider.instance;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static WeatherFactory Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new WeatherFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 载入动态天空
        /// </summary>
        /// <param name="resID"></param>
        /// <param name="loadFinished"></param>
        /// <param name="loadProgress"></param>
        /// <param name="loadData"></param>
        public void Load(string resID, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object loadData = null)
        {
            // Null and empty IDs throw at once, before any light or resource work; an ID of only
            // spaces passes.
            if (resID == null)
                throw new ArgumentNullException("resID");

            if (resID == "")
                throw new ArgumentException("resID");

            // 动态天空本身会处理光照，不需要传入忽略的类型
            SetLight(IgnoreLightType.None);

            // sw times the whole load, downloads included, for the final log; st below times only
            // the config fetch.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            /*
            * 流程太长了，
            * 1.读取配置
            * 2.资源准备（检查是否已经下载）
            * 3.模块加载（可能需要远程下载）
            * 4.天气信息载入
            */
            Stopwatch st = Stopwatch.StartNew();
            // Everything after this runs in the callback, so Load returns before loading ends; the
            // outcome arrives only through loadFinished.
            ResFactory.Instance.GetAssetFile(resID, res =>
            {
                UnityEngine.Debug.Log("-load config:" + st.ElapsedMilliseconds);
                // The config is neither found nor local, so the load fails with no module opened.
                if (res == null || string.IsNullOrEmpty(res.LocalPath))
                {
                    UnityEngine.Debug.LogWarning("天气系统创建失败");
                    loadFinished?.Invoke(false, null);
                    return;
                }

                string json = File.ReadAllText(res.LocalPath);

                // Default Json.NET settings ignore unknown members, so a static skybox config may
                // also parse as WeatherSystemData. The plain substring test for "skyboxType"
                // anywhere in the text sends such a config to the static branch. Example: a config
                // holding "skyboxType" fails this test and is then tried as StaticSkyboxData.
                if (TryParseJsonType<WeatherSystemData>(json) && !json.Contains("skyboxType"))
                {
                    // TryParseJsonType discards its result, so the config is deserialized a second
                    // time here, again skipping Transform members.
                    var data = JsonConvert.DeserializeObject<WeatherSystemData>(json,
                        new JsonSerializerSettings() { ContractResolver = new IgnoreTransformResolver() });
                    // The template named by resourceGUID must be available locally before the
                    // module is opened; only the success flag is used, not the path.
                    PrepareResourceFile(data.resourceGUID, (succ, localPath) =>
                    {
                        if (!succ)
                        {
                            UnityEngine.Debug.LogWarning("天气系统创建失败:风格模板文件" + data.resourceGUID + "下载失败");
                            loadFinished?.Invoke(false, null);
                            return;
                        }

                        _weatherResGuid = data.resourceGUID;
                        // The dynamic module is opened by the template GUID, not by resID.
                        _provider.OpenNdrTenkoku(data.resourceGUID, result =>
                        {
                            if (!result.IsSuccess)
                            {
                                UnityEngine.Debug.LogWarning("天空天气创建失败:" + result.ErrorMsg);
                                loadFinished?.Invoke(false, null);
                                return;
                            }

                            _control = result.Object as WeatherSystemControl;
                            _moduleGo = _control.tenkokuModule.gameObject;
                            // The module's own lights go to LightControl before the root is built;
                            // LightHide comes last.
                            Light[] lights = _moduleGo.GetComponentsInChildren<Light>();
                            LightControl.Instance.SetWeatherLights(lights);
                            // Clearing the old check comes before the new one is assigned, which
                            // is why the previous root's check is still reachable here.
                            if (null != _lastDestoryCheck)
                            {
                                _lastDestoryCheck.isExitLastWeatherOnDestory = false;
                            }
                            GameObject wObj = new GameObject("DynamicWeather_" + resID);
                            _lastDestoryCheck = wObj.AddComponent<WeatherDestoryCheck>();
                            // worldPositionStays is true, so the module keeps its world placement
                            // under the new root.
                            _moduleGo.transform.SetParent(wObj.transform, true);
                            _objectDict[wObj] = resID;
                            // Data is applied after parenting and before the lights are hidden.
                            _control.UpdateData(data);
                            LightControl.Instance.LightHide();
                            UnityEngine.Debug.Log(string.Format("天气创建结束，耗时{0}ms", sw.ElapsedMilliseconds));
                            // The caller gets the wrapper root; that root is also the key
                            // GetBuildParam expects.
                            loadFinished?.Invoke(true, wObj);
                        });
                    });
                }
                else if (TryParseJsonType<StaticSkyboxData>(json))
                {
                    // Static skyboxes open directly by resID with no template step; _control,
                    // _moduleGo, _weatherResGuid and the weather lights stay as they were.
                    _provider.OpenNdrStaticSkybox(resID, result =>
                    {
                        if (!result.IsSuccess)
                        {
                            UnityEngine.Debug.LogWarning("静态天空创建失败:" + result.ErrorMsg);
                            loadFinished?.Invoke(false, null);
                            return;
                        }
                        // Unlike the dynamic branch, lights are hidden here before the root is
                        // built.
                        LightControl.Instance.LightHide();
                        var staticSkyboxCtr = result.Object as nd.Weather.StaticSkybox.StaticSkyboxControl;
                        GameObject moduleGo = staticSkyboxCtr.staticSkyboxModule.gameObject;
                        if (null != _lastDestoryCheck)
                        {
                            _lastDestoryCheck.isExitLastWeatherOnDestory = false;
                        }
                        GameObject wObj = new GameObject("StaticWeather_" + resID);
                        _lastDestoryCheck = wObj.AddComponent<WeatherDestoryCheck>();
                        moduleGo.transform.SetParent(wObj.transform, true);
                        _objectDict[wObj] = resID;
                        UnityEngine.Debug.Log(string.Format("天气(静态天空)创建结束，耗时{0}ms", sw.ElapsedMilliseconds));

                        loadFinished?.Invoke(true, wObj);
                    });
                }
                else
                {
                    // The config matched neither data type.
                    UnityEngine.Debug.LogWarning("天气系统创建失败");
                    loadFinished?.Invoke(false, null);
                }
            }, downloadName: "CONFIG_FILE");

        }


        /// <summary>
        /// 载入动态天空 （可忽略光照）
        /// </summary>
        /// <param name="resID"></param>
        /// <param name="loadFinished"></param>
        /// <param name="loadProgress"></param>
        /// <param name="lightType"></param>
        public void Load(string resID, Action<bool, GameObject> loadFinished, Action<float> loadProgress, IgnoreLightType lightType)
        {
            // This overload runs the same pipeline as the one above; only the ignore type for
            // captured lights comes from the caller instead of None.
            if (resID == null)
                throw new ArgumentNullException("resID");

            if (resID == "")
                throw new ArgumentException("resID");

            // The light capture runs before the async fetch, so it takes effect even when the load
            // later fails.
            SetLight(lightType);

            Stopwatch sw = new Stopwatch();
            sw.Start();

            /*
            * 流程太长了，
            * 1.读取配置
            * 2.资源准备（检查是否已经下载）
            * 3.模块加载（可能需要远程下载）
            * 4.天气信息载入
            */
            Stopwatch st = Stopwatch.StartNew();
            ResFactory.Instance.GetAssetFile(resID, res =>
            {
                UnityEngine.Debug.Log("-load config:" + st.ElapsedMilliseconds);
                if (res == null || string.IsNullOrEmpty(res.LocalPath))
                {
                    UnityEngine.Debug.LogWarning("天气系统创建失败");
                    loadFinished?.Invoke(false, null);
                    return;
                }

                string json = File.ReadAllText(res.LocalPath);

                // Same routing rule as the other overload: a config holding "skyboxType" always
                // goes to the static test.
                if (TryParseJsonType<WeatherSystemData>(json) && !json.Contains("skyboxType"))
                {
                    var data = JsonConvert.DeserializeObject<WeatherSystemData>(json,
                        new JsonSerializerSettings() { ContractResolver = new IgnoreTransformResolver() });
                    PrepareResourceFile(data.resourceGUID, (succ, localPath) =>
                    {
                        if (!succ)
                        {
                            UnityEngine.Debug.LogWarning("天气系统创建失败:风格模板文件" + data.resourceGUID + "下载失败");
                            loadFinished?.Invoke(false, null);
                            return;
                        }

                        _weatherResGuid = data.resourceGUID;
                        _provider.OpenNdrTenkoku(data.resourceGUID, result =>
                        {
                            if (!result.IsSuccess)
                            {
                                UnityEngine.Debug.LogWarning("天空天气创建失败:" + result.ErrorMsg);
                                loadFinished?.Invoke(false, null);
                                return;
                            }

                            _control = result.Object as WeatherSystemControl;
                            _moduleGo = _control.tenkokuModule.gameObject;
                            Light[] lights = _moduleGo.GetComponentsInChildren<Light>();
                            LightControl.Instance.SetWeatherLights(lights);
                            if (null != _lastDestoryCheck)
                            {
                                _lastDestoryCheck.isExitLastWeatherOnDestory = false;
                            }
                            GameObject wObj = new GameObject("DynamicWeather_" + resID);
                            _lastDestoryCheck = wObj.AddComponent<WeatherDestoryCheck>();
                            _moduleGo.transform.SetParent(wObj.transform, true);
                            _objectDict[wObj] = resID;
                            _control.UpdateData(data);
                            LightControl.Instance.LightHide();

                            UnityEngine.Debug.Log(string.Format("天气创建结束，耗时{0}ms", sw.ElapsedMilliseconds));
                            loadFinished?.Invoke(true, wObj);
                        });
                    });
                }
                else if (TryParseJsonType<StaticSkyboxData>(json))
                {
                    // As above, opened by resID without preparing a template.
                    _provider.OpenNdrStaticSkybox(resID, result =>
                    {
                        if (!result.IsSuccess)
                        {
                            UnityEngine.Debug.LogWarning("静态天空创建失败:" + result.ErrorMsg);
                            loadFinished?.Invoke(false, null);
                            return;
                        }
                        LightControl.Instance.LightHide();

                        var staticSkyboxCtr = result.Object as nd.Weather.StaticSkybox.StaticSkyboxControl;
                        GameObject moduleGo = staticSkyboxCtr.staticSkyboxModule.gameObject;
                        if (null != _lastDestoryCheck)
                        {
                            _lastDestoryCheck.isExitLastWeatherOnDestory = false;
                        }
                        GameObject wObj = new GameObject("StaticWeather_" + resID);
                        _lastDestoryCheck = wObj.AddComponent<WeatherDestoryCheck>();
                        moduleGo.transform.SetParent(wObj.transform, true);
                        _objectDict[wObj] = resID;
                        UnityEngine.Debug.Log(string.Format("天气(静态天空)创建结束，耗时{0}ms", sw.ElapsedMilliseconds));

                        loadFinished?.Invoke(true, wObj);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogWarning("天气系统创建失败");
                    loadFinished?.Invoke(false, null);
                }
            }, downloadName: "CONFIG_FILE");

        }

        /// <summary>
        /// Each Load calls this first: ResumeLights(false), then CaptureLights with the ignore
        /// type, always in that order.
        /// </summary>
        private void SetLight(IgnoreLightType lightType)
        {
            LightControl.Instance.ResumeLights(false);
            LightControl.Instance.CaptureLights(lightType);
        }
        #endregion


        /// <summary>
        /// Wraps the first TenkokuModule found on go or its children in a new WeatherSystemControl.
        /// It returns null when there is none, while GetController throws in that case.
        /// </summary>
        public TenkokuPresentationControler GetControler(GameObject go)
        {
            if (go == null)
                throw new ArgumentNullException("go");

            var tenkokuModule = go.GetComponentInChildren<TenkokuModule>();
            if (tenkokuModule == null)
                return null;

            var tenkokuControl = new WeatherSystemControl(tenkokuModule);
            return new TenkokuPresentationControler(tenkokuControl);
        }


        /// <summary>
        /// Unity's overloaded equality makes a destroyed module compare equal to null, so a control
        /// whose module was destroyed is rejected too.
        /// </summary>
        public TenkokuPresentationControler GetController(WeatherSystemControl tenkokuControl)
        {
            if (tenkokuControl == null)
                throw new ArgumentNullException("tenkokuControl");
            if (tenkokuControl.tenkokuModule == null)
                throw new ArgumentException("the tenkokuModule of the tenkokuControl is null or destroyed", "tenkokuControl");

            return new TenkokuPresentationControler(tenkokuControl);
        }


        /// <summary>
        /// Returns the resource ID for a root made by Load, for example "abc" for the object named
        /// DynamicWeather_abc. It returns null for any other object, including the inner module
        /// objects; a null obj makes the dictionary throw.
        /// </summary>
        public string GetBuildParam(GameObject obj)
        {
            if (_objectDict.ContainsKey(obj))
            {
                return _objectDict[obj];
            }
            return null;
        }

        /// <summary>
        /// A new empty list comes back on each call.
        /// </summary>
        public List<string> GetDependResourceIDs(GameObject go)
        {
            // 暂时不支持天气相关的引用资源的查找
            return new List<string>();
        }

        /// <summary>
        /// Only logs; it returns early when _init is set.
        /// </summary>
        public void Initialize(object parameter)
        {
            if (_init) return;
            UnityEngine.Debug.Log("<color=yellow>Weather Factory Initialize</color>");
        }

        /// <summary>
        /// Marks every Transform-typed property as ignored, so Transform members in the data
        /// classes are neither read nor needed during parsing.
        /// </summary>
        class IgnoreTransformResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyType == typeof(Transform))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
        /// <summary>
        /// This is a loose test: it returns true whenever deserialization yields a non-null T. Any
        /// exception is logged and gives false, and the JSON literal null also gives false. Parse
        /// time is logged per type.
        /// </summary>
        public bool TryParseJsonType<T>(string json, bool canMissingMember = false)
        {
            try
            {
                var sw = Stopwatch.StartNew();
                var data = JsonConvert.DeserializeObject<T>(json,
                        new JsonSerializerSettings() { ContractResolver = new IgnoreTransformResolver() });
                UnityEngine.Debug.Log(typeof(T) + " is " + sw.ElapsedMilliseconds);
                return data != null;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning(e);
                return false;
            }
        }
        /// <summary>
        /// Resolves a resource through ResFactory using the same CONFIG_FILE download name. It
        /// reports true with the local path, or false with an empty string when there is no result
        /// or no local path.
        /// </summary>
        void PrepareResourceFile(string resId, Action<bool, string> callback)
        {
            ResFactory.Instance.GetAssetFile(resId, res =>
            {
                if (res != null && !string.IsNullOrEmpty(res.LocalPath))
                {
                    callback(true, res.LocalPath);
                    return;
                }
                callback(false, "");
            }, downloadName: "CONFIG_FILE");
        }
    }
}
