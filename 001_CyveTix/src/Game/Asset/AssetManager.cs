/*
 * Caches assets loaded through Resources under a caller-chosen name so that repeated lookups reuse
 * one object, and unloads them one at a time or all at once. A lazily created singleton owns the
 * dictionary, and the public static methods forward to private instance methods that share it. Get
 * with a path lets any name stand for any Resources path. Later calls with the same name return
 * the cached object, whatever path they pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.Asset
{
    /**
     * Keeps loaded assets by name and unloads them on request.
     */
    public partial class AssetManager
    {
        //  Static

        private static AssetManager instance;

        public static AssetManager Instance { get {

                // Created on first access and kept from then on.
                if (instance == null)
                {
                    instance = new AssetManager();
                }
                return instance; 
            
            }
        }
        Dictionary<string, UnityEngine.Object> assetList
            = new Dictionary<string, UnityEngine.Object>();
        private bool _HasKey( string name )
        {
            return assetList.ContainsKey(name);
        }

        private void _Remove(string name)
        {
            if (assetList.ContainsKey(name))
            {
                // Unloads the asset from memory before dropping its cache entry; names that are
                // not cached are ignored.
                Resources.UnloadAsset(assetList[name]);
                assetList.Remove(name);
            }
        }

        private void _RemoveAll()
        {
            foreach (var asset in assetList.Values)
            {
                Resources.UnloadAsset(asset);
            }
            assetList.Clear();
            // Also frees unreferenced assets beyond those the cache held.
            Resources.UnloadUnusedAssets();
        }

        private T _Get<T>(string name) where T : UnityEngine.Object
        {
            return _Get<T>(name, name);
        }

        private T _Get<T>(string name, string path) where T : UnityEngine.Object
        {
            if (!assetList.ContainsKey(name))
            {
                T asset = Resources.Load<T>(path);
                // A failed load is not cached, so the next call for that name tries Resources
                // again.
                if (asset == null)
                {
                    return null;
                }
                assetList.Add(name, asset);
            }
            // The as cast yields null when the cached object is not of the type now requested.
            return assetList[name] as T;
        }

        //  Static

        public static T Get<T>(string name) where T : UnityEngine.Object
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance._Get<T>(name);
        }

        public static T Get<T>(string name, string path) where T : UnityEngine.Object
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance._Get<T>(name, path);
        }

        public static bool HasKey( string name )
        {
            if ( Instance == null )
            {
                return false;
            }
            return Instance._HasKey( name );
        }

        public static void Remove( string name )
        {
            if ( Instance != null )
            {
                Instance._Remove( name );
            }
        }

        public static void RemoveAll()
        {
            if ( Instance != null )
            {
                Instance._RemoveAll();
            }
        }
    }
}
