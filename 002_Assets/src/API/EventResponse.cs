/*
 * Parses one event's settings from a response hash, including its nested cycle terms. Keys "a" to
 * "g" and "i", "j", "k", "m" and "n" are required. Keys "l" and "o" are optional, and when they
 * are absent BreakHours and CycleTerms stay null. Properties are assigned in name order rather
 * than key order, so the key letters do not follow the property list.
 */
namespace API
{
    using System;
    using System.Collections.Generic;

    public class EventResponse : Response
    {
        public int BeginAt
        {
            get;
            private set;
        }

        public List<object> BreakHours
        {
            get;
            private set;
        }

        public int ChapterId
        {
            get;
            private set;
        }

        public int CountingEndAt
        {
            get;
            private set;
        }

        public List<EventCycleTermResponse> CycleTerms
        {
            get;
            private set;
        }

        public int DisplayOrder
        {
            get;
            private set;
        }

        public int DisplayPriority
        {
            get;
            private set;
        }

        public int EndAt
        {
            get;
            private set;
        }

        public int EventCloseAt
        {
            get;
            private set;
        }

        public int EventId
        {
            get;
            private set;
        }

        public string HelpUrl
        {
            get;
            private set;
        }

        public int Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Type
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BeginAt = (int) hash["a"];
            if (hash.ContainsKey("l"))
            {
                // BreakHours keeps the list from the hash itself, with untyped elements, and
                // nothing here checks their contents.
                this.BreakHours = (List<object>) hash["l"];
            }
            this.ChapterId = (int) hash["b"];
            this.CountingEndAt = (int) hash["c"];
            if (hash.ContainsKey("o"))
            {
                // Each element of "o" is a nested hash that EventCycleTermResponse reads, giving
                // one pair of integers per term.
                this.CycleTerms = new List<EventCycleTermResponse>();
                foreach (object item in (List<object>) hash["o"])
                {
                    EventCycleTermResponse entry = new EventCycleTermResponse();
                    entry.FromHash((Dictionary<string, object>) item);
                    this.CycleTerms.Add(entry);
                }
            }
            this.DisplayOrder = (int) hash["m"];
            this.DisplayPriority = (int) hash["n"];
            this.EndAt = (int) hash["d"];
            this.EventCloseAt = (int) hash["k"];
            this.EventId = (int) hash["e"];
            // A (string) cast on a null value yields null instead of throwing, so HelpUrl may be
            // null even when "j" is present.
            this.HelpUrl = (string) hash["j"];
            this.Id = (int) hash["f"];
            this.Name = (string) hash["g"];
            this.Type = (string) hash["i"];
        }
    }
}
