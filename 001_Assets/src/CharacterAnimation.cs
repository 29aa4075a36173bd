using System;
using System.Collections;
using System.Collections.Generic;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// ユニットのモーション(SpriteStudio)の再生.
/// モーションの長さとヒットフレームは FrameData で持ち、時間で進める.
/// </summary>
public class CharacterAnimation : MonoBehaviour
{
	public static readonly float MOVE_DURATION = 0.3f;
	public static readonly int FRAME_RATE = 30;

	public static readonly Dictionary<UnitMasterData.SizeType, Vector2> UNIT_COLLIDER_SIZE_MAP = new Dictionary<UnitMasterData.SizeType, Vector2> {
		{ UnitMasterData.SizeType.ExtraSmall,	new Vector2(40f, 40f) },
		{ UnitMasterData.SizeType.Small,		new Vector2(50f, 50f) },
		{ UnitMasterData.SizeType.Medium,		new Vector2(60f, 70f) },
		{ UnitMasterData.SizeType.Large,		new Vector2(90f, 100f) },
		{ UnitMasterData.SizeType.ExtraLarge,	new Vector2(140f, 160f) },
	};

	public static class MotionName
	{
		public const string Idle = "wait";
		public const string Run = "run";
		public const string Attack = "attack";
		public const string Skill = "skill";
		public const string Damage = "damage";
		public const string Death = "death";
		public const string Victory = "win";
		public const string MyPageIdle = "mypage_wait";
		public const string MyPageVictory = "mypage_win";
		public const string MyPageDamage = "mypage_damage";
	}

	/// <summary>
	/// モーションの長さとヒットするフレーム.
	/// </summary>
	public class FrameData
	{
		public static readonly FrameData Default = new FrameData(30, new List<int> { 12 });

		public FrameData(int length, List<int> hitFrames)
		{
			Length = length;
			HitFrames = hitFrames;
		}

		public int Length { get; private set; }
		public List<int> HitFrames { get; private set; }

		public int FirstHitFrame { get { return HitFrames.Count > 0 ? HitFrames[0] : 0; } }
		public int LastHitFrame { get { return HitFrames.Count > 0 ? HitFrames[HitFrames.Count - 1] : 0; } }

		public float Duration { get { return (float)Length / FRAME_RATE; } }
		public float FirstHitFrameTime { get { return (float)FirstHitFrame / FRAME_RATE; } }
		public float LastHitFrameTime { get { return (float)LastHitFrame / FRAME_RATE; } }

		/// <summary>
		/// hitCount 回ヒットする攻撃(4フレーム間隔).
		/// </summary>
		public static FrameData ForHits(int hitCount)
		{
			var hitFrames = new List<int>();
			for (int i = 0; i < Mathf.Max(hitCount, 1); i++) {
				hitFrames.Add(12 + i * 4);
			}
			return new FrameData(hitFrames[hitFrames.Count - 1] + 18, hitFrames);
		}
	}

	/// <summary>
	/// 着せ替えパーツの付け外し.
	/// </summary>
	public class Dressup
	{
		readonly Dictionary<string, Texture2D> attachedMap = new Dictionary<string, Texture2D>();

		public IEnumerable<string> AttachedParts { get { return attachedMap.Keys; } }

		public void AttachItem(string partsName, Texture2D texture)
		{
			attachedMap[partsName] = texture;
		}

		public void DetachItem(string partsName)
		{
			attachedMap.Remove(partsName);
		}

		public void DetachItems()
		{
			attachedMap.Clear();
		}
	}

	Unit unit;
	bool isUI;
	bool isLocked;
	Coroutine motionCoroutine;
	Deferred motionDeferred;
	Camera targetCamera;
	Color overlayColor = Color.clear;
	Dressup dressupHelper;
	Script_SpriteStudio_Root ssPartsRoot;
	BoxCollider2D boxCollider;

	public string CurrentMotion { get; private set; }

	public Color OverlayColor { get { return overlayColor; } }

	public int SortingOrder { get; private set; }

