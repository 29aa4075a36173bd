using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// アセットの取得 (アセットバンドルのダウンロード・キャッシュ) と読み込み
/// アセットバンドルに無いアセットは Resources から読む
/// </summary>
public class ResourceService : SingletonMonoBehaviour<ResourceService>
{
	private static readonly string OPENING_MOVIE      = "opening.mp4";
	private static readonly string INTRODUCTION_MOVIE = "introduction.mp4";

	/// <summary>
	/// ダウンロードの予約
	/// </summary>
	private class FetchTask
	{
		public string Key;
		public int Priority;
		public AssetBundleRef Bundle;
		public string MovieFileName;
		public bool CacheOnly;
		public string MasterPath;
		public readonly AsyncSubject<UniRx.Unit> Completed = new AsyncSubject<UniRx.Unit>();
	}

	/// <summary>
	/// ムービーのキャッシュ
	/// </summary>
	public static class MovieDownloadTask
	{
		public static string GetCachePath(string fileName)
		{
			return Path.Combine(CacheRoot, "Movies", fileName);
		}

		public static bool ExistsCache(string fileName)
		{
			return File.Exists(GetCachePath(fileName));
		}

		public static string GetURL(string fileName)
		{
			return string.Format("{0}://{1}/movies/{2}/{3}",
				Setting.Instance.ApiProtocol, Setting.Instance.AssetBundleHost, AssetBundleUtil.PlatformName, fileName);
		}
	}

	/// <summary>
	/// キャッシュの置き場所
	/// </summary>
	public static string CacheRoot
	{
		get { return Path.Combine(Application.persistentDataPath, "Cache"); }
	}

	private readonly Dictionary<string, AssetRef> assetMap = new Dictionary<string, AssetRef>();
	private readonly Dictionary<string, AssetBundleRef> bundleMap = new Dictionary<string, AssetBundleRef>();
	private readonly Dictionary<string, AsyncSubject<UniRx.Unit>> loadingBundles = new Dictionary<string, AsyncSubject<UniRx.Unit>>();
	private readonly List<FetchTask> willFetchTasks = new List<FetchTask>();
	private readonly List<int> loadLevels = new List<int>();
	private readonly Dictionary<string, Dictionary<string, string>> masterTables = new Dictionary<string, Dictionary<string, string>>();
	private List<string> masterAssetPaths = new List<string>();
	private bool isInfoPrepared;
	private int fetchingCount;

	/// <summary>
	/// アセットのキー → アセット (アセットバンドルに入っているもの)
	/// </summary>
	public Dictionary<string, AssetRef> AssetMap
	{
		get { return assetMap; }
	}

	/// <summary>
	/// アセットバンドルの情報を受け取り、事前ダウンロードするものがキャッシュにそろっている
	/// </summary>
	public bool IsPrepared
	{
		get { return isInfoPrepared && bundleMap.Values.Where(bundle => bundle.PreDownload).All(IsCached); }
	}

	/// <summary>
	/// 取得を待っている数と取得中の数
	/// </summary>
	public int DownloadCount
	{
		get { return willFetchTasks.Count + fetchingCount; }
	}

	private int CurrentLoadLevel
	{
		get { return loadLevels.Count > 0 ? loadLevels[loadLevels.Count - 1] : (int)ResourceLoadLevel.Preload; }
	}

	#region 準備
	private void Awake()
	{
		API.Response.onWillFetchMaster = WillFetchMaster;
		API.Response.onLoadFromMaster = LoadFromMaster;
	}

	public void PrepareMasterAssetPaths(API.AssetInfosResponse response)
	{
		masterAssetPaths = response.FetchMasterList == null
			? new List<string>()
			: response.FetchMasterList.Select(path => path.ToString()).ToList();
	}

	/// <summary>
	/// アセットバンドルの一覧を受け取る
	/// </summary>
	public void Prepare(API.AssetInfosResponse response)
	{
		if (response.Clear) {
			CleanCache();
		}

		foreach (var key in assetMap.Where(pair => pair.Value is DownloadAsset).Select(pair => pair.Key).ToList()) {
			assetMap.Remove(key);
		}
		bundleMap.Clear();

		foreach (var info in response.Infos) {
			var bundle = new AssetBundleRef(info);
			bundleMap[AssetBundleUtil.AssetPathToKey(bundle.Name)] = bundle;
			foreach (var assetPath in bundle.Assets) {
				assetMap[AssetBundleUtil.AssetPathWithExtensionToKey(assetPath)] = new DownloadAsset(assetPath, bundle);
			}
		}
		isInfoPrepared = true;
	}

