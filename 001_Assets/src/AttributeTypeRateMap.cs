/*
 * Float rates keyed by unit attribute type, for per-attribute totals.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AttributeTypeRateMap : Dictionary<Unit.Attribute.TypeName, float>
{
}
