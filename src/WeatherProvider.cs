/*
 * Wraps the weather manager's two builders, one for a Tenkoku sky and one for a static skybox,
 * behind a single eagerly created instance. Both builders share one asset cache made in the
 * constructor. Each Open method forwards a guid to its builder and relays the outcome to the
 * caller, and ExitLastWeather closes whichever builder the manager reports as current.
 */
using nd.Weather.Common;
using nd.Weather.Tenkoku;
using System;
using nd.Weather.StaticSkybox;

namespace WeatherModule
{
    internal class WeatherProvider
    {
        private TenkokuBuilder _ndrTenkokuBuilder;
        private StaticSkyboxBuilder _ndrStaticSkyboxBuilder;

        private WeatherProvider()
        {
            var assetManager = new AssetCacheManager(new NdrAssetLoader(), null);

            _ndrTenkokuBuilder = WeatherManager.instance.CreateBuilder<TenkokuBuilder>(assetManager);

            _ndrStaticSkyboxBuilder = WeatherManager.instance.CreateBuilder<StaticSkyboxBuilder>(assetManager);
        }

        /// <summary>
        /// Initialised with the type, so WeatherManager.instance must already be usable the first
        /// time this class is touched.
        /// </summary>
        public static WeatherProvider instance { get; } = new WeatherProvider();

        public WeatherSystemResourceData ndrTenkokuResourceData => _ndrTenkokuBuilder.currentResourceData;

        public void OpenNdrTenkoku(string guid, Action<AsyncResult<IWeatherControl>> loadFinishCallback)
        {
            void HandleWeatherOperationResult(AsyncResult<IWeatherControl> result)
            {
                // A failure is re-created from its error message alone before relaying, while
                // success passes the original result through; a null callback is skipped.
                if (!result.IsSuccess)
                {
                    loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed(result.ErrorMsg));
                    return;
                }
                loadFinishCallback?.Invoke(result);
            }
            _ndrTenkokuBuilder.Open(guid, HandleWeatherOperationResult, null);
        }

        public void OpenNdrStaticSkybox(string guid, Action<AsyncResult<IWeatherControl>> loadFinishCallback)
        {
            void HandleWeatherOperationResult(AsyncResult<IWeatherControl> result)
            {
                if (!result.IsSuccess)
                {
                    loadFinishCallback?.Invoke(AsyncResult<IWeatherControl>.GetFailed(result.ErrorMsg));
                    return;
                }
                loadFinishCallback?.Invoke(result);
            }
            _ndrStaticSkyboxBuilder.Open(guid, HandleWeatherOperationResult, null);
        }

        public void ExitLastWeather()
        {
            // Does nothing when the manager has no current builder.
            WeatherManager.instance.currentBuilder?.Close();
        }
    }
}
