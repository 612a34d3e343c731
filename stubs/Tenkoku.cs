// Stand-ins for the Tenkoku sky (Tenkoku.Core) and the weather system's Tenkoku part
// (nd.Weather.Tenkoku): the sky module holds the sky's settings as its state and draws nothing;
// the control passes each setting through to it; the builder makes the sky from a template resource.
using nd.Weather.Common;
using Newtonsoft.Json;
using System;
using Tenkoku.Core;
using UnityEngine;

namespace Tenkoku.Core
{
    public class TenkokuModule : MonoBehaviour
    {
        public int currentYear;
        public int currentMonth;
        public int currentDay;
        public int currentHour;
        public int currentMinute;
        public bool autoTime;
        public float timeCompression;
        public float setLatitude;
        public float skyBrightness;
        public float nightBrightness;
        public float atmosphereDensity;
        public float weather_cloudCumulusAmt;
        public float weather_OvercastAmt;
        public float volumeAmbDay;
        public float weather_RainAmt;
        public float weather_SnowAmt;
        public float weather_lightning;
        public float weather_lightningRange;
        public float weather_rainbow;
        public float weather_WindAmt;
        public float weather_cloudSpeed;
        public float weather_WindDir;
        public Color32 colorFog;
        public float fogDensity;
        public float fogAtmosphere;
        public float fogDistance;
        public float fogObscurance;
        public float weather_FogAmt;
        public bool sun_RayBool;
        public bool nightFill;
        public bool cloudEffect;

        /// <summary>
        /// The number of days in month of year, with the Gregorian leap years.
        /// </summary>
        public int RecalculateLeapYear(int month, int year)
        {
            if (month == 2)
                return year % 4 == 0 && (year % 100 != 0 || year % 400 == 0) ? 29 : 28;
            return month == 4 || month == 6 || month == 9 || month == 11 ? 30 : 31;
        }
    }
}

namespace nd.Weather.Tenkoku
{
    public class WeatherSystemControl : IWeatherControl
    {
        public WeatherSystemControl(TenkokuModule tenkokuModule)
        {
            this.tenkokuModule = tenkokuModule;
        }

        public TenkokuModule tenkokuModule { get; }

        public int currentYear { get => tenkokuModule.currentYear; set => tenkokuModule.currentYear = value; }
        public int currentMonth { get => tenkokuModule.currentMonth; set => tenkokuModule.currentMonth = value; }
        public int currentDay { get => tenkokuModule.currentDay; set => tenkokuModule.currentDay = value; }
        public int currentHour { get => tenkokuModule.currentHour; set => tenkokuModule.currentHour = value; }
        public int currentMinute { get => tenkokuModule.currentMinute; set => tenkokuModule.currentMinute = value; }
        public bool autoTime { get => tenkokuModule.autoTime; set => tenkokuModule.autoTime = value; }
        public float timeCompression { get => tenkokuModule.timeCompression; set => tenkokuModule.timeCompression = value; }
        public float setLatitude { get => tenkokuModule.setLatitude; set => tenkokuModule.setLatitude = value; }
        public float skyBrightness { get => tenkokuModule.skyBrightness; set => tenkokuModule.skyBrightness = value; }
        public float nightBrightness { get => tenkokuModule.nightBrightness; set => tenkokuModule.nightBrightness = value; }
        public float atmosphereDensity { get => tenkokuModule.atmosphereDensity; set => tenkokuModule.atmosphereDensity = value; }
        public float weather_cloudCumulusAmt { get => tenkokuModule.weather_cloudCumulusAmt; set => tenkokuModule.weather_cloudCumulusAmt = value; }
        public float weather_OvercastAmt { get => tenkokuModule.weather_OvercastAmt; set => tenkokuModule.weather_OvercastAmt = value; }
        public float volumeAmbDay { get => tenkokuModule.volumeAmbDay; set => tenkokuModule.volumeAmbDay = value; }
        public float weather_RainAmt { get => tenkokuModule.weather_RainAmt; set => tenkokuModule.weather_RainAmt = value; }
        public float weather_SnowAmt { get => tenkokuModule.weather_SnowAmt; set => tenkokuModule.weather_SnowAmt = value; }
        public float weather_lightning { get => tenkokuModule.weather_lightning; set => tenkokuModule.weather_lightning = value; }
        public float weather_lightningRange { get => tenkokuModule.weather_lightningRange; set => tenkokuModule.weather_lightningRange = value; }
        public float weather_rainbow { get => tenkokuModule.weather_rainbow; set => tenkokuModule.weather_rainbow = value; }
        public float weather_WindAmt { get => tenkokuModule.weather_WindAmt; set => tenkokuModule.weather_WindAmt = value; }
        public float weather_cloudSpeed { get => tenkokuModule.weather_cloudSpeed; set => tenkokuModule.weather_cloudSpeed = value; }
        public float weather_WindDir { get => tenkokuModule.weather_WindDir; set => tenkokuModule.weather_WindDir = value; }
        public Color32 colorFog { get => tenkokuModule.colorFog; set => tenkokuModule.colorFog = value; }
        public float fogDensity { get => tenkokuModule.fogDensity; set => tenkokuModule.fogDensity = value; }
        public float fogAtmosphere { get => tenkokuModule.fogAtmosphere; set => tenkokuModule.fogAtmosphere = value; }
        public float fogDistance { get => tenkokuModule.fogDistance; set => tenkokuModule.fogDistance = value; }
        public float fogObscurance { get => tenkokuModule.fogObscurance; set => tenkokuModule.fogObscurance = value; }
        public float weather_FogAmt { get => tenkokuModule.weather_FogAmt; set => tenkokuModule.weather_FogAmt = value; }
        public bool sun_RayBool { get => tenkokuModule.sun_RayBool; set => tenkokuModule.sun_RayBool = value; }
        public bool nightFill { get => tenkokuModule.nightFill; set => tenkokuModule.nightFill = value; }
        public bool cloudEffect { get => tenkokuModule.cloudEffect; set => tenkokuModule.cloudEffect = value; }

