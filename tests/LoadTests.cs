/*
 * Checks how the factory turns a weather resource id into a wrapper object. A dynamic config is
 * laid over its template and applied to the sky, and a static config opens its own source as a
 * skybox. Any missing or unreadable part makes loadFinished report failure with a null wrapper.
 * Also checks which scene lights a load turns off, the packaging interface's view of a wrapper,
 * how controllers are obtained, and that destroying the newest wrapper or a destroy check ends the
 * live weather. Loads finish within the call, so results are asserted at once.
 */
using CustomTypeInterface;
using nd.Weather.Common;
using nd.Weather.StaticSkybox;
using nd.Weather.Tenkoku;
using System;
using System.Text;
using Tenkoku.Core;
using Tomato.Modularity;
using UnityEngine;
using Xunit;

namespace WeatherModule.Tests
{
    public class LoadTests : WeatherTest
    {
        [Fact]
        public void DynamicConfig_GivesAWrapperHoldingTheSkyWithTheConfigApplied()
        {
            // Config members reach the sky. skyBrightness 2.5 reads back as 0.5 through the
            // controller, the inverse of its five-fold scaling.
            string id = DynamicSky("\"weather_RainAmt\": 0.7, \"skyBrightness\": 2.5, \"currentYear\": 2024, \"currentMonth\": 2, \"currentDay\": 29");
            var sceneLight = new GameObject("lamp").AddComponent<Light>();

            var wrapper = Load(id);

            Assert.Equal("DynamicWeather_" + id, wrapper.name);
            Assert.NotNull(wrapper.GetComponentInChildren<WeatherDestoryCheck>());
            // Loading turns off lights already in the scene, while the sky's own lights stay on.
            Assert.False(sceneLight.enabled);
            var skyLights = wrapper.GetComponentsInChildren<Light>();
            Assert.NotEmpty(skyLights);
            Assert.All(skyLights, light => Assert.True(light.enabled));
            var controller = factory.GetControler(wrapper);
            Assert.Equal(0.7f, controller.rain);
            Assert.Equal(0.5f, controller.skyBrightness);
            Assert.Equal((2024, 2, 29), (controller.year, controller.month, controller.day));
        }

        [Fact]
        public void StaticConfig_OpensItsOwnResourceAsASkybox()
        {
            string id = NewId();
            Put(id, "CONFIG_FILE", "{ \"skyboxType\": \"cubemap\" }");
            Put(id, "SOURCE_FILE", "skybox image");

            var wrapper = Load(id);

            // Static loads take the StaticWeather_ prefix, and the SOURCE_FILE bytes become the
            // skybox image.
            Assert.Equal("StaticWeather_" + id, wrapper.name);
            var skybox = wrapper.GetComponentInChildren<StaticSkyboxModule>().skybox;
            Assert.Equal("skybox image", Encoding.UTF8.GetString(skybox.imageBytes));
        }

        [Fact]
        public void Load_FailsWithoutConfigOrTemplate_OrOnTextThatIsNoConfig()
        {
            // Each case here fails: no config at all, a config whose template has no config, a
            // template without a SOURCE_FILE, and config text that isn't JSON.
            Assert.Null(Load(NewId()));

            string noTemplate = NewId();
            Put(noTemplate, "CONFIG_FILE", "{ \"resourceGUID\": \"" + NewId() + "\" }");
            Assert.Null(Load(noTemplate));

            string templateWithoutSource = NewId(), config = NewId();
            Put(templateWithoutSource, "CONFIG_FILE", "{}");
            Put(config, "CONFIG_FILE", "{ \"resourceGUID\": \"" + templateWithoutSource + "\" }");
            Assert.Null(Load(config));

            string notConfig = NewId();
            Put(notConfig, "CONFIG_FILE", "not a config");
            Assert.Null(Load(notConfig));

            // A null id throws instead of reporting failure, and an empty id throws through the
            // overload that takes a light type.
            Assert.Throws<ArgumentNullException>(() => factory.Load(null, null, null));
            Assert.Throws<ArgumentException>(() => factory.Load("", null, null, IgnoreLightType.None));
        }

