/*
 * Reads the result of a battle point cure: the required array under "a" becomes the update list
 * and the required object under "b" becomes the wallet. A missing key throws KeyNotFoundException,
 * and an empty array gives an empty list.
 */
using System.Collections.Generic;

namespace API
{
    public class CureBattlePointResponse : Response
    {
        public List<UpdateInfoResponse> Updates { get; private set; }
        public WalletResponse Wallet { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
            this.Wallet = new WalletResponse();
            this.Wallet.FromHash((Dictionary<string, object>)hash["b"]);
        }
    }
}