	/// <summary>
	/// 常に読み込んでおくアセットバンドルを取得する
	/// </summary>
	public Promise PreFetch()
	{
		foreach (var bundle in bundleMap.Values.Where(bundle => bundle.PreLoad)) {
			WillFetch(bundle.Name, 0, false);
		}
		return Fetch(LoadingManager.Param.None);
	}

	/// <summary>
	/// 事前ダウンロードするアセットバンドルをキャッシュに入れる
	/// アセットバンドルの一覧が無ければ先に問い合わせる
	/// </summary>
	public Promise DownloadAssetBundles(API.Requester requester)
	{
		var deferred = new Deferred();
		Action download = () => {
			foreach (var bundle in bundleMap.Values.Where(bundle => bundle.PreDownload && !IsCached(bundle))) {
				Enqueue(new FetchTask { Key = bundle.Name, Bundle = bundle, CacheOnly = true });
			}
			Fetch(new LoadingManager.Param(true, LoadingType.Download)).Done(() => deferred.Resolve());
		};

		if (isInfoPrepared) {
			download();
			return deferred;
		}

		var request = new API.AssetInfosRequest();
		request.DeviceTypeId = (int)Account.Instance.Device;
		request.AssetBundleHost = Setting.Instance.AssetBundleHost;
		requester.Add(request)
			.Done(res => {
				var response = (API.AssetInfosResponse)res;
				PrepareMasterAssetPaths(response);
				Prepare(response);
				download();
			})
			.Fail(res => deferred.Reject());
		requester.Start();
		return deferred;
	}

	/// <summary>
	/// タイトルに戻るときに全て破棄する
	/// </summary>
	public void Teardown()
	{
		foreach (var bundle in bundleMap.Values) {
			bundle.Unload(true);
		}
		bundleMap.Clear();
		assetMap.Clear();
		willFetchTasks.Clear();
		loadLevels.Clear();
		masterTables.Clear();
		masterAssetPaths = new List<string>();
		isInfoPrepared = false;
	}

	/// <summary>
	/// ダウンロードしたアセットバンドルとムービーを消す
	/// </summary>
	public void CleanCache()
	{
		if (Directory.Exists(CacheRoot)) {
			Directory.Delete(CacheRoot, true);
		}
		Resources.UnloadUnusedAssets();
	}
	#endregion

	#region 取得の予約
	/// <summary>
	/// 次の Fetch で取得する (アセットバンドルに無いものはすぐに通知)
	/// </summary>
	public IObservable<UniRx.Unit> WillFetch(string path, int priority = 0, bool isTemporary = true)
	{
		var bundle = FindAssetBundle(path);
		if (bundle == null) {
			return Observable.Return(UniRx.Unit.Default);
		}
		if (!isTemporary) {
			bundle.ReferenceCount++;
		}
		if (bundle.IsReady) {
			return Observable.Return(UniRx.Unit.Default);
		}
		return Enqueue(new FetchTask { Key = bundle.Name, Priority = priority, Bundle = bundle }).Completed;
	}

	public IObservable<UniRx.Unit> WillFetch(IEnumerable<string> paths, int priority = 0)
	{
		return Observable.WhenAll(paths.Select(path => WillFetch(path, priority)).ToList());
	}

	/// <summary>
	/// マスターデータを取得する
	/// </summary>
	public void WillFetchMaster()
	{
		foreach (var path in masterAssetPaths) {
			WillFetchMaster(path);
		}
	}

	/// <summary>
	/// マスターデータを一つ取得する (アセットバンドルに無ければアセットのホストから)
	/// </summary>
	public void WillFetchMaster(string path)
	{
		if (FindAssetBundle(path) != null) {
			WillFetch(path, 0, false);
		} else if (!masterTables.ContainsKey(AssetBundleUtil.AssetPathToKey(path))) {
			Enqueue(new FetchTask { Key = "master:" + path, MasterPath = path });
		}
	}

	public void WillOpeningMovie()
	{
		WillFetchSplitMovie(OPENING_MOVIE);
	}

