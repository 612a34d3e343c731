/*
 * Unity component whose OnDestroy calls WeatherProvider.instance.ExitLastWeather whenever its
 * object is destroyed.
 */
using System;
using UnityEngine;

namespace WeatherModule
{
    [Obsolete("请只使用WeatherDestoryCheck")]
    public class StaticSkyboxDestoryCheck : MonoBehaviour
    {
        public void OnDestroy()
        {
            WeatherProvider.instance.ExitLastWeather();
        }
    }
}
