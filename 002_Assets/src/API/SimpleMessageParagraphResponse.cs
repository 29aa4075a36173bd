/*
 * Reads one message paragraph from a hash with keys "a" through "i". CharacterId, FaceId, Id,
 * ScenarioId and TypeId are required. Message, Speaker, Still and Voice are optional strings that
 * stay null when their key is absent.
 */
using System.Collections.Generic;

namespace API
{
	public class SimpleMessageParagraphResponse : Response
	{
		public int CharacterId { get; private set; }

		public string FaceId { get; private set; }

		public int Id { get; private set; }

		public string Message { get; private set; }

		public int ScenarioId { get; private set; }

		public string Speaker { get; private set; }

		public string Still { get; private set; }

		public int TypeId { get; private set; }

		public string Voice { get; private set; }

		public SimpleMessageParagraphResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			// The integer fields must be boxed as int, or the unboxing cast throws.
			CharacterId = (int)hash["a"];
			FaceId = (string)hash["b"];
			Id = (int)hash["c"];

			if (hash.ContainsKey ("d")) {
				Message = (string)hash["d"];
			}

			ScenarioId = (int)hash["e"];

			if (hash.ContainsKey ("f")) {
				Speaker = (string)hash["f"];
			}

			if (hash.ContainsKey ("g")) {
				Still = (string)hash["g"];
			}

			TypeId = (int)hash["h"];

			if (hash.ContainsKey ("i")) {
				Voice = (string)hash["i"];
			}
		}
	}
}
