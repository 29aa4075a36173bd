/*
 * Shows a stamp in a balloon. Play sets the stamp sprite, activates the object and starts the
 * animator's default animation. The animation-finished event hides the object again. The
 * two-argument Play first picks the balloon: a numbered player balloon for positive numbers, the
 * plain system balloon otherwise.
 */
using UnityEngine;
using UniRx;

public class StampBalloon : MonoBehaviour
{
	[SerializeField] Animator animator;

	[SerializeField] UI2DSprite stampSprite;
	[SerializeField] UISprite balloonSprite;
	[SerializeField] UISprite playerBalloonSprite;

	AnimationEventTrigger  eventTrigger;

	/// <summary>
	/// Starts at -1, so the first two-argument Play with any other number sets up the balloon
	/// sprites.
	/// </summary>
	int playerNumber = -1;

	void Awake()
	{
		// The AnimationEventTrigger must sit on the animator's object; the subscription lasts as
		// long as this component.
		eventTrigger = animator.GetComponent<AnimationEventTrigger>();

		// 演出終了でオブジェクトを非アクティブにさせる
		eventTrigger.OnAnimationFinishAsObservable().Subscribe(_ => OnFinish())
			.AddTo(this);
	}

	public void Play(int stampId)
	{
		stampSprite.sprite2D = Stamp.getStamp(stampId).Sprite;

		gameObject.SetActive(true);
		eventTrigger.Animator.PlayDefault();
	}

	public void Play(int stampId, int playerNumber)
	{
		// 切り替え時だけ変更する
		if (this.playerNumber != playerNumber) {
			if (playerNumber > 0) { // 1以上はプレイヤー
				// プレイヤー通知
				balloonSprite.gameObject.SetActive(false);
				playerBalloonSprite.gameObject.SetActive(true);

				// Player 2 uses the sprite "2PStampBalloon".
				playerBalloonSprite.spriteName = string.Format("{0}PStampBalloon", playerNumber);
			} else {
				// システム通知
				balloonSprite.gameObject.SetActive(true);
				playerBalloonSprite.gameObject.SetActive(false);
			}
		}

		Play(stampId);
	}

	void OnFinish()
	{
		gameObject.SetActive(false);
	}
}
