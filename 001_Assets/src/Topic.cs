/*
 * Models chat topics on the client. A Topic holds its server fields, a merged newest-first list of
 * TopicMessage objects and read tracking, while UserTopic pairs a Topic with a mute flag. Fetch,
 * PostTextMessage and PostStamp each send a request through API.Requester carrying LastMessageId.
 * On success they feed the returned messages into ConcatMessageList, which dedupes by message Id,
 * re-sorts and refreshes LastMessageId. Unread state is a saved message count compared with the
 * current count: MarkAsRead saves it, and DropOverflowMessage trims the list to MAX_MESSAGE_COUNT.
 * Follow records the topic in UserService's UserTopicMap at the given index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Promises;

public class Topic
{

	public static readonly int MAX_MESSAGE_COUNT = 150;

	public static readonly int GUILD_ID = 1;

	public int Id { get; set; }

	public int Follower { get; set; }

	public TopicGenre Genre { get; set; }

	public bool IsFollow { get; set; }

	public string Name { get; set; }

	public string ShortName { get; set; }

	public int OrderNum { get; set; }

	public int DataID { get; set; }

	public string LastMessageId { get; set; }

	/// <summary>
	/// Count of messages already seen; HasNewMessage dereferences MessageList, so it needs
	/// MessageList to have been created by ConcatMessageList first.
	/// </summary>
	private int BeforeMessageIndex { get; set; }

	public bool HasNewMessage {
		get {
			return BeforeMessageIndex != MessageList.Count;
		}
	}

	public List<TopicMessage> MessageList;

	public Topic () {
		BeforeMessageIndex = 0;
	}

	public Topic (API.TopicResponse response) : this()
	{
		FromResponse (response);
	}

	public void FromResponse (API.TopicResponse response) {
		Id = response.Id;
		Follower = response.Follower;
		// Only the genre Id is kept, cast straight to the TopicGenre enum.
		Genre = (TopicGenre)response.Genre.Id;
		IsFollow = response.IsFollow;
		Name = response.Name;
		ShortName = response.ShortName;
		OrderNum = response.OrderNum;
		DataID = response.DataId;
	}

	public Promise Fetch()
	{
		var deferred = new Deferred();
	    // The request keys the topic by its Id as a string; a topic with no LastMessageId yet
	    // sends an empty string.
	    var topicMap = new Dictionary<string, object>() {
	        { Id.ToString(), LastMessageId ?? string.Empty }
	    };
	    var request = new API.FetchTopicsRequest();
	    request.TopicMap = topicMap;

	    API.Requester.StartWith(request)
	        .Done(res => {
	            var response = res as API.FetchTopicsResponse;
	            // Only response topics whose Id matches this one are merged; any other topics in
	            // the response are ignored.
	            response
	                .Topics
	                .Where(t => t.Id == Id)
	                .ForEach(topic => {
	                    ConcatMessageList(topic.Messages.Select(m => new TopicMessage(m)));
	                });

	            deferred.Resolve();
	        })
	        .Fail(res => {
	            deferred.Reject(res);
	        });

		return deferred;
	}

	public Promise Follow(int index)
	{
		var deferred = new Deferred();
	    var request = new API.FollowTopicRequest();
	    request.Index = index;
	    request.TopicId = Id;

	    API.Requester.StartWith(request)
	        .Done(res => {
	            IsFollow = true;
	            // The service's map entry at index is replaced with an unmuted UserTopic referring
	            // to this same instance, so later changes to this Topic show through it.
	            SingletonMonoBehaviour<UserService>.Instance.UserTopicMap[index] = new UserTopic()
	            {
	            	IsMute = false,
	            	Topic = this
	            };

	            deferred.Resolve();
	        })
	        .Fail(() => {
	            deferred.Reject();
	        });

		return deferred;
	}

	public Promises.Promise<API.Response> PostTextMessage(string message)
	{
		var deferred = new Promises.Deferred<API.Response>();
        var request = new API.PostTextMessageRequest();
        request.TopicId = Id;
        request.LastMessageId = LastMessageId;
        request.Message = message;

        API.Requester
            .StartWith(request, LoadingManager.Param.Default, false)
            .Done(res => {
                var response = res as API.PostTextMessageResponse;
                ConcatMessageList(response.Messages.Select(m => new TopicMessage(m)));
                deferred.Resolve(res);
            })
            .Fail(res => {
                deferred.Reject(res);
            });


		return deferred;
	}

	public Promises.Promise<API.Response> PostStamp(Stamp stamp)
	{
		var deferred = new Promises.Deferred<API.Response>();
        var request = new API.PostStampRequest();
        request.TopicId = Id;
        request.LastMessageId = LastMessageId;
        request.StampId = stamp.Id;

        API.Requester
            .StartWith(request)
            .Done(res => {
                var message = res as API.PostStampResponse;
                ConcatMessageList(message.Messages.Select(m => new TopicMessage(m)));
                deferred.Resolve(res);
            })
            .Fail(res => {
                deferred.Reject(res);
            });

		return deferred;
	}

	public void ConcatMessageList(IEnumerable<TopicMessage> messageList)
	{
		if (MessageList == null) MessageList = new List<TopicMessage>();

        if (!HasNewMessage)
            BeforeMessageIndex = MessageList.Count;

        // Merging goes through a dictionary keyed by Id, so an incoming message with a known Id
        // replaces the stored one instead of being added twice; ToDictionary throws if the
        // existing list already holds a duplicate Id.
        var messageMap = MessageList.ToDictionary(message => message.Id);
        messageList.ForEach(message => { messageMap[message.Id] = message; });
        // Example: stored A(10:00) and B(10:05), incoming B again and C(10:07), gives [C, B, A],
        // three messages with B taken from the incoming batch.
        MessageList = messageMap.Values.OrderByDescending(message => message.CreatedAt).ToList();
        // LastMessageId moves only when the count differs from the read mark; it takes the last
        // element, which after the descending sort is the oldest message by CreatedAt.
        if (BeforeMessageIndex != MessageList.Count)
        	LastMessageId = MessageList.Last().Id;
	}

	public void MarkAsRead() {
		BeforeMessageIndex = MessageList.Count;
	}

	/// <summary>
	/// Keeps the newest MAX_MESSAGE_COUNT by CreatedAt; BeforeMessageIndex is left as is, so if it
	/// no longer matches the new count HasNewMessage reports true until MarkAsRead.
	/// </summary>
	public void DropOverflowMessage() {
        if (MessageList.Count > MAX_MESSAGE_COUNT) {
            MessageList = MessageList.OrderByDescending(m => m.CreatedAt).Take(MAX_MESSAGE_COUNT).ToList();
        }
	}
}

public class TopicMessage
{
	public string Id { get; set; }

	public bool IsBroadcast { get; set; }

	public bool IsStamp { get; set; }

	public DateTime CreatedAt { get; set; }

	public string UserId { get; set; }

	public string UserName { get; set; }

	public int UnitId { get; set; }

	public int StampId { get; set; }

	public string Message { get; set; }

	public bool IsText { get { return !IsStamp; } }

	public TopicMessage () {}
	public TopicMessage (API.TopicMessageResponse response)
	{
		FromResponse (response);
	}

	public void FromResponse (API.TopicMessageResponse response)
	{
		Id = response.Id;
		IsBroadcast = response.Broadcast;
		CreatedAt = TimeTools.TimeAt(response.CreatedAt);

		// A broadcast is never a stamp, so it always takes the text branch below and copies
		// Message.
		if (IsBroadcast) {
			IsStamp = false;
		} else {
			IsStamp = response.Stamp;
		}
		UserId = response.UserId;
		UserName = response.UserName;
		UnitId = response.UnitId;

		// Only one of StampId or Message is filled; the other keeps its default of 0 or null.
		if (IsStamp) {
			StampId = response.StampId;
		} else {
			Message = response.Message;
		}
	}
}

public class UserTopic
{
	public static readonly int START_INDEX = 3;

	public static readonly int CAN_FOLLOW_COUNT = 3;

	/// <summary>
	/// Static, so it is shared by all UserTopic instances; it starts at START_INDEX.
	/// </summary>
	public static int PrimaryIndex = START_INDEX;

	public bool IsMute { get; set; }

	public Topic Topic { get; set; }

	public UserTopic () {}
	public UserTopic (API.UserTopicResponse response)
	{
		FromResponse (response);
	}

	public void FromResponse (API.UserTopicResponse response)
	{
		IsMute = response.Mute;
		Topic = new Topic (response.Topic);
	}
}
