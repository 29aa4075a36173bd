/*
 * Shows one sphere as a UI icon. Prepare fills in its sprite, tint and lock gauge from a Sphere.
 * UpdateState moves it from Default to Ready once the sphere reports ready, and plays the unlock
 * effect then. SetPosition places it at an anchor, snapping the first time and tweening after
 * that. A click forwards the sphere to the turn overlay unless the sphere manager is locked.
 * ActivateAsync spawns a pooled bullet actor, plays the use animation and then destroys the icon,
 * clearing moveDisposable first so a pending move callback is dropped.
 */
using System;
using System.Collections;

using UniRx;
using UnityEngine;

/// <summary>
/// UI上に表示される、スフィアのアイコン
/// </summary>
public class SphereIcon : BattleMonoBehaviour
{
	[SerializeField] Animator animator;

	[SerializeField] UISprite iconSprite;

	[SerializeField] UISlider lockSlider;
	[SerializeField] UISprite lockIconSprite;

	public Sphere Sphere { get; private set; }

	public int SphereId { get { return Sphere.Id; } }

	public int PositionIndex { get; private set; }
	public int PreviousPositionIndex { get; private set; }

	public SphereIconState State { get; private set; }

	/// <summary>
	/// -1 marks an icon that has never been placed; SetPosition checks it to snap instead of tween.
	/// </summary>
	private static int DEFAULT_POSITOIN_INDEX = -1;

	/// <summary>
	/// Holds the subscription of the running move tween; clearing it drops that tween's completion
	/// callback.
	/// </summary>
	CompositeDisposable moveDisposable = new CompositeDisposable();

	/// <summary>
	/// True when the sphere belongs to the local player; it decides the tint, whether the unlock
	/// animation runs and whether the anchor button is enabled.
	/// </summary>
	public bool IsControllable { get { return Battle.LocalPlayer.playerIndex == Sphere.PlayerIndex; } }

