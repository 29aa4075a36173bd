/*
 * Holds designer-set rates for three turn bonuses and picks one at random. Weights are rebuilt on
 * each call from the base, pinch and dead-unit rates scaled by fraction, and whatever is left of
 * fraction goes to None.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class TurnBonus : ScriptableObject {

	public class Item {
		public TurnBonusType type;
		public float baseRate;
		public float pinchRate;
		public List<float> deadRateList;
		public Color iconColor;
	}

	[Serializable]
	public class HealItem : Item {
		public float healPerMaxHp;
	}

	[Serializable]
	public class ChargeSpItem : Item {
		public int chargeValue;
	}

	[Serializable]
	public class ReduceWaitTimeItem : Item {
		public int reduceValue;
	}

	[SerializeField]
	HealItem healItem;
	public HealItem Heal {
		get { return healItem; }
	}
	
	[SerializeField]
	ChargeSpItem chargeSpItem;
	public ChargeSpItem ChargeSp {
		get { return chargeSpItem; }
	}
	
	[SerializeField]
	ReduceWaitTimeItem reduceWaitTime;
	public ReduceWaitTimeItem ReduceWaitTime {
		get { return reduceWaitTime; }
	}

	[SerializeField]
	List<Item> itemList;
	
	[SerializeField]
	int fraction = 10000;

	void OnEnable() {
		this.itemList = new List<Item>() {
			healItem,
			chargeSpItem,
			reduceWaitTime,
		};
		this.turnBonusWeightMap = new Dictionary<TurnBonusType, int>();
	}

	public Item FindItem(TurnBonusType bonusType) {
		return itemList.Find(item => item.type == bonusType);
	}

	public TurnBonusType SelectTurnBonus(int deadUnitCount, bool isPinch) {
		var weightMap = CreateTurnBonusWeightMap(deadUnitCount, isPinch);
		TurnBonusType selectBonus = TurnBonusType.None;
		int accumulateWeight = 0;
		int totalWeight = weightMap.Values.Sum();
		// The upper bound is exclusive. A total of 0 returns 0, no bucket matches, and None is
		// returned.
		int result = UnityEngine.Random.Range(0, totalWeight);
		foreach ( var pair in weightMap ) {
			accumulateWeight += pair.Value;
			if ( result < accumulateWeight ) {
				selectBonus = pair.Key;
				break;
			}
		}
		return selectBonus;
	}

	Dictionary<TurnBonusType, int> turnBonusWeightMap { get; set; }

	Dictionary<TurnBonusType, int> CreateTurnBonusWeightMap(int deadUnitCount, bool isPinch) {
		// The same dictionary is cleared and returned on each call, so a caller must not keep it
		// across calls.
		turnBonusWeightMap.Clear();
		foreach ( var item in itemList ) {
			float bonusWeight = item.baseRate;
			if ( isPinch ) {
				bonusWeight += item.pinchRate;
			}
			if ( deadUnitCount > 0 && item.deadRateList.Count > 0 ) {
				// The dead count is capped at the list length. Example: with a list of 3, five
				// dead units use index 2 and one dead unit uses index 0.
				bonusWeight += item.deadRateList[Mathf.Min(deadUnitCount, item.deadRateList.Count) - 1];
			}
			turnBonusWeightMap.Add(item.type, Mathf.CeilToInt(bonusWeight * fraction));
		}
		// Example: fraction 10000 and item weights 500, 300 and 200 leave None 9000; if the items
		// exceed fraction, None gets 0.
		turnBonusWeightMap.Add(TurnBonusType.None, Mathf.Max((fraction - turnBonusWeightMap.Values.Sum()), 0));
		return turnBonusWeightMap;
	}
}
