using System.Collections.Generic;

namespace API
{
	/// <summary> MockResponse </summary>
	public class MockResponse
	{
		/// <summary cref="MockResponse" />
		public MockResponse()
		{
		}

		/// <summary>
		/// エンドポイント
		/// </summary>
		public string Endpoint { get; protected set; }

		/// <summary>
		/// Returns response preset
		/// </summary>
		public static MockResponse Create(string name)
		{
			return new MockResponse();
		}

		/// <summary>
		/// ToHash
		/// </summary>
		public virtual Dictionary<string, object> ToHash()
		{
			// A new empty map is returned on each call, so a caller may modify it without
			// affecting other calls.
			var ret = new Dictionary<string, object>();
			return ret;
		}
	}

}
