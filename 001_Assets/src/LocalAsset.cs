/*
 * Loads an asset from Resources by name. Both paths store every object under that path, then pick
 * the requested type.
 */
using System;
using UnityEngine;
using UniRx;

public class LocalAsset : AssetRef
{
	public LocalAsset(string assetName) : base(assetName)
	{
	}

	protected override T LoadCore<T>()
	{
		SetLoadedAssets(Resources.LoadAll(AssetName));
		return GetAsset<T>();
	}

	protected override IObservable<T> LoadAsyncCore<T>()
	{
		return Resources.LoadAsync(AssetName).AsAsyncOperationObservable().Select(request =>
		{
			SetLoadedAssets(Resources.LoadAll(AssetName));
			return GetAsset<T>();
		});
	}
}
