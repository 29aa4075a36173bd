/*
 * Spawns the selected particle prefab where a mouse ray from the main camera hits a collider
 * within 1000 units. The arrow keys move the selection, and the GUIText shows the selected
 * prefab's name every frame. Only the last spawned instance is kept in effectPrefab, and it is
 * destroyed when the selection changes.
 */
using UnityEngine;

public class FTCT02_SampleSceneGUI : MonoBehaviour {
	//GUITextで生成したPrefab名を表示
	public GUIText prefabName;

	//エフェクトのPrefab
	public GameObject[] particlePrefab;

	//生成順番
	public int particleNum;

	//生成する新しいオブジェクト
	private GameObject effectPrefab;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// Indices below 7 lift the spawn point 2.1 units above the hit; the others lift it only
		// 0.1.
		if(Input.GetMouseButtonDown(0)) { //もしクリックしたら
			
			//キャラクターの場合
			if (particleNum < 7) {
				//ゲームのカメラのPointから、マウスのある位置を映したときに映る空間内の位置座標を取得
				Ray mouseRay = Camera.main.ScreenPointToRay (Input.mousePosition);
				
				//ゲームウィンドウ上のマウス位置をRayに変換し、Rayが衝突したオブジェクトを取得したオブジェクトを取得
				RaycastHit hit;
				
				//もしRayがオブジェクトに衝突したら
				if (Physics.Raycast (mouseRay, out hit, 1000.0f)) {
					//マウスの位置にパーティクルのデータを更にその座標位置を取得
					//オブジェクトのY軸位置座標に＋2.1
					effectPrefab = (GameObject)Instantiate (particlePrefab[particleNum], new Vector3(hit.point.x, hit.point.y+2.1f, hit.point.z), Quaternion.Euler(0, 0, 0));
				}
			}
			//温泉と星の場合
			else {
				//ゲームのカメラのPointから、マウスのある位置を映したときに映る空間内の位置座標を取得
				Ray mouseRay = Camera.main.ScreenPointToRay (Input.mousePosition);
				
				//ゲームウィンドウ上のマウス位置をRayに変換し、Rayが衝突したオブジェクトを取得したオブジェクトを取得
				RaycastHit hit;
				
				//もしRayがオブジェクトに衝突したら
				if (Physics.Raycast (mouseRay, out hit, 1000.0f)) {
					//マウスの位置にパーティクルのデータを更にその座標位置を取得
					//オブジェクトのY軸位置座標に＋0.1
					effectPrefab = (GameObject)Instantiate (particlePrefab[particleNum], new Vector3(hit.point.x, hit.point.y+0.1f, hit.point.z), Quaternion.Euler(0, 0, 0));
				}
			}
		}
		
		//左矢印キーが押されたら
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			//前に生成したオブジェクトを消去する
			Destroy(effectPrefab);
			// Stepping left wraps index 0 to the last index, e.g. with 10 prefabs 0 becomes 9.
			particleNum--;
			if (particleNum < 0) {
				particleNum = particlePrefab.Length - 1;
			}
		}
		
		//右矢印キーが押されたら
		if(Input.GetKeyDown(KeyCode.RightArrow)) 
		{
			//前に生成したオブジェクトを消去する
			Destroy(effectPrefab);
			// Stepping right wraps past the last index back to 0.
			particleNum ++;
			if (particleNum > particlePrefab.Length-1) {
				particleNum = 0;
			}
		}
		
		//Textに生成するオブジェクト名を表示
		prefabName.text = particlePrefab[particleNum].name;
	}
}
