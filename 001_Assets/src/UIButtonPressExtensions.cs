using System;
using UniRx;

/// <summary>
/// ボタンの押し方 (効果音つきのタップ、長押し) の拡張
/// </summary>
public static class UIButtonPressExtensions
{
    /// <summary>
    /// タップで決定音を鳴らしてから流れるストリーム
    /// </summary>
    public static IObservable<UniRx.Unit> OnClickWithSoundAsObservable(this UIButton button)
    {
        return button.OnClickAsObservable().Do(_ => SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall));
    }

    /// <summary>
    /// 押し続けている間くり返し action を呼ぶ
    /// </summary>
    public static void SetOnHoldPress(this UIButton button, Action action)
    {
        var holdPress = button.gameObject.AddMissingComponent<HoldPressComponent>();
        EventDelegate.Set(holdPress.onHoldPress, () => action());
    }
}
