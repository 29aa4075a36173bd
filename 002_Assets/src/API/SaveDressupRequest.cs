/*
 * Packs six integer part ids and the UserUnitId string into keys "a" through "g" for save_dressup.
 */
using System.Collections.Generic;

namespace API
{
	public class SaveDressupRequest : Request
	{
		public int BackId { get; set; }

		public int FaceId { get; set; }

		public int HeadId { get; set; }

		public int NeckId { get; set; }

		public int SkinId { get; set; }

		public int TailId { get; set; }

		public string UserUnitId { get; set; }

		public SaveDressupRequest ()
		{
			Endpoint = "save_dressup";
		}

		public override Dictionary<string, object> ToHash ()
		{
			// Keys follow the alphabetical order of the property names. Every value is sent, so an
			// unset id goes as 0 and an unset UserUnitId goes as null.
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", BackId);
			hash.Add ("b", FaceId);
			hash.Add ("c", HeadId);
			hash.Add ("d", NeckId);
			hash.Add ("e", SkinId);
			hash.Add ("f", TailId);
			hash.Add ("g", UserUnitId);

			return hash;
		}
	}
}
