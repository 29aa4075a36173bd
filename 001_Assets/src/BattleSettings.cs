/*
 * Serializable battle settings; the common-attack sound defaults to BeatC.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleSettings {
  public SoundEffect.Key commonAttackSEKey = SoundEffect.Key.BeatC;
}
