/*
 * Checks the presentation data types on their own. Clone makes an independent copy, Lerp blends
 * each field linearly, and time data blends either as whole instants or field by field, depending
 * on TimeLerpType.
 */
using System;
using UnityEngine;
using Xunit;

namespace WeatherModule.Tests
{
    public class PresentationDataTests
    {
        [Fact]
        public void WeatherPresentationData_ClonesAndBlendsEachField()
        {
            var a = new WeatherPresentationData { skyBrightness = 0.2f, overcast = 0.4f, fogColor = new Color(0, 0, 0, 1) };
            var b = new WeatherPresentationData { skyBrightness = 1f, overcast = 0.8f, fogColor = new Color(1, 1, 1, 1) };

            var clone = a.Clone();
            a.overcast = 0.6f;
            Assert.Equal((0.2f, 0.4f), (clone.skyBrightness, clone.overcast));

            // At 0.25, brightness from 0.2 to 1 gives 0.2 + 0.8 × 0.25 = 0.4, and overcast from
            // 0.4 to 0.8 gives 0.5.
            var blend = WeatherPresentationData.Lerp(clone, b, 0.25f);
            Assert.Equal(0.4f, blend.skyBrightness, 5);
            Assert.Equal(0.5f, blend.overcast, 5);
            Assert.Equal(0.25f, blend.fogColor.r, 5);

            // LerpTo writes into its last argument, here the start itself, and a factor of 1.5
            // stops at b rather than going past it.
            WeatherPresentationData.LerpTo(clone, b, 1.5f, clone);
            Assert.Equal((1f, 0.8f), (clone.skyBrightness, clone.overcast));
        }

        [Fact]
        public void TenkokuPresentationData_NormalBlendsInstants_PreSpanBlendsFields()
        {
            var a = new TenkokuPresentationData { year = 2023, month = 12, day = 31, hour = 23, overcast = 0.2f };
            var b = new TenkokuPresentationData { year = 2024, month = 1, day = 1, hour = 1, overcast = 0.6f };

            // Without a type the instants are blended, so halfway gives midnight on 1 January
            // 2024, and overcast blends to 0.4.
            var normal = TenkokuPresentationData.Lerp(a.Clone(), b, 0.5f);
            Assert.Equal((2024, 1, 1, 0, 0), (normal.year, normal.month, normal.day, normal.hour, normal.minute));
            Assert.Equal(0.4f, normal.overcast, 5);

            var preSpan = TenkokuPresentationData.Lerp(a, b, 0.5f, TimeLerpType.PreSpan);
            // PreSpan halves each field and truncates: month (12 + 1) / 2 = 6, day (31 + 1) / 2 =
            // 16, and hour 12.
            Assert.Equal((2023, 6, 16, 12), (preSpan.year, preSpan.month, preSpan.day, preSpan.hour));

            // Blending from a default-constructed start throws rather than producing a date.
            Assert.Throws<ArgumentOutOfRangeException>(() => TenkokuPresentationData.Lerp(new TenkokuPresentationData(), b, 0.5f));
        }
    }
}
