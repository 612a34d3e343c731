/*
 * Checks the controller returned for a loaded dynamic sky. Its time and weather setters clamp
 * values and scale them into the sky module, presentation data round-trips through it, and weather
 * and time tweens advance each simulated frame, end on their target and then call their completion
 * callback. Every test builds a new sky through the base helpers. Tweens are driven with
 * Time.RunFrame, which takes the seconds each frame lasts.
 */
using System;
using Tenkoku.Core;
using UnityEngine;
using Xunit;

namespace WeatherModule.Tests
{
    public class ControllerTests : WeatherTest
    {
        [Fact]
        public void Time_IsClamped_DayToTheMonthLength_AndTimeMultiplyZeroFreezes()
        {
            var wrapper = Load(DynamicSky());
            var controller = factory.GetControler(wrapper);

            // Out-of-range values are clamped rather than rejected: year 30000 reads back as
            // 20000, month 13 as 12, hour 24 as 23 and minute -1 as 0.
            controller.year = 30000;
            controller.month = 13;
            controller.hour = 24;
            controller.minute = -1;
            Assert.Equal((20000, 12, 23, 0), (controller.year, controller.month, controller.hour, controller.minute));

            // The day is clamped to the length of the current month and year. 31 in February 2024
            // becomes 29, in February 2023 it becomes 28, and 0 rises to 1.
            controller.year = 2024;
            controller.month = 2;
            controller.day = 31;
            Assert.Equal(29, controller.day);
            controller.year = 2023;
            controller.day = 31;
            Assert.Equal(28, controller.day);
            controller.day = 0;
            Assert.Equal(1, controller.day);

            // 5000 is capped at 2000. Setting 0 keeps 0 and turns off the module's autoTime, which
            // freezes the clock.
            controller.timeMultiply = 5000;
            Assert.Equal(2000, controller.timeMultiply);
            controller.timeMultiply = 0;
            Assert.Equal(0, controller.timeMultiply);
            Assert.False(wrapper.GetComponentInChildren<TenkokuModule>().autoTime);
            // Year 20001 and month 0 throw, while year -20000 is still accepted and April has 30
            // days.
            Assert.Throws<ArgumentOutOfRangeException>(() => controller.GetMonthLength(20001, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => controller.GetMonthLength(2000, 0));
            Assert.Equal(30, controller.GetMonthLength(-20000, 4));
        }

        [Fact]
        public void WeatherValues_AreClampedScaled_AndSetTheirSideValues()
        {
            var wrapper = Load(DynamicSky());
            var controller = factory.GetControler(wrapper);
            var module = wrapper.GetComponentInChildren<TenkokuModule>();

            // Controller values are scaled into module units, so a sky brightness of 0.5 becomes
            // 2.5 on the module.
            controller.skyBrightness = 0.5f;
            Assert.Equal(2.5f, module.skyBrightness);
            // Density 2 is first clamped to 1 on the controller, and that 1 becomes 4 as the
            // module's atmosphere density.
            controller.skyDensity = 2;
            Assert.Equal((4f, 1f), (module.atmosphereDensity, controller.skyDensity));
            controller.latitude = -100;
            controller.windDirection = 400;
            controller.rain = -1;
            Assert.Equal((-90f, 360f, 0f), (controller.latitude, controller.windDirection, controller.rain));

            // One controller value can also write side values on the module. Overcast 0.5 sets
            // volumeAmbDay to 0.2, lightning 0.3 sets a range of 120, and wind strength 0.4
            // becomes the cloud speed.
            controller.overcast = 0.5f;
            Assert.Equal(0.2f, module.volumeAmbDay, 5);
            controller.lightning = 0.3f;
            Assert.Equal(120f, module.weather_lightningRange);
            controller.windStrength = 0.4f;
            Assert.Equal(0.4f, module.weather_cloudSpeed);
            // Full fog zeroes the atmosphere fog and sets distance 100, obscurance 1 and fog
            // amount 1.
            controller.fog = 1;
            Assert.Equal((0f, 100f, 1f, 1f), (module.fogAtmosphere, module.fogDistance, module.fogObscurance, module.weather_FogAmt));

            controller.SunHalo = true;
            controller.NightFillOff = true;
            controller.cloudEffect = true;
            Assert.True(module.sun_RayBool && module.nightFill && module.cloudEffect);
        }

        [Fact]
        public void States_RoundTripThroughTheSky()
        {
            var controller = LoadController();

            // Values written with UpdateWeatherData come back unchanged from GetWeatherData. The
            // colour is compared per channel.
            controller.UpdateWeatherData(new WeatherPresentationData { skyBrightness = 0.4f, snow = 0.3f, fogColor = new Color(0.2f, 0.4f, 0.6f, 1), fog = 0.5f });
            var weather = controller.GetWeatherData();
            Assert.Equal((0.4f, 0.3f, 0.5f), (weather.skyBrightness, weather.snow, weather.fog));
            Assert.Equal(0.6f, weather.fogColor.b, 3);

            controller.UpdateData(new TenkokuPresentationData { year = 2023, month = 12, day = 31, hour = 23, minute = 59, timeMultiply = 2, rain = 0.6f });
            var state = controller.GetData();
            Assert.Equal((2023, 12, 31, 23, 59), (state.year, state.month, state.day, state.hour, state.minute));
            Assert.Equal((2f, 0.6f), (state.timeMultiply, state.rain));
        }

        [Fact]
        public void TweenUpdateWeatherData_StepsEachFrame_AndSnapsToBAtTheEnd()
        {
            var controller = LoadController();
            bool done = false;

            // The tween applies its start values at once, so rain reads 0 before any frame has
            // run.
            controller.TweenUpdateWeatherData(new WeatherPresentationData(), new WeatherPresentationData { rain = 1, fog = 0.5f }, 1, () => done = true);
            Assert.Equal(0f, controller.rain);
            // A quarter of the one-second duration puts rain a quarter of the way from 0 to 1.
            Time.RunFrame(0.25f);
            Assert.Equal(0.25f, controller.rain, 5);
            Assert.False(done);
            // Reaching the duration snaps every field to b, and only then does the callback run.
            Time.RunFrame(0.75f);
            Assert.Equal((1f, 0.5f), (controller.rain, controller.fog));
            Assert.True(done);

            controller.TweenUpdateWeatherData(new WeatherPresentationData(), new WeatherPresentationData { rain = 1 }, 1);
            // A zero-duration tween replaces the running one and applies b at once, so the earlier
            // tween toward 1 never moves rain again.
            controller.TweenUpdateWeatherData(new WeatherPresentationData(), new WeatherPresentationData { rain = 0.5f }, 0);
            Time.RunFrame(1);
            Assert.Equal(0.5f, controller.rain);
        }

        [Fact]
        public void TweenUpdateData_BlendsTimeByItsType_ANewTweenBreaksIt_AndNoTimeAppliesBAtOnce()
        {
            var controller = LoadController();
            var a = new TenkokuPresentationData { year = 2023, month = 12, day = 31, hour = 23 };
            var b = new TenkokuPresentationData { year = 2024, month = 1, day = 1, hour = 1 };
            bool done = false;

            // Normal blends the two instants, so halfway between 23:00 on 31 December 2023 and
            // 01:00 on 1 January 2024 is midnight of the new year.
            controller.TweenUpdateData(a, b, 1, TimeLerpType.Normal, () => done = true);
            Time.RunFrame(0.5f);
            Assert.Equal((2024, 1, 1, 0), (controller.year, controller.month, controller.day, controller.hour));
            Time.RunFrame(0.5f);
            Assert.Equal((2024, 1), (controller.year, controller.hour));
            Assert.True(done);

            done = false;
            // PreSpan blends each field on its own and truncates. Halfway, the hour is (23 + 1) /
            // 2 = 12 and the year stays 2023.
            controller.TweenUpdateData(a, b, 1, TimeLerpType.PreSpan, () => done = true);
            Time.RunFrame(0.5f);
            Assert.Equal((2023, 12), (controller.year, controller.hour));
            // Starting a weather tween ends the running time tween. Its callback never runs and
            // the hour stays at 12, while snow still reaches 1.
            controller.TweenUpdateWeatherData(new WeatherPresentationData(), new WeatherPresentationData { snow = 1 }, 1);
            Time.RunFrame(1);
            Assert.False(done);
            Assert.Equal((12, 1f), (controller.hour, controller.snow));

            controller.TweenUpdateData(b, a, 1);
            // A zero-duration time tween replaces the one just started, applies b and runs its
            // callback before returning, so later frames leave the hour at 1.
            controller.TweenUpdateData(a, b, 0, TimeLerpType.PreSpan, () => done = true);
            Assert.True(done);
            Time.RunFrame(1);
            Assert.Equal(1, controller.hour);
        }
    }
}
