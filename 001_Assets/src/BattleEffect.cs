using UnityEngine;

/// <summary>
/// 戦闘エフェクト1つ. 再生すると表示し、長さが過ぎると隠す.
/// </summary>
public class BattleEffect : MonoBehaviour
{
	[SerializeField]
	EffectPosition spawnPosition = EffectPosition.Center;

	[SerializeField]
	float duration = 1.0f;

	public EffectPosition SpawnPosition
	{
		get { return spawnPosition; }
	}

	public void Play()
	{
		CancelInvoke("Finish");
		gameObject.SetActive(true);
		var animator = GetComponent<Animator>();
		if (animator != null) {
			animator.Play(0, -1, 0f);
		}
		Invoke("Finish", duration);
	}

	void Finish()
	{
		gameObject.SetActive(false);
	}
}
