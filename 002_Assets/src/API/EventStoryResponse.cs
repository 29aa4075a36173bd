/*
 * Reads three required integers, StoryId, TriggerBonusId and Type, from keys "a", "b" and "c"
 * after the base fields; any missing key throws KeyNotFoundException.
 */
namespace API
{
    using System;
    using System.Collections.Generic;

    public class EventStoryResponse : Response
    {
        public int StoryId
        {
            get;
            private set;
        }

        public int TriggerBonusId
        {
            get;
            private set;
        }

        public int Type
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.StoryId = (int) hash["a"];
            this.TriggerBonusId = (int) hash["b"];
            // Type here is an int, unlike the string Type in EventResponse.
            this.Type = (int) hash["c"];
        }
    }
}
