/*
 * Lets a regalia master take part in item lists as a single item of type Regalia, passing the
 * master's TypeId under the "type_id" parameter.
 */
using System.Collections.Generic;


public class RegaliaMasterItem : Item
{
	public RegaliaMasterData Master { get; private set; }

	public RegaliaMasterItem()
	{
	}

	public static RegaliaMasterItem Create( RegaliaMasterData master )
	{
		var param = new Dictionary<string, object>()
		{
			{ "type_id", master.TypeId },
		};
		var item = new RegaliaMasterItem()
		{
			ItemType = global::ItemType.Regalia,
			Id = master.Id,
			Name = master.Name,
			Count = 1,
			Master = master,
			Params = param,
		};
		return item;
	}
}