	public void WillIntroductionMovie()
	{
		WillFetchSplitMovie(INTRODUCTION_MOVIE);
	}

	public void WillFetchSplitMovie(string fileName)
	{
		if (MovieDownloadTask.ExistsCache(fileName)) {
			return;
		}
		Enqueue(new FetchTask { Key = "movie:" + fileName, MovieFileName = fileName });
	}

	private FetchTask Enqueue(FetchTask task)
	{
		var queued = willFetchTasks.FirstOrDefault(t => t.Key == task.Key && t.CacheOnly == task.CacheOnly);
		if (queued != null) {
			queued.Priority = Math.Max(queued.Priority, task.Priority);
			return queued;
		}
		willFetchTasks.Add(task);
		return task;
	}
	#endregion

	#region 取得
	public Promise Fetch()
	{
		return Fetch(LoadingManager.Param.Default);
	}

	public Promise Fetch(LoadingManager.Param loadingParam)
	{
		return FetchCore(loadingParam, null);
	}

	/// <summary>
	/// 取得した数を知らせながら取得する
	/// </summary>
	public Promise Fetch(Action<int> onProgress)
	{
		return FetchCore(LoadingManager.Param.None, onProgress);
	}

	public Promise FetchWithProgress()
	{
		return Fetch(new LoadingManager.Param(true, LoadingType.Download));
	}

	public IObservable<UniRx.Unit> FetchAsObservable()
	{
		return FetchAsObservable(LoadingManager.Param.Default);
	}

	public IObservable<UniRx.Unit> FetchAsObservable(LoadingManager.Param loadingParam)
	{
		return Observable.Create<UniRx.Unit>(observer => {
			var disposed = false;
			Fetch(loadingParam)
				.Done(() => {
					if (!disposed) {
						observer.OnNext(UniRx.Unit.Default);
						observer.OnCompleted();
					}
				})
				.Fail(() => {
					if (!disposed) {
						observer.OnError(new Exception("fetch failed"));
					}
				});
			return Disposable.Create(() => disposed = true);
		});
	}

	/// <summary>
	/// 予約を待たずにすぐ取得する
	/// </summary>
	public IObservable<UniRx.Unit> FetchNow(string path)
	{
		var bundle = FindAssetBundle(path);
		if (bundle == null || bundle.IsReady) {
			return Observable.Return(UniRx.Unit.Default);
		}
		return LoadBundle(bundle, CurrentLoadLevel);
	}

	private Promise FetchCore(LoadingManager.Param loadingParam, Action<int> onProgress)
	{
		var deferred = new Deferred();
		var tasks = willFetchTasks.OrderByDescending(task => task.Priority).ToList();
		willFetchTasks.Clear();

		if (tasks.Count == 0) {
			deferred.Resolve();
			return deferred;
		}

		fetchingCount += tasks.Count;
		var isShowing = loadingParam != null && loadingParam.IsVisible;
		if (isShowing) {
			SingletonMonoBehaviour<LoadingManager>.Instance.Show(loadingParam);
		}
		StartCoroutine(FetchCoroutine(tasks, CurrentLoadLevel, onProgress, () => {
			fetchingCount -= tasks.Count;
			if (isShowing) {
				SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
			}
			deferred.Resolve();
		}));
		return deferred;
	}

	private IEnumerator FetchCoroutine(List<FetchTask> tasks, int level, Action<int> onProgress, Action onFinished)
	{
		var count = 0;
		foreach (var task in tasks) {
			IObservable<UniRx.Unit> work;
			if (task.MovieFileName != null) {
				work = Observable.FromCoroutine(() => DownloadMovie(task.MovieFileName));
			} else if (task.MasterPath != null) {
				work = Observable.FromCoroutine(() => DownloadMaster(task.MasterPath));
			} else if (task.CacheOnly) {
				work = Observable.FromCoroutine(() => DownloadToCache(task.Bundle));
			} else {
				work = LoadBundle(task.Bundle, level);
			}
			yield return work.ToYieldInstruction(false);

			task.Completed.OnNext(UniRx.Unit.Default);
			task.Completed.OnCompleted();
			++count;
			if (onProgress != null) {
				onProgress(count);
			}
		}
		onFinished();
	}

