/*
 * Wraps a WeatherSystemControl that has a tenkoku module and exposes its date, time, location and
 * weather settings as clamped, partly normalized properties. It also builds snapshots from those
 * properties and applies or tweens snapshots back through the same setters. Every getter and
 * setter except SunHalo, NightFillOff and cloudEffect first calls CheckState, which throws when
 * the control's tenkokuModule is null. Because UpdateData and UpdateWeatherData write through the
 * properties, all the setters' clamping and side effects apply to snapshots too. Both tween
 * methods share one _tweenTask, so starting either tween breaks whichever one is running.
 */
using nd.Weather.Common;
using nd.Weather.Tenkoku;
using System;
using UnityEngine;

namespace WeatherModule
{
    public class TenkokuPresentationControler
    {
        /// <summary>
        /// Assigned only in the constructor, which guarantees it is non-null and had a tenkoku
        /// module at that moment.
        /// </summary>
        WeatherSystemControl _weatherSystemControl;
        /// <summary>
        /// Handle of the running tween, if any; both tween methods set it, and the tween clears it
        /// itself when it finishes.
        /// </summary>
        CoroutineHelper.ICoroutine _tweenTask;

        public bool isValid
        {
            // The module is re-read on every call, so this reports its current state rather than
            // the state the constructor checked, and the null-conditional yields false instead of
            // throwing.
            get { return _weatherSystemControl?.tenkokuModule != null; }
        }

        public TenkokuPresentationControler(WeatherSystemControl weatherSystemControl)
        {
            if (weatherSystemControl == null)
                throw new ArgumentNullException("weatherSystemControl");

            // A control without a tenkoku module is rejected here rather than on first property
            // access.
            if (weatherSystemControl.tenkokuModule == null)
                throw new ArgumentException(string.Format("the tenkokuModule of {0} must be exist.", weatherSystemControl), "weatherSystemControl");

            _weatherSystemControl = weatherSystemControl;
        }

        private void CheckState()
        {
            // Gives every checked member one InvalidOperationException for a null tenkoku module;
            // the day setter and GetMonthLength would otherwise call through that null module.
            if (!isValid)
                throw new InvalidOperationException("tenkoku module is invalid");
        }

        #region Local API

        public int year
        {
            get
            {
                CheckState();
                return _weatherSystemControl.currentYear;
            }
            set
            {
                CheckState();
                // Out-of-range years are clamped, not rejected: 25000 is stored as 20000.
                // GetMonthLength accepts the same range but throws instead.
                _weatherSystemControl.currentYear = Mathf.Clamp(value, -20000, 20000);
            }
        }

        public int month
        {
            get
            {
                CheckState();
                return _weatherSystemControl.currentMonth;
            }
            set
            {
                CheckState();
                // Clamped, so 0 becomes 1 and 13 becomes 12; a day already stored is not
                // re-clamped to the new month.
                _weatherSystemControl.currentMonth = Mathf.Clamp(value, 1, 12);
            }
        }

        public int day
        {
            get
            {
                CheckState();
                return _weatherSystemControl.currentDay;
            }
            set
            {
                CheckState();
                // The upper bound comes from RecalculateLeapYear for the currently stored month
                // and year, so those must be set first; if it returns 30, a day of 31 is stored as
                // 30.
                _weatherSystemControl.currentDay = Mathf.Clamp(value, 1, _weatherSystemControl.tenkokuModule.RecalculateLeapYear(month, year));
            }
        }

        public int hour
        {
            get
            {
                CheckState();
                return _weatherSystemControl.currentHour;
            }
            set
            {
                CheckState();
                // Clamped rather than wrapped: 24 is stored as 23, not as hour 0 of the next day.
                _weatherSystemControl.currentHour = Mathf.Clamp(value, 0, 23);
            }
        }

        public int minute
        {
            get
            {
                CheckState();
                return _weatherSystemControl.currentMinute;
            }
            set
            {
                CheckState();
                _weatherSystemControl.currentMinute = Mathf.Clamp(value, 0, 59);
            }
        }

