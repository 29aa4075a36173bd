/*
 * Reads one cycle term, a pair of integers under keys "a" and "b", from a response hash after the
 * base class has read its own fields.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventCycleTermResponse : Response
    {
        public int BeginAt
        {
            get;
            private set;
        }

        public int EndAt
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BeginAt = (int) hash["a"];
            this.EndAt = (int) hash["b"];
        }
    }
}
