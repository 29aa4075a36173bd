/*
 * Reads one lineup entry. The category, ids, count, name, sort order and type are required, while
 * the params map and a nested detail object are optional. The letters do not follow property
 * order: for example, CategoryId comes from "g" and ChildMasterId from "a".
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryLineupResponse : Response
    {
        public int CategoryId { get; private set; }
        public string CategoryName { get; private set; }
        public int ChildMasterId { get; private set; }
        public int Count { get; private set; }
        public int ItemId { get; private set; }
        public int ItemTypeId { get; private set; }
        public string Name { get; private set; }
        public Dictionary<string, object> Params { get; private set; }
        public RegaliaDetailDataResponse RegaliaDetail { get; private set; }
        public int SortOrder { get; private set; }
        public string Type { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.CategoryId = (int)hash["g"];
            this.CategoryName = (string)hash["h"];
            this.ChildMasterId = (int)hash["a"];
            this.Count = (int)hash["b"];
            this.ItemId = (int)hash["c"];
            this.ItemTypeId = (int)hash["d"];
            this.Name = (string)hash["e"];
            if (hash.ContainsKey("j"))
            {
                // Params holds the payload's own dictionary instance rather than a copy, and it
                // stays null when "j" is absent.
                this.Params = (Dictionary<string, object>)hash["j"];
            }
            if (hash.ContainsKey("k"))
            {
                // RegaliaDetail stays null without "k"; when "k" is present, its contents are read
                // by the detail type's own FromHash.
                this.RegaliaDetail = new RegaliaDetailDataResponse();
                this.RegaliaDetail.FromHash((Dictionary<string, object>)hash["k"]);
            }
            this.SortOrder = (int)hash["i"];
            this.Type = (string)hash["f"];
        }
    }
}