        public float timeMultiply
        {
            get
            {
                CheckState();
                // With automatic time off the speed reads as 0, whatever timeCompression holds,
                // which matches the setter's use of 0 for off.
                if (_weatherSystemControl.autoTime == false)
                {
                    return 0;
                }
                return _weatherSystemControl.timeCompression;
            }
            set
            {
                CheckState();
                // 计算范围
                value = Mathf.Clamp(value, 0, 2000);
                // Zero doubles as the switch: 3000 is clamped to 2000 and turns autoTime on, while
                // -5 is clamped to 0 and turns it off.
                _weatherSystemControl.autoTime = value != 0f;
                _weatherSystemControl.timeCompression = value;
            }
        }

        public float latitude
        {
            get
            {
                CheckState();
                return _weatherSystemControl.setLatitude;
            }
            set
            {
                CheckState();
                _weatherSystemControl.setLatitude = Mathf.Clamp(value, -90, 90);
            }
        }

        public float skyBrightness
        {
            get
            {
                CheckState();
                // The control keeps brightness on a 0–5 scale and this property exposes it as 0–1:
                // a stored 2.5 reads as 0.5, and setting 0.5 stores 2.5.
                return _weatherSystemControl.skyBrightness / 5;
            }
            set
            {
                CheckState();
                _weatherSystemControl.skyBrightness = Mathf.Clamp01(value) * 5;
            }
        }

        public float nightBrightness
        {
            get
            {
                CheckState();
                return _weatherSystemControl.nightBrightness;
            }
            set
            {
                CheckState();
                // Unlike skyBrightness, this is stored on the control without scaling.
                _weatherSystemControl.nightBrightness = Mathf.Clamp01(value);
            }
        }

        public float skyDensity
        {
            get
            {
                CheckState();
                // Same normalization with a factor of 4: a stored 1 reads as 0.25, and setting
                // 0.25 stores 1.
                return _weatherSystemControl.atmosphereDensity / 4;
            }
            set
            {
                CheckState();
                _weatherSystemControl.atmosphereDensity = Mathf.Clamp01(value) * 4;
            }
        }

