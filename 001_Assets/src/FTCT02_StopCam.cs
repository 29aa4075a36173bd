using UnityEngine;

public class FTCT02_StopCam : MonoBehaviour {
	
	//アニメーションしているカメラオブジェクトを代入
	public GameObject camObject;
	
	//カメラオブジェクト自身
	private Animator camAnim;
	
	//トグルボタンにするためチェック
	public bool myCheck = true;
	
	// Use this for initialization
	void Start () {
		//オブジェクトのAnimatorを取得
		camAnim = camObject.GetComponent<Animator>();
	}
	
	/// <summary>
	/// Toggles camera Animator speed between 0 and 1; myCheck true means it is playing, so a click
	/// freezes it.
	/// </summary>
	void OnMouseDown() {
		//もしクリックされたらアニメーションを止める
		if (myCheck) {
			camAnim.speed = 0;
			myCheck = false;
		//再度クリックされたらアニメーションを再開
		} else if (!myCheck) {
			camAnim.speed = 1;
			myCheck = true;
		}
	}
}
