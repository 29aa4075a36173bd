using UnityEngine;

/// <summary>
/// 画面に出すユニットの見た目(モーションと当たり判定).
/// </summary>
public class CharacterModel : MonoBehaviour
{
	CharacterAnimation characterAnimation;

	public Unit Unit { get; private set; }

	public GameObject Container { get; private set; }

	public CharacterAnimation Animation
	{
		get { return characterAnimation ?? (characterAnimation = gameObject.AddMissingComponent<CharacterAnimation>()); }
	}

	public BoxCollider2D Collider
	{
		get { return Animation.Collider; }
	}

	/// <summary>
	/// 当たり判定の中心(ワールド座標).
	/// </summary>
	public Vector3 CenterPosition
	{
		get { return transform.TransformPoint(new Vector3(Collider.offset.x, Collider.offset.y, 0f)); }
	}

	/// <summary>
	/// ユニットを置いたコンテナから見た中心(ワールド座標). コンテナがない時は CenterPosition.
	/// </summary>
	public Vector3 ContainerCenterPosition
	{
		get
		{
			if (Container == null) {
				return CenterPosition;
			}
			var local = Container.transform.InverseTransformPoint(CenterPosition);
			return Container.transform.TransformPoint(new Vector3(local.x, local.y, 0f));
		}
	}

	/// <summary>
	/// 当たり判定の範囲(ワールド座標).
	/// </summary>
	public Bounds Bounds
	{
		get
		{
			var size = Collider.size;
			var scale = transform.lossyScale;
			return new Bounds(CenterPosition, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0f));
		}
	}

	public void Prepare(Unit unit, GameObject container)
	{
		Unit = unit;
		Container = container;
		Animation.Prepare(unit, false);
		Animation.Idle();
	}

	public void Teardown()
	{
		Animation.ClearOverlayColor();
		Animation.DressupHelper.DetachItems();
	}
}
