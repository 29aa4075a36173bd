using UnityEngine;

public class FTCT02_VisibleBG : MonoBehaviour {
	//背景用のオブジェクト
	public GameObject BG;
	
	//トグルボタンにするためチェック
	public bool myCheck = true;
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// myCheck true means BG is shown; each click flips both.
	/// </summary>
	void OnMouseDown() {
		//もしクリックされたら背景オブジェクトを非表示
		if (myCheck) {
			BG.SetActive(false);
			myCheck = false;
		//再度クリックされたら表示
		} else if (!myCheck) {
			BG.SetActive(true);
			myCheck = true;
		}
	}
}
