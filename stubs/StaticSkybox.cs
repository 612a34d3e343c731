// Stand-in for the weather system's static skybox part (nd.Weather.StaticSkybox): the builder
// makes a skybox object holding the resource's image; nothing is drawn.
using nd.Weather.Common;
using System;
using UnityEngine;

namespace nd.Weather.Common
{
    /// <summary>
    /// A static skybox's config; the module finds it without a using of nd.Weather.StaticSkybox.
    /// </summary>
    public class StaticSkyboxData
    {
        public string skyboxType;
    }
}

namespace nd.Weather.StaticSkybox
{
    public class StaticSkyboxModule : MonoBehaviour
    {
        public Texture2D skybox;
    }

    public class StaticSkyboxControl : IWeatherControl
    {
        public StaticSkyboxControl(StaticSkyboxModule staticSkyboxModule)
        {
            this.staticSkyboxModule = staticSkyboxModule;
        }

        public StaticSkyboxModule staticSkyboxModule { get; }
    }

    public class StaticSkyboxBuilder : WeatherBuilder
    {
        protected override void Build(string guid, Action<AsyncResult<IWeatherControl>> callback)
        {
            assetManager.LoadTexture(guid, result =>
            {
                if (!result.IsSuccess)
                {
                    callback(AsyncResult<IWeatherControl>.GetFailed(result.ErrorMsg));
                    return;
                }
                sky = new GameObject("StaticSkybox_" + guid);
                var module = sky.AddComponent<StaticSkyboxModule>();
                module.skybox = result.Object;
                callback(AsyncResult<IWeatherControl>.GetSuccess(new StaticSkyboxControl(module)));
            });
        }
    }
}
