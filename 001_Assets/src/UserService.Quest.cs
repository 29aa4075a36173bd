using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// クエスト (チャプター・エリア・ステージ)・イベント・画面の表示位置
/// </summary>
public partial class UserService {
	public Dictionary<int, Chapter> ChapterMap { get; private set; } = new Dictionary<int, Chapter>();

	public Dictionary<int, Area> AreaMap { get; private set; } = new Dictionary<int, Area>();

	public Dictionary<int, Stage> StageMap { get; private set; } = new Dictionary<int, Stage>();

	/// <summary>
	/// クエスト (クエストID → マスターデータ)
	/// </summary>
	public Dictionary<int, API.QuestMasterDataResponse> QuestMap { get; private set; } = new Dictionary<int, API.QuestMasterDataResponse>();

	/// <summary>
	/// クエスト情報 (ステージID → 情報)
	/// </summary>
	public Dictionary<int, API.QuestInfosResponse> QuestInfosMap { get; private set; } = new Dictionary<int, API.QuestInfosResponse>();

	/// <summary>
	/// 挑戦中のクエスト
	/// </summary>
	public ChallengingQuest ChallengingQuest { get; private set; }

	/// <summary>
	/// 同行者に選べる NPC
	/// </summary>
	public List<NonPlayerCharacter> NpcList { get; private set; } = new List<NonPlayerCharacter>();

	/// <summary>
	/// メインストーリーで進んでいるエリア
	/// </summary>
	public Area LatestArea {
		get {
			Area area;
			if (Player != null && AreaMap.TryGetValue(Player.MainStoryAreaId, out area)) {
				return area;
			}
			return AreaMap.Values
				.Where(_area => ChapterMap.ContainsKey(_area.ChapterId) && ChapterMap[_area.ChapterId].IsMainStory)
				.OrderBy(_area => _area.ChapterId)
				.ThenBy(_area => _area.Master.DisplayOrder)
				.LastOrDefault();
		}
	}

	public void AddChapter(API.UserChapterResponse response) {
		ChapterMap[response.Id] = new Chapter(response);
	}

	public void AddArea(API.UserAreaResponse response) {
		AreaMap[response.Id] = new Area(response);
	}

	public void AddStage(API.UserStageResponse response) {
		StageMap[response.Id] = new Stage(response);
		if (response.Master.Quests != null) {
			foreach (var quest in response.Master.Quests) {
				QuestMap[quest.Id] = quest;
			}
		}
	}

	public void UpdateStagesFromResponses(List<API.UserStageResponse> responses) {
		if (responses == null) {
			return;
		}
		foreach (var response in responses) {
			AddStage(response);
		}
	}

	/// <summary>
	/// クリアしたクエストの難易度をクリア済みにする
	/// </summary>
	public void SetQuestClearStatus(int questId, bool isMultiHost) {
		API.QuestMasterDataResponse quest;
		Stage stage;
		if (!QuestMap.TryGetValue(questId, out quest) || !StageMap.TryGetValue(quest.StageId, out stage)) {
			return;
		}
		stage.SetState((Stage.Difficulty)quest.DifficultTypeId, Stage.State.Clear);
		if (isMultiHost) {
			stage.SetLimitedStatus();
		}
	}

	public void UpdateChallengingQuest(ChallengingQuest challengingQuest) {
		ChallengingQuest = challengingQuest;
	}

	public void UpdateQuestInfosMap(int stageId, API.QuestInfosResponse questInfo) {
		QuestInfosMap[stageId] = questInfo;
	}

	public void SetNpcList(List<NonPlayerCharacter> npcList) {
		NpcList = npcList ?? new List<NonPlayerCharacter>();
	}

	/// <summary>
	/// その日に開いている曜日クエストのエリア
	/// </summary>
	public List<Area> FindWeekAreas(DateTime now) {
		return AreaMap.Values
			.Where(area => ChapterMap.ContainsKey(area.ChapterId) && ChapterMap[area.ChapterId].IsWeekQuest)
			.Where(area => area.PlayAreaCondition == null || area.PlayAreaCondition.EnableByDayOfWeek(now))
			.OrderBy(area => area.Master.DisplayOrder)
			.ToList();
	}

	#region イベント
	/// <summary>
	/// 開催中のイベント (イベントID → イベント)
	/// </summary>
	public Dictionary<int, EventContext> EventMap { get; private set; } = new Dictionary<int, EventContext>();

	public void PrepareEventMap(API.EventListResponse response) {
		EventMap = new Dictionary<int, EventContext>();
		if (response == null) {
			return;
		}
		foreach (var eventResponse in response.Events) {
			var context = EventContext.CreateFromResponse(eventResponse);
			if (context != null) {
				EventMap[context.EventId] = context;
			}
		}
	}

	public EventContext GetEventById(int eventId) {
		EventContext context;
		return EventMap.TryGetValue(eventId, out context) ? context : null;
	}

	public EventContext GetEventByChapter(int chapterId) {
		return EventMap.Values.FirstOrDefault(context => context.ChapterId == chapterId);
	}

	public bool IsEventChapter(int chapterId) {
		return GetEventByChapter(chapterId) != null;
	}
	#endregion

	#region 画面の表示位置 (次に開いたときに戻す)
	private readonly Dictionary<int, float> areaSelectPositions = new Dictionary<int, float>();
	private readonly Dictionary<int, SoloMultiSwitch.Position> questSwitchPositions = new Dictionary<int, SoloMultiSwitch.Position>();
	private readonly Dictionary<string, float> archivedStoryPositions = new Dictionary<string, float>();

	public float AreaSelectPosition(Area area) {
		float position;
		return areaSelectPositions.TryGetValue(area.Id, out position) ? position : 0f;
	}

	public void SaveAreaSelectPosition(Area area, float position) {
		areaSelectPositions[area.Id] = position;
	}

	public SoloMultiSwitch.Position QuestSwitchPosition(Stage stage) {
		SoloMultiSwitch.Position position;
		return questSwitchPositions.TryGetValue(stage.Id, out position) ? position : SoloMultiSwitch.Position.Solo;
	}

	public void SaveQuestSwitchPosition(Stage stage, SoloMultiSwitch.Position position) {
		questSwitchPositions[stage.Id] = position;
	}

	public float ArchivedStoryPosition(ArchivedStoryPage.Layer layer, int id) {
		float position;
		return archivedStoryPositions.TryGetValue(layer + "/" + id, out position) ? position : 0f;
	}

	public void SaveArchivedStoryPosition(ArchivedStoryPage.Layer layer, int id, float position) {
		archivedStoryPositions[layer + "/" + id] = position;
	}
	#endregion
}
