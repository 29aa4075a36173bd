/*
 * Reads a float rate from key d and parses the dictionary under key e into a new UserUnitResponse.
 * The rate must be stored as a boxed float, or the cast throws.
 */
namespace API
{
	using System.Collections.Generic;

	public class PartyUnitResponse : Response
	{
		public PartyUnitResponse()
		{
		}

		public float Rate { get; private set; }
		public UserUnitResponse UserUnit { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Rate = (float)hash["d"];
			UserUnit = new UserUnitResponse();
			UserUnit.FromHash((Dictionary<string, object>)hash["e"]);
		}
	}
}
