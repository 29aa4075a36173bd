/*
 * Builds UpdatedDegree through DegreeResponse.FromHash from the nested dictionary under key "a",
 * which must be present.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePlayerDegreeResponse : Response
	{
		public DegreeResponse UpdatedDegree { get; private set; }

		public SavePlayerDegreeResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			UpdatedDegree = new DegreeResponse ();
			UpdatedDegree.FromHash ((Dictionary<string,object>)hash["a"]);
		}
	}
}
