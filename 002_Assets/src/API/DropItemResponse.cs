/*
 * Reads one dropped item. Only the count, display rarity, id, name and type id are required, under
 * keys "b", "c", "d", "e" and "g". The other eight values are optional and stay at 0, false or
 * null when their keys are missing. The nested detail under "m" is decoded by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
    public class DropItemResponse : Response
    {
        public int ChildMasterId { get; private set; }
        public int Count { get; private set; }
        public int DisplayRarityId { get; private set; }
        public int DropTypeId { get; private set; }
        public int Id { get; private set; }
        public bool IsShowDetail { get; private set; }
        public string Name { get; private set; }
        public Dictionary<string, object> Params { get; private set; }
        public int ParentId { get; private set; }
        public RegaliaResponse RegaliaDetail { get; private set; }
        public int TypeId { get; private set; }
        public bool UseItemList { get; private set; }
        public bool UseUnitList { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // ChildMasterId and ParentId stay 0 when "a" or "f" is absent, so a 0 cannot be told
            // apart from a zero that was sent.
            if (hash.ContainsKey("a"))
            {
                this.ChildMasterId = (int)hash["a"];
            }
            this.Count = (int)hash["b"];
            this.DisplayRarityId = (int)hash["c"];
            if (hash.ContainsKey("h"))
            {
                this.DropTypeId = (int)hash["h"];
            }
            this.Id = (int)hash["d"];
            if (hash.ContainsKey("l"))
            {
                this.IsShowDetail = (bool)hash["l"];
            }
            this.Name = (string)hash["e"];
            if (hash.ContainsKey("i"))
            {
                this.Params = (Dictionary<string, object>)hash["i"];
            }
            if (hash.ContainsKey("f"))
            {
                this.ParentId = (int)hash["f"];
            }
            if (hash.ContainsKey("m"))
            {
                // The detail type here is RegaliaResponse, whereas DeliveryLineupResponse uses
                // RegaliaDetailDataResponse for its RegaliaDetail property.
                this.RegaliaDetail = new RegaliaResponse();
                this.RegaliaDetail.FromHash((Dictionary<string, object>)hash["m"]);
            }
            this.TypeId = (int)hash["g"];
            // UseItemList and UseUnitList default to false when their keys are missing.
            if (hash.ContainsKey("j"))
            {
                this.UseItemList = (bool)hash["j"];
            }
            if (hash.ContainsKey("k"))
            {
                this.UseUnitList = (bool)hash["k"];
            }
        }
    }
}
