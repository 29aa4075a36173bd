// Stand-in for ExitGames.Client.Photon: Hashtable (property table whose missing keys read as null).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable()
		{
		}

		public Hashtable(int capacity) : base(capacity)
		{
		}

		public new object this[object key] {
			get {
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		internal void Merge(Hashtable changes)
		{
			foreach (KeyValuePair<object, object> pair in changes) {
				if (pair.Value == null) {
					Remove(pair.Key);
				} else {
					base[pair.Key] = pair.Value;
				}
			}
		}
	}
}
