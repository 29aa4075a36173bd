// Stand-in for the game server: the stories (archive, unlock items, paragraphs) and the tutorial's state.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public List<StoryData> Stories;
		public List<SimpleMessage> SimpleMessages;
		public List<Unit> TutorialUnits;

		public StoryData FindStory(int id) {
			return Stories.FirstOrDefault(s => s.Id == id);
		}
	}

	public sealed partial class Player
	{
		public List<int> UnlockedStoryIds = new List<int>();

		// A story is released when it has no stage, when its stage is cleared, or when an item may unlock it.
		public bool IsReleased(StoryData story) {
			return story.StageId == 0 || story.UnlockItemId != 0 || Stages.Any(s => s.Id == story.StageId && s.Status >= 2);
		}

		public bool IsLocked(StoryData story) {
			return story.UnlockItemId != 0 && !UnlockedStoryIds.Contains(story.Id);
		}
	}

	public sealed class StoryData
	{
		public int Id;
		public int ChapterTypeId;
		public string ChapterTypeName;
		public int ChapterId;
		public string ChapterName;
		public string ChapterNamePrefix;
		public int AreaId;
		public string AreaName;
		public string AreaNamePrefix;
		public int StageId;
		public string Title;
		public string Summary;
		public int UnlockItemId;
		public string UnlockItemName;
		public int UnlockCount;
		public List<StoryParagraphData> Paragraphs;
	}

	public sealed class StoryParagraphData
	{
		public string Background;
		public string Bgm;
		public string Scene;
		public string Effect;
		public string SoundEffect;
		public int Composition;
		public string Text;
		public int TextSize;
		public int WindowType;
		public List<StoryCharacterData> Characters;
	}

	public sealed class StoryCharacterData
	{
		public string CharacterId;
		public string FaceId;
		public string Side;
		public string State;
		public string Speaker;
		public string Motion;
		public string Voice;
		public string Emotion;
		public string Balloon;
		public string BalloonSize;
	}

	public sealed class SimpleMessage
	{
		public int Id;
		public int ScenarioId;
		public int CharacterId;
		public string FaceId;
		public string Speaker;
		public string Message;
		public string Still;
		public int TypeId;
		public string Voice;
	}
}
