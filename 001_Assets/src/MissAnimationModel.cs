/*
 * Spawns a pooled miss-animation object from a Resources prefab under a parent at a given
 * position, and returns a component taken from it; when the animation event hook reports finish,
 * the object goes back to the pool.
 */
using UnityEngine;

public class MissAnimationModel : MonoBehaviour {
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private AnimationEventHook animationEventHook;

	public static CriticalAnimationModel Spawn(Transform parent, Vector3 position)
	{
		var gameObjectSource = Resources.Load<GameObject>("Battle/Prefabs/UI/MissAnimation");
		var gameObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(gameObjectSource, parent, position);
		// A pooled object keeps its old transform, so scale and rotation are reset on every spawn.
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localRotation = Quaternion.identity;
		return gameObject.GetComponent<CriticalAnimationModel>();
	}

	private void Awake()
	{
		// Set once in Awake, so each reuse from the pool releases itself again when its animation
		// finishes.
		animationEventHook.onFinishHook = () => {
			SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(gameObject);
		};
	}
}