	public Dressup DressupHelper
	{
		get { return dressupHelper ?? (dressupHelper = new Dressup()); }
	}

	public Script_SpriteStudio_Root SsPartsRoot
	{
		get { return ssPartsRoot ?? (ssPartsRoot = gameObject.AddMissingComponent<Script_SpriteStudio_Root>()); }
	}

	public BoxCollider2D Collider
	{
		get { return boxCollider ?? (boxCollider = gameObject.AddMissingComponent<BoxCollider2D>()); }
	}

	public Transform ShadowTransform { get { return transform; } }

	public Transform StepTransform { get { return SsPartsRoot.transform; } }

	public FrameData AttackFrameData
	{
		get { return FrameData.ForHits(unit != null ? unit.AttackCount : 1); }
	}

	public void Prepare(Unit unit, bool isUI)
	{
		this.unit = unit;
		this.isUI = isUI;
		isLocked = false;

		var sizeType = unit != null && unit.Master != null ? unit.Master.SizeTypeId : UnitMasterData.SizeType.Medium;
		Vector2 size;
		if (!UNIT_COLLIDER_SIZE_MAP.TryGetValue(sizeType, out size)) {
			size = UNIT_COLLIDER_SIZE_MAP[UnitMasterData.SizeType.Medium];
		}
		Collider.size = size;
		Collider.offset = new Vector2(0f, size.y / 2f);

		if (unit != null && unit.DressupMap != null) {
			foreach (var item in unit.EquippedDressupParts) {
				AttachItem(item);
			}
		}
	}

	public FrameData GetAnimationFrameOrDefault(UnitMotionType motionType)
	{
		switch (motionType) {
		case UnitMotionType.Attack:
			return AttackFrameData;
		case UnitMotionType.Skill:
			return FrameData.ForHits(1);
		}
		return FrameData.Default;
	}

	public void SetTargetCamera(Camera camera)
	{
		targetCamera = camera;
	}

	public void SetSortingOrder(int order)
	{
		SortingOrder = order;
		foreach (var renderer in GetComponentsInChildren<Renderer>()) {
			renderer.sortingOrder = order;
		}
	}

	/// <summary>
	/// 勝利ポーズなどの後、他のモーションに変わらないようにする.
	/// </summary>
	public void Lock()
	{
		isLocked = true;
	}

	public void AttachItem(DressupItem item)
	{
		if (item == null || string.IsNullOrEmpty(item.DefaultPartsName)) {
			return;
		}
		var texture = SingletonMonoBehaviour<ResourceService>.Instance.Load<Texture2D>(item.PartsPath);
		DressupHelper.AttachItem(item.DefaultPartsName, texture);
	}

	/// <summary>
	/// 左右を反転する.
	/// </summary>
	public void Flip()
	{
		var scale = transform.localScale;
		transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
	}

	/// <summary>
	/// 復活: 色を戻して待機に戻る.
	/// </summary>
	public void Revive()
	{
		isLocked = false;
		ClearOverlayColor();
		gameObject.SetActive(true);
		Idle();
	}

	//----------------------------------------------------
	// ループするモーション.

	public void PlayLoopAnimation(string motionName)
	{
		if (isLocked) {
			return;
		}
		StopMotion();
		CurrentMotion = motionName;
		PlaySsAnimation(motionName, 0);
	}

	public void Idle()				{ PlayLoopAnimation(MotionName.Idle); }
	public void Run()				{ PlayLoopAnimation(MotionName.Run); }
	public void AttackLoop()		{ PlayLoopAnimation(MotionName.Attack); }
	public void Victory()			{ PlayLoopAnimation(MotionName.Victory); }
	public void MyPageIdle()		{ PlayLoopAnimation(MotionName.MyPageIdle); }
	public void MyPageLoop()		{ PlayLoopAnimation(MotionName.MyPageIdle); }

	//----------------------------------------------------
	// 1回だけのモーション.

	public Promise MyPageVictory()
	{
		return PlayOnetime(MotionName.MyPageVictory, null);
	}

