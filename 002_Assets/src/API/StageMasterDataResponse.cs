/*
 * Reads one stage record from a hash whose keys run from "a" to "w". Fields are assigned in
 * property name order, so the keys jump around; for example, BattleBgm reads "n" between "c" and
 * "d". Required keys throw when missing. Optional ones, guarded by ContainsKey, keep the default
 * 0, false or null. The nested PlayStageCondition and each entry of Quests are built through their
 * own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class StageMasterDataResponse : Response
	{
		public int AfterStoryId { get; private set; }

		public int AreaId { get; private set; }

		public int BattleBgId { get; private set; }

		public string BattleBgm { get; private set; }

		public int BeforeStoryId { get; private set; }

		public int BossAttributeId { get; private set; }

		public string BossBgm { get; private set; }

		public string BossName { get; private set; }

		public bool CanContinue { get; private set; }

		public int DailyHostLimit { get; private set; }

		public int DropArtId { get; private set; }

		public string FeverBattleBgm { get; private set; }

		public string FeverBossBgm { get; private set; }

		public int Id { get; private set; }

		public bool IsSkipFever { get; private set; }

		public bool Last { get; private set; }

		public int MaskId { get; private set; }

		public int MultiCondition { get; private set; }

		public string Name { get; private set; }

		public PlayStageConditionResponse PlayStageCondition { get; private set; }

		public int QuestContinueAmount { get; private set; }

		public List<QuestMasterDataResponse> Quests { get; private set; }

		public List<object> ScoreBonuses { get; private set; }

		public StageMasterDataResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			// When key "a" or "d" is absent, the story id stays 0, so a missing key and a sent 0
			// cannot be told apart.
			if (hash.ContainsKey ("a")) {
				AfterStoryId = (int)hash["a"];
			}

			AreaId = (int)hash["b"];
			BattleBgId = (int)hash["c"];

			if (hash.ContainsKey ("n")) {
				BattleBgm = (string)hash["n"];
			}

			if (hash.ContainsKey ("d")) {
				BeforeStoryId = (int)hash["d"];
			}

			BossAttributeId = (int)hash["e"];

			if (hash.ContainsKey ("o")) {
				BossBgm = (string)hash["o"];
			}

			BossName = (string)hash["f"];

			// An absent CanContinue or IsSkipFever reads as false, and an absent DailyHostLimit
			// reads as 0.
			if (hash.ContainsKey ("s")) {
				CanContinue = (bool)hash["s"];
			}

			if (hash.ContainsKey ("w")) {
				DailyHostLimit = (int)hash["w"];
			}

			DropArtId = (int)hash["g"];

			if (hash.ContainsKey ("p")) {
				FeverBattleBgm = (string)hash["p"];
			}

			if (hash.ContainsKey ("q")) {
				FeverBossBgm = (string)hash["q"];
			}

			Id = (int)hash["h"];

			if (hash.ContainsKey ("t")) {
				IsSkipFever = (bool)hash["t"];
			}

			Last = (bool)hash["i"];
			MaskId = (int)hash["j"];

			if (hash.ContainsKey ("r")) {
				MultiCondition = (int)hash["r"];
			}

			Name = (string)hash["k"];

			// Without key "l", PlayStageCondition stays null, unlike the required Quests list.
			if (hash.ContainsKey ("l")) {
				PlayStageCondition = new PlayStageConditionResponse ();
				PlayStageCondition.FromHash ((Dictionary<string,object>)hash["l"]);
			}

			if (hash.ContainsKey ("v")) {
				QuestContinueAmount = (int)hash["v"];
			}

			Quests = new List<QuestMasterDataResponse> ();
			// Key "m" is required, and each element must be a dictionary. An empty list gives an
			// empty Quests list.
			foreach (var quests in (List<object>)hash["m"]) {
				var t_quests = new QuestMasterDataResponse ();
				t_quests.FromHash ((Dictionary<string,object>)quests);
				Quests.Add (t_quests);
			}

			// ScoreBonuses stays null when "u" is absent, and otherwise keeps the raw list
			// unconverted.
			if (hash.ContainsKey ("u")) {
				ScoreBonuses = (List<object>)hash["u"];
			}
		}
	}
}
