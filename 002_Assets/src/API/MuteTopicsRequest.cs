/*
 * Builds the mute_topics request, sending the topic map under key "a".
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MuteTopicsRequest
	/// </summary>
	public class MuteTopicsRequest : Request
	{
		/// <summary cref="global::API.MuteTopicsRequest" />
		public MuteTopicsRequest()
		{
			this.Endpoint = "mute_topics";
			// Starting with an empty dictionary lets callers add entries directly, and the same
			// dictionary object, not a copy, is placed into the hash.
			this.TopicMap = new Dictionary<string, object>();
		}

		/// <summary>
		/// ミュートにするトピックマップ
		/// </summary>
		public Dictionary<string, object> TopicMap { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			ret.Add("a", this.TopicMap);

			return ret;
		}
	}
}
