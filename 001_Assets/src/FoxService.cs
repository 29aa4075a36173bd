/*
 * Reports game events through static FoxPlugin calls. Each Send method stages key/value pairs with
 * addParameter and then calls sendLtv with a fixed event number and the Id of the player loaded in
 * UserService. Awake attaches an analytics session component to this object, and SendConversion
 * attaches the plugin component the first time it is called.
 */
using UnityEngine;

public class FoxService : SingletonMonoBehaviour<FoxService>
{
	private static class Ltv
	{
		public const int PurchaseId = 8188;

		public const int TutorialId = 8189;

		public const int LevelUpId = 8190;

		public const int StageClearId = 8191;
	}

	public FoxAnalyticsSession AnalyticsSession
	{
		get;
		private set;
	}

	public FoxPlugin Plugin
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (AnalyticsSession == null)
		{
			// AddMissingComponent reuses a component already on the GameObject, so a repeated
			// Awake never adds a second session.
			AnalyticsSession = NGUITools.AddMissingComponent<FoxAnalyticsSession>(base.gameObject);
		}
	}

	public void SendConversion()
	{
		if (Plugin == null)
		{
			Plugin = NGUITools.AddMissingComponent<FoxPlugin>(base.gameObject);
		}
	}

	public void SendPurchase(API.LunaStoneResponse item, string payload, string receipt)
	{
		FoxPlugin.addParameter("_sku", item.Identifier);
		// Parameters are added before sendLtv in each method, and they are passed as strings.
		FoxPlugin.addParameter("_price", item.Price.ToString());
		FoxPlugin.addParameter("id", item.Id.ToString());
		FoxPlugin.addParameter("name", item.Name);
		FoxPlugin.sendLtv(8188, SingletonMonoBehaviour<UserService>.Instance.Player.Id);
		// The purchase event reports the raw price with a quantity of 1 and currency "JPY".
		FoxPlugin.sendEventPurchase("In-App Purchase", null, null, item.Id.ToString(), item.Identifier, item.Name, item.Price, 1, "JPY");
	}

	public void SendTutorialFinish()
	{
		FoxPlugin.sendLtv(8189, SingletonMonoBehaviour<UserService>.Instance.Player.Id);
	}

	public void SendLevelUp(int level)
	{
		FoxPlugin.addParameter("level", level.ToString());
		FoxPlugin.sendLtv(8190, SingletonMonoBehaviour<UserService>.Instance.Player.Id);
	}

	public void SendStageClear(int stageId)
	{
		FoxPlugin.addParameter("stage_id", stageId.ToString());
		FoxPlugin.sendLtv(8191, SingletonMonoBehaviour<UserService>.Instance.Player.Id);
	}
}
