using System.Collections.Generic;

namespace API
{
    public class ExecuteFukubukuroResponse : Response
    {
        public List<FukubukuroItemResponse> FukubukuroItems { get; private set; }
        public WalletResponse Wallet { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.FukubukuroItems = new List<FukubukuroItemResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var fukubukuroItemsItem = new FukubukuroItemResponse();
                fukubukuroItemsItem.FromHash((Dictionary<string, object>)item);
                this.FukubukuroItems.Add(fukubukuroItemsItem);
            }
            this.Wallet = new WalletResponse();
            this.Wallet.FromHash((Dictionary<string, object>)hash["b"]);
        }
    }
}
