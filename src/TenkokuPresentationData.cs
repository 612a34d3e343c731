using System;
using UnityEngine;

#pragma warning disable 0618
namespace WeatherModule
{
    /// <summary>
    /// 表示天空球的可表现数据
    /// </summary>
    [Obsolete("请使用WeatherPresentationData单独表示天气属性")]
    public class TenkokuPresentationData : ICloneable
    {
        #region Properties

        /// <summary>
        /// Calendar fields are stored raw; Normal-mode lerping needs them to form a valid DateTime,
        /// so a fresh instance with year 0 and month 0 makes LerpTo throw in that mode.
        /// </summary>
        int _year;
        int _month;
        int _day;

        int _hour;
        int _minute;
        float _timeMultiply;
        float _latitude;

        /// <summary>
        /// When produced by the controller's GetData, brightness and density hold its 0–1 scale
        /// rather than the control's raw values.
        /// </summary>
        float _skyBrightness;
        float _nightBrightness;
        float _skyDensity;
        float _cumulus;

        float _overcast;
        float _rain;
        float _snow;
        float _lightning;

        float _rainbow;
        float _windStrength;
        float _windDirection;
        float _fog;

        public int year
        {
            get { return _year; }
            set
            {
                _year = value;
            }
        }

        public int month
        {
            get { return _month; }
            set
            {
                _month = value;
            }
        }

        public int day
        {
            get { return _day; }
            set
            {
                _day = value;
            }
        }

        public int hour
        {
            get { return _hour; }
            set
            {
                _hour = value;
            }
        }

        public int minute
        {
            get { return _minute; }
            set
            {
                _minute = value;
            }
        }

        /// <summary>
        /// 天球时间流动速度
        /// </summary>
        public float timeMultiply
        {
            get { return _timeMultiply; }
            set
            {
                _timeMultiply = value;
            }
        }

