// Stand-in for NGUI: UIRoot (the UI's virtual screen height).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight {
		get { return manualHeight; }
	}
}
