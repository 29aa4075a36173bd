/*
 * Represents an asset stored in a downloaded bundle. A synchronous load cannot fetch it, so it
 * logs and returns null.
 */
using System;
using UnityEngine;
using UniRx;

public class DownloadAsset : AssetRef
{
	public DownloadAsset (string assetName, AssetBundleRef assetBundleRef) : base(assetName)
	{
		AssetBundleRef = assetBundleRef;
	}

	public AssetBundleRef AssetBundleRef { get; private set; }

	protected override T LoadCore <T>()
	{
		Debug.LogError(string.Format("AssetBundle not fetched: {0} ({1})", AssetBundleRef.Name, AssetName));
		return null;
	}

	protected override IObservable<T> LoadAsyncCore <T>()
	{
		// Relies on the fetch loading the bundle, which fills Objects through the asset map before
		// GetAsset runs.
		return SingletonMonoBehaviour<ResourceService>.Instance
			.FetchNow (AssetBundleRef.Name)
			.Do(_ => UnityEngine.Debug.Log("FetchDone!!!"))
			.Select (_ => GetAsset<T> ());
	}
}
