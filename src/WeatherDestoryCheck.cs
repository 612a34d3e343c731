/*
 * Unity component whose OnDestroy calls WeatherProvider.instance.ExitLastWeather, but only while
 * its serialized, inspector-hidden flag is set; the flag defaults to true.
 */
using UnityEngine;

namespace WeatherModule
{
    public class WeatherDestoryCheck : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        internal bool isExitLastWeatherOnDestory = true;

        public void OnDestroy()
        {
            if (isExitLastWeatherOnDestory)
                WeatherProvider.instance.ExitLastWeather();
        }
    }
}
