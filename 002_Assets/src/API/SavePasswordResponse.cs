/*
 * Reads the required boolean under key "a" into Result. A non-bool value makes the cast throw.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePasswordResponse : Response
	{
		public bool Result { get; private set; }

		public SavePasswordResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			Result = (bool)hash["a"];
		}
	}
}
