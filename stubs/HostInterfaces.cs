// Stand-ins for the host application's module framework (Tomato.Modularity) and its packaging
// module's interface (CustomTypeInterface): the types the host hands to its modules.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tomato.Modularity
{
    public interface IModule
    {
        void Initialize(object parameter);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }
    }
}

namespace CustomTypeInterface
{
    public interface ICustomTypeFactory
    {
        void Load(string resID, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object loadData = null);

        string GetBuildParam(GameObject obj);

        List<string> GetDependResourceIDs(GameObject go);
    }
}
