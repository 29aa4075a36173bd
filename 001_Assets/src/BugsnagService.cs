/*
 * Tags Bugsnag error reports with release stage, device details, and account and user identifiers.
 * The account tab is filled at Awake only if already signed up, so later sign-up needs
 * RegisterAccount. RegisterUser also needs UserService to know the server version.
 */
using UnityEngine;

public class BugsnagService : SingletonMonoBehaviour<BugsnagService>
{
	private void Awake()
	{
		Bugsnag.ReleaseStage = Setting.Instance.ReleaseStage;
		Bugsnag.AddToTab ("device", "processorType", SystemInfo.processorType);
		Bugsnag.AddToTab ("device", "graphicsDeviceName", SystemInfo.graphicsDeviceName);
		Bugsnag.AddToTab ("device", "graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
		if (Account.Instance.IsSignUp)
		{
			RegisterAccount();
		}
	}

	public void RegisterAccount()
	{
		Bugsnag.AddToTab ("user", "clientId", Account.Instance.Id);
		Bugsnag.AddToTab ("user", "clientIdHash", Account.Instance.HashedId);
		Bugsnag.AddToTab ("user", "deviceIdHash", Account.Instance.DeviceIdHash);
		Bugsnag.AddToTab ("user", "clientVersion", Setting.Instance.ClientVersion);
	}

	public void RegisterUser()
	{
		RegisterAccount();
		Bugsnag.AddToTab ("user", "serverVersion", SingletonMonoBehaviour<UserService>.Instance.ServerVersion);
	}

	public void ChangeContext(string controllerName, string pageName = null)
	{
		string context = controllerName;
		if (!string.IsNullOrEmpty(pageName))
		{
			// For example, ("Home", "Top") gives "Home.Top"; a null or empty page gives just
			// "Home".
			context = string.Join(".", new string[] { controllerName, pageName });
		}
		Bugsnag.Context = context;
	}
}
