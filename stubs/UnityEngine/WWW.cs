// Stand-in for UnityEngine: WWW, real HTTP through HttpClient, finished when the frame loop sees the reply.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool finished;
		byte[] data = new byte[0];
		string errorText;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> h in headers) {
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			Interlocked.Increment(ref Engine.PendingHttp);
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try {
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token)) {
					data = await response.Content.ReadAsByteArrayAsync();
					var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) {
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (var h in response.Content.Headers) {
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					headers = received;
					if (!response.IsSuccessStatusCode) {
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				errorText = e is OperationCanceledException ? "aborted" : e.Message;
			} finally {
				finished = true;
				Interlocked.Decrement(ref Engine.PendingHttp);
			}
		}

		public string url { get; }

		public bool isDone {
			get { return finished; }
		}

		public override bool keepWaiting {
			get { return !finished; }
		}

		public string error {
			get { return finished ? errorText : null; }
		}

		public byte[] bytes {
			get { return finished ? data : new byte[0]; }
		}

		public string text {
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders {
			get { return finished ? headers : new Dictionary<string, string>(); }
		}

		public void Dispose()
		{
			if (!finished) {
				cancel.Cancel();
			}
		}
	}
}