	void Awake()
	{
		PositionIndex = DEFAULT_POSITOIN_INDEX;
		PreviousPositionIndex = DEFAULT_POSITOIN_INDEX;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="sphere">Sphere.</param>
	public void Prepare(Sphere sphere)
	{
		Sphere = sphere;

		gameObject.SetActive(true);
		// The animator stays off until an animation is wanted; each Play method switches it on
		// first.
		animator.enabled = false;

		iconSprite.spriteName = SphereTemplate.GetIconSpriteName(sphere.Template, sphere.Strength);
		iconSprite.transform.localScale = Vector3.one;

		iconSprite.alpha = 1f;

		// Spheres of other players get a 0.8 grey tint instead of white.
		if (IsControllable) {
			iconSprite.color = Color.white;
		} else {
			iconSprite.color = new Color(0.8f, 0.8f, 0.8f);
		}

		UpdateLock(Sphere);
	}

	/// <summary>
	/// 状態を更新
	/// </summary>
	/// <param name="sphere">Sphere.</param>
	public void UpdateState(Sphere sphere)
	{
		Sphere = sphere;

		// Only Default reacts, and nothing here sets State back, so the unlock animation plays at
		// most once per icon; later calls just store the new sphere.
		switch (State) {
			// 初期化時にReadyの可能性がある
			case SphereIconState.Default:

				UpdateLock(sphere);

				if (sphere.IsReady) {
					State = SphereIconState.Ready;
					PlayUnlockAnimation();
				}

				break;
		}
	}

	public void UpdateLock(Sphere sphere)
	{
		if (sphere.IsLock) { // Stone初加入時の対応
			// The gauge shows the cost still missing: a CostRate of 0.3 gives a slider value of
			// 0.7.
			lockSlider.value = 1f - sphere.CostRate;
			lockIconSprite.gameObject.SetActive(true);
		} else {
			lockSlider.value = 0f;
			lockIconSprite.gameObject.SetActive(false);
		}
	}

	public void SetPosition(int positionIndex, Transform moveTransform)
	{
		// First placement jumps straight to the anchor and sets both indices, with no tween.
		if (PositionIndex == DEFAULT_POSITOIN_INDEX) {
			transform.position = moveTransform.position;
			PositionIndex = positionIndex;
			PreviousPositionIndex = positionIndex;
		} else if (PreviousPositionIndex != positionIndex) {
			MoveTo(moveTransform);
		}

		// The target is recorded at once, even while the tween is still running.
		PositionIndex = positionIndex;
	}

	void MoveTo(Transform moveTransform)
	{
		// Drops the previous tween's subscription so its completion cannot overwrite
		// PreviousPositionIndex.
		moveDisposable.Clear();

		// A 0.1 second linear move to the anchor's world position.
		var hash = iTween.Hash(
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"position", moveTransform.position,
			"isLocal", false
		);

		ObservableITween.MoveTo(gameObject, hash).
			Subscribe(_ => {
				// PositionIndex is read when the tween completes, so it reflects the latest
				// target.
				PreviousPositionIndex = PositionIndex;
			})
			.AddTo(moveDisposable);
	}

	/// <summary>
	/// Activate button on click
	/// </summary>
	/// <description>
	/// button component <see cref="SphereIconAnchor"/>
	/// </description>
	public void OnClickActivate()
	{
		// disabledは効いていないようなので、isLockでガード
		if (SphereManager.Instance.IsLock) {
			return;
		}

		UILayer.Footer.TurnOverlay.OnExecuteSphereActivate(Sphere);
	}

	public void ActivateAsync(SphereActivateCommand command)
	{
		// Runs the coroutine through an observable so the caller need not be a coroutine; the
		// result is not awaited.
		Observable.FromCoroutine(() => ActivateCoroutine(command))
			.Subscribe();
	}

	IEnumerator ActivateCoroutine(SphereActivateCommand command)
	{
		// Cancels any pending move before the icon is destroyed.
		moveDisposable.Clear();

		// The bullet starts from this icon's transform and runs in parallel; destroying the icon
		// does not wait for it.
		SpawnActorAsync(command).Subscribe();

		// ついでに元のオブジェクトも再生
		yield return PlayActivateAnimation().ToYieldInstruction();

		// 演出が終わったので、破棄
		Destroy(gameObject);
	}

	IObservable<UniRx.Unit> SpawnActorAsync(SphereActivateCommand command)
	{
		// Loads the bullet prefab and takes an instance from the object pool under the
		// BattleManager's "Tasks" child.
		var spherePaticlePrefab = Resources.Load<GameObject>("Battle/Prefabs/Game/SphereBullet");
		var parent = SingletonMonoBehaviour<BattleManager>.Instance.transform.Find("Tasks");
		var realObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(spherePaticlePrefab, parent, Vector3.zero);
		var actor = realObject.GetComponent<SphereActor>();
		return actor.PlayAsync(command, transform, Sphere);
	}

	void PlayUnlockAnimation()
	{
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SphereMax);

		// 自身が起動できるようになったのが演出できるように、他プレイヤーのスフィアの時は再生したくない
		if (!IsControllable) return;

		// Animatorではすぐ再生できないので、enable
		animator.enabled = true;

		// Sets the trigger and also forces the state, so the animation starts this frame.
		animator.SetTrigger("SphereUnlock");
		animator.Play("SphereUnlock");
	}

	void PlayCanUseAnimation()
	{
		// Animatorではすぐ再生できないので、enable
		animator.enabled = true;
		animator.SetTrigger("SphereCanUse");
		animator.Play("SphereCanUse");
	}

	IObservable<UniRx.Unit> PlayActivateAnimation()
	{
		// Animatorではすぐ再生できないので、enable
		animator.enabled = true;

		animator.SetTrigger("SphereUse");

		// Waits for the SphereUse state for at most 2 seconds; a timeout or error ends the stream
		// quietly so the coroutine still goes on to destroy the icon.
		return animator.PlayAsObservable("SphereUse")
			.Timeout(TimeSpan.FromSeconds(2))
			.CatchIgnore(); // animatorが取れなかった場合などのfail safeです
	}
}
