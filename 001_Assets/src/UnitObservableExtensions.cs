/*
 * Exposes a unit's HP and SP delegates as observables. Each subscription adds a handler to the
 * delegate, and disposing the subscription removes it again.
 */
using System;
using UniRx;

/// <summary>
/// ユニットObservable拡張
/// </summary>
public static class UnitObservableExtensions {
    public static IObservable<int> HpDelegateAsObservable(this Unit source) {
        return Observable.FromEvent<int>(
            h => source.hpDelegate += h,
            h => source.hpDelegate -= h);
    }

    public static IObservable<int> SpDelegateAsObservable(this Unit source) {
        return Observable.FromEvent<int>(
            h => source.spDelegate += h,
            h => source.spDelegate -= h);
    }
}
