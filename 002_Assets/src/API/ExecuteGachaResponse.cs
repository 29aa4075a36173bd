using System.Collections.Generic;

namespace API
{
    public class ExecuteGachaResponse : Response
    {
        public List<GachaResponse> Gachas { get; private set; }
        public List<ItemResponse> NewItems { get; private set; }
        public List<UserUnitResponse> NewUnits { get; private set; }
        public bool PlayGradeUpAnimation { get; private set; }
        public List<GachaResultResponse> Results { get; private set; }
        public List<UserUnitResponse> UpdatedUnits { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }
        public WalletResponse Wallet { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            if (hash.ContainsKey("a"))
            {
                this.Gachas = new List<GachaResponse>();
                foreach (var item in (List<object>)hash["a"]) {
                    var gachasItem = new GachaResponse();
                    gachasItem.FromHash((Dictionary<string, object>)item);
                    this.Gachas.Add(gachasItem);
                }
            }
            this.NewItems = new List<ItemResponse>();
            foreach (var item in (List<object>)hash["b"]) {
                var newItemsItem = new ItemResponse();
                newItemsItem.FromHash((Dictionary<string, object>)item);
                this.NewItems.Add(newItemsItem);
            }
            this.NewUnits = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["c"]) {
                var newUnitsItem = new UserUnitResponse();
                newUnitsItem.FromHash((Dictionary<string, object>)item);
                this.NewUnits.Add(newUnitsItem);
            }
            this.PlayGradeUpAnimation = (bool)hash["d"];
            this.Results = new List<GachaResultResponse>();
            foreach (var item in (List<object>)hash["e"]) {
                var resultsItem = new GachaResultResponse();
                resultsItem.FromHash((Dictionary<string, object>)item);
                this.Results.Add(resultsItem);
            }
            this.UpdatedUnits = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["f"]) {
                var updatedUnitsItem = new UserUnitResponse();
                updatedUnitsItem.FromHash((Dictionary<string, object>)item);
                this.UpdatedUnits.Add(updatedUnitsItem);
            }
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["g"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
            this.Wallet = new WalletResponse();
            this.Wallet.FromHash((Dictionary<string, object>)hash["h"]);
        }
    }
}
