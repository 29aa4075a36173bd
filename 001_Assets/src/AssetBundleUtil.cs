using System.IO;
using UnityEngine;

/// <summary>
/// アセットバンドルのパスと URL
/// </summary>
public static class AssetBundleUtil
{
	/// <summary>
	/// アセットバンドルにしたアセットの置き場所
	/// </summary>
	public static readonly string ROOT_PATH = "Assets/AssetBundles/";

	public static string PlatformName
	{
		get { return Account.Instance.Device.ToString().ToLower(); }
	}

	public static string GenerateAssetBundleURL(string name, Hash128 versionHash, uint crc)
	{
		return string.Format("{0}://{1}/assetbundles/{2}/{3}?v={4}&crc={5}",
			Setting.Instance.ApiProtocol,
			Setting.Instance.AssetBundleHost,
			PlatformName,
			name,
			versionHash,
			crc);
	}

	/// <summary>
	/// アセットバンドル内での名前 (Sprites/Common/Icon.png → assets/assetbundles/sprites/common/icon.png)
	/// </summary>
	public static string ConvertAssetBundleRootPath(string assetPath)
	{
		return (ROOT_PATH + assetPath.TrimStart('/')).ToLower();
	}

	/// <summary>
	/// 拡張子付きのパスを ResourceService のキーにする (Sprites/Common/Icon.png → sprites/common/icon)
	/// </summary>
	public static string AssetPathWithExtensionToKey(string assetPath)
	{
		var extension = Path.GetExtension(assetPath);
		var path = string.IsNullOrEmpty(extension) ? assetPath : assetPath.Substring(0, assetPath.Length - extension.Length);
		return AssetPathToKey(path);
	}

	/// <summary>
	/// 拡張子なしのパスを ResourceService のキーにする
	/// </summary>
	public static string AssetPathToKey(string assetPath)
	{
		var key = assetPath.Replace('\\', '/').Trim('/').ToLower();
		if (key.StartsWith(ROOT_PATH.ToLower())) {
			key = key.Substring(ROOT_PATH.Length);
		}
		return key;
	}
}
