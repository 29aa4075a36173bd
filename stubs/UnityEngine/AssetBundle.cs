// Stand-in for UnityEngine: AssetBundle (its assets are blank placeholders).
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			return System.IO.File.Exists(path) ? new AssetBundle() : null;
		}

		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name)
		{
			return new AssetBundleRequest { allAssets = new Object[] { Resources.Load(name) } };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object[] allAssets { get; internal set; }
	}
}
