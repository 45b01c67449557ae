/*
 * Keeps a registry of AssetBundle entries under ids that callers choose. Each entry points to a
 * file in the streaming assets folder, named from an asset name and an optional variant. A caller
 * first registers an entry with CreateBundle or ReplaceBundle. LoadBundle or LoadObjects then open
 * the file with coroutines on the lazily created singleton and settle a promise. LoadObjects keeps
 * the loaded objects in the entry by object name, so Get<T> can still return them after the bundle
 * is unloaded. A task counter makes these object loads run one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RSG;
using UnityEngine;

namespace CyveTix.Game.Asset
{
	// AssetBundleManager manages AssetBundles
	public class AssetBundleManager : MonoBehaviour
	{	
		/// <summary>
		/// Lock object taken for every read and write of tasks.
		/// </summary>
		private object taskLock = new object ();

		/// <summary>
		/// One registry entry. It holds the file path (joined to the streaming assets folder when
		/// loading), the open AssetBundle once loaded and the objects read from it, keyed by object
		/// name. assetBundle is null until a load succeeds and again after UnloadBundle.
		/// </summary>
		public class AssetBundleRef {		
			public string id;
			public AssetBundle assetBundle;
			public string assetUrl;
			public string assetName, variantName;

			public Dictionary<string,UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object> ();

			public AssetBundleRef(string id, string assetUrl){
				this.id = id;
				this.assetUrl = assetUrl;		
			}

			/// <summary>
			/// With the same path this does nothing, so the cached objects and an open bundle
			/// survive. A different path first clears the cache and unloads the old bundle along
			/// with its objects.
			/// </summary>
			public void Replace(string assetUrl)
			{
				if (!string.Equals(this.assetUrl,assetUrl))
				{
					Release();
					this.assetUrl = assetUrl;
				}
			}

			/// <summary>
			/// Clears the object cache, then unloads with releaseAllObjects true, which also
			/// destroys every object that was loaded from the bundle.
			/// </summary>
			public void Release()
			{
				RemoveObjects();
				UnloadBundle(true);
			}

			public int Count
			{
				get{ return assets.Count; }
			}
			

			/// <summary>
			/// false frees only the bundle's file data and keeps loaded objects usable; true
			/// destroys them as well. Nulling the field makes a second call do nothing.
			/// </summary>
			public void UnloadBundle(bool releaseAllObjects)
			{
				if (assetBundle != null)
				{
					assetBundle.Unload(releaseAllObjects);
					assetBundle = null;	
				}			
			}
			
			public void RemoveObjects()
			{
				assets.Clear();
			}

			public void RemoveObject(string key)
			{
				assets.Remove(key);
			}

			/// <summary>
			/// Adds or overwrites, so two objects with the same name keep only the last one added.
			/// </summary>
			public void AddObject(string key,UnityEngine.Object obj)
			{
				if (assets.ContainsKey(key))
				{
					assets[key] = obj;
				}else
				{
					assets.Add(key,obj);
				}
			}	
			
			public UnityEngine.Object Get(string name)
			{
				if(!assets.ContainsKey(name))
				{
					return null;
				}
				return assets[name];
			}

			/// <summary>
			/// Returns the entry's own dictionary rather than a copy, so changes made through it
			/// alter the entry.
			/// </summary>
			public IDictionary<string,UnityEngine.Object> GetAssets()
			{
				return this.assets;
			}
		}
		

		// Dictionary of all AssetBundles.
		private Dictionary<string, AssetBundleRef> assetBundles = new Dictionary<string, AssetBundleRef>();
		
		private static AssetBundleManager instance = null;
		
		// Create AssetBundleManager dynamically if not already exist.
		public static AssetBundleManager Instance
		{
			// The first access creates a GameObject carrying the component. DontDestroyOnLoad
			// keeps that object and its running load coroutines across scene changes.
			get
			{
				if (instance == null) {
					GameObject go = new GameObject ("AssetBundleManager");
					instance = go.AddComponent<AssetBundleManager> ();
					DontDestroyOnLoad (go);
				}
				return instance;
			}
		}

		private int tasks = 0;
		/// <summary>
		/// Seconds between checks while another LoadObjects call still holds the task counter. The
		/// field is static, so every manager shares it.
		/// </summary>
		public static float TaskWaitTime = 0.2f;

		private void IncTask()
		{
			lock (taskLock)
			{
				tasks++;
			}
		}

		private void DecTask()
		{
			lock (taskLock)
			{
				tasks--;
			}
		}
		
		private bool HasTask()
		{
			lock (taskLock)
			{
				return tasks>0;
			}
		}

		#region BundleLoaded Event

		public static event BundleLoaded Loaded;

		/// <summary>
		/// Fires only for an entry whose bundle is open. Listeners receive the asset and variant
		/// names, not the id.
		/// </summary>
		private static void RaiseLoaded(AssetBundleRef bundleRef)
		{
			if (Loaded != null && bundleRef.assetBundle != null)
			{
				Loaded(bundleRef.assetName, bundleRef.variantName);
			}
		}
		#endregion
		
		/// <summary>
		/// Example: ("ui", "hd") gives "ui.hd", while ("ui", null) or ("ui", "") gives "ui".
		/// </summary>
		private string MakeBundleName(string assetName, string variantName)
		{
			return assetName + ((string.IsNullOrEmpty(variantName))?"":"." + variantName);
		}

		private bool HasBundleRef(string bundleId)
		{
			return GetBundleRef (bundleId)!=null;
		}
		
		private AssetBundleRef GetBundleRef(string bundleId)
		{
			AssetBundleRef br = null;				
			if (assetBundles.TryGetValue(bundleId, out br))
			{
				return br;
			}
			return null;			
		}
		
		/// <summary>
		/// Registers an id with the path built by MakeBundleName. An id that already exists keeps
		/// its old path and names; only its cache is cleared and its bundle unloaded.
		/// </summary>
		public void CreateBundle(string bundleId, string assetName, string variantName)
		{
			if (!this.assetBundles.ContainsKey(bundleId))
			{
				this.assetBundles.Add(bundleId,new AssetBundleRef(bundleId, MakeBundleName (assetName, variantName)) {assetName = assetName, variantName = variantName});
			}
			else
			{
				this.assetBundles[bundleId].Release();
			}
		}	
		
		/// <summary>
		/// For a known id the entry is released only when the built path differs, and its names are
		/// updated either way. An unknown id is created instead.
		/// </summary>
		public void ReplaceBundle(string bundleId, string assetName, string variantName)
		{
			if (this.assetBundles.ContainsKey(bundleId))
			{
				this.assetBundles[bundleId].Replace(MakeBundleName (assetName, variantName));
				this.assetBundles[bundleId].assetName = assetName;
				this.assetBundles[bundleId].variantName = variantName;
			}else
			{
				CreateBundle(bundleId,assetName,variantName);
			}
		}	
		
		/// <summary>
		/// Both ids must already be registered. The target's cache is emptied and then filled with
		/// the same object references as the source; the bundle itself is not shared.
		/// </summary>
		public void CopyAssets(string sourceId, string targetId)
		{
			AssetBundleRef source = GetBundleRef(sourceId);
			AssetBundleRef target = GetBundleRef(targetId);
			target.RemoveObjects();
			foreach(KeyValuePair<string,UnityEngine.Object> p in source.GetAssets())
			{
				target.AddObject(p.Key,p.Value);
			}
		}
		
		/// <summary>
		/// Releases the entry before dropping it, so the objects loaded from it are destroyed too.
		/// </summary>
		public void RemoveBundle(string bundleId)
		{
			AssetBundleRef bundle = GetBundleRef(bundleId);
			if (bundle!=null)
			{
				bundle.Release();
				assetBundles.Remove(bundleId);				
			}
		}
		
		/// <summary>
		/// True only while the bundle file is open, not merely because the id is registered.
		/// </summary>
		public bool HasBundle(string bundleId)
        {
			return GetBundle(bundleId)!=null;
		}
		
		public AssetBundle GetBundle(string bundleId)
		{
			AssetBundleRef br = null;				
			if (assetBundles.TryGetValue(bundleId, out br))
			{
				return br.assetBundle;
			}
			return null;
		}
		
		/// <summary>
		/// bundleId must be registered first. The promise rejects if the file cannot be opened. A
		/// bundle that is already open resolves at once without raising Loaded again.
		/// </summary>
		public IPromise LoadBundle(string bundleId)
		{
			return new Promise(delegate(Action resolve, Action<Exception> reject)
				{
					StartCoroutine(LoadAssetBundleCoroutine(GetBundleRef(bundleId),resolve,reject));
				});			
		}
		
		private IEnumerator LoadAssetBundleCoroutine(AssetBundleRef bundleRef, Action resolve, Action<Exception> reject)
		{			
			if (bundleRef.assetBundle==null)
			{
				AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath,bundleRef.assetUrl));
				yield return request;
				AssetBundle assetBundle = request.assetBundle;
				if (assetBundle == null)
				{
					reject(new Exception("Failed to load AssetBundle."));
				}else
				{
					bundleRef.assetBundle = assetBundle;
					RaiseLoaded(bundleRef);
					resolve();
				}
			}
			else
			{
				resolve();
			}			
		}
		
		/// <summary>
		/// Opens the bundle if needed and loads all its objects of the given type into the entry's
		/// cache. By default it then closes the bundle and keeps the objects, so Get&lt;T&gt; still
		/// works; a later call reopens the file.
		/// </summary>
		public IPromise LoadObjects(string bundleId, Type type, bool unloadBundle = true)
		{
			
			return new Promise(delegate(Action resolve, Action<Exception> reject)
				                   {
				StartCoroutine(LoadAssetsCoroutine(GetBundleRef(bundleId),type,unloadBundle,resolve,reject));
			}
			);
		}

		/// <summary>
		/// Unlike LoadAssetBundleCoroutine this never rejects; the caller checks assetBundle to
		/// detect a failure.
		/// </summary>
		private IEnumerator GetAssetBundleCoroutine(AssetBundleRef bundleRef)
		{			
			if (bundleRef.assetBundle==null)
			{
				AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath,bundleRef.assetUrl));
				yield return request;
				bundleRef.assetBundle = request.assetBundle;
				RaiseLoaded(bundleRef);
			}
		}

		private IEnumerator LoadAssetsCoroutine(AssetBundleRef bundleRef, Type type, bool unloadBundle, Action resolve, Action<Exception> reject)
		{
			// Waits while another object load holds the counter, checking every TaskWaitTime
			// seconds. The check and the increment run with no yield between them, so two loads on
			// the main thread cannot both get past the wait.
			WaitForSeconds wait = new WaitForSeconds(TaskWaitTime);
			while (HasTask())
			{
				yield return wait;
			}
			IncTask();

			yield return GetAssetBundleCoroutine(bundleRef);
			
			if (bundleRef.assetBundle!=null)
			{
				// The type filters which objects load. They are cached under their own names, so
				// among same-named objects only the last one is kept.
				AssetBundleRequest request = bundleRef.assetBundle.LoadAllAssetsAsync(type);
				yield return request;
				foreach (UnityEngine.Object item in request.allAssets)
				{
					bundleRef.AddObject(item.name,item);
				}
				if (unloadBundle)
				{
					bundleRef.UnloadBundle(false);
				}
				resolve();
			}
			else
			{	
				reject(new Exception("Failed to load objects."));
			}

			// Runs after both success and failure, so the next waiting load can go ahead.
			DecTask();
		}		
		
		/// <summary>
		/// The default false keeps objects that are already loaded and cached usable.
		/// </summary>
		public void UnloadBundle(string bundleId,bool unloadAllObjects=false)
		{
			AssetBundleRef bundleRef = GetBundleRef(bundleId);
			if ((bundleRef!=null) && (bundleRef.assetBundle!=null))
			{
				bundleRef.UnloadBundle(unloadAllObjects);
			}
		}
		
		/// <summary>
		/// Returns null when the id or the name is unknown. A cached object of another type makes
		/// the cast throw InvalidCastException.
		/// </summary>
		public T Get<T>(string bundleId, string name) where T : UnityEngine.Object
		{	
			AssetBundleRef bundleRef = GetBundleRef(bundleId);
			if (bundleRef==null)
			{
				return null;
			}
			return (T)bundleRef.Get(name);
		}

		/// <summary>
		/// Returns -1 for an unregistered id, so callers can tell it apart from an entry with no
		/// cached objects.
		/// </summary>
		public int Count(string bundleId)
		{
			AssetBundleRef bundleRef = GetBundleRef(bundleId);
			if (bundleRef == null)
			{
				return -1;
			}
			return bundleRef.Count;
		}
		
		/// <summary>
		/// Objects still held in any entry's cache stay referenced, so this does not free them.
		/// </summary>
		public void ClearCache()
		{
			Resources.UnloadUnusedAssets();
		}		
	}
}
