// Stand-in for UnityEngine: WWW, real HTTP through HttpClient, finished when the frame loop sees the reply.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();

		volatile bool finished;
		byte[] data = new byte[0];
		string errorText;

		public WWW(string url)
			: this(url, null, null)
		{
		}

		// A POST when postData is given, else a GET.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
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
				using (HttpResponseMessage response = await client.SendAsync(request)) {
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) {
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				errorText = e.Message;
			} finally {
				finished = true;
				Interlocked.Decrement(ref Engine.PendingHttp);
			}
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
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}
}