        /// <summary>
        /// Writes each value of the config onto the setting of the same name.
        /// </summary>
        public void UpdateData(WeatherSystemData data)
        {
            foreach (var field in typeof(WeatherSystemData).GetFields())
                typeof(WeatherSystemControl).GetProperty(field.Name)?.SetValue(this, field.GetValue(data));
        }
    }

    /// <summary>
    /// A dynamic sky's config: its template resource and the sky's starting settings, named as on
    /// WeatherSystemControl.
    /// </summary>
    public class WeatherSystemData
    {
        public string resourceGUID;
        public int currentYear;
        public int currentMonth;
        public int currentDay;
        public int currentHour;
        public int currentMinute;
        public bool autoTime;
        public float timeCompression;
        public float setLatitude;
        public float skyBrightness;
        public float nightBrightness;
        public float atmosphereDensity;
        public float weather_cloudCumulusAmt;
        public float weather_OvercastAmt;
        public float weather_RainAmt;
        public float weather_SnowAmt;
        public float weather_lightning;
        public float weather_rainbow;
        public float weather_WindAmt;
        public float weather_WindDir;
        public Color32 colorFog;
        public float fogDensity;
    }

    /// <summary>
    /// A template resource's content (JSON); the stand-in reads nothing from it.
    /// </summary>
    public class WeatherSystemResourceData
    {
    }

    public class TenkokuBuilder : WeatherBuilder
    {
        public WeatherSystemResourceData currentResourceData { get; private set; }

        /// <summary>
        /// Loads the template, then makes the sky: a TenkokuModule with a sun and a moon light below it.
        /// </summary>
        protected override void Build(string guid, Action<AsyncResult<IWeatherControl>> callback)
        {
            assetManager.LoadText(guid, result =>
            {
                if (!result.IsSuccess)
                {
                    callback(AsyncResult<IWeatherControl>.GetFailed(result.ErrorMsg));
                    return;
                }
                currentResourceData = JsonConvert.DeserializeObject<WeatherSystemResourceData>(result.Object);
                sky = new GameObject("Tenkoku_" + guid);
                var module = sky.AddComponent<TenkokuModule>();
                foreach (var lightName in new[] { "Sun", "Moon" })
                {
                    var light = new GameObject(lightName).AddComponent<Light>();
                    light.type = LightType.Directional;
                    light.transform.SetParent(sky.transform, false);
                }
                callback(AsyncResult<IWeatherControl>.GetSuccess(new WeatherSystemControl(module)));
            });
        }
    }
}
