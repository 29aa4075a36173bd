/*
 * Reads one required boolean from key "a" into Result. The value must be boxed as bool.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveFavoriteUnitsResponse : Response
	{
		public bool Result { get; private set; }

		public SaveFavoriteUnitsResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			Result = (bool)hash["a"];
		}
	}
}
