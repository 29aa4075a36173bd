using UnityEngine;

/// <summary>
/// ダメージ・回復の数字.
/// </summary>
public class DamageNumbersModel : MonoBehaviour
{
	static readonly Color DAMAGE_COLOR = Color.white;
	static readonly Color CRITICAL_COLOR = new Color32(0xFF, 0xE6, 0x32, 0xFF);
	static readonly Color HEAL_COLOR = new Color32(0x50, 0xFF, 0x8C, 0xFF);

	[SerializeField]
	UILabel label;

	public void Prepare(Damage damage)
	{
		if (label == null) {
			return;
		}
		if (damage.IsMiss) {
			label.text = "MISS";
			label.color = DAMAGE_COLOR;
			return;
		}
		label.text = damage.AbsAmount.ToString();
		if (damage.Amount < 0) {
			label.color = HEAL_COLOR;
		} else if (damage.IsCritical) {
			label.color = CRITICAL_COLOR;
		} else {
			label.color = DAMAGE_COLOR;
		}
	}
}
