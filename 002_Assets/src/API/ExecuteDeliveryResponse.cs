using System.Collections.Generic;

namespace API
{
    public class ExecuteDeliveryResponse : Response
    {
        public List<DeliveryResultResponse> DeliveryBonuses { get; private set; }
        public EventUserDeliveryStatusResponse DeliveryStatus { get; private set; }
        public List<ItemResponse> NewItems { get; private set; }
        public List<RegaliaResponse> NewRegalias { get; private set; }
        public List<UserUnitResponse> NewUnits { get; private set; }
        public List<DeliveryResultResponse> Results { get; private set; }
        public List<UserUnitResponse> UpdatedUnits { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            if (hash.ContainsKey("a"))
            {
                this.DeliveryBonuses = new List<DeliveryResultResponse>();
                foreach (var item in (List<object>)hash["a"]) {
                    var deliveryBonusesItem = new DeliveryResultResponse();
                    deliveryBonusesItem.FromHash((Dictionary<string, object>)item);
                    this.DeliveryBonuses.Add(deliveryBonusesItem);
                }
            }
            this.DeliveryStatus = new EventUserDeliveryStatusResponse();
            this.DeliveryStatus.FromHash((Dictionary<string, object>)hash["b"]);
            this.NewItems = new List<ItemResponse>();
            foreach (var item in (List<object>)hash["c"]) {
                var newItemsItem = new ItemResponse();
                newItemsItem.FromHash((Dictionary<string, object>)item);
                this.NewItems.Add(newItemsItem);
            }
            this.NewRegalias = new List<RegaliaResponse>();
            foreach (var item in (List<object>)hash["d"]) {
                var newRegaliasItem = new RegaliaResponse();
                newRegaliasItem.FromHash((Dictionary<string, object>)item);
                this.NewRegalias.Add(newRegaliasItem);
            }
            this.NewUnits = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["e"]) {
                var newUnitsItem = new UserUnitResponse();
                newUnitsItem.FromHash((Dictionary<string, object>)item);
                this.NewUnits.Add(newUnitsItem);
            }
            this.Results = new List<DeliveryResultResponse>();
            foreach (var item in (List<object>)hash["f"]) {
                var resultsItem = new DeliveryResultResponse();
                resultsItem.FromHash((Dictionary<string, object>)item);
                this.Results.Add(resultsItem);
            }
            this.UpdatedUnits = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["g"]) {
                var updatedUnitsItem = new UserUnitResponse();
                updatedUnitsItem.FromHash((Dictionary<string, object>)item);
                this.UpdatedUnits.Add(updatedUnitsItem);
            }
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["h"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
        }
    }
}
