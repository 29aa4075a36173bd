using System.IO;
using UnityEngine;

/// <summary>
/// ルート化・脱獄された端末かどうかの確認
/// </summary>
public static class CheatChecker {
	// ルート化された Android 端末にあるもの
	private static readonly string[] ROOTED_PATHS = {
		"/system/app/Superuser.apk",
		"/system/bin/su",
		"/system/xbin/su",
		"/system/sd/xbin/su",
		"/system/bin/failsafe/su",
		"/data/local/su",
		"/data/local/bin/su",
		"/data/local/xbin/su",
		"/su/bin/su",
		"/system/xbin/daemonsu",
		"/system/etc/init.d/99SuperSUDaemon",
	};

	// 脱獄された iOS 端末にあるもの
	private static readonly string[] JAILBROKEN_PATHS = {
		"/Applications/Cydia.app",
		"/Library/MobileSubstrate/MobileSubstrate.dylib",
		"/private/var/lib/apt",
		"/private/var/lib/cydia",
		"/private/var/stash",
	};

	/// <summary>
	/// 安全な端末なら true
	/// </summary>
	public static bool IsSafety() {
		return !IsRooted() && !IsJailbroken();
	}

	private static bool IsRooted() {
		foreach (var path in ROOTED_PATHS) {
			if (Exists(path)) {
				Debug.Log("rooted device: " + path);
				return true;
			}
		}
		return false;
	}

	private static bool IsJailbroken() {
		foreach (var path in JAILBROKEN_PATHS) {
			if (Exists(path)) {
				Debug.Log("jailbroken device: " + path);
				return true;
			}
		}
		return false;
	}

	private static bool Exists(string path) {
		try {
			return File.Exists(path) || Directory.Exists(path);
		} catch (System.Exception) {
			return false;
		}
	}
}
