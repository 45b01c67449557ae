// Stand-in for Unity's AssetBundle, AssetBundleCreateRequest and AssetBundleRequest. A bundle is a
// file under Application.streamingAssetsPath (its content is not read); its assets are the objects
// the host registered for that file with AssetBundle.Register. Requests are done at once, so a
// coroutine yielding one resumes on the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();

        Object[] assets;

        /// <summary>
        /// Host: the assets of the bundle file at fileName, relative to Application.streamingAssetsPath
        /// (the file itself must exist there too, as a built bundle would).
        /// </summary>
        public static void Register(string fileName, params Object[] assets)
        {
            registered[Normalize(fileName)] = assets;
        }

        internal static void Reset()
        {
            registered.Clear();
        }

        static string Normalize(string fileName)
        {
            return fileName.Replace('\\', '/');
        }

        /// <summary>A missing file gives a request whose assetBundle is null, as in Unity.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundle bundle = null;
            if (File.Exists(path))
            {
                string fileName = Normalize(Path.GetRelativePath(Application.streamingAssetsPath, path));
                Object[] assets;
                bundle = new AssetBundle();
                bundle.name = fileName;
                bundle.assets = registered.TryGetValue(fileName, out assets) ? assets : new Object[0];
            }
            else
            {
                Debug.LogError("Unable to open archive file: " + path);
            }
            AssetBundleCreateRequest request = new AssetBundleCreateRequest(bundle);
            request.isDone = true;
            return request;
        }

        /// <summary>The bundle's assets that are of the given type (or derive from it).</summary>
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            List<Object> found = new List<Object>();
            if (assets != null)
            {
                foreach (Object asset in assets)
                {
                    if (type.IsInstanceOfType(asset))
                    {
                        found.Add(asset);
                    }
                }
            }
            else
            {
                Debug.LogError("AssetBundle " + name + " has been unloaded");
            }
            AssetBundleRequest request = new AssetBundleRequest(found.ToArray());
            request.isDone = true;
            return request;
        }

        /// <summary>
        /// Frees the bundle at once: it compares equal to null and loads nothing more. The assets are
        /// the host's objects standing in for the file's content, so they stay alive even with
        /// unloadAllLoadedObjects (Unity would destroy them and load fresh ones next time).
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets = null;
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; private set; }

        internal AssetBundleRequest(Object[] assets)
        {
            allAssets = assets;
        }
    }
}
