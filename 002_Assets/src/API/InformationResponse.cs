/*
 * Reads one notice with five required fields under keys "a" to "e". PublishedDate and
 * CategoryColor stay raw strings; no date or colour parsing is done here.
 */
using System.Collections.Generic;

namespace API {
	public class InformationResponse : Response {
		public InformationResponse() {
		}
		public string Category { get; private set; }
		public string CategoryColor { get; private set; }
		public int Id { get; private set; }
		public string PublishedDate { get; private set; }
		public string Title { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Category = (string)hash["a"];
			this.CategoryColor = (string)hash["b"];
			this.Id = (int)hash["c"];
			this.PublishedDate = (string)hash["d"];
			this.Title = (string)hash["e"];
		}
	}
}
