/*
 * Holds a balance split into paid and free counts, with Count as their sum. Both counts are set
 * only by the constructors, from plain numbers or from a WalletResponse.
 */
using System;
using UnityEngine;

[Serializable]
public class Wallet
{
	public static readonly int CURE_AP_CONSUMPTION = 5;

	public static readonly int QUEST_RETRY_CONSUMPTION = 5;

	[SerializeField]
	private int payCount;

	[SerializeField]
	private int freeCount;

	public int PayCount
	{
		get
		{
			return payCount;
		}
		private set
		{
			payCount = value;
		}
	}

	public int FreeCount
	{
		get
		{
			return freeCount;
		}
		private set
		{
			freeCount = value;
		}
	}

	public int Count
	{
		get
		{
			return PayCount + FreeCount;
		}
	}

	public Wallet(int payCount, int freeCount)
	{
		PayCount = payCount;
		FreeCount = freeCount;
	}

	public Wallet(API.WalletResponse response)
	{
		PayCount = response.PayCount;
		FreeCount = response.FreeCount;
	}
}