        /// <summary>
        /// 纬度
        /// </summary>
        public float latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
            }
        }

        /// <summary>
        /// 天球亮度
        /// </summary>
        public float skyBrightness
        {
            get
            {
                return _skyBrightness;
            }
            set
            {
                _skyBrightness = value;
            }
        }

        /// <summary>
        /// 夜晚亮度
        /// </summary>
        public float nightBrightness
        {
            get
            {
                return _nightBrightness;
            }
            set
            {
                _nightBrightness = value;
            }
        }

        /// <summary>
        /// 天球厚度
        /// </summary>
        public float skyDensity
        {
            get
            {
                return _skyDensity;
            }
            set
            {
                _skyDensity = value;
            }
        }

        /// <summary>
        /// 积云多少
        /// </summary>
        public float cumulus
        {
            get
            {
                return _cumulus;
            }
            set
            {
                _cumulus = value;
            }
        }

        /// <summary>
        /// 阴天程度
        /// </summary>
        public float overcast
        {
            get
            {
                return _overcast;
            }
            set
            {
                _overcast = value;
            }
        }

        public float rain
        {
            get { return _rain; }
            set
            {
                _rain = value;
            }
        }

        public float snow
        {
            get
            {
                return _snow;
            }
            set
            {
                _snow = value;
            }
        }

        public float lightning
        {
            get
            {
                return _lightning;
            }
            set
            {
                _lightning = value;
            }
        }

        public float rainbow
        {
            get { return _rainbow; }
            set
            {
                _rainbow = value;
            }
        }

        public float windStrength
        {
            get
            {
                return _windStrength;
            }
            set
            {
                _windStrength = value;
            }
        }

        /// <summary>
        /// 风向
        /// </summary>
        public float windDirection
        {
            get
            {
                return _windDirection;
            }
            set
            {
                _windDirection = value;
            }
        }

        /// <summary>
        /// 雾的密度
        /// </summary>
        public float fog
        {
            get
            {
                return _fog;
            }
            set
            {
                _fog = value;
            }
        }

        #endregion

        /// <summary>
        /// Copies the backing fields directly; every field is an int or a float, so the copy shares
        /// nothing with the source.
        /// </summary>
        public TenkokuPresentationData Clone()
        {
            return new TenkokuPresentationData
            {
                _year = this._year,
                _month = this._month,
                _day = this._day,

                _hour = this._hour,
                _minute = this._minute,
                _timeMultiply = this._timeMultiply,
                _latitude = this._latitude,
                _skyBrightness = this._skyBrightness,
                _nightBrightness = this._nightBrightness,

                _skyDensity = this._skyDensity,
                _cumulus = this._cumulus,
                _overcast = this._overcast,
                _rain = this._rain,
                _snow = this._snow,
                _lightning = this._lightning,
                _rainbow = this._rainbow,
                _windStrength = this._windStrength,
                _windDirection = this._windDirection,
                _fog = this._fog
            };
        }

        /// <summary>
        /// Explicit implementation, so ICloneable callers get an object while direct callers get
        /// the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Allocating shortcut over LerpTo; a per-frame caller can use LerpTo with a reused target
        /// instead.
        /// </summary>
        public static TenkokuPresentationData Lerp(TenkokuPresentationData a, TenkokuPresentationData b, float t, TimeLerpType timeLerpType = TimeLerpType.Normal)
        {
            TenkokuPresentationData desc = new TenkokuPresentationData();
            LerpTo(a, b, t, desc, timeLerpType);
            return desc;
        }

        public static void LerpTo(TenkokuPresentationData a, TenkokuPresentationData b, float t, TenkokuPresentationData desc, TimeLerpType timeLerpType = TimeLerpType.Normal)
        {
            // desc may be the same object as a or b, because each field is read from both inputs
            // before that field is written.
            if (a == null)
                throw new ArgumentNullException("a");
            if (b == null)
                throw new ArgumentNullException("b");

            if (desc == null)
                throw new ArgumentNullException("desc");

            // Any other timeLerpType value leaves desc's date and time fields unchanged.
            switch (timeLerpType)
            {
                case TimeLerpType.Normal:
                    {
                        // Normal blends date and time as one instant, so values carry across day,
                        // month and year boundaries: from 23:00 on one day to 01:00 on the next, t
                        // 0.5 gives 00:00 on the second day. DateTime throws if year is outside
                        // 1–9999 or a field is invalid, such as day 31 in month 4.
                        DateTime timeA = new DateTime(a._year, a._month, a._day, a._hour, a._minute, 0);
                        DateTime timeB = new DateTime(b._year, b._month, b._day, b._hour, b._minute, 0);

                        // Ticks are 100-nanosecond units. t is not clamped here, so t outside 0–1
                        // extrapolates past either end, unlike the Mathf.Lerp calls below, which
                        // clamp t.
                        long ticks = timeA.Ticks + (long)((double)(timeB.Ticks - timeA.Ticks) * t);
                        DateTime desTime = new DateTime(ticks);

                        // Only whole fields down to the minute are kept, so any seconds in the
                        // blended instant are dropped.
                        desc._year = desTime.Year;
                        desc._month = desTime.Month;
                        desc._day = desTime.Day;

                        desc._hour = desTime.Hour;
                        desc._minute = desTime.Minute;
                    }
                    break;
                case TimeLerpType.PreSpan:
                    {
                        // PreSpan blends each field separately: 23:00 to 01:00 at t 0.5 gives
                        // 12:00 rather than midnight, and days 31 to 29 across months 1 to 3 give
                        // day 30 of month 2, which the controller's day setter later clamps. The
                        // added 0.01 stops a result just under a whole number, such as 2.9999998,
                        // from flooring to 2.
                        desc._year = Mathf.FloorToInt(Mathf.Lerp(a._year, b._year, t) + 0.01f);
                        desc._month = Mathf.FloorToInt(Mathf.Lerp(a._month, b._month, t) + 0.01f);
                        desc._day = Mathf.FloorToInt(Mathf.Lerp(a._day, b._day, t) + 0.01f);

                        desc._hour = Mathf.FloorToInt(Mathf.Lerp(a._hour, b._hour, t) + 0.01f);
                        desc._minute = Mathf.FloorToInt(Mathf.Lerp(a._minute, b._minute, t) + 0.01f);
                    }
                    break;
            }

            // Mathf.Lerp clamps t to 0–1, so none of these fields overshoots a or b.
            desc._timeMultiply = Mathf.Lerp(a._timeMultiply, b._timeMultiply, t);
            desc._latitude = Mathf.Lerp(a._latitude, b._latitude, t);
            desc._skyBrightness = Mathf.Lerp(a._skyBrightness, b._skyBrightness, t);
            desc._nightBrightness = Mathf.Lerp(a._nightBrightness, b._nightBrightness, t);

            desc._skyDensity = Mathf.Lerp(a._skyDensity, b._skyDensity, t);
            desc._cumulus = Mathf.Lerp(a._cumulus, b._cumulus, t);
            desc._overcast = Mathf.Lerp(a._overcast, b._overcast, t);
            desc._rain = Mathf.Lerp(a._rain, b._rain, t);
            desc._snow = Mathf.Lerp(a._snow, b._snow, t);
            desc._lightning = Mathf.Lerp(a._lightning, b._lightning, t);
            desc._rainbow = Mathf.Lerp(a._rainbow, b._rainbow, t);
            desc._windStrength = Mathf.Lerp(a._windStrength, b._windStrength, t);
            // Blend along the short arc, so going from 350 to 10 passes through 0 rather than
            // through 180.
            desc._windDirection = Mathf.Repeat(Mathf.LerpAngle(a._windDirection, b._windDirection, t), 360);
            desc._fog = Mathf.Lerp(a._fog, b._fog, t);
        }
    }
}
#pragma warning restore 0618
