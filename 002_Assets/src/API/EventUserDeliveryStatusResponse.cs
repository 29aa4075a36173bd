/*
 * Parses the user's delivery status for an event. Keys "a", "b", "c" and "f" are required, while
 * "d", "g", "h" and "i" are optional. An absent optional key leaves its property at the default,
 * so DeliveryCost and Round read 0 and IsOpening and WillShowEnding read false.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventUserDeliveryStatusResponse : Response
    {
        public int DeliveredCount
        {
            get;
            private set;
        }

        public int DeliveryCost
        {
            get;
            private set;
        }

        public bool IsOpening
        {
            get;
            private set;
        }

        public int Level
        {
            get;
            private set;
        }

        public int NecessaryCount
        {
            get;
            private set;
        }

        public int Point
        {
            get;
            private set;
        }

        public int Round
        {
            get;
            private set;
        }

        public bool WillShowEnding
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // Required fields are read between the optional ones, in property name order. A
            // missing required key can therefore throw after some optional fields are already set.
            this.DeliveredCount = (int) hash["a"];
            if (hash.ContainsKey("g"))
            {
                this.DeliveryCost = (int) hash["g"];
            }
            if (hash.ContainsKey("d"))
            {
                // Unboxing to bool requires a boxed bool; an integer 0 or 1 would throw.
                this.IsOpening = (bool) hash["d"];
            }
            this.Level = (int) hash["b"];
            this.NecessaryCount = (int) hash["f"];
            this.Point = (int) hash["c"];
            if (hash.ContainsKey("i"))
            {
                this.Round = (int) hash["i"];
            }
            if (hash.ContainsKey("h"))
            {
                this.WillShowEnding = (bool) hash["h"];
            }
        }
    }
}
