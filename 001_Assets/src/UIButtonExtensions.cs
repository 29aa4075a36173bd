using System;
using UniRx;

/// <summary>
/// NGUI のボタンの拡張
/// </summary>
public static class UIButtonExtensions
{
    /// <summary>
    /// タップのたびに流れるストリーム (購読をやめると onClick から外れる)
    /// </summary>
    public static IObservable<UniRx.Unit> OnClickAsObservable(this UIButton button)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            var clickDelegate = new EventDelegate(() => observer.OnNext(UniRx.Unit.Default));
            button.onClick.Add(clickDelegate);
            return Disposable.Create(() => EventDelegate.Remove(button.onClick, clickDelegate));
        });
    }

    /// <summary>
    /// タップのたびに value が流れるストリーム
    /// </summary>
    public static IObservable<T> OnClickAsObservable<T>(this UIButton button, T value)
    {
        return button.OnClickAsObservable().Select(_ => value);
    }

    /// <summary>
    /// onClick を action だけにする
    /// </summary>
    public static void SetOnClick(this UIButton button, Action action)
    {
        EventDelegate.Set(button.onClick, () => action());
    }

    /// <summary>
    /// 押せる・押せないを切り替え、色をその状態にする (immediate なら即座に)
    /// </summary>
    public static void SetEnabled(this UIButton button, bool enabled, bool immediate = false)
    {
        button.isEnabled = enabled;
        button.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, immediate);
    }
}
