/*
 * Classifies each press as a tap on a unit or on empty field, and as short or long, and publishes
 * each kind on its own lazily created Subject. OnPress(true) records what was hit and when. Update
 * then emits a long tap once the press has lasted over half a second, and OnPress(false) emits a
 * short tap. Both paths reset the state to None, so a press that already fired a long tap emits
 * nothing on release.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class FieldTapListener : MonoBehaviour
{
    enum Type
    {
        None,
        Character,
        Field
    }

    private static readonly float LONG_TAP_THRESHOLD = 0.5f;

    Type type = Type.None;
    float tappedTime = 0.0f;
    UnitActor actor = null;

    /// <summary>
    /// Each subject exists only after its accessor has been called once; events raised before that
    /// are dropped, not buffered.
    /// </summary>
    Subject<UnitActor> onTapCharacterSubject;
    Subject<UnitActor> onLongTapCharacterSubject;
    Subject<UniRx.Unit> onTapFieldSubject;
    Subject<UniRx.Unit> onLongTapFieldSubject;

    public IObservable<UnitActor> OnTapCharacter()
    {
        return onTapCharacterSubject ?? (onTapCharacterSubject = new Subject<UnitActor>());
    }

    public IObservable<UnitActor> OnLongTapCharacter()
    {
        return onLongTapCharacterSubject ?? (onLongTapCharacterSubject = new Subject<UnitActor>());
    }

    public IObservable<UniRx.Unit> OnTapField()
    {
        return onTapFieldSubject ?? (onTapFieldSubject = new Subject<UniRx.Unit>());
    }

    public IObservable<UniRx.Unit> OnLongTapField()
    {
        return onLongTapFieldSubject ?? (onLongTapFieldSubject = new Subject<UniRx.Unit>());
    }

    void Update()
    {
        if (type == Type.None)
        {
            return;
        }

        // Clamped at zero so a negative difference never counts. A press started at 10.0 s fires
        // the long tap on the first frame after 10.5 s.
        float tappedDuration = Mathf.Max(Time.time - tappedTime, 0.0f);
        if (tappedDuration > LONG_TAP_THRESHOLD)
        {
            OnLongTap();
        }
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            OnTapStart();
        }
        else
        {
            OnShortTap();
        }
    }

    void OnShortTap()
    {
        // Type is already None here when Update fired a long tap, so no case matches and the
        // release only resets the state.
        switch (type)
        {
            case Type.Character:
                if (onTapCharacterSubject != null)
                {
                    onTapCharacterSubject.OnNext(actor);
                }
                break;

            case Type.Field:
                if (onTapFieldSubject != null)
                {
                    onTapFieldSubject.OnNext(UniRx.Unit.Default);
                }
                break;
        }

        ResetTapState();
    }

    void OnLongTap()
    {
        switch (type)
        {
            case Type.Character:
                if (onLongTapCharacterSubject != null)
                {
                    onLongTapCharacterSubject.OnNext(actor);
                }
                break;

            case Type.Field:
                if (onLongTapFieldSubject != null)
                {
                    onLongTapFieldSubject.OnNext(UniRx.Unit.Default);
                }
                break;
        }

        ResetTapState();
    }

    void ResetTapState()
    {
        type = Type.None;
        actor = null;
        tappedTime = 0.0f;
    }

    void OnTapStart()
    {
        UnitActor tappedUnit = GetTappedCharacter();
        // A press that finds no UnitActor on the front, back or leader unit layers, seen through
        // the battle unit camera, is treated as a field tap.
        if (tappedUnit != null)
        {
            type = Type.Character;
            tappedTime = Time.time;
            actor = tappedUnit;
        }
        else
        {
            type = Type.Field;
            tappedTime = Time.time;
            actor = null;
        }
    }

    UnitActor GetTappedCharacter()
    {
        LayerMask mask = 0;
        mask |= 1 << LayerMask.NameToLayer("FrontUnits");
        mask |= 1 << LayerMask.NameToLayer("BackUnits");
        mask |= 1 << LayerMask.NameToLayer("Units"); //Leader

        UnitActor actor = MobileInput.GetTappedComponent<UnitActor>(mask, SingletonMonoBehaviour<BattleManager>.Instance.BattleCamera.unitCamera);

        if (actor == null)
        {
            return null;
        }

        return actor;
    }
}