	private IObservable<UniRx.Unit> LoadBundle(AssetBundleRef bundle, int level)
	{
		if (bundle.IsReady) {
			return Observable.Return(UniRx.Unit.Default);
		}
		AsyncSubject<UniRx.Unit> loading;
		if (!loadingBundles.TryGetValue(bundle.Name, out loading)) {
			loading = new AsyncSubject<UniRx.Unit>();
			loadingBundles[bundle.Name] = loading;
			StartCoroutine(LoadBundleCoroutine(bundle, level, loading));
		}
		return loading;
	}

	private IEnumerator LoadBundleCoroutine(AssetBundleRef bundle, int level, AsyncSubject<UniRx.Unit> loading)
	{
		foreach (var dependency in bundle.Dependencies) {
			var dependencyBundle = FindAssetBundle(dependency);
			if (dependencyBundle != null && dependencyBundle != bundle) {
				yield return LoadBundle(dependencyBundle, level).ToYieldInstruction(false);
			}
		}

		yield return StartCoroutine(DownloadToCache(bundle));

		if (IsCached(bundle)) {
			var assetBundle = AssetBundle.LoadFromFile(CachePath(bundle));
			assetBundle.name = bundle.Name;
			var loaded = new Subject<AssetBundleRef>();
			yield return StartCoroutine(bundle.SetLoadedAssetBundle(loaded, assetBundle, level));
		}

		loadingBundles.Remove(bundle.Name);
		loading.OnNext(UniRx.Unit.Default);
		loading.OnCompleted();
	}

