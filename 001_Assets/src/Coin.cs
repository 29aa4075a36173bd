/*
 * Coin item: both constructors fix the item type to ItemType.Zeru.
 */
using UnityEngine;

/// <summary>
/// Coin.
/// </summary>
public class Coin : Item
{
	public Coin(int id, int count) : base(ItemType.Zeru, id, count) {}
	
	public Coin(int id) : base(ItemType.Zeru, id) {}
}
