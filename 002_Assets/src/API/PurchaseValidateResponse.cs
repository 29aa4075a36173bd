/*
 * Reads the validation result as a single bool under key a. A missing key or a value that is not a
 * bool throws.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseValidateResponse : Response
	{
		public PurchaseValidateResponse()
		{
		}

		public bool Result { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Result = (bool)hash["a"];
		}
	}
}
