// Stand-in for NGUI: UIRoot (the UI's virtual screen height).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	// The height the UI is laid out for, in virtual pixels.
	public int activeHeight {
		get { return 720; }
	}
}
