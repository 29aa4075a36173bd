/*
 * Reads one story line: face, image and text are required, and the voice is optional.
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusStoryResponse : Response {
		public LoginBonusStoryResponse() {
		}
		public string FaceId { get; private set; }
		public int ImageId { get; private set; }
		public string Text { get; private set; }
		public string VoiceId { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.FaceId = (string)hash["a"];
			this.ImageId = (int)hash["b"];
			this.Text = (string)hash["c"];
			// VoiceId stays null when "d" is missing, so callers must check for null before using
			// it.
			if(hash.ContainsKey("d")) {
			this.VoiceId = (string)hash["d"];
			}
		}
	}
}
