// Does the engine's part at run time: loads the title scene as a placeholder with the scene's own
// components, then runs frames and reads commands (show, tap, send, wait, quit) from standard input.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		static int Main(string[] args)
		{
			var root = FindRoot();
			var dataPath = args.Length > 0 ? args[0] : Path.Combine(root, ".data");
			Directory.CreateDirectory(dataPath);
			Host.Start(dataPath, Path.Combine(root, "001_Assets"), Path.Combine(root, "002_Assets"));
			if (args.Length > 1) {
				Setting.Instance.ApiHost = args[1];
				Setting.Instance.InformationHost = args[1];
				Setting.Instance.AssetBundleHost = args[1];
				Setting.Instance.PhotonHost = args[1];
			}
			LoadTitle();

			string line;
			while (!Application.QuitRequested && (line = Console.ReadLine()) != null) {
				if (!Run(line.Trim())) {
					break;
				}
			}
			// The program's end destroys its objects, as the engine's quit does.
			Host.Reset();
			return 0;
		}

		public static void LoadTitle()
		{
			SceneManager.LoadScene("Title");
			var app = new GameObject("App");
			app.AddComponent<Initializer>();
			app.AddComponent<PurchasePlugin>();
			app.AddComponent<PushNotificationPlugin>();
			app.AddComponent<PushNotificationService>();
			app.AddComponent<UIActorService>();
			GameObject.Find("Title/Background").AddComponent<BackgroundManager>();
			GameObject.Find("Title/MessageWindow").AddComponent<MessageWindowService>();
			GameObject.Find("Title/ObjectPool").AddComponent<ObjectPoolService>();
			GameObject.Find("Title/CommonUI").AddComponent<CommonUI>();
			GameObject.Find("Title/UI/TakeOverPopup").AddComponent<TakeOverPopup>();
			GameObject.Find("Title/UI/TermsOfServicePopup").AddComponent<TermsOfServicePopup>();
			GameObject.Find("Title/UI/InquiryPopup").AddComponent<InquiryPopup>();
			var title = GameObject.Find("Title/UI/TitleManager").AddComponent<TitleManager>();
			Host.Step();
			title.Prepare();
			title.Regist();
			Wait(0.5f);
		}

		public static bool Run(string line)
		{
			var words = line.StartsWith("send") ? SendWords(line) : line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return true;
			}
			var path = words.Length > 1 ? words[1].Trim() : null;
			switch (words[0]) {
			case "show":
				Console.Write(Show(path != null ? Find(path) : null));
				break;
			case "tap":
				var tapped = path != null ? Find(path) : null;
				if (tapped != null) {
					UICamera.lastWorldPosition = tapped.transform.position;
				}
				Send(tapped, path, "OnClick", null);
				break;
			case "send":
				Send(path != null ? Find(path) : null, path, words.Length > 2 ? words[2] : null, words.Length > 3 ? words[3] : null);
				break;
			case "wait":
				Wait(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f);
				break;
			case "touch":
				Host.Touch();
				Wait(0.5f);
				break;
			case "back":
				Host.PressKey(KeyCode.Escape);
				Wait(0.5f);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: show [path] | tap <path> | send <path> <Method> [arg] | wait <seconds> | touch | back | quit");
				break;
			}
			return true;
		}

		// send's words: a path may hold spaces (the longest start of the line that names an object), then the method and its argument.
		static string[] SendWords(string line)
		{
			var rest = line.Substring(4).Trim();
			for (var end = rest.LastIndexOf(' '); end > rest.IndexOf(' '); end = rest.LastIndexOf(' ', end - 1)) {
				var path = rest.Substring(0, end);
				if (Find(path) != null) {
					var after = rest.Substring(end + 1).Split(new[] { ' ' }, 2);
					return after.Length > 1 ? new[] { "send", path, after[0], after[1] } : new[] { "send", path, after[0] };
				}
			}
			return line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		}

		static void Send(GameObject target, string path, string method, string arg)
		{
			if (target == null || method == null) {
				Console.WriteLine("not found: " + path);
				return;
			}
			// An argument naming an object inside the target by its path (name[n] as in show's order) passes that object (made on a
			// blank prefab as the prefab's own lookup makes it); the handler runs with that object's button, else the target's, as UIButton.current.
			var inside = path.Trim('/') + "/";
			var inner = arg != null && arg.StartsWith(inside) ? arg.Substring(inside.Length) : null;
			var named = inner != null ? Find(target.transform, inner.Split('/'), 0) ?? target.transform.Find(inner) : null;
			var previous = UIButton.current;
			UIButton.current = named != null ? named.GetComponent<UIButton>() : Get<UIButton>(target.transform);
			target.SendMessage(method, named != null ? named.gameObject : (object)arg);
			UIButton.current = previous;
			Wait(0.5f);
		}

		// Runs frames for that much game time; a reply the game waits for over HTTP holds the clock.
		public static void Wait(float seconds)
		{
			Host.RunUntil(() => false, seconds);
		}

		public static GameObject Find(string path)
		{
			var names = path.Trim('/').Split('/');
			foreach (var rootObject in Host.RootObjects) {
				var found = rootObject.name == names[0] ? Find(rootObject.transform, names, 1) : null;
				if (found != null) {
					return found.gameObject;
				}
			}
			return null;
		}

		// Among children of the same name, the shown ones first, the first that has the rest of the path; "name[n]" is the n-th
		// of that name (from 0), counting the shown ones first as show lists them.
		static Transform Find(Transform node, string[] names, int i)
		{
			if (i == names.Length) {
				return node;
			}
			var name = names[i];
			var nth = -1;
			if (name.EndsWith("]") && name.Contains("[")) {
				nth = int.Parse(name.Substring(name.LastIndexOf('[') + 1).TrimEnd(']'));
				name = name.Substring(0, name.LastIndexOf('['));
			}
			for (var c = 0; c < 2 * node.childCount; c++) {
				var child = node.GetChild(c % node.childCount);
				if (child.name != name || child.gameObject.activeSelf != c < node.childCount) {
					continue;
				}
				if (nth > 0) {
					nth--;
					continue;
				}
				var found = Find(child, names, i + 1);
				if (found != null || nth == 0) {
					return found;
				}
			}
			return null;
		}

		public static string Show(GameObject from)
		{
			var text = new StringBuilder();
			if (from != null) {
				Show(from.transform, 0, text);
			} else {
				foreach (var rootObject in Host.RootObjects) {
					Show(rootObject.transform, 0, text);
				}
			}
			return text.ToString();
		}

		static void Show(Transform node, int depth, StringBuilder text)
		{
			if (!node.gameObject.activeSelf) {
				return;
			}
			text.Append(' ', depth * 2).Append(node.name);
			var label = Get<UILabel>(node);
			if (label != null && !string.IsNullOrEmpty(label.text)) {
				text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			}
			var button = Get<UIButton>(node);
			if (button != null) {
				text.Append(button.isEnabled ? " [button]" : " [button, disabled]");
			}
			text.Append('\n');
			for (var i = 0; i < node.childCount; i++) {
				Show(node.GetChild(i), depth + 1, text);
			}
		}

		static T Get<T>(Transform node) where T : Component
		{
			foreach (var component in node.gameObject.GetComponents<Component>()) {
				if (component is T) {
					return (T)component;
				}
			}
			return null;
		}

		static string FindRoot()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) {
				dir = dir.Parent;
			}
			return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
		}
	}
}
