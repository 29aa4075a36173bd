/*
 * Constant string keys naming the values passed at quest start. Sender and reader must use the
 * same text, so changing a value breaks lookups.
 */
using UnityEngine;

// Photonのプロパティを使用してインデックスを使用しないように変更
public static class QuestStartKey
{
	public const string GameType 		= "gameType";			// ゲームタイプ
	public const string QuestId			= "questId";			// クエストID
	public const string PartyId			= "partyId";			// パーティID
	public const string PlayerCount		= "playerCount";		// マルチの人数
	public const string CompanionIds	= "companionIds";		// 仲間のID
	public const string QuestStartResponse = "questStartResponse"; 	// クエスト開始レスポンス
	public const string IsTutorial		= "isTutorial";			// チュートリアルかどうか
	public const string OnTutorialNext	= "onTutorialNext";		// チュートリアルのコールバック
	/// <summary>
	/// Unlike most keys here, this value starts with a capital letter and must match exactly.
	/// </summary>
	public const string QuestProgressData	= "QuestProgressData";
	public const string RoomModel					= "RoomModel"; 	// RoomModel
}