        [Fact]
        public void Load_KeepsIgnoredLightTypesLit_AndResumesLightsHiddenBefore()
        {
            var point = NewLight(LightType.Point);
            var directional = NewLight(LightType.Directional);

            // Only the ignored type stays lit. The second load turns the point light off again and
            // brings back the directional light that the first load hid.
            Load(DynamicSky(), IgnoreLightType.Point);
            Assert.True(point.enabled);
            Assert.False(directional.enabled);

            Load(DynamicSky(), IgnoreLightType.Directional);
            Assert.True(directional.enabled);
            Assert.False(point.enabled);
        }

        static Light NewLight(LightType type)
        {
            var light = new GameObject(type + " lamp").AddComponent<Light>();
            light.type = type;
            return light;
        }

        [Fact]
        public void PackagingInterface_GivesTheIdAWrapperWasLoadedFrom()
        {
            ICustomTypeFactory packaging = factory;
            ((IModule)factory).Initialize(null);
            string id = DynamicSky();
            GameObject wrapper = null;

            packaging.Load(id, (success, go) => wrapper = go, null);

            // Only wrappers built by the factory map back to their id, and any other object gives
            // null.
            Assert.Equal(id, packaging.GetBuildParam(wrapper));
            Assert.Null(packaging.GetBuildParam(new GameObject("other")));
            var depends = packaging.GetDependResourceIDs(wrapper);
            Assert.Empty(depends);
            // Each call gives a new empty collection rather than a shared one.
            Assert.NotSame(depends, packaging.GetDependResourceIDs(wrapper));
        }

        [Fact]
        public void Controllers_NeedALiveTenkokuModule()
        {
            // An object without a sky module gives null, but a null argument throws.
            Assert.Null(factory.GetControler(new GameObject("no sky")));
            Assert.Throws<ArgumentNullException>(() => factory.GetControler(null));
            Assert.Throws<ArgumentNullException>(() => factory.GetController(null));

            var control = new WeatherSystemControl(Load(DynamicSky()).GetComponentInChildren<TenkokuModule>());
            Assert.Equal(0.7f, factory.GetController(control).rain);

            // Once the wrapped module is destroyed, the control is rejected with
            // ArgumentException.
            UnityEngine.Object.Destroy(control.tenkokuModule);
            Assert.Throws<ArgumentException>(() => factory.GetController(control));
        }

        [Fact]
        public void DestroyingTheNewestWrapper_LeavesTheWeather()
        {
            var older = Load(DynamicSky());
            var newer = Load(DynamicSky());
            var controller = factory.GetControler(newer);

            // Only the newest wrapper holds the live weather. Destroying an older one keeps the
            // builder and the controller valid. Destroying the newest clears the builder, and
            // after that every controller read throws.
            UnityEngine.Object.Destroy(older);
            Assert.NotNull(WeatherManager.instance.currentBuilder);
            Assert.True(controller.isValid);

            UnityEngine.Object.Destroy(newer);
            Assert.Null(WeatherManager.instance.currentBuilder);
            Assert.False(controller.isValid);
            Assert.Throws<InvalidOperationException>(() => controller.rain);
        }

        [Fact]
        public void ObsoleteStaticSkyboxDestoryCheck_LeavesTheWeatherToo()
        {
            var wrapper = Load(DynamicSky());
            var controller = factory.GetControler(wrapper);

            // Destroying a StaticSkyboxDestoryCheck ends the weather even over a dynamic sky, and
            // the wrapper object itself survives.
            UnityEngine.Object.Destroy(new GameObject("check").AddComponent<StaticSkyboxDestoryCheck>().gameObject);

            Assert.False(controller.isValid);
            Assert.True(wrapper != null);
        }
    }
}
