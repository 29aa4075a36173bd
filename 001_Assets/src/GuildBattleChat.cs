/*
 * Shows the guild battle chat log, taken from the shared GuildBattle fetch data, and posts new
 * messages. A successful post merges the messages the server returns into that data and redraws
 * the view before it resolves the returned promise.
 */
using UnityEngine;
using Promises;

public class GuildBattleChat : GuildBattleLogBase
{
	#region Public
	public void Prepare()
	{
		Prepare(GuildBattleFetchData.MAX_DISPLAY_COUNT_CHAT_LOG, true);
		UpdateView();
	}

	public override void UpdateView()
	{
		logList = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.ChatLogs;
		base.UpdateView();
	}

	public Promise<API.Response> PostTextMessage(string message)
	{
		Deferred<API.Response> deferred = new Deferred<API.Response>();

		// Sends the id of the newest chat message held locally together with the text.
		var request = new API.PostBattleMessageRequest() {
			LastChatMessageId = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastChatMessageId,
			Message = message
		};

		API.Requester
			.StartWith(request, LoadingManager.Param.Default, false)
			.Done(res => 
				{
					// The cast expects a PostBattleMessageResponse; the Messages it carries are
					// merged before the view redraws.
					var response = res as API.PostBattleMessageResponse;
					SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.UpdateChatLogs(response.Messages);
					UpdateView();
					// Resolves only after the data and view are refreshed, so callers see the
					// updated log.
					deferred.Resolve(res);
				}
			)
			.Fail(res =>
				{
					// On failure the response is passed through unchanged and the log is not
					// touched.
					deferred.Reject(res);
				}
			);

		return deferred;
	}
	#endregion
}
