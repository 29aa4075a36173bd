/*
 * Adds page indicators under a banner carousel and highlights the one that matches the centered
 * banner. Prepare looks up the parts and must run after the grid holds its banners. With one
 * banner or none, nothing is built and no callbacks are set.
 */
using UnityEngine;

/// <summary>
/// ホームバナーインジケーター
/// </summary>
public class HomeBannerIndicator : MonoBehaviour
{
	/// <summary>インジケーター</summary>
	Transform indicator;

	/// <summary>グリッド</summary>
	UIGrid grid;

	/// <summary>フリックコンポーネント</summary>
	UICenterOnChild centerOnChild;

	/// <summary>
	/// バナーの取得とインスタンス化
	/// </summary>
	public void Prepare ()
	{
		indicator = transform.Find ("Indicators");
		grid = transform.Find ("Scroll View/grid").GetComponent<UIGrid> ();
		centerOnChild = transform.Find ("Scroll View/grid").GetComponent<UICenterOnChild> ();
		PrepareIndicator ();
	}

	/// <summary>
	/// インジケータ生成
	/// </summary>
	void PrepareIndicator()
	{
		// バナーが１つのみはインジケーターを表示しない
        if (this.grid.transform.childCount <= 1)
		{
			return;
		}
			
		// インジケーターはバナーと違って大量に生成されないので、バナーのように
		// プールを使用せずに生成・キャッシュを行う
		GameObject indicatorPrefab = Resources.Load<GameObject>("Common/Prefabs/IndicatorItem");
		int childCount = this.grid.transform.childCount;
		for (int i=0; i < childCount; i++) {
			// Indicators are named 1 to n, and the centering callback matches them to banners by
			// name, so the banners must be named the same way.
			int itemNumber = i+1;
			string name = itemNumber.ToString();
			var item = NGUITools.AddChild(this.indicator.gameObject, indicatorPrefab);
			item.name = name;
			item.transform.localScale = new Vector3(0.8f ,0.8f ,0);
		}
        
        this.indicator.GetComponent<UIGrid>().Reposition();

        // The grid must already carry a FlickCarouselComponent, because it is fetched here rather
        // than added.
        var carousel = this.grid.GetComponent<FlickCarouselComponent>();
        carousel.Prepare(this.centerOnChild);

		carousel.onFlick = (FlickComponent.Direction direction) => {
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		};  

		this.centerOnChild.onCenter = (GameObject centeredObject) => 
		{
			if (centeredObject == null)
			{
				return;
			}

			UISprite[] indicators = 
				this.indicator.GetComponentsInChildren<UISprite>();
			
			foreach (var indicatorSprite in indicators) 
			{	
				// The matching indicator gets carousel01 and all others get carousel00.
				bool isChoosen = indicatorSprite.name == centeredObject.name;
				indicatorSprite.spriteName = isChoosen == false ? "carousel00" : "carousel01";
			}
        };
	}
}
