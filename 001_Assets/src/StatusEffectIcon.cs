/*
 * Floats above a unit and cycles through icons for its ailments and its active conditional passive
 * effects, one every two seconds. Prepare binds the object to the actor with an offset taken from
 * the collider, subscribes to ailment changes and starts hidden. Show builds the rotation list,
 * and Update steps through it. Hide clears the list and deactivates everything. Ailment changes
 * rebuild the list only while the icon is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UniRx;


/// <summary>
/// 状態異常のエフェクト
/// </summary>
public class StatusEffectIcon : BattleMonoBehaviour
{
	[Serializable]
	public class IconPart
	{
		/// <summary>
		/// The ailment whose child object this part shows.
		/// </summary>
		public AilmentId ailmentId;
		public GameObject iconObject;

		public void LoadSprite(SpritePath iconPath)
		{
			// Only parts with a UI2DSprite can take a loaded sprite; others keep their prefab
			// look.
			var sprite = iconObject.GetComponent<UI2DSprite>();
			if (sprite == null) return;

			sprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(iconPath.AssetPath, iconPath.SpriteName);
		}
	}

	[SerializeField] GameObject balloonObject;

	[SerializeField] List<IconPart> iconPartList;

	int rotateIndex;
	float accumlateTime;

	bool isVisible;

	/// <summary>
	/// Built on first use; ToDictionary throws if two parts share an ailment id.
	/// </summary>
	Dictionary<int, IconPart> iconPartMap;
	public Dictionary<int, IconPart> IconPartMap {
		get {
			if (iconPartMap == null) {
				iconPartMap = iconPartList.ToDictionary(x => (int)x.ailmentId);
			}

			return iconPartMap;
		}
	}

	/// <summary>
	/// Seconds each icon stays before the next one.
	/// </summary>
	readonly float CHANGE_INTERVAL = 2.0f;

	List<RotateIconTask> rotateIcons = new List<RotateIconTask>();

	UnitActor Actor { get; set; }
	BattleUnit Unit { get { return Actor.Unit; } }

	/// <summary>
	/// iconId selects the IconPart and iconPath, when set, replaces its sprite; passive effects use
	/// id 0, so a part whose ailment id is 0 must exist.
	/// </summary>
	struct RotateIconTask
	{
		public int iconId;
		public SpritePath iconPath;

		public RotateIconTask(int iconId, SpritePath iconPath)
		{
			this.iconId = iconId;
			this.iconPath = iconPath;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Prepare(UnitActor actor)
	{
		Actor = actor;

		rotateIndex = 0;

		var charaModel = Actor.CharacterModel;
		var collider = Actor.CharacterModel.Collider;

		var offset = Vector2.zero;
		{
			// The offset is 38% of the collider width and its full height: a 2 by 3 collider gives
			// (0.76, 3).
			offset.x = collider.size.x * 0.38f;
			offset.y = collider.size.y;
		}

		var calculator = GetComponent<TransformBinder>();
			calculator.Bind(actor.gameObject, offset);

		Actor.Unit.OnUpdateAilmentsAsObservable().Subscribe(_ => {
			if (isVisible) {
				OnUpdateAilments();
			}
		}).AddTo(this);

		Hide();
	}

	void RotateIcon()
	{
		// Deactivating the object also stops Update, so rotation stays off until OnUpdateAilments
		// runs again.
		if (rotateIcons.Count == 0) {
			// オブジェクト切り替えだけでは動かないので、残しておきます
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
			return;
		}

		gameObject.SetActive(true);

		foreach (var part in iconPartList) {
			if (part.iconObject.activeSelf) {
				part.iconObject.SetActive(false);
			}
		}

		// After a rebuild the index is -1, so the first call shows entry 0; with 3 entries it then
		// runs 1, 2, 0.
		rotateIndex = (rotateIndex + 1) % rotateIcons.Count;

		balloonObject.SetActive(true);
		var task = rotateIcons[rotateIndex];
		var iconPart = IconPartMap[task.iconId];
		iconPart.iconObject.SetActive(true);

		if (!task.iconPath.IsEmpty) {
			iconPart.LoadSprite(task.iconPath);
		}
	}

	public void Show(bool isForce = false)
	{
		isVisible = true;
		OnUpdateAilments();
	}

	public void Hide()
	{
		isVisible = false;
		rotateIndex = -1;
		balloonObject.SetActive(false);

		foreach (var iconPart in iconPartList) {
			iconPart.iconObject.SetActive(false);
		}

		rotateIcons.Clear();

		gameObject.SetActive(false);
	}

	void OnUpdateAilments()
	{
		// Reset so the following RotateIcon shows the first entry.
		rotateIndex = -1;

		rotateIcons.Clear();

		// Distinct avoids showing the same ailment twice when it is stacked; ids without a
		// configured part are skipped.
		var ailmentIds = Unit.AilmentList.Select(x => x.Id).Distinct();

		foreach (var ailmentId in ailmentIds) {
			if (IconPartMap.ContainsKey(ailmentId)) {
				rotateIcons.Add(new RotateIconTask(ailmentId, SpritePath.Empty));
			}
		}

		foreach (var status in Unit.PassiveStatusEffect.StatusEffectList) {
			if (status.HasCondition && status.IsActive) {

				if (!status.IconPath.IsEmpty) {
					rotateIcons.Add(new RotateIconTask(0, status.IconPath));
				}
			}
		}

		// The timer restarts so the first icon stays a full interval.
		accumlateTime = 0f;
		RotateIcon();
	}

	void Update()
	{
		accumlateTime += Time.deltaTime;
		if (accumlateTime > CHANGE_INTERVAL) {
			// Subtracting keeps the leftover time: 2.03 seconds leaves 0.03, so the cadence does
			// not drift.
			accumlateTime -= CHANGE_INTERVAL;
			RotateIcon();
		}
	}
}
