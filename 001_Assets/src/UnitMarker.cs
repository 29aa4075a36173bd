using UnityEngine;

/// <summary>
/// ユニットに付く表示(HP/SPゲージ、状態異常アイコン、怒り状態のエフェクト).
/// </summary>
public class UnitMarker : MonoBehaviour
{
	[SerializeField]
	BattleUnitNav unitNav;

	[SerializeField]
	StatusEffectIcon statusEffectIcon;

	[SerializeField]
	GameObject angryEffect;

	public void Prepare(UnitActor actor)
	{
		if (unitNav != null) {
			unitNav.Prepare(actor.Unit, actor.gameObject);
		}
		if (statusEffectIcon != null) {
			statusEffectIcon.Prepare(actor);
		}
		HideAngryEffect();
	}

	public void ShowAll(bool isForce = false)
	{
		ShowGauge();
		ShowAilmentIcon(isForce);
	}

	public void HideAll(bool isForce = false)
	{
		HideGauge(isForce);
		HideAilmentIcon();
	}

	public void ShowGauge()
	{
		if (unitNav != null) {
			unitNav.Show();
		}
	}

	public void HideGauge(bool isForce = false)
	{
		if (unitNav != null) {
			unitNav.Hide(isForce);
		}
	}

	public void ShowAilmentIcon(bool isForce = false)
	{
		if (statusEffectIcon != null) {
			statusEffectIcon.Show(isForce);
		}
	}

	public void HideAilmentIcon()
	{
		if (statusEffectIcon != null) {
			statusEffectIcon.Hide();
		}
	}

	public void ShowAngryEffect()
	{
		if (angryEffect != null) {
			angryEffect.SetActive(true);
		}
	}

	public void HideAngryEffect()
	{
		if (angryEffect != null) {
			angryEffect.SetActive(false);
		}
	}
}
