/*
 * Keeps a shadow sprite under a character and shrinks it as the character rises off the ground.
 * Prepare supplies the two tracked transforms, loads the sprite and sets a base scale. Update does
 * nothing until then; afterwards it follows the shadow anchor each frame and scales scaleTransform
 * by an easing of height over maxDistance.
 */
using UnityEngine;

public class UnitShadowBinder : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	private Transform shadowTransform;
	private Transform stepTransform;
	public Transform scaleTransform;
	public float maxDistance = 200f;
	public EasingType easingType;

	private float defaultScale = 1.0f;
	private bool isInit;
	private EaseUtil.EasingFunc easingFunc;
	
	public void Prepare(CharacterAnimation animation)
	{
		this.shadowTransform = animation.ShadowTransform;
		this.stepTransform = animation.StepTransform;

		this.spriteRenderer.sprite =
			SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Battle/Sprites/Shadow");
		// Base scale is the collider width relative to a medium unit's collider width, never below
		// 1; a collider twice as wide gives 2.
		this.defaultScale = ComputeDefaultScale(animation);
			
		this.transform.localScale = new Vector3(this.defaultScale, this.defaultScale, 1.0f);

		this.isInit = true;
	}

    void Start()
    {
		this.easingFunc = EaseUtil.GetEasingFunc(this.easingType);
	}

	void Update()
	{
		if (!this.isInit) return;

		//	ユニットの位置に影を同期させてるだけ
		this.transform.position = this.shadowTransform.position;

		// Get Rate 地上との距離
		var floatingHeight = Mathf.Abs(this.stepTransform.position.y - this.shadowTransform.position.y);
		if (Mathf.Approximately(floatingHeight, 0f))
		{
			// At ground height, scaleTransform keeps the last scale set.
			return;
		}
		// The height is converted into this object's local space, so this object's own scale
		// changes the measured distance.
		var floatingDistance = this.transform.InverseTransformVector(0, floatingHeight, 0).magnitude;
		if (floatingDistance > 0f && this.maxDistance > 0f) 
		{
			// Set scale easing
			var rate = floatingDistance / this.maxDistance;
			// rate is 0 on the ground and 1 at maxDistance; easing from 1 to 0 shrinks the shadow
			// as height grows.
			var scale = this.defaultScale * this.easingFunc(1f, 0f, rate);
			this.scaleTransform.localScale = new Vector3(scale, scale, 1.0f);
		}
	}

	private float ComputeDefaultScale(CharacterAnimation animation)
	{
		UnitMasterData.SizeType sizeType = UnitMasterData.SizeType.Medium;
		Vector2 defaultSize = CharacterAnimation.UNIT_COLLIDER_SIZE_MAP[sizeType];
		float defaultWidth = defaultSize.x;

		float airUnitWidth = animation.Collider.size.x;
		return Mathf.Max(airUnitWidth / defaultWidth, 1.0f);
	}
}
