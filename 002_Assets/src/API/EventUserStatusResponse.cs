/*
 * Parses the user's standing in an event. Only "a", "b" and "c" are required, giving
 * NextRequestAt, Point and Rank, and the other six keys are optional. When they are absent,
 * Caution and TierName stay null, IsPercentile stays false, and NextBorderPoint, Percentile and
 * TierId stay 0.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventUserStatusResponse : Response
    {
        public string Caution
        {
            get;
            private set;
        }

        public bool IsPercentile
        {
            get;
            private set;
        }

        public int NextBorderPoint
        {
            get;
            private set;
        }

        public int NextRequestAt
        {
            get;
            private set;
        }

        public float Percentile
        {
            get;
            private set;
        }

        public int Point
        {
            get;
            private set;
        }

        public int Rank
        {
            get;
            private set;
        }

        public int TierId
        {
            get;
            private set;
        }

        public string TierName
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            if (hash.ContainsKey("i"))
            {
                // A present "i" that holds null still gives null, because a string cast of null
                // does not throw.
                this.Caution = (string) hash["i"];
            }
            if (hash.ContainsKey("d"))
            {
                this.IsPercentile = (bool) hash["d"];
            }
            if (hash.ContainsKey("e"))
            {
                this.NextBorderPoint = (int) hash["e"];
            }
            this.NextRequestAt = (int) hash["a"];
            if (hash.ContainsKey("f"))
            {
                // Percentile must be a boxed float; a boxed double would throw
                // InvalidCastException.
                this.Percentile = (float) hash["f"];
            }
            this.Point = (int) hash["b"];
            // Point and Rank are read unconditionally, so both are required even when IsPercentile
            // is set.
            this.Rank = (int) hash["c"];
            if (hash.ContainsKey("g"))
            {
                this.TierId = (int) hash["g"];
            }
            if (hash.ContainsKey("h"))
            {
                this.TierName = (string) hash["h"];
            }
        }
    }
}
