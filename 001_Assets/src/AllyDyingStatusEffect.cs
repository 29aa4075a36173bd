/*
 * Wraps AllyDyingStatusEffectContent entries as a status-effect summary; the constructor calls
 * Initialize, and both Initialize and Aggregate have empty bodies.
 */
using System.Collections.Generic;

public sealed class AllyDyingStatusEffect : StatusEffectSummary<AllyDyingStatusEffectContent>
{
    #region Constructors

    public AllyDyingStatusEffect()
    {
        this.Initialize();
    }

    #endregion

    #region Public Methods

    public override void Initialize()
    {
    }

    #endregion

    public override void Aggregate (List<AllyDyingStatusEffectContent> statusEffects)
    {
    }
}
