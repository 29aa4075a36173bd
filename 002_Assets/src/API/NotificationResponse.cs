/*
 * Reads a notification key, message text and an integer time from keys a, b and c of a response
 * dictionary, after the base class has processed it.
 */
namespace API
{
	using System.Collections.Generic;

	public class NotificationResponse : Response
	{
		public NotificationResponse()
		{
		}

		public string Key { get; private set; }
		public string Message { get; private set; }
		public int Time { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Key = (string)hash["a"];
			Message = (string)hash["b"];
			Time = (int)hash["c"];
		}
	}
}
