/*
 * NormalEvent is the EventContext for normal events, and after a quest it rebuilds the event page
 * stack.
 */
using UniRx;

public class NormalEvent : EventContext
{
	public NormalEvent()
	{
	}

	public override void ChangeAfterQuestPage(MyPageManager manager, Battle.GameType gameType, Area area)
	{
		// Pages are pushed in the order event select, normal event top, then area select, all
		// under manager.L2Object with zero anchors, so area select ends up on top.
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		EventSelectPage eventSelectPage = Page.PreparePagePrefab<EventSelectPage>("Quest/Prefabs/Multi", "EventSelectPanel", manager.L2Object, anchor, false);
		EventSelectPage component = eventSelectPage.GetComponent<EventSelectPage>();
		Page.stack.Push(component);
		Page.Anchor anchor2 = new Page.Anchor(0, 0, 0, 0);
		NormalEventTopPage normalEventTopPage = Page.PreparePagePrefab<NormalEventTopPage>("Event/Prefabs", "NormalEventTopPanel", manager.L2Object, anchor2, false);
		normalEventTopPage.Initialize(this);
		Page.stack.Push(normalEventTopPage);
		Page.Anchor anchor3 = new Page.Anchor(0, 0, 0, 0);
		EventAreaSelectPage eventAreaSelectPage = Page.PreparePagePrefab<EventAreaSelectPage>("Quest/Prefabs", "StageSelect", manager.L2Object, anchor3, false);
		eventAreaSelectPage.Initialize(this);
		Page.stack.Push(eventAreaSelectPage);
		// The stage select component sits on the area select page's object and is prepared with
		// the game type and the area's Id.
		StageSelectPage component2 = eventAreaSelectPage.transform.GetComponent<StageSelectPage>();
		component2.Prepare(gameType, area.Id);
	}
}
