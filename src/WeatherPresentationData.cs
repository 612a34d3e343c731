/*
 * Stores one set of weather look values as private fields behind plain get/set properties, and
 * blends two such sets. Lerp allocates a new instance and hands it to LerpTo, which fills a
 * caller-supplied target field by field, so a caller can reuse one target instance. Clone gives an
 * independent copy, and the explicit ICloneable.Clone forwards to it.
 */
using System;
using UnityEngine;

namespace WeatherModule
{
    public class WeatherPresentationData : ICloneable
    {
        private float _skyBrightness;
        public float skyBrightness
        {
            get { return _skyBrightness; }
            set { _skyBrightness = value; }
        }

        private float _nightBrightness;
        public float nightBrightness
        {
            get { return _nightBrightness; }
            set { _nightBrightness = value; }
        }

        private float _skyDensity;
        public float skyDensity
        {
            get { return _skyDensity; }
            set { _skyDensity = value; }
        }

        private float _cumulus;
        public float cumulus
        {
            get { return _cumulus; }
            set { _cumulus = value; }
        }

        private float _overcast;
        public float overcast
        {
            get { return _overcast; }
            set { _overcast = value; }
        }

        private float _rain;
        public float rain
        {
            get { return _rain; }
            set { _rain = value; }
        }
        
        private float _snow;
        public float snow
        {
            get { return _snow; }
            set { _snow = value; }
        }

        private float _lightning;
        public float lightning
        {
            get { return _lightning; }
            set { _lightning = value; }
        }

        private float _rainbow;
        public float rainbow
        {
            get { return _rainbow; }
            set { _rainbow = value; }
        }

        private float _windStrength;
        public float windStrength
        {
            get { return _windStrength; }
            set { _windStrength = value; }
        }

        private float _windDirection;
        public float windDirection
        {
            get { return _windDirection; }
            set { _windDirection = value; }
        }

        /// <summary>
        /// Color is a struct, so copying this field in Clone or through the property copies the
        /// value, not a shared reference.
        /// </summary>
        private Color _fogColor;
        public Color fogColor
        {
            get { return _fogColor; }
            set { _fogColor = value; }
        }

        private float _fog;
        public float fog
        {
            get { return _fog; }
            set { _fog = value; }
        }

        /// <summary>
        /// Copies all thirteen backing fields directly, so the copy shares nothing with the source
        /// and later edits to either stay separate.
        /// </summary>
        public WeatherPresentationData Clone()
        {
            return new WeatherPresentationData()
            {
                _skyBrightness = _skyBrightness,
                _nightBrightness = _nightBrightness,
                _skyDensity = _skyDensity,
                _cumulus = _cumulus,
                _overcast = _overcast,
                _rain = _rain,
                _snow = _snow,
                _lightning = _lightning,
                _rainbow = _rainbow,
                _windStrength = _windStrength,
                _windDirection = _windDirection,
                _fogColor = _fogColor,
                _fog = _fog
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Convenience form of LerpTo that always returns a new instance; for example, rain of 0
        /// and 1 at t = 0.25 gives rain 0.25.
        /// </summary>
        public static WeatherPresentationData Lerp(WeatherPresentationData a, WeatherPresentationData b, float t)
        {
            var result = new WeatherPresentationData();
            LerpTo(a, b, t, result);
            return result;
        }

        /// <summary>
        /// desc may be a or b itself, because each statement reads only the matching field of a and
        /// b before writing that one field of desc. Wind direction is wrapped into 0 to 360: 350 to
        /// 10 at t = 0.75 gives 365 from LerpAngle, which is stored as 5.
        /// </summary>
        public static void LerpTo(WeatherPresentationData a, WeatherPresentationData b, float t, WeatherPresentationData desc)
        {
            // Every argument is checked up front, so a null throws before desc is partly written.
            if (a == null) throw new ArgumentNullException("a");
            if (b == null) throw new ArgumentNullException("b");
            if (desc == null) throw new ArgumentNullException("desc");

            // Mathf.Lerp clamps t to the range 0 to 1, so t = 1.5 yields b's value and t = -1
            // yields a's value for these fields.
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
            // Direction is blended along the short arc, so 350 to 10 at t = 0.5 gives 0 rather
            // than 180.
            desc._windDirection = Mathf.Repeat(Mathf.LerpAngle(a._windDirection, b._windDirection, t), 360);
            // Color.Lerp blends all four channels, alpha included, with t clamped the same way.
            desc._fogColor = Color.Lerp(a._fogColor, b._fogColor, t);
            desc._fog = Mathf.Lerp(a._fog, b._fog, t);
        }
    }
}
