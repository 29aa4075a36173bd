using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レガリアのメイン効果の説明(効果ごとに一行)
/// </summary>
public class RegaliaMainEffectPart : MonoBehaviour
{
	[SerializeField] UILabel effectLabel;

	public void Prepare(Regalia regalia)
	{
		var lines = new List<string>();
		var effects = regalia.MainEffects;
		var masters = regalia.Master.MainEffects;
		for (int i = 0; effects != null && masters != null && i < effects.Length && i < masters.Length; i++) {
			var line = RegaliaUtil.GenerateMainEffectLabel(effects[i], masters[i]);
			if (!string.IsNullOrEmpty(line)) {
				lines.Add(line);
			}
		}
		Show(lines);
	}

	public void Prepare(API.RegaliaDetailDataResponse regalia)
	{
		var lines = new List<string>();
		var effects = regalia.MainEffects;
		var masters = regalia.MainEffectsMaster;
		for (int i = 0; effects != null && masters != null && i < effects.Count && i < masters.Count; i++) {
			var master = masters[i];
			if (master == null || string.IsNullOrEmpty(master.EffectFormat)) {
				continue;
			}
			var value = new BattleParamKeyMap(effects[i].ParamMap).GetValueObject((BattleParamKey)master.EffectParamId);
			lines.Add(string.Format(master.EffectFormat, value));
		}
		Show(lines);
	}

	private void Show(List<string> lines)
	{
		gameObject.SetActive(true);
		effectLabel.text = string.Join("\n", lines.ToArray());
	}
}
