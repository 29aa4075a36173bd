/*
 * Builds one asset bundle's record from an API response and tracks whether the bundle is loaded.
 * When a loaded bundle is handed to SetLoadedAssetBundle, it loads each listed asset in turn and
 * stores the objects in the ResourceService asset map. It then marks itself Ready and notifies the
 * observer. Unload returns the record to Init, but it leaves preloaded bundles alone unless
 * forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;


public class AssetBundleRef
{
	public AssetBundleRef (API.AssetInfoResponse info)
	{
		Name = info.Name;
		// The CRC comes as a base-16 string, so "ff" parses to 255.
		CRC = System.Convert.ToUInt32 (info.Crc, 16);
		Version = info.Version;
		VersionHash = Hash128.Parse (info.VersionHash);
		PreLoad = info.Preload;
		PreDownload = info.Predownload;
		Dependencies = info.Dependencies.Cast<string> ().ToList ();
		Assets = info.Assets.Cast<string> ().ToList ();
		CurrentState = State.Init;
		// The URL is built from Name, VersionHash and CRC, so it must be generated after those
		// three are set.
		URL = AssetBundleUtil.GenerateAssetBundleURL(Name, VersionHash, CRC);
		ReferenceCount = 0;
	}

	public AssetBundle assetBundle { get; private set; }
	public string Name { get; private set; }
	public uint CRC { get; private set; }
	public int Version { get; private set; }
	public Hash128 VersionHash { get; private set; }
	public bool PreLoad { get; private set; }
	public bool PreDownload { get; private set; }
	public int ReferenceCount { get; set; }
	public List<string> Dependencies { get; private set; }
	public List<string> Assets { get; private set; }
	public State CurrentState { get; private set; }
	public string URL { get; private set; }
	public int LoadLevel { get; private set; }

	public bool IsReady
	{
		get { return CurrentState == State.Ready; }
	}

	public enum State
	{
		Init,
		Ready,
		Error,
	}

	public void Unload(bool forced = false)
	{
		// Preloaded bundles stay in memory for the whole run; only a forced unload releases them.
		if (!forced && PreLoad)
		{
			return;
		}

		if (assetBundle != null)
		{
			// Passing true also destroys every object already loaded from the bundle.
			assetBundle.Unload(true);
			assetBundle = null;
		}
		LoadLevel = 0;
		CurrentState = State.Init;
	}

	/// <summary>
	/// This is meant to run as a coroutine. It emits exactly one OnNext then OnCompleted once every
	/// asset is registered, and never calls OnError.
	/// </summary>
	public System.Collections.IEnumerator SetLoadedAssetBundle(IObserver<AssetBundleRef> observer, AssetBundle assetBundle, int level)
	{
		// 配置されたアセットを登録
		foreach (var assetPath in Assets)
		{
			var assetsRequest = assetBundle.LoadAssetWithSubAssetsAsync(AssetBundleUtil.ConvertAssetBundleRootPath(assetPath));
			while (!assetsRequest.isDone)
			{
				// Yields once per frame until the async load finishes.
				yield return 0;
			}
			var assets = assetsRequest.allAssets;
			SetLoadedAssets(assetPath, assets);
		}

		if (ReferenceCount <= 0)
		{
			// With no references, the bundle's data is released but the loaded objects stay alive,
			// and the reference is still stored below.
			assetBundle.Unload(false);
		}
		this.assetBundle = assetBundle;
		CurrentState = State.Ready;
		LoadLevel = level;

		observer.OnNext(this);
		observer.OnCompleted();
	}

	private void SetLoadedAssets(string assetPath, UnityEngine.Object[] assets)
	{
		var assetKey = AssetBundleUtil.AssetPathWithExtensionToKey(assetPath);
		var resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
		// マッピングされていないアセットはdla.assets.jsonに記載されていないアセットを含んだアセットバンドルがロードされた時の想定
		if (!resourceService.AssetMap.ContainsKey(assetKey))
		{
			Debug.LogError("Unknown assets: " + assetPath);
			resourceService.AssetMap.Add(assetKey, new DownloadAsset(assetPath, this));
		}
		resourceService.AssetMap[assetKey].SetLoadedAssets(assets);
	}
}
