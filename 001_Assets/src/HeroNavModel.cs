/*
 * Hero variant of NavModel that passes Prepare and OnDestroy straight to the base class.
 */
using UnityEngine;

public class HeroNavModel : NavModel {

    public override void Prepare(Unit unit)
    {
        base.Prepare(unit);
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
    }
}