	private IEnumerator DownloadToCache(AssetBundleRef bundle)
	{
		if (IsCached(bundle)) {
			yield break;
		}
		var www = new WWW(bundle.URL);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("AssetBundle download failed: {0} ({1})", bundle.Name, www.error));
			yield break;
		}
		WriteCache(CachePath(bundle), www.bytes);
	}

	private IEnumerator DownloadMovie(string fileName)
	{
		var www = new WWW(MovieDownloadTask.GetURL(fileName));
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("Movie download failed: {0} ({1})", fileName, www.error));
			yield break;
		}
		WriteCache(MovieDownloadTask.GetCachePath(fileName), www.bytes);
	}

	private IEnumerator DownloadMaster(string path)
	{
		var www = new WWW(string.Format("{0}://{1}/{2}", Setting.Instance.ApiProtocol, Setting.Instance.AssetBundleHost, path));
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("Master download failed: {0} ({1})", path, www.error));
			yield break;
		}
		masterTables[AssetBundleUtil.AssetPathToKey(path)] = ParseMasterTable(www.text);
	}

	private static string CachePath(AssetBundleRef bundle)
	{
		return Path.Combine(CacheRoot, "AssetBundles", bundle.Name + "." + bundle.VersionHash);
	}

	private static bool IsCached(AssetBundleRef bundle)
	{
		return File.Exists(CachePath(bundle));
	}

	private static void WriteCache(string path, byte[] bytes)
	{
		var directory = Path.GetDirectoryName(path);
		Directory.CreateDirectory(directory);
		// 古い版を消す
		var prefix = Path.GetFileNameWithoutExtension(path) + ".";
		foreach (var old in Directory.GetFiles(directory, prefix + "*")) {
			File.Delete(old);
		}
		File.WriteAllBytes(path, bytes ?? new byte[0]);
	}

	private AssetBundleRef FindAssetBundle(string path)
	{
		if (string.IsNullOrEmpty(path)) {
			return null;
		}
		var key = AssetBundleUtil.AssetPathToKey(path);
		AssetBundleRef bundle;
		if (bundleMap.TryGetValue(key, out bundle)) {
			return bundle;
		}
		AssetRef asset;
		if (assetMap.TryGetValue(key, out asset) && asset is DownloadAsset) {
			return ((DownloadAsset)asset).AssetBundleRef;
		}
		return null;
	}

	/// <summary>
	/// アセットが入っているアセットバンドルの名前 (入っていなければキー)
	/// </summary>
	public string GetAssetBundlePath<T>(string path) where T : UnityEngine.Object
	{
		var bundle = FindAssetBundle(path);
		return bundle != null ? bundle.Name : AssetBundleUtil.AssetPathToKey(path);
	}
	#endregion

	#region 読み込みの単位
	/// <summary>
	/// 以降に取得するアセットバンドルを level で破棄できるようにする
	/// </summary>
	public void AddLoadLevel(int level)
	{
		loadLevels.Remove(level);
		loadLevels.Add(level);
	}

	public void AddLoadLevel(ResourceLoadLevel level)
	{
		AddLoadLevel((int)level);
	}

	/// <summary>
	/// level で取得したアセットバンドルを破棄する
	/// </summary>
	public void UnloadAssets(int level)
	{
		foreach (var bundle in bundleMap.Values.Where(bundle => bundle.IsReady && bundle.LoadLevel == level).ToList()) {
			UnloadBundle(bundle);
		}
		loadLevels.Remove(level);
	}

	public void UnloadAssets(ResourceLoadLevel level)
	{
		UnloadAssets((int)level);
	}

	/// <summary>
	/// 残しておくもの以外のアセットバンドルを破棄する
	/// </summary>
	public void UnloadAssets()
	{
		foreach (var bundle in bundleMap.Values.Where(bundle => bundle.IsReady && bundle.ReferenceCount <= 0).ToList()) {
			UnloadBundle(bundle);
		}
		loadLevels.Clear();
		Resources.UnloadUnusedAssets();
	}

	private void UnloadBundle(AssetBundleRef bundle)
	{
		bundle.Unload();
		if (bundle.IsReady) {
			return;
		}
		foreach (var asset in assetMap.Values.OfType<DownloadAsset>().Where(asset => asset.AssetBundleRef == bundle)) {
			asset.Unload();
		}
	}
	#endregion

	#region 読み込み
	public T Load<T>(string path) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(path)) {
			return null;
		}
		AssetRef asset;
		if (assetMap.TryGetValue(AssetBundleUtil.AssetPathToKey(path), out asset)) {
			var loaded = asset.Load<T>();
			if (loaded != null) {
				return loaded;
			}
		}
		return Resources.Load<T>(path);
	}

	public Sprite LoadSprite(string path)
	{
		return Load<Sprite>(path);
	}

	/// <summary>
	/// アトラスの中の spriteName のスプライトを読む
	/// </summary>
	public Sprite LoadSprite(string path, string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName)) {
			return LoadSprite(path);
		}
		if (string.IsNullOrEmpty(path)) {
			return null;
		}
		AssetRef asset;
		if (assetMap.TryGetValue(AssetBundleUtil.AssetPathToKey(path), out asset) && asset.IsReady) {
			var sprite = asset.GetAsset<Sprite>(spriteName);
			if (sprite != null) {
				return sprite;
			}
		}
		return Resources.Load<Sprite>(path + "/" + spriteName);
	}

	public IObservable<Sprite> LoadSpriteAsync(string path, string spriteName)
	{
		return FetchNow(path).Select(_ => LoadSprite(path, spriteName));
	}

	public T LoadScriptableObject<T>(string path) where T : ScriptableObject
	{
		return Load<T>(path);
	}

	public bool IsLoaded<T>(string path) where T : UnityEngine.Object
	{
		AssetRef asset;
		if (assetMap.TryGetValue(AssetBundleUtil.AssetPathToKey(path), out asset)) {
			return asset.IsReady;
		}
		return true;
	}

	/// <summary>
	/// マスターデータ (id → 文字列の JSON オブジェクト) から id の文字列を読む
	/// </summary>
	public string LoadFromMaster(string path, int id)
	{
		var key = AssetBundleUtil.AssetPathToKey(path);
		Dictionary<string, string> table;
		if (!masterTables.TryGetValue(key, out table)) {
			var textAsset = Load<TextAsset>(path);
			table = ParseMasterTable(textAsset != null ? textAsset.text : null);
			if (table.Count > 0) {
				masterTables[key] = table;
			}
		}
		string value;
		return table.TryGetValue(id.ToString(), out value) ? value : string.Empty;
	}

	private static Dictionary<string, string> ParseMasterTable(string text)
	{
		var table = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(text)) {
			return table;
		}
		try {
			using (var document = JsonDocument.Parse(text)) {
				if (document.RootElement.ValueKind != JsonValueKind.Object) {
					return table;
				}
				foreach (var property in document.RootElement.EnumerateObject()) {
					table[property.Name] = property.Value.ValueKind == JsonValueKind.String
						? property.Value.GetString()
						: property.Value.ToString();
				}
			}
		} catch (JsonException e) {
			Debug.LogError("Master data is broken: " + e.Message);
		}
		return table;
	}
	#endregion
}
