/*
 * Describes a delivery event. DeliveryEventSummary gathers the delivery item's name and
 * description, the navigator lines shown on pages, and the event's stories. Navigator and
 * EventStory are each built from a server response by casting its integer type code onto an enum.
 * The summary's lookups pick the opening, ending or bonus-triggered story from the story list and
 * draw a random navigator for a given page.
 */
using API;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeliveryEvent : EventContext
{
    public DeliveryEvent()
    {
    }

    public class DeliveryEventSummary
    {
        /// <summary>
        /// Both lists start empty, so the story lookups return null, rather than throwing, before
        /// anything is added.
        /// </summary>
        public DeliveryEventSummary()
        {
            this.NavigatorList = new List<Navigator>();
            this.EventStoryList = new List<EventStory>();
        }

        public int DeliveryItemId { get; set; }

        public string DeliveryItemName { get; set; }

        public string DeliveryitemUnitName { get; set; }

        public string Description { get; set; }

        public List<Navigator> NavigatorList { get; set; }

        public List<EventStory> EventStoryList { get; set; }

        public EventStory OpeningStory
        {
            get
            {
                // List.Find returns the first match or null, so if there are several opening
                // stories only the first one is used.
                return EventStoryList.Find(story => story.IsOpening);
            }
        }

        public EventStory EndingStory
        {
            get
            {
                return EventStoryList.Find(story => story.IsEnding);
            }
        }

		public EventStory GetNormalStory(int bonusId)
		{
			// Matches on TriggerBonusId alone and does not check that the story is NORMAL.
			return EventStoryList.Find(story => story.TriggerBonusId == bonusId);
		}
		
		public Navigator SampleNavigator(Navigator.PageType type)
        {
            // Random.Range(int, int) excludes its upper bound, so each navigator of the page type
            // is equally likely. With no match, Range(0, 0) returns 0 and the index throws, so at
            // least one navigator of that type is required.
            var searched = NavigatorList.FindAll(navigator => navigator.Type == type).ToList();
            return searched[Random.Range(0, searched.Count)];
        }

        public class Navigator
        {
            public Navigator(NavigatorResponse response)
            {
                // UsePage codes other than 1 or 2 become PageType values with no name, and such
                // navigators never match TOP or GACHA.
                this.Type = (PageType)response.UsePage;
                this.PatternId = response.PatternId;
                this.ImageId = response.NaviImageId;
                this.FaceId = response.NaviFaceId;
                this.Text = response.NaviText;
            }
            public enum PageType
            {
                TOP = 1,
                GACHA = 2,
            }

            public PageType Type { get; set; }

            public int PatternId { get; set; }

            public int ImageId { get; set; }

            public string FaceId { get; set; }

            public string Text { get; set; }
        }

        public class EventStory
        {
            public EventStory(EventStoryResponse response)
            {
            	// The same cast applies here: a code outside 1 to 3 makes all three Is properties
            	// false.
            	this.Type = (StoryType)response.Type;
            	this.StoryId = response.StoryId;
            	this.TriggerBonusId =  response.TriggerBonusId;
            }
            public enum StoryType
            {
                OPENING = 1,
                NORMAL = 2,
                ENDING = 3,
            }

            public bool IsOpening
            {
                get
                {
                    return Type == StoryType.OPENING;
                }
            }

            public bool IsNormal
            {
                get
                {
                    return Type == StoryType.NORMAL;
                }
            }
            public bool IsEnding
            {
                get
                {
                    return Type == StoryType.ENDING;
                }
            }

            public StoryType Type { get; set; }

            public int StoryId { get; set; }

            public int TriggerBonusId { get; set; }
        }
    }
}
