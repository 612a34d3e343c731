// Stand-in for the resource download service (VLResFactory): a small working replacement that
// serves each resource from a local download cache folder instead of downloading it from a server.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace VLResFactory
{
    public class AssetFileResult
    {
        /// <summary>
        /// The local file; empty when the resource or its download name is missing.
        /// </summary>
        public string LocalPath { get; internal set; }

        public string Error { get; internal set; }
    }

    public class ResFactory
    {
        public static ResFactory Instance { get; } = new ResFactory();

        /// <summary>
        /// The download cache: a resource is the folder CacheFolder/resId/, holding its file for
        /// each download name in a subfolder of that name, and directly for the name "".
        /// </summary>
        public string CacheFolder { get; set; } = Application.streamingAssetsPath + "/cache/file/";

        /// <summary>
        /// Answers at once with the cached file. There is no server, so progress is never reported
        /// and forceUpdate has nothing newer to fetch.
        /// </summary>
        public void GetAssetFile(string resId, Action<AssetFileResult> callback, Action<float> progress = null, bool forceUpdate = false, string downloadName = "")
        {
            string folder = Path.Combine(CacheFolder, resId, downloadName);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
            if (file == null)
                callback(new AssetFileResult { LocalPath = "", Error = string.Format("resource {0} has no file '{1}' in {2}", resId, downloadName, CacheFolder) });
            else
                callback(new AssetFileResult { LocalPath = file });
        }
    }
}
