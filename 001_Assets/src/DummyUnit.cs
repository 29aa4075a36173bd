/*
 * A placeholder Unit with type Dummy and the id "dummy". SharedUnit lazily creates one disabled
 * instance and returns that same instance on every later call.
 */
using System;

public class DummyUnit : Unit
{
    public static readonly string ID = "dummy";

    public DummyUnit(string id, Parameter parameter) : base (id, UnitType.Dummy, parameter)
    {
        Status = State.Disable;
    }

    public DummyUnit(DummyUnit dummy) : base (dummy)
    {
        // Type is set again after the base copy, so every copy is marked as Dummy.
        Type = UnitType.Dummy;
    }

    private static DummyUnit cachedUnit;
    public static DummyUnit SharedUnit
    {
        get
        {
            if (cachedUnit == null) {
                cachedUnit = new DummyUnit (ID, new Parameter ());
            }
            return cachedUnit;
        }
    }
}
