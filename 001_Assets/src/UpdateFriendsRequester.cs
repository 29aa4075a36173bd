/*
 * Sends a friend update for one player and turns the outcome into a promise. RequestSingleFriend
 * builds the request with UpdateSingleFriendRequest and registers failure and success handlers
 * before starting the requester. On success, GetSingleFriendResult picks this player's entry from
 * the response.
 */
using System.Collections.Generic;
using API;
using Promises;
using UnityEngine;


//フレンド更新用のリクエスター
public class UpdateFriendsRequester {

    public UpdateFriendsRequester () {
                
    }

    /// <summary>
    /// シングルのフレンドを更新する
    /// </summary>
    /// <param name="playerId">プレイヤーId</param>
    /// <param name="action">アクション名</param>
    public static Promise<Response> RequestSingleFriend(string playerId, string action) {
        var requester = new Requester();
        var promise = new Deferred<Response>();
        var request = requester.Add(UpdateSingleFriendRequest(playerId, action));
        // A request failure logs the error message and rejects the returned promise with that
        // error.
        request.Fail(x => {
            UnityEngine.Debug.Log((x as ErrorResponse).Message);
            promise.Reject(x);
        });
        request.Done(response => {
            var result = GetSingleFriendResult((UpdateFriendsResponse)response, playerId);
            // Both a missing entry for the player and a false Result count as failure. The alert
            // shows the server message, or an empty one when the entry is missing, and the promise
            // is rejected only after the alert's promise continues.
            if (result == null || result.Result == false) {
                Popup.Instance.Alert(result != null ? result.Message : string.Empty, "エラー")
                    .Then(() => promise.Reject());
                return;
            }
            promise.Resolve(result);
        });
        // The handlers are registered before Start, so they are in place when the request runs.
        requester.Start();
        return promise;
    }

    /// <summary>
    /// フレンドの更新リクエストを作成する
    /// </summary>
    /// <param name="playerId">プレイヤーId</param>
    /// <param name="action">アクション名</param>
    public static Request UpdateSingleFriendRequest(string playerId, string action) {
        UpdateFriendsRequest request = new UpdateFriendsRequest();
        Dictionary<string, object> friend;
        // Each friend entry is a map with id and action keys, and this request carries exactly
        // one.
        friend = new Dictionary<string, object>() {
            {"id", playerId},
            {"action", action}
        };
        request.Friends.Add(friend);
        return request;
    }

    /// <summary>
    /// フレンドの更新リクエストからレスポンスの結果を取得する
    /// </summary>
    /// <param name="response">フレンドの更新レスポンス</param>
    public static UpdateFriendResultResponse GetSingleFriendResult(UpdateFriendsResponse response, string playerId) {
        // List.Find returns null when no entry matches the id, and RequestSingleFriend treats that
        // as a failure.
        return response.Result.Find(res => res.Id == playerId);
    }
} 
