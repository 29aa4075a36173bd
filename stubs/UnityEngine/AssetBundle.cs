// Stand-in for UnityEngine: AssetBundle (its assets are blank placeholders) and Hash128.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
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

	public struct Hash128
	{
		readonly string hex;

		Hash128(string hex)
		{
			this.hex = hex;
		}

		public static Hash128 Parse(string hashString)
		{
			return new Hash128((hashString ?? "").ToLowerInvariant());
		}

		public override string ToString()
		{
			return (hex ?? "").PadRight(32, '0');
		}
	}
}
