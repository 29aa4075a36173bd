/*
 * Plain data holder for a quest about to be attempted: game type, quest, party and companion ids.
 * The factory only forwards to the constructor, which keeps the passed companion list by
 * reference.
 */
using System.Collections.Generic;

public class ChallengingQuest
{
    public int gameTypeId;
    public int questId;
    public int partyId;
    public List<string> companionIds;

    public ChallengingQuest(int gameTypeId, int questId, int partyId, List<string> companionIds)
    {
        this.gameTypeId = gameTypeId;
        this.questId = questId;
        this.partyId = partyId;
        this.companionIds = companionIds;
    }

    public static ChallengingQuest PrepareChallengingQuest(int gameTypeId, int questId, int partyId, List<string> companionIds)
    {
        return new ChallengingQuest(gameTypeId, questId, partyId, companionIds);
    }
}
