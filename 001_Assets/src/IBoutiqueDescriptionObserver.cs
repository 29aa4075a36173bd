/*
 * Receives the clicked trade and whether it is the primary one.
 */
using UnityEngine;

public interface IBoutiqueDescriptionObserver
{
	void OnTradeClick(ItemTrade itemTrade, bool isPrimary);
}
