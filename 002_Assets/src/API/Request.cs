using System.Collections.Generic;
using Promises;
using UniRx;

namespace API
{
	public class Request
	{
		protected Request() {}

		public string Endpoint { get; protected set; }

		public virtual Dictionary<string, object> ToHash() {
			return new Dictionary<string, object>();
		}

		public Promise<Response> StartWith(LoadingManager.Param param = null, bool canRetry = false) {
			return Requester.StartWith(this, param, canRetry);
		}

		public System.IObservable<T> StartWithAsObservable<T>(LoadingManager.Param param = null) where T : Response {
			return Requester.StartWithAsObservable<T>(this, param);
		}
	}
}
