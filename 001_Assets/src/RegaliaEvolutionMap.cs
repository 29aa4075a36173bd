/*
 * Describes one evolution recipe: the cost, the result id, and the required regalia ids and items.
 * A null id list or item list becomes an empty one.
 */
using System.Collections.Generic;

public class RegaliaEvolutionMap
{
	/// <summary>
	/// Filled on the first RequiredItems read and reused after that.
	/// </summary>
	private List<Item> requiredItems;
	public RegaliaEvolutionMap( API.RegaliaEvolutionMapResponse response )
	{
		EvolutionRegaliaId = response.EvolutionRegaliaId;
		Cost = response.Cost;
		RegaliaIds = new List<int>();
		Items = new List<Item>();

		if ( response.RegaliaIds != null )
		{
			foreach ( var i in response.RegaliaIds )
			{
				RegaliaIds.Add( (int)i );
			}
		}

		if ( response.Items != null )
		{
			foreach ( var itemResponse in response.Items )
			{
				var item = Item.Create( itemResponse );
				Items.Add( item );
			}
		}
	}

	public List<int> RegaliaIds { get; private set; }
	public List<Item> Items { get; private set; }
	public int EvolutionRegaliaId { get; private set; }
	public int Cost { get; private set; }

	public List<Item> RequiredItems
	{
		get
		{
			// Built once: one item per required regalia master, looked up by id, followed by the
			// plain items; later changes to RegaliaIds or Items are not reflected.
			if ( requiredItems == null )
			{
				requiredItems = new List<Item>();
				foreach ( var regaliaId in RegaliaIds )
				{
					var master = UserService.Instance.RegaliaMasterMap[ regaliaId ];
					var item = RegaliaMasterItem.Create( master );
					requiredItems.Add( item );
				}

				requiredItems.AddRange( Items );
			}

			return requiredItems;
		}
	}
}
