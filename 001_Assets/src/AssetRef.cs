/*
 * Holds the objects of one named asset and serves typed lookups from them. Load and LoadAsync
 * return straight from the stored objects once they are set, and otherwise defer to the subclass's
 * core loaders, which are expected to fill them. Unload clears the objects, so the next load goes
 * through the subclass again.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public abstract class AssetRef
{
	public AssetRef (string assetName)
	{
		AssetName = assetName;
		ReferenceCount = 0;
	}

	public string AssetName { get; private set; }

	public int ReferenceCount { get; private set; }

	public UnityEngine.Object[] Objects { get; private set; }

	public bool IsReady
	{
		get { return Objects != null; }
	}

	/// <summary>
	/// ResourceService.Loadでアセットをロードした後に呼ぶこと
	/// </summary>
	/// <param name="objects">Objects.</param>
	public void SetLoadedAssets(UnityEngine.Object[] objects)
	{
		Objects = objects;
	}

	protected abstract T LoadCore<T> () where T : UnityEngine.Object;
	protected abstract IObservable<T> LoadAsyncCore<T> () where T : UnityEngine.Object;

	public T GetAsset<T>() where T : UnityEngine.Object
	{
		return (T)GetAsset(typeof(T));
	}

	public UnityEngine.Object GetAsset(Type type)
	{
		// Matches the exact runtime type only, so a derived type does not match; returns null when
		// nothing matches.
		return Objects.FirstOrDefault(obj => obj.GetType().Equals(type));
	}

	public T GetAsset<T>(string name) where T : UnityEngine.Object
	{
		return Objects.OfType<T>().FirstOrDefault(x => x.name.Equals(name));
	}

	public UnityEngine.Object GetMainAsset()
	{
		// The main asset is the first element; First throws if the array is empty.
		return Objects.First();
	}

	public T GetMainAsset<T>() where T : UnityEngine.Object
	{
		return GetMainAsset() as T;
	}

	public T Load<T>() where T : UnityEngine.Object
	{
		if (IsReady)
		{
			return GetAsset<T>();
		}
		else
		{
			return LoadCore<T>();
		}
	}

	public IObservable<T> LoadAsync<T>() where T : UnityEngine.Object
	{
		if (IsReady)
		{
			// Wraps the cached result in an observable that emits it at once.
			return Observable.Return<T>(GetAsset<T>());
		}
		else
		{
			return LoadAsyncCore<T>();
		}
	}

    public virtual void Unload()
    {
        ReferenceCount = 0;
        Objects = null;
    }
}
