/*
 * Unpacks a pool bonus claim reply: collected zeru, granted items, level state, medal, motion
 * type, rank-up flag, receive time and update entries. Every key is required.
 */
using System.Collections.Generic;

namespace API
{
	public class ReceivePoolBonusResponse : Response
	{
		public ReceivePoolBonusResponse() : base() { }

		public int CollectZeruByLevel { get; private set; }
		public List<ItemResponse> Items { get; private set; }
		public int Level { get; private set; }
		public int Medal { get; private set; }
		public int MotionType { get; private set; }
		public bool Rankup { get; private set; }
		public int ReceivedAt { get; private set; }
		public int TillNextLevel { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		public int Zeru { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			CollectZeruByLevel = (int)hash["a"];
			Items = new List<ItemResponse>();
			// Items and Updates are built as new lists on each call, so calling FromHash again
			// replaces their contents instead of appending to them.
			foreach (Dictionary<string, object> entry in (List<object>)hash["b"]) {
				var value = new ItemResponse();
				value.FromHash(entry);
				Items.Add(value);
			}
			Level = (int)hash["c"];
			Medal = (int)hash["d"];
			MotionType = (int)hash["e"];
			// Rankup must be a boxed bool; unboxing any other type throws InvalidCastException.
			Rankup = (bool)hash["f"];
			ReceivedAt = (int)hash["g"];
			TillNextLevel = (int)hash["h"];
			Updates = new List<UpdateInfoResponse>();
			// Every element of "i" must be a dictionary.
			foreach (Dictionary<string, object> entry in (List<object>)hash["i"]) {
				var value = new UpdateInfoResponse();
				value.FromHash(entry);
				Updates.Add(value);
			}
			Zeru = (int)hash["j"];
		}
	}
}