	public Promise MyPageDamage()
	{
		return PlayOnetime(MotionName.MyPageDamage, null);
	}

	public Promise Damage()
	{
		return PlayOnetime(MotionName.Damage, null);
	}

	public Promise Death()
	{
		return PlayOnetime(MotionName.Death, null);
	}

	/// <summary>
	/// モーションを1回再生し、ヒットフレームごとに onHit を呼ぶ. 終わると Promise が解決する.
	/// </summary>
	public Promise PlayOnetime(string motionName, Action<Library_SpriteStudio.Data.AttributeUserData> onHit)
	{
		var frameData = motionName == MotionName.Attack || motionName == MotionName.Skill || onHit != null
			? AttackFrameData
			: FrameData.Default;
		return PlayOnetime(motionName, frameData, onHit);
	}

	public Promise PlayOnetime(string motionName, FrameData frameData, Action<Library_SpriteStudio.Data.AttributeUserData> onHit)
	{
		var deferred = new Deferred();
		StopMotion();
		CurrentMotion = motionName;
		PlaySsAnimation(motionName, 1);
		if (!isActiveAndEnabled) {
			FireHits(frameData, 0, onHit);
			return deferred.Resolve();
		}
		motionDeferred = deferred;
		motionCoroutine = StartCoroutine(PlayOnetimeCoroutine(frameData, onHit, deferred));
		return deferred;
	}

	IEnumerator PlayOnetimeCoroutine(FrameData frameData, Action<Library_SpriteStudio.Data.AttributeUserData> onHit, Deferred deferred)
	{
		float elapsed = 0f;
		int hitIndex = 0;
		while (elapsed < frameData.Duration) {
			elapsed += Time.deltaTime;
			int frame = Mathf.FloorToInt(elapsed * FRAME_RATE);
			while (hitIndex < frameData.HitFrames.Count && frame >= frameData.HitFrames[hitIndex]) {
				hitIndex = FireHits(frameData, hitIndex, onHit, hitIndex + 1);
			}
			yield return null;
		}
		FireHits(frameData, hitIndex, onHit);
		motionCoroutine = null;
		motionDeferred = null;
		deferred.Resolve();
	}

	static int FireHits(FrameData frameData, int from, Action<Library_SpriteStudio.Data.AttributeUserData> onHit, int to = int.MaxValue)
	{
		int end = Mathf.Min(to, frameData.HitFrames.Count);
		for (int i = from; i < end; i++) {
			if (onHit != null) {
				onHit(new Library_SpriteStudio.Data.AttributeUserData { Text = "hit" });
			}
		}
		return Mathf.Max(end, from);
	}

	void StopMotion()
	{
		if (motionCoroutine != null) {
			StopCoroutine(motionCoroutine);
			motionCoroutine = null;
			var stoppedDeferred = motionDeferred;
			motionDeferred = null;
			if (stoppedDeferred != null) {
				stoppedDeferred.Resolve();
			}
		}
	}

	void PlaySsAnimation(string motionName, int timesPlay)
	{
		int index = SsPartsRoot.IndexGetAnimation(motionName);
		if (index >= 0) {
			SsPartsRoot.AnimationPlay(index, timesPlay);
		}
	}

	//----------------------------------------------------
	// 色.

	/// <summary>
	/// 指定色で count 回点滅する.
	/// </summary>
	public IObservable<UniRx.Unit> BlinkObservable(float duration, int count, Color color)
	{
		if (!isActiveAndEnabled) {
			return Observable.Return(UniRx.Unit.Default);
		}
		return Observable.FromCoroutine(() => BlinkCoroutine(duration, count, color));
	}

	IEnumerator BlinkCoroutine(float duration, int count, Color color)
	{
		for (int i = 0; i < count; i++) {
			SetOverlayColor(color);
			yield return new WaitForSeconds(duration);
			ClearOverlayColor();
			yield return new WaitForSeconds(duration);
		}
	}

	public void SetOverlayColor(Color color)
	{
		overlayColor = color;
	}

	public void ClearOverlayColor()
	{
		overlayColor = Color.clear;
	}
}
