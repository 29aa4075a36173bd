// Stand-in for the game server: the story archive, story unlocking and reading, and the tutorial's steps.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		const int UnlockStoryItemTypeId = 24;

		// ArchivedStoryListResponse: a ArchivedStoryList.
		static Dictionary<string, object> ArchivedStoryList(Call call, Dictionary<string, object> request) {
			return Map("a", ArchivedStories(call));
		}

		// UnlockReleasedStoryRequest: a StageId, b StoryId. UnlockReleasedStoryResponse: a ArchivedStoryList, b Updates.
		// The story's unlock items are used up from the player's items.
		static Dictionary<string, object> UnlockReleasedStory(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var story = call.State.Seed.FindStory(Int(request, "b"));
			if (story == null || story.StageId != Int(request, "a") || !player.IsReleased(story) || !player.IsLocked(story)) {
				throw new ApiError(404, "解放できるストーリーがありません。");
			}
			var item = player.ItemOf("unlock_story_item", story.UnlockItemId);
			if (item == null || item.Count < story.UnlockCount) {
				throw new ApiError(400, story.UnlockItemName + "が不足しています。");
			}
			item.Count -= story.UnlockCount;
			player.UnlockedStoryIds.Add(story.Id);
			return Map("a", ArchivedStories(call), "b", new List<object> { ItemsUpdateShape(new[] { item }) });
		}

		// ReadStoryRequest: a StoryId. ReadStoryResponse: a Story.
		static Dictionary<string, object> ReadStory(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			var story = call.State.Seed.FindStory(Int(request, "a"));
			if (story == null || !player.IsReleased(story)) {
				throw new ApiError(404, "このストーリーはまだ読めません。");
			}
			if (player.IsLocked(story)) {
				throw new ApiError(403, "このストーリーは解放されていません。");
			}
			return Map("a", StoryShape(story));
		}

		// QuestStartResponse i Story: the story of a stage not yet cleared plays before its battle.
		static Dictionary<string, object> WithStageStory(Call call, Stage stage, Dictionary<string, object> response) {
			var story = call.State.Seed.Stories.FirstOrDefault(s => s.StageId == stage.Id && s.UnlockItemId == 0);
			if (story != null && stage.Status < 2) {
				response["i"] = StoryShape(story);
			}
			return response;
		}

		static List<object> ArchivedStories(Call call) {
			var player = call.Player;
			return List(call.State.Seed.Stories.Where(player.IsReleased), s => {
				var shape = Map(
					"a", s.AreaId,
					"b", s.ChapterId,
					"c", s.ChapterTypeId,
					"d", s.Id,
					"e", s.Summary,
					"f", s.Title,
					"g", s.AreaName,
					"h", s.ChapterName,
					"i", s.ChapterTypeName,
					"j", s.AreaNamePrefix,
					"k", s.ChapterNamePrefix,
					"m", s.StageId);
				if (player.IsLocked(s)) {
					shape["l"] = Map("a", s.UnlockCount, "b", Map("a", s.UnlockItemId, "b", s.UnlockItemId, "c", s.UnlockItemName, "d", UnlockStoryItemTypeId));
				}
				return shape;
			});
		}

		// API.StoryResponse: a Backgrounds, b Bgms, c CharacterIds, d Id, e Paragraphs, f SoundEffects, g Voices.
		static Dictionary<string, object> StoryShape(StoryData story) {
			var paragraphs = story.Paragraphs;
			var characters = paragraphs.SelectMany(p => p.Characters ?? new List<StoryCharacterData>()).ToList();
			return Map(
				"a", Names(paragraphs.Select(p => p.Background)),
				"b", Names(paragraphs.Select(p => p.Bgm)),
				"c", Names(characters.Select(c => c.CharacterId)),
				"d", story.Id,
				"e", List(paragraphs, StoryParagraphShape),
				"f", Names(paragraphs.Select(p => p.SoundEffect)),
				"g", Names(characters.Select(c => c.Voice)));
		}

		static List<object> Names(IEnumerable<string> names) {
			return names.Where(n => !string.IsNullOrEmpty(n)).Distinct().Cast<object>().ToList();
		}

		// API.StoryParagraphResponse; its CharaStatusResponse: a Balloon, b CharacterId, c Emotion, d FaceId, e Label, f Motion, g Position, h State, j Voice.
		static Dictionary<string, object> StoryParagraphShape(StoryParagraphData p) {
			var shape = Map(
				"a", p.Background,
				"b", null,
				"c", p.Bgm,
				"d", List(p.Characters, c => {
					var status = Map("b", c.CharacterId, "d", c.FaceId, "g", Map("a", c.Side), "h", c.State);
					if (c.Balloon != null) {
						status["a"] = Map("a", c.BalloonSize, "b", c.Balloon, "c", 24, "d", null);
					}
					if (c.Emotion != null) {
						status["c"] = Map("a", c.Emotion);
					}
					if (c.Speaker != null) {
						status["e"] = Map("a", c.Speaker);
					}
					if (c.Motion != null) {
						status["f"] = c.Motion;
					}
					if (c.Voice != null) {
						status["j"] = c.Voice;
					}
					return (object)status;
				}),
				"e", p.Composition,
				"f", p.Effect,
				"g", p.Scene,
				"h", p.SoundEffect);
			if (!string.IsNullOrEmpty(p.Text)) {
				shape["i"] = Map("a", p.Text, "b", p.TextSize, "c", p.WindowType);
			}
			return shape;
		}
	
		// FetchSimpleMessageParagraphRequest: a ScenarioId. FetchSimpleMessageParagraphResponse: a Messages.
		static Dictionary<string, object> FetchSimpleMessageParagraph(Call call, Dictionary<string, object> request) {
			int scenarioId = Int(request, "a");
			return Map("a", SimpleMessages(call.State.Seed, m => m.ScenarioId == scenarioId));
		}

		// API.SimpleMessageParagraphResponse: a CharacterId, b FaceId, c Id, d Message, e ScenarioId, f Speaker, g Still, h TypeId, i Voice.
		static List<object> SimpleMessages(Seed seed, System.Func<SimpleMessage, bool> which) {
			return List(seed.SimpleMessages.Where(which), m => {
				var shape = Map("a", m.CharacterId, "b", m.FaceId, "c", m.Id, "e", m.ScenarioId, "h", m.TypeId);
				if (m.Message != null) {
					shape["d"] = m.Message;
				}
				if (m.Speaker != null) {
					shape["f"] = m.Speaker;
				}
				if (m.Still != null) {
					shape["g"] = m.Still;
				}
				if (m.Voice != null) {
					shape["i"] = m.Voice;
				}
				return shape;
			});
		}
	
		// TutorialUpdateRequest: a TutorialStep. TutorialUpdateResponse: a TutorialStep (the one kept: a step never goes back).
		static Dictionary<string, object> TutorialUpdate(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			int step = Int(request, "a");
			if (step < 0 || (step > 14 && step != 99)) {
				throw new ApiError(400, "不正なチュートリアルの段階です。");
			}
			player.TutorialStep = System.Math.Max(player.TutorialStep, step);
			return Map("a", player.TutorialStep);
		}
	}
}
