// Stand-in for the MAT (Mobile App Tracking / TUNE) SDK: MATEvent, MATItem and the MATDelegate callback component.
using UnityEngine;

namespace MATSDK
{
	public class MATEvent
	{
		public string name;
		public int? level;
		public double? revenue;
		public string currencyCode;
		public string contentId;
		public string receipt;
		public string receiptSignature;
		public MATItem[] eventItems;

		public MATEvent(string name)
		{
			this.name = name;
		}
	}

	public class MATItem
	{
		public string name;
		public double? revenue;
		public string attribute1;
		public string attribute2;

		public MATItem(string name)
		{
			this.name = name;
		}
	}

	public class MATDelegate : MonoBehaviour
	{
	}
}
