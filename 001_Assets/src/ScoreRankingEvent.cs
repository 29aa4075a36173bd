/*
 * ScoreRankingEvent is a sealed event context that has ranking results and names its own
 * background and distribution data. After a quest it pushes the event select page and the score
 * ranking top page, then creates and prepares the stage select page.
 */
using System.Linq;
using UniRx;

public sealed class ScoreRankingEvent : EventContext
{
	public ScoreRankingEvent()
	{
	}

	public override void ChangeAfterQuestPage(MyPageManager manager, Battle.GameType gameType, Area area)
	{
		EventSelectPage page = Page.PreparePagePrefab<EventSelectPage>("Quest/Prefabs/Multi", "EventSelectPanel");
		Page.stack.Push(page);
		ScoreRankingEventTopPage page2 = ScoreRankingEventTopPage.Create(this);
		Page.stack.Push(page2);
		Area[] array = (from _area in SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
		where _area.ChapterId == area.ChapterId
		select _area).ToArray<Area>();
		// The area select page is pushed only when more than one area in AreaMap shares the given
		// area's chapter; otherwise no area select page is pushed.
		if (array.Length > 1)
		{
			EventAreaSelectPage page3 = EventAreaSelectPage.Create(this);
			Page.stack.Push(page3);
		}
		StageSelectPage stageSelectPage = StageSelectPage.Create(gameType, area.Id);
		stageSelectPage.Prepare();
	}

	public override bool HasRankingResult
	{
		get
		{
			return true;
		}
	}

	public override string EventBackgroundName
	{
		get
		{
			return "Quest/RankingQuestBG";
		}
	}

	public override string DistributionDataName
	{
		get
		{
			return "ScoreRanking/RankingDistributionData";
		}
	}
}
