/*
 * Loads assets from Unity Resources and caches one LocalAsset per name in assetMap, so repeated
 * requests for a name return the same object. Load and LoadAsync return the cached reference at
 * once when it IsReady. Otherwise they run Resources.LoadAll on its AssetName and store the
 * results with SetLoadedAssets.
 */
using System;
using UniRx;
using UnityEngine;

public abstract class AssetLoader<T> where T : AssetRef
{
	protected System.Collections.Generic.Dictionary<string, T> assetMap = new System.Collections.Generic.Dictionary<string, T>();

	public System.Collections.Generic.Dictionary<string, T> AssetMap => assetMap;

	public abstract AssetRef Load(string key);

	public abstract IObservable<AssetRef> LoadAsync(string key);
}
public class LocalAssetLoader : AssetLoader<LocalAsset>
{
	public override AssetRef Load(string name)
	{
		AssetRef assetRef = GetAssetRef(name);
		if (assetRef.IsReady)
		{
			return assetRef;
		}
		return LoadAssets(assetRef);
	}

	public override IObservable<AssetRef> LoadAsync(string name)
	{
		AssetRef asset = GetAssetRef(name);
		if (asset.IsReady)
		{
			return Observable.Return(asset);
		}
		// The async path only waits for Resources.LoadAsync. The objects stored afterwards come
		// from the synchronous LoadAll in LoadAssets.
		return Resources.LoadAsync(asset.AssetName).AsAsyncOperationObservable().Select((ResourceRequest request) => LoadAssets(asset));
	}

	private AssetRef GetAssetRef(string name)
	{
		if (!assetMap.ContainsKey(name))
		{
			assetMap.Add(name, new LocalAsset(name));
		}
		return assetMap[name];
	}

	private AssetRef LoadAssets(AssetRef asset)
	{
		UnityEngine.Object[] objs = Resources.LoadAll(asset.AssetName);
		asset.SetLoadedAssets(objs);
		return asset;
	}
}
