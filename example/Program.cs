// The example host: does the host application's part and no more. It points the resource service
// at a folder (by default the samples in StreamingAssets/cache/file), takes WeatherFactory as the
// module host does, loads each id, and at the end leaves the weather by destroying the last wrapper.
//
//   dotnet run --project example -- [--res FOLDER] ID...
using System;
using System.Collections.Generic;
using UnityEngine;
using VLResFactory;
using WeatherModule;

var ids = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--res" && i + 1 < args.Length)
        ResFactory.Instance.CacheFolder = args[++i];
    else
        ids.Add(args[i]);
}
if (ids.Count == 0)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- [--res FOLDER] ID...");
    return 2;
}

var factory = WeatherFactory.Instance;
factory.Initialize(null);

GameObject lastWrapper = null;
TenkokuPresentationControler controller = null;
foreach (var id in ids)
{
    factory.Load(id, (success, wrapper) =>
    {
        Console.WriteLine($"{id}: {(success ? "loaded" : "failed")}");
        if (!success)
            return;
        lastWrapper = wrapper;
        Console.WriteLine($"  wrapper {wrapper.name}, build param {factory.GetBuildParam(wrapper)}");
        var skyController = factory.GetControler(wrapper);
        if (skyController == null)
            return;
        controller = skyController;
        Console.WriteLine($"  date {controller.year}-{controller.month:00}-{controller.day:00} {controller.hour:00}:{controller.minute:00}, timeMultiply {controller.timeMultiply}, latitude {controller.latitude}");
        var weather = controller.GetWeatherData();
        foreach (var property in typeof(WeatherPresentationData).GetProperties())
            Console.WriteLine($"  {property.Name} {property.GetValue(weather)}");
    }, null);
}

if (lastWrapper != null)
{
    UnityEngine.Object.Destroy(lastWrapper);
    Console.WriteLine($"destroyed {lastWrapper.name}; controller valid: {controller?.isValid.ToString() ?? "no dynamic sky"}");
}
return 0;
