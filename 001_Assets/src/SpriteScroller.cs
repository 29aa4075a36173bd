/*
 * Scrolls a set of sprites at one velocity and moves each sprite that leaves the screen to the far
 * end of the row, making an endless strip. Start turns the camera's viewport corners at the far
 * clip plane into world coordinates. Update moves every sprite. LateUpdate then checks each sprite
 * against the screen edges and changes only its x.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 複数のSpriteを横にScrollさせる
/// </summary>
public class SpriteScroller : MonoBehaviour
{
	[SerializeField]
	private Camera mainCamera;

	[SerializeField]
	private List<SpriteRenderer> spriteList;

	/// <summary>
	/// 処理のためのスクリーン
	/// </summary>
	private Rect screenRect;
	private Bounds screenBounds;

	/// <summary>
	/// スクロールの速度
	/// </summary>
	[SerializeField]
	private Vector3 velocity;
	public Vector3 Velocity
	{
		get
		{
			return velocity;
		}
		set
		{
			this.velocity = value;
		}
	}

	void Start()
	{
		// スクリーン両端のWorld座標の取得
		var screenTopLeft = mainCamera.ViewportToWorldPoint(new Vector3(0,1, mainCamera.farClipPlane));
		// Viewport (0,1) is the top-left corner and (1,0) the bottom-right one.
		var screenBottomRight = mainCamera.ViewportToWorldPoint(new Vector3(1, 0, mainCamera.farClipPlane));

		// スクリーンの矩形を作成
		screenBounds = new Bounds(
			Vector3.zero,
			new Vector3(
				screenBottomRight.x - screenTopLeft.x,
				screenBottomRight.y - screenTopLeft.x,
				0
			)
		);
		// Left and right come from the corner x values and are the edges used for wrapping.
		screenRect = Rect.MinMaxRect(screenTopLeft.x, screenTopLeft.y, screenBottomRight.x, screenBottomRight.y);
	}

	void Update()
	{
		// 力ずくでSprite達を移動させます、スクリーン内を常に動く演出用
		foreach(SpriteRenderer sp in this.spriteList)
		{
			// Scaled by frame time: a velocity of (-2,0,0) over 0.5 seconds moves a sprite 1 unit
			// left.
			sp.transform.position += this.velocity * Time.deltaTime;
		}
	}

	void LateUpdate()
	{
		// 計算しやすいようにSpriteごとにスクロールさせる
		foreach (SpriteRenderer spriteRenderer in this.spriteList)
		{
			//Vectorの取得処理
			Vector3 vector = spriteRenderer.transform.position;

			//XがマイナスならTopを参照、XがプラスならButtomを参照
			if (this.velocity.x > 0)
			{
				// A sprite wraps only after its whole bounds have passed the right edge.
				if (spriteRenderer.bounds.min.x > screenRect.right)
				{
					//一番左のSpriteを取得
					float btmX = this.spriteList.Min(sp => sp.transform.position.x);

					//一番左のSpriteの左隣に配置
					vector.x = btmX - spriteRenderer.bounds.size.x + 0.04f;
				}
			}
			if (this.velocity.x < 0)
			{
				// Mirror case: a sprite wraps once its whole bounds have passed the left edge, and
				// goes right of the rightmost sprite.
				if (spriteRenderer.bounds.max.x < screenRect.left)
				{
					//一番右のSpriteを取得
					float topX = this.spriteList.Max(sp => sp.transform.position.x);

					//一番右のSpriteの右隣に配置
					vector.x = topX + spriteRenderer.bounds.size.x - 0.04f;
				}
			}

			// 各Spriteのx成分を、プログラムの始まりの位置に変更
			spriteRenderer.transform.position = vector;
		} //Sprite loop終了
	}
}
