/*
 * Parses the point result reply for one event. Keys "a", "b", "c" and "f" must be present, while
 * "d", "g", "h" and "e" are optional. When an optional key is absent its property keeps the
 * default: 0 for the rates and null for PointBonuses. The nested hash at "f" is handed to a new
 * RankingPointResponse.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventPointResultResponse : Response
    {
        public int AcquirePoint
        {
            get;
            private set;
        }

        public int BasePoint
        {
            get;
            private set;
        }

        public int EventId
        {
            get;
            private set;
        }

        public float FeverRate
        {
            get;
            private set;
        }

        public float MultiRate
        {
            get;
            private set;
        }

        public List<PointBonusResponse> PointBonuses
        {
            get;
            private set;
        }

        public RankingPointResponse RankingPoint
        {
            get;
            private set;
        }

        public float RareRate
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // Each (int) cast unboxes, so the stored value must be a boxed int; a boxed long or
            // double throws InvalidCastException.
            this.AcquirePoint = (int) hash["a"];
            this.BasePoint = (int) hash["b"];
            this.EventId = (int) hash["c"];
            if (hash.ContainsKey("d"))
            {
                // Unboxing needs an exact boxed float here; a boxed double would throw.
                this.FeverRate = (float) hash["d"];
            }
            if (hash.ContainsKey("h"))
            {
                this.MultiRate = (float) hash["h"];
            }
            if (hash.ContainsKey("e"))
            {
                // The list is only built when "e" exists, so callers must check PointBonuses for
                // null.
                this.PointBonuses = new List<PointBonusResponse>();
                foreach (object item in (List<object>) hash["e"])
                {
                    PointBonusResponse entry = new PointBonusResponse();
                    entry.FromHash((Dictionary<string, object>) item);
                    this.PointBonuses.Add(entry);
                }
            }
            // RankingPoint is created unconditionally, so a missing "f" throws after the earlier
            // fields are already set.
            this.RankingPoint = new RankingPointResponse();
            this.RankingPoint.FromHash((Dictionary<string, object>) hash["f"]);
            if (hash.ContainsKey("g"))
            {
                this.RareRate = (float) hash["g"];
            }
        }
    }
}
