/*
 * Gives int-keyed dictionaries of Regalia objects and of RegaliaMasterData entries.
 */
using System.Collections.Generic;

public interface IRegaliaStore
{
	Dictionary<int, Regalia> RegaliaMap{ get;}
	Dictionary<int, RegaliaMasterData> RegaliaMasterMap { get;}
}
