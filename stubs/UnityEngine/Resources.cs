// Stand-in for UnityEngine: Resources (real files under the game's Resources folders, placeholders otherwise), TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<string> folders = new List<string>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		// Every folder named "Resources" below the given roots.
		internal static void SetRoots(IEnumerable<string> roots)
		{
			folders.Clear();
			foreach (string root in roots) {
				if (!Directory.Exists(root)) {
					continue;
				}
				if (Path.GetFileName(root.TrimEnd('/', '\\')) == "Resources") {
					folders.Add(root);
				}
				folders.AddRange(Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories));
			}
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		static IEnumerable<string> FindFiles(string path)
		{
			string dir = Path.GetDirectoryName(path) ?? "";
			string stem = Path.GetFileName(path);
			foreach (string folder in folders) {
				string d = Path.Combine(folder, dir);
				if (!Directory.Exists(d)) {
					continue;
				}
				foreach (string file in Directory.GetFiles(d)) {
					if (IsAssetFile(file) && (Path.GetFileNameWithoutExtension(file) == stem || Path.GetFileName(file) == stem)) {
						yield return file;
					}
				}
			}
		}

		// Scripts and Unity's .meta files lying in Resources folders are not loadable assets.
		static bool IsAssetFile(string file)
		{
			return !file.EndsWith(".meta") && !file.EndsWith(".cs");
		}

		static TextAsset ReadText(string file)
		{
			byte[] bytes = File.ReadAllBytes(file);
			return new TextAsset(Encoding.UTF8.GetString(bytes), bytes) { name = Path.GetFileNameWithoutExtension(file) };
		}

		static string LastName(string path)
		{
			return Path.GetFileName(path.TrimEnd('/'));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string file = FindFiles(path).FirstOrDefault();
			bool text = file != null && type.IsAssignableFrom(typeof(TextAsset));
			bool prefab = !text && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
			string key = path + "|" + (text ? "text" : prefab ? "prefab" : type.FullName);
			Object asset;
			if (cache.TryGetValue(key, out asset) && asset) {
				return Pick(asset, type);
			}
			if (text) {
				asset = ReadText(file);
			} else if (prefab) {
				asset = Placeholders.Create(LastName(path), null, true);
			} else if (!type.IsAbstract) {
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = LastName(path);
				if (asset is ScriptableObject) {
					Placeholders.Fill((ScriptableObject)asset);
				}
			}
			if (asset != null) {
				cache[key] = asset;
			}
			return Pick(asset, type);
		}

		static Object Pick(Object asset, Type type)
		{
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) {
				return go.GetComponent(type);
			}
			return asset;
		}

		public static Object[] LoadAll(string path)
		{
			string[] files = FindFiles(path).ToArray();
			if (files.Length == 0) {
				files = folders.Select(f => Path.Combine(f, path)).Where(Directory.Exists)
					.SelectMany(d => Directory.GetFiles(d)).Where(IsAssetFile).ToArray();
			}
			if (files.Length == 0) {
				return new[] { Load(path) };
			}
			return files.Select(f => (Object)ReadText(f)).ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path).OfType<T>().ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			Load(path);
			return new ResourceRequest();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset() : this("", new byte[0])
		{
		}

		internal TextAsset(string text, byte[] bytes)
		{
			this.text = text;
			data = bytes;
		}

		public string text { get; }

		public byte[] bytes {
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
	}
}
