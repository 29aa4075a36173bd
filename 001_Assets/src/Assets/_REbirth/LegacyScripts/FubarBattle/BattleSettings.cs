using System;
using UI;
using UnityEngine;
using Wizardry.Serialization;

[Serializable]
public class BattleSettings {
  public SoundEffect.Key commonAttackSEKey = SoundEffect.Key.BeatC;
}
