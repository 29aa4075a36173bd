using System;
using System.Collections.Generic;

/// <summary>
/// 通信の共通リクエストを管理する
/// </summary>
public class RequesterService : SingletonMonoBehaviour<RequesterService> {
	public class CommonRequest {
		private readonly List<Action<API.Response>> callbacks = new List<Action<API.Response>>();

		public API.Request Request { get; set; }
		public bool IsOnce { get; set; }

		/// <summary>
		/// 返答のたびに呼ぶ
		/// </summary>
		public CommonRequest Done(Action<API.Response> callback) {
			callbacks.Add(callback);
			return this;
		}

		public void Answer(API.Response response) {
			callbacks.ForEach(callback => callback(response));
		}
	}

	private readonly List<CommonRequest> commonRequests = new List<CommonRequest>();

	/// <summary>
	/// 通信のたびに同送するリクエストを登録する (同じエンドポイントは置き換え)
	/// </summary>
	public CommonRequest RegisterCommonRequest(API.Request request, bool isOnce = false) {
		commonRequests.RemoveAll(common => common.Request.Endpoint == request.Endpoint);
		var commonRequest = new CommonRequest {
			Request  = request,
			IsOnce   = isOnce
		};
		commonRequests.Add(commonRequest);
		return commonRequest;
	}

	public List<CommonRequest> CommonRequests {
		get { return new List<CommonRequest>(commonRequests); }
	}

	public void OnCommonResponse(CommonRequest commonRequest, API.Response response) {
		if (commonRequest.IsOnce) {
			commonRequests.Remove(commonRequest);
		}
		if (!(response is API.ErrorResponse)) {
			commonRequest.Answer(response);
		}
	}
}
