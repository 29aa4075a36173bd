/*
 * Reads only a wallet, parsed by WalletResponse from the required nested dictionary under "a".
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestRetryResponse : Response
	{
		public QuestRetryResponse() {}

		public WalletResponse Wallet { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Wallet = new WalletResponse();
			Wallet.FromHash((Dictionary<string, System.Object>)hash["a"]);
		}
	}
}
