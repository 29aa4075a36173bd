/*
 * Builds the album list by parsing each element of the list under "a" as a UserAlbumResponse,
 * keeping server order; an empty list gives an empty Albums.
 */
using System.Collections.Generic;

namespace API
{
	public class AlbumInfosResponse : Response
	{
		public List<UserAlbumResponse> Albums { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Albums = new List<UserAlbumResponse>();
			foreach (object current in ((List<object>)hash["a"]))
			{
				UserAlbumResponse userAlbumResponse = new UserAlbumResponse();
				userAlbumResponse.FromHash((Dictionary<string, object>)current);
				this.Albums.Add(userAlbumResponse);
			}
		}
	}
}
