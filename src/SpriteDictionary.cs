/*
 * Caches sprites by any key object in a lazily created singleton registered with SingletonList,
 * and records the asset bundle names they came from. LoadSprite answers from the cache at once,
 * returning no coroutine, or starts a load that stores its result under the key before onLoad
 * runs. Clear destroys the instance, first unloading the recorded bundles if asked.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteDictionary : ISingleton 
{
	private static SpriteDictionary _Instance;
	
	private Dictionary<object, Sprite> Data;
	private List<string> assetBundleReferences; // for unloading

	private static SpriteDictionary Instance
	{
		get
		{
			if( _Instance == null )
			{
				_Instance = new SpriteDictionary();
				_Instance.Data = new Dictionary<object, Sprite>();
				_Instance.assetBundleReferences = new List<string>();
				SingletonList.Add( _Instance );
			}
			return _Instance;
		}
	}

	public static void Unload(bool clearDataReferences = true)
	{
		foreach(string bundleReference in Instance.assetBundleReferences)
			AssetBundles.AssetBundleDatabase.Instance.UnloadBundle(bundleReference, clearDataReferences);
	}

	public void Destroy()
	{
		SingletonList.Remove( _Instance );
		Data.Clear();
		_Instance = null;
	}

	public static void Clear(bool unloadAssetBundles)
	{
		if( _Instance != null )
		{
			if(unloadAssetBundles)
				Unload(true);
			_Instance.Destroy();
		}
	}
	
	public static void SetSprite(object o, Sprite s, string bundleReference)
	{
		// Overwrites any sprite already stored for o; a null o throws, since Dictionary rejects
		// null keys.
		Instance.Data[o] = s;
		if(bundleReference != null && !Instance.assetBundleReferences.Contains(bundleReference))
			Instance.assetBundleReferences.Add(bundleReference);
	}
		
	public static Sprite GetSprite(object o)
	{
		if( ! Instance.Data.ContainsKey( o ) ) return null;
		return Instance.Data[o];
	}

	public static Coroutine LoadSprite(object o, string assetBundle, string imageLink, System.Action<Sprite> onLoad, System.Action onFail)
	{
		Sprite sprite = SpriteDictionary.GetSprite(o);
		if(sprite != null)
		{
			if(onLoad != null)
				onLoad(sprite);
			return null;
		}

		System.Action<Sprite> onLoadHook =
			(Sprite s) =>
			{
				SpriteDictionary.SetSprite(o, s, assetBundle);
				if(onLoad != null)
					onLoad(s);
			};
			
		// On success the hook caches the sprite and its bundle, so a later call for o returns
		// without loading.
		return CoroutineStarter.Launch(ImageLink.LoadImage(assetBundle, imageLink, onLoadHook, onFail));
	}
}
