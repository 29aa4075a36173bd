/*
 * Parses the nested "a" dictionary of the reply into a StoryResponse; a missing key or a
 * non-dictionary value throws.
 */
using System.Collections.Generic;

namespace API
{
	public class ReadDeliveryStoryResponse : Response
	{
		public ReadDeliveryStoryResponse() : base() { }

		public StoryResponse Story { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Story = new StoryResponse();
			Story.FromHash((Dictionary<string, object>)hash["a"]);
		}
	}
}
