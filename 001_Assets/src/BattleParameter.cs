/*
 * Carries the settings a battle starts with: game type, quest, party, player count, companions,
 * the quest-start response and tutorial options. It is built either from explicit arguments or
 * from a string-keyed dictionary, and the tutorial callback it may hold is run through
 * ProgressTutorialStep.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// バトルパラメータ
/// 
/// バトルに遷移した時のフェードアウトで情報を削除しないようにする。
/// </summary>
[Serializable]
public class BattleParameter
{
	public Battle.GameType gameType;
	public int questId;
	public int heroPartyId;
	public int playerCount;

	public List<string> companionIds;

	public API.QuestStartResponse response;

	public bool isMasterClient;
    public bool isTutorial;

    public Action<Dictionary<string, object>> onTutorialNext;

	public BattleParameter(Battle.GameType gameType, int questId, int heroPartyId, int playerCount,
		List<string> companionIds, API.QuestStartResponse response = null, bool isMasterClient = true)
	{
		this.gameType = gameType;
		this.questId = questId;
		this.heroPartyId = heroPartyId;
		this.playerCount = playerCount;
		this.companionIds = companionIds;
		this.response = response;
		this.isMasterClient = isMasterClient;
	}

	/// <summary>
	/// Required keys are read by direct indexing and casting, so a missing key or a mismatched type
	/// throws. The party id is read from partyId. isTutorial and onTutorialNext are optional and
	/// stay false and null when absent.
	/// </summary>
	public BattleParameter(Dictionary<string, object> hash, bool isMasterClient)
	{
		this.gameType = (Battle.GameType) hash["gameType"];
		this.questId = (int) hash["questId"];
		this.heroPartyId = (int) hash["partyId"];
		this.playerCount = (int) hash["playerCount"];
		this.companionIds = (List<string>) hash["companionIds"];
		this.response = (API.QuestStartResponse) hash["questStartResponse"];
        if (hash.ContainsKey("isTutorial"))
        {
            this.isTutorial = (bool)hash["isTutorial"];
        }
        if (hash.ContainsKey("onTutorialNext"))
        {
            this.onTutorialNext = (Action<Dictionary<string, object>>)hash["onTutorialNext"];
        }
		this.isMasterClient = isMasterClient;
	}
		
	/// <summary>
	/// 手動クエストバトルのテストを行う際に使用
	/// </summary>
	public static BattleParameter Mock = CreateMockParameter();

	/// <summary>
	/// Builds a solo, one-player parameter with no companions and no response, taking the party
	/// from the current player. Because Mock is initialized from this method, UserService must be
	/// available when the type is first used.
	/// </summary>
	public static BattleParameter CreateMockParameter()
	{
		var gameType = Battle.GameType.Solo;
		int questId = 81003;
		int heroPartyId = SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
		int playerCount = 1;
		var companionIds = new List<string>();

		return new BattleParameter (gameType, questId, heroPartyId, playerCount, companionIds);
	}
    #region チュートリアル用

    //コールバックの呼び出し
    public void ProgressTutorialStep(Dictionary<string, object> exitParameter)
    {
        // Without a registered callback, the step is silently skipped.
        if (this.onTutorialNext == null)
        {
            return;
        }
        this.onTutorialNext(exitParameter);
    }

    #endregion
}
