/*
 * Reads a required retry count under "a" and, only if "b" is present, a list of update entries.
 * Without "b", Updates stays null rather than empty, so callers must check it before iterating.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestResumeResponse : Response
	{
		public QuestResumeResponse() {}

		public int RetryCount { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			RetryCount = (int)hash["a"];
			if (hash.ContainsKey("b")) {
				Updates = new List<UpdateInfoResponse>();
				foreach (var obj_Updates in (List<System.Object>)hash["b"]) {
					UpdateInfoResponse val_Updates = new UpdateInfoResponse();
					val_Updates.FromHash((Dictionary<string, System.Object>)obj_Updates);
					Updates.Add(val_Updates);
				}
			}
		}
	}
}