        public float cumulus
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_cloudCumulusAmt;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_cloudCumulusAmt = Mathf.Clamp01(value);
            }
        }

        public float overcast
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_OvercastAmt;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_OvercastAmt = Mathf.Clamp01(value);
                // The day ambient volume is driven by the same input, falling from 0.6 with no
                // overcast to -0.2 with full overcast; 0.5 gives 0.2. Mathf.Lerp clamps t, so
                // input outside 0–1 lands on one end.
                _weatherSystemControl.volumeAmbDay = Mathf.Lerp(0.6f, -0.2f, value);
            }
        }

        public float rain
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_RainAmt;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_RainAmt = Mathf.Clamp01(value);
            }
        }

        public float snow
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_SnowAmt;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_SnowAmt = Mathf.Clamp01(value);
            }
        }

        public float lightning
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_lightning;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_lightning = Mathf.Clamp01(value);
                // Every write also sets the lightning range to 120, replacing any range set
                // elsewhere on the control.
                _weatherSystemControl.weather_lightningRange = 120f;
            }
        }

        public float rainbow
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_rainbow;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_rainbow = Mathf.Clamp01(value);
            }
        }

        public float windStrength
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_WindAmt;
            }
            set
            {
                CheckState();
                _weatherSystemControl.weather_WindAmt = Mathf.Clamp01(value);
                // One input drives both wind amount and cloud speed, so the two hold the same
                // clamped value after this setter.
                _weatherSystemControl.weather_cloudSpeed = Mathf.Clamp01(value);
            }
        }

        public float windDirection
        {
            get
            {
                CheckState();
                return _weatherSystemControl.weather_WindDir;
            }
            set
            {
                CheckState();
                // Clamped rather than wrapped: 370 becomes 360 and -10 becomes 0.
                _weatherSystemControl.weather_WindDir = Mathf.Clamp(value, 0, 360);
            }
        }

        public Color fogColor
        {
            get
            {
                CheckState();
                return _weatherSystemControl.colorFog;
            }
            set
            {
                CheckState();
                // The Color32 conversion clamps each channel to 0–1 and rounds it to one of 256
                // steps, so the getter can return a slightly different color than was set.
                _weatherSystemControl.colorFog = (Color32)value;
            }
        }

        public float fog
        {
            get
            {
                CheckState();
                // Only fogDensity is read back, although the setter writes five fields.
                return _weatherSystemControl.fogDensity;
            }
            set
            {
                CheckState();
                // fogAtmosphere and fogDistance shrink as fog thickens (fog 0.5 gives 500 and
                // 1050), while the other three fields take the clamped value itself. Mathf.Lerp
                // clamps t, so all five stay within their ends for out-of-range input.
                _weatherSystemControl.fogAtmosphere = Mathf.Lerp(1000f, 0f, value);
                _weatherSystemControl.fogDistance = Mathf.Lerp(2000f, 100f, value);
                _weatherSystemControl.fogDensity = Mathf.Clamp01(value);
                _weatherSystemControl.fogObscurance = Mathf.Clamp01(value);
                _weatherSystemControl.weather_FogAmt = Mathf.Clamp01(value);
            }
        }
        public bool SunHalo
        {
            get
            {
                // These three flag properties skip CheckState and pass values straight to the
                // control without clamping.
                return _weatherSystemControl.sun_RayBool;
            }
            set
            {
                _weatherSystemControl.sun_RayBool = value;
            }
        }
        public bool NightFillOff
        {
            get
            {
                // No inversion is applied: setting true stores true in nightFill.
                return _weatherSystemControl.nightFill;
            }
            set
            {
                _weatherSystemControl.nightFill = value;
            }
        }
        public bool cloudEffect
        {
            get
            {
                return _weatherSystemControl.cloudEffect;
            }
            set
            {
                _weatherSystemControl.cloudEffect = value;
            }
        }

        #endregion
        /// <summary>
        /// 获取指定月份的天数
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public int GetMonthLength(int year, int month)
        {
            CheckState();
            // Unlike the year and month setters, which clamp, this throws on out-of-range
            // arguments; the limits match the setters' ranges.
            if (year < -20000 || year > 20000)
                throw new ArgumentOutOfRangeException("year");

            if (month < 1 || month > 12)
                throw new ArgumentOutOfRangeException("month");

            // This is the same call that bounds the day setter, so the result is the largest day
            // that setter accepts for this month and year.
            return _weatherSystemControl.tenkokuModule.RecalculateLeapYear(month, year);
        }

        [Obsolete("请使用GetWeatherData保持纯天气属性获取")]
        public TenkokuPresentationData GetData()
        {
            CheckState();
            // Values are read through the properties, so brightness and density are on the 0–1
            // scale, timeMultiply is 0 when automatic time is off, and fog is the fog density
            // only.
            return new TenkokuPresentationData
            {
                year = this.year,
                month = this.month,
                day = this.day,
                hour = this.hour,
                minute = this.minute,
                timeMultiply = this.timeMultiply,
                latitude = this.latitude,
                skyBrightness = this.skyBrightness,
                nightBrightness = this.nightBrightness,
                skyDensity = this.skyDensity,
                cumulus = this.cumulus,
                overcast = this.overcast,
                rain = this.rain,
                snow = this.snow,
                lightning = this.lightning,
                rainbow = this.rainbow,
                windStrength = this.windStrength,
                windDirection = this.windDirection,
                fog = this.fog
            };
        }

        public WeatherPresentationData GetWeatherData()
        {
            CheckState();
            // Leaves out date, time, clock speed and latitude but includes fogColor, which the
            // older snapshot lacks.
            return new WeatherPresentationData
            {
                skyBrightness = this.skyBrightness,
                nightBrightness = this.nightBrightness,
                skyDensity = this.skyDensity,
                cumulus = this.cumulus,
                overcast = this.overcast,
                rain = this.rain,
                snow = this.snow,
                lightning = this.lightning,
                rainbow = this.rainbow,
                windStrength = this.windStrength,
                windDirection = this.windDirection,
                fogColor = this.fogColor,
                fog = this.fog,
            };
        }

        [Obsolete("请使用UpdateWeatherData保持纯天气属性更新")]
        public void UpdateData(TenkokuPresentationData data)
        {
            CheckState();
            if (data == null)
                throw new ArgumentNullException("data");

            //注意越界
            year = data.year;
            month = data.month;
            // Day is written after year and month, so its clamp uses the incoming month and year
            // rather than the previous ones.
            day = data.day;
            hour = data.hour;
            minute = data.minute;
            // Writing timeMultiply also switches autoTime, so a snapshot carrying 0 stops the
            // clock.
            timeMultiply = data.timeMultiply;
            latitude = data.latitude;
            skyBrightness = data.skyBrightness;
            nightBrightness = data.nightBrightness;
            skyDensity = data.skyDensity;
            cumulus = data.cumulus;
            overcast = data.overcast;
            rain = data.rain;
            snow = data.snow;
            lightning = data.lightning;
            rainbow = data.rainbow;
            windStrength = data.windStrength;
            windDirection = data.windDirection;
            fog = data.fog;
        }

        public void UpdateWeatherData(WeatherPresentationData data)
        {
            CheckState();
            if (data == null)
                throw new ArgumentNullException("data");
            // Date, time, clock speed and latitude are left untouched, so a running clock keeps
            // going.
            skyBrightness = data.skyBrightness;
            nightBrightness = data.nightBrightness;
            skyDensity = data.skyDensity;
            cumulus = data.cumulus;
            overcast = data.overcast;
            rain = data.rain;
            snow = data.snow;
            lightning = data.lightning;
            rainbow = data.rainbow;
            windStrength = data.windStrength;
            windDirection = data.windDirection;
            fog = data.fog;
            fogColor = data.fogColor;
        }

        [Obsolete("请使用TweenUpdateWeatherData保持纯天气数据更新")]
        public void TweenUpdateData(TenkokuPresentationData a, TenkokuPresentationData b, float time, TimeLerpType timeLerpType = TimeLerpType.Normal, Action onComplete = null)
        {
            CheckState();
            if (a == null)
                throw new ArgumentNullException("a");
            if (b == null)
                throw new ArgumentNullException("b");

            // Stops any tween started by this method or by TweenUpdateWeatherData, because both
            // share _tweenTask.
            if (_tweenTask != null)
                _tweenTask.Break();

            // A zero or negative duration applies b at once and calls onComplete synchronously,
            // before this method returns.
            if (time <= 0)
            {
                UpdateData(b);
                if (onComplete != null)
                    onComplete();
                return;
            }

            // Private copies keep the tween unaffected if the caller changes a or b while it runs.
            a = a.Clone();
            b = b.Clone();

            float elapsed = 0;
            // One instance is filled in place on every step instead of a new snapshot per frame.
            TenkokuPresentationData lerpData = new TenkokuPresentationData();
            // Applying a immediately makes the start state visible at once, even if the control
            // held other values.
            UpdateData(a);
            _tweenTask = CoroutineHelper.Instance.Repeate(() => {
                // Elapsed time is summed from frame deltas, so the tween follows scaled game time;
                // with time 2 and 0.5 s elapsed, t is 0.25.
                elapsed += Time.deltaTime;
                if (elapsed >= time)
                {
                    // The last step applies b exactly instead of a lerp at t just past 1. It
                    // clears _tweenTask before onComplete, so a new tween started inside
                    // onComplete keeps its handle.
                    UpdateData(b);
                    _tweenTask = null;
                    if (onComplete != null)
                        onComplete();
                    return true;
                }
                // The caller's timeLerpType decides how the date and time fields are blended.
                TenkokuPresentationData.LerpTo(a, b, elapsed / time, lerpData, timeLerpType);
                UpdateData(lerpData);
                return false;
            }, 0);
        }

        public void TweenUpdateWeatherData(WeatherPresentationData a, WeatherPresentationData b, float time, Action onComplete = null)
        {
            CheckState();
            if (a == null)
                throw new ArgumentNullException("a");
            if (b == null)
                throw new ArgumentNullException("b");

            if (_tweenTask != null)
                _tweenTask.Break();

            if (time <= 0)
            {
                UpdateWeatherData(b);
                if (onComplete != null)
                    onComplete();
                return;
            }

            a = a.Clone();
            b = b.Clone();

            float elapsed = 0;
            WeatherPresentationData lerpData = new WeatherPresentationData();
            UpdateWeatherData(a);
            // Steps the same way as TweenUpdateData, but this variant passes no time blend mode to
            // LerpTo.
            _tweenTask = CoroutineHelper.Instance.Repeate(() => {
                elapsed += Time.deltaTime;
                if (elapsed >= time)
                {
                    UpdateWeatherData(b);
                    _tweenTask = null;
                    if (onComplete != null)
                        onComplete();
                    return true;
                }
                WeatherPresentationData.LerpTo(a, b, elapsed / time, lerpData);
                UpdateWeatherData(lerpData);
                return false;
            }, 0);
        }
    }
}
