/*
 * Stage condition kinds numbered from 1; the default zero matches none.
 */
using System;

public enum PlayStageConditionType
{
	Attribute = 1,
	Realm = 2,
	SeriesId = 3,
	GroupId = 4,
}
