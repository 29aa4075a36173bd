/*
 * Solo quest data for the tutorial. It is flagged IsTutorial, its prefs save and load hooks do
 * nothing, it always reports no saved progress, and its hero party comes from TutorialService
 * units.
 */
using System.Linq;

public class TutorialQuestProgressData : SoloQuestProgressData
{
    public TutorialQuestProgressData(API.QuestStartRequest request, API.QuestStartResponse response)
        : base(request, response)
    {
        GameType = Battle.GameType.Solo;
        IsTutorial = true;
    }

    public override void LoadBattleProgress(Battle battle)
    {
    }

    public override void SaveBattleProgress(Battle battle)
    {
    }

    public override void SaveQuestStartParameter()
    {
    }

    public override bool HasBattleProgressData
    {
        get
        {
            return false;
        }
    }

    public override BattleParty BuildHeroParty(Battle battle)
    {
        var party = new BattleParty();
        var list = SingletonMonoBehaviour<TutorialService>.Instance.GetTutorialUnits();
        foreach (var unit in list)
        {
            party.Add(unit);
        }

        // The first unit becomes the leader and the last becomes the companion. An empty list
        // makes First throw, and with a single unit that unit is both leader and companion.
        party.SetLeader(party.Units.First());
        party.SetCompanion(party.Units.Last());
        return party;
    }
}
