using nd.Weather.Common;
using System;
using System.IO;
using UnityEngine;
using VLResFactory;
using Xunit;

// The module keeps static singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeatherModule.Tests
{
    /// <summary>
    /// Writes resources into a download cache folder of the test run for the ResFactory stand-in.
    /// Every test takes new ids, because the module keeps what it loaded for the process's life.
    /// </summary>
    public abstract class WeatherTest
    {
        static readonly string CacheFolder = Path.Combine(AppContext.BaseDirectory, "test-cache");
        protected readonly WeatherFactory factory = WeatherFactory.Instance;

        static WeatherTest()
        {
            if (Directory.Exists(CacheFolder))
                Directory.Delete(CacheFolder, true);
        }

        protected WeatherTest()
        {
            ResFactory.Instance.CacheFolder = CacheFolder;
        }

        protected static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        protected static void Put(string resId, string downloadName, string content)
        {
            string folder = Path.Combine(CacheFolder, resId, downloadName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "file"), content);
        }

        /// <summary>
        /// Writes a dynamic sky config over a new template; settings are the config's JSON members.
        /// </summary>
        protected static string DynamicSky(string settings = "\"weather_RainAmt\": 0.7")
        {
            string template = NewId(), id = NewId();
            Put(template, "CONFIG_FILE", "{}");
            Put(template, "SOURCE_FILE", "{}");
            Put(id, "CONFIG_FILE", "{ \"resourceGUID\": \"" + template + "\", " + settings + " }");
            return id;
        }

        /// <summary>
        /// Loads id and gives the wrapper, or null when loadFinished reports a failure.
        /// </summary>
        protected GameObject Load(string id, IgnoreLightType? ignore = null)
        {
            bool called = false;
            GameObject result = null;
            Action<bool, GameObject> finished = (success, wrapper) =>
            {
                called = true;
                Assert.Equal(success, wrapper != null);
                result = wrapper;
            };
            if (ignore.HasValue)
                factory.Load(id, finished, null, ignore.Value);
            else
                factory.Load(id, finished, null);
            Assert.True(called);
            return result;
        }

        protected TenkokuPresentationControler LoadController()
        {
            return factory.GetControler(Load(DynamicSky()));
        }
    }
}
