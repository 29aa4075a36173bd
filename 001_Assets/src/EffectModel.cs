/*
 * Effect animation-event target whose PlaySE resolves a sound key to an asset path and plays it
 * through the audio service.
 */
using UnityEngine;
using Photon;


public class EffectModel : AnimationEventTrigger {

    // ヒットDamage時に呼ばれる
    public void OnChainHit() {
    }

    public void PlaySE(SoundEffect.Key key) {
        var path = SoundEffect.AssetMap[key];
        AudioService.Instance.PlaySE(path);
    }
}
