/*
 * Implements IAssetLoader by resolving a resource id through ResFactory.Instance.GetAssetFile to a
 * local path, then passing that path to a LocalLoader for the actual load. Each of the three load
 * methods validates the id and reports progress 0 at once. On success it hands completeCb and
 * progressCb unchanged to the local loader. When the lookup gives no result or an empty LocalPath,
 * it logs an error and reports failure through completeCb, using the result's Error text, or a
 * message built from the id when there is no result. LoadAssetBundle differs only in the folder
 * argument it passes to the lookup.
 */
using nd.Weather.Common;
using System;
using UnityEngine;
using VLResFactory;

namespace WeatherModule
{
    public class NdrAssetLoader : IAssetLoader
    {
        /// <summary>
        /// Shared by all three methods, and it receives the resolved local path in place of the
        /// resource id.
        /// </summary>
        IAssetLoader _localLoader = new LocalLoader();

        public NdrAssetLoader()
        {
        }

        public void LoadText(string resId, Action<AsyncResult<string>> completeCb, Action<float> progressCb = null)
        {
            // Null and empty ids are rejected synchronously, before any progress report or lookup,
            // so callers get an exception rather than a failed completeCb.
            if (resId == null)
                throw new ArgumentNullException("resId");
            if (resId == "")
                throw new ArgumentException("resId");

            if (progressCb != null)
                progressCb(0);

            ResFactory.Instance.GetAssetFile(resId, (result) =>
            {
                // The null-conditional sends a null result into the failure branch instead of
                // throwing inside the callback.
                if (!string.IsNullOrEmpty(result?.LocalPath))
                {
                    _localLoader.LoadText(result.LocalPath, completeCb, progressCb);
                    return;
                }
                else
                {
                    Debug.LogError(resId + " load faild");
                    // completeCb is optional; when it is null, a failed lookup is only logged.
                    if (completeCb != null)
                        completeCb(AsyncResult<string>.GetFailed(result == null ? resId + " load faild" : result.Error));
                }
            }, null, false, "SOURCE_FILE");
        }

        public void LoadTexture(string resId, Action<AsyncResult<Texture2D>> completeCb, Action<float> progressCb = null)
        {
            if (resId == null)
                throw new ArgumentNullException("resId");
            if (resId == "")
                throw new ArgumentException("resId");

            if (progressCb != null)
                progressCb(0);

            ResFactory.Instance.GetAssetFile(resId, (result) =>
            {
                if (!string.IsNullOrEmpty(result?.LocalPath))
                {
                    _localLoader.LoadTexture(result.LocalPath, completeCb, progressCb);
                    return;
                }
                else
                {
                    Debug.LogError(resId + " load faild");
                    if (completeCb != null)
                        completeCb(AsyncResult<Texture2D>.GetFailed(result == null ? resId + " load faild" : result.Error));
                }
            }, null, false, "SOURCE_FILE");
        }

        public void LoadAssetBundle<T>(string resId, Action<AsyncResult<T[]>> completeCb, Action<float> progressCb = null) where T : UnityEngine.Object
        {
            if (resId == null)
                throw new ArgumentNullException("resId");
            if (resId == "")
                throw new ArgumentException("resId");

            if (progressCb != null)
                progressCb(0);

            string resourceFolder = "SOURCE_FILE";
            // For GameObject, Shader, Material, Cubemap, Flare and AudioClip the lookup uses an
            // empty folder; every other T, such as Texture2D, keeps "SOURCE_FILE".
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Shader) || typeof(T) == typeof(Material) || typeof(T) == typeof(UnityEngine.Cubemap) || typeof(T) == typeof(UnityEngine.Flare) || typeof(T) == typeof(UnityEngine.AudioClip))
            {
                resourceFolder = string.Empty;
            }

            ResFactory.Instance.GetAssetFile(resId, (result) =>
            {
                if (!string.IsNullOrEmpty(result?.LocalPath))
                {
                    _localLoader.LoadAssetBundle<T>(result.LocalPath, completeCb, progressCb);
                    return;
                }
                else
                {
                    Debug.LogError(resId + " load faild");
                    if (completeCb != null)
                        completeCb(AsyncResult<T[]>.GetFailed(result == null ? resId + " load faild" : result.Error));
                }
            }, null, false, resourceFolder);
        }
    }
}
