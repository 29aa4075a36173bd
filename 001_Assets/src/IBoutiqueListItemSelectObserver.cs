/*
 * Receives a clicked trade list item together with a target Transform.
 */
using UnityEngine;

public interface IBoutiqueListItemSelectObserver
{
	void OnListItemClick(ItemTrade item, Transform target);
}
