/*
 * Reads one delivery event point result. The point, item, event and party unit keys are required.
 * The base, fever, rare and special values are optional and stay 0 when their keys are absent.
 * Party units under "c" are decoded one element at a time into their own response type.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryEventPointResultResponse : Response
    {
        public int AcquirePoint { get; private set; }
        public int BasePoint { get; private set; }
        public int DeliveryItemId { get; private set; }
        public string DeliveryItemName { get; private set; }
        public string DeliveryItemUnitName { get; private set; }
        public int EventId { get; private set; }
        public int FeverPoint { get; private set; }
        public float FeverRate { get; private set; }
        public List<PartyUnitResponse> PartyUnits { get; private set; }
        public int RarePoint { get; private set; }
        public float RareRate { get; private set; }
        public float SpecialRate { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.AcquirePoint = (int)hash["a"];
            // Without "g", BasePoint stays 0, which looks the same as a zero that was sent.
            if (hash.ContainsKey("g"))
            {
                this.BasePoint = (int)hash["g"];
            }
            this.DeliveryItemId = (int)hash["d"];
            this.DeliveryItemName = (string)hash["e"];
            this.DeliveryItemUnitName = (string)hash["f"];
            this.EventId = (int)hash["b"];
            if (hash.ContainsKey("k"))
            {
                this.FeverPoint = (int)hash["k"];
            }
            if (hash.ContainsKey("h"))
            {
                // The three rates under "h", "i" and "j" must be boxed as float; a boxed double
                // makes the unboxing cast throw InvalidCastException.
                this.FeverRate = (float)hash["h"];
            }
            // PartyUnits is always created, so an empty "c" array yields an empty list, while a
            // missing "c" throws KeyNotFoundException.
            this.PartyUnits = new List<PartyUnitResponse>();
            foreach (var item in (List<object>)hash["c"]) {
                var partyUnitsItem = new PartyUnitResponse();
                partyUnitsItem.FromHash((Dictionary<string, object>)item);
                this.PartyUnits.Add(partyUnitsItem);
            }
            if (hash.ContainsKey("l"))
            {
                this.RarePoint = (int)hash["l"];
            }
            if (hash.ContainsKey("i"))
            {
                this.RareRate = (float)hash["i"];
            }
            if (hash.ContainsKey("j"))
            {
                this.SpecialRate = (float)hash["j"];
            }
        }
    }
}
