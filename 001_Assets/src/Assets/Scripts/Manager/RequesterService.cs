using System.Collections.Generic;
using Promises;

/// <summary>
/// 通信の共通リクエストを管理する
/// </summary>
public class RequesterService : SingletonMonoBehaviour<RequesterService> {
	public class CommonRequest {
		public API.Request Request { get; set; }
		public Deferred<API.Response> Deferred { get; set; }
		public bool IsOnce { get; set; }
		public bool IsAnswered { get; set; }
	}

	private readonly List<CommonRequest> commonRequests = new List<CommonRequest>();

	/// <summary>
	/// 通信のたびに同送するリクエストを登録する (同じエンドポイントは置き換え)
	/// </summary>
	public Promise<API.Response> RegisterCommonRequest(API.Request request, bool isOnce = false) {
		commonRequests.RemoveAll(common => common.Request.Endpoint == request.Endpoint);
		var commonRequest = new CommonRequest {
			Request  = request,
			Deferred = new Deferred<API.Response>(),
			IsOnce   = isOnce
		};
		commonRequests.Add(commonRequest);
		return commonRequest.Deferred.Promise();
	}

	public List<CommonRequest> CommonRequests {
		get { return new List<CommonRequest>(commonRequests); }
	}

	public void OnCommonResponse(CommonRequest commonRequest, API.Response response) {
		if (commonRequest.IsOnce) {
			commonRequests.Remove(commonRequest);
		}
		if (commonRequest.IsAnswered) {
			return;
		}
		commonRequest.IsAnswered = true;
		if (response is API.ErrorResponse) {
			commonRequest.Deferred.Reject(response);
		} else {
			commonRequest.Deferred.Resolve(response);
		}
	}
}
