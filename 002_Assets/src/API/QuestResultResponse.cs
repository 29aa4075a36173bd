/*
 * Parses the outcome of a finished quest: coins, experience, drops and items, next area, chapter
 * and stage, unit changes, score and event results. Most keys are optional and read only when
 * ContainsKey finds them. The four lists under "g", "j", "n" and "u" are required and always
 * rebuilt, so a missing one throws KeyNotFoundException. Nested objects come from sub-dictionaries
 * passed to each type's own FromHash, while id and count lists are kept as raw object lists.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestResultResponse : Response
	{
		public QuestResultResponse() {}

		public List<System.Object> AchievedAreaClearBonusIds { get; private set; }
		public int AchievementPersent { get; private set; }
		public int AreaId { get; private set; }
		public string AreaTitle { get; private set; }
		public string AutoSellZeruArtMessage { get; private set; }
		public int ChoiceOfLizaGajeruState { get; private set; }
		public int Coin { get; private set; }
		public ComboBonusResponse ComboBonus { get; private set; }
		public DeliveryEventPointResultResponse DeliveryEventPointResult { get; private set; }
		public List<DropItemResponse> DropItems { get; private set; }
		public EventPointResultResponse EventPointResult { get; private set; }
		public int Exp { get; private set; }
		public List<System.Object> FirstGetIds { get; private set; }
		public bool IsChapter1FirstClear { get; private set; }
		public List<ItemResponse> Items { get; private set; }
		public List<System.Object> MaxFriends { get; private set; }
		public List<System.Object> MaxStaminas { get; private set; }
		public MultiResultResponse MultiResult { get; private set; }
		public List<UserUnitResponse> NewUnits { get; private set; }
		public UserAreaResponse NextArea { get; private set; }
		public UserChapterResponse NextChapter { get; private set; }
		public List<System.Object> NextExps { get; private set; }
		public UserStageResponse NextStage { get; private set; }
		public QuestScoreResponse Score { get; private set; }
		public StoryResponse Story { get; private set; }
		public string Title { get; private set; }
		public List<UserStageResponse> UpdatedStages { get; private set; }
		public List<UserUnitResponse> UpdatedUnits { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		public int UserExp { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			// When an optional key is absent, its property keeps its prior value: null, 0 or false
			// on a fresh instance. Reading one instance twice can therefore leave values from the
			// first hash.
			if (hash.ContainsKey("a")) {
				// The raw list is kept as sent, with element types unchecked; callers must cast
				// each element themselves.
				AchievedAreaClearBonusIds = (List<System.Object>)hash["a"];
			}
			if (hash.ContainsKey("b")) {
				AchievementPersent = (int)hash["b"];
			}
			if (hash.ContainsKey("c")) {
				AreaId = (int)hash["c"];
			}
			if (hash.ContainsKey("d")) {
				AreaTitle = (string)hash["d"];
			}
			// Keys past "z" use two letters, such as "ac". They are matched as whole strings, so
			// "ac" never clashes with "a" or "c".
			if (hash.ContainsKey("ac")) {
				AutoSellZeruArtMessage = (string)hash["ac"];
			}
			if (hash.ContainsKey("y")) {
				ChoiceOfLizaGajeruState = (int)hash["y"];
			}
			if (hash.ContainsKey("e")) {
				Coin = (int)hash["e"];
			}
			if (hash.ContainsKey("f")) {
				// ComboBonus is created only when "f" exists; otherwise it stays null, so callers
				// must check it.
				ComboBonus = new ComboBonusResponse();
				ComboBonus.FromHash((Dictionary<string, System.Object>)hash["f"]);
			}
			if (hash.ContainsKey("ab")) {
				DeliveryEventPointResult = new DeliveryEventPointResultResponse();
				DeliveryEventPointResult.FromHash((Dictionary<string, System.Object>)hash["ab"]);
			}
			// This list is required: DropItems is non-null after a successful parse, and empty
			// when the server sends an empty list.
			DropItems = new List<DropItemResponse>();
			// Each element must be a Dictionary<string, object>. Any other element type throws
			// InvalidCastException part way through, leaving the earlier elements already added.
			foreach (var obj_DropItems in (List<System.Object>)hash["g"]) {
				DropItemResponse val_DropItems = new DropItemResponse();
				val_DropItems.FromHash((Dictionary<string, System.Object>)obj_DropItems);
				DropItems.Add(val_DropItems);
			}
			if (hash.ContainsKey("z")) {
				EventPointResult = new EventPointResultResponse();
				EventPointResult.FromHash((Dictionary<string, System.Object>)hash["z"]);
			}
			if (hash.ContainsKey("h")) {
				Exp = (int)hash["h"];
			}
			if (hash.ContainsKey("i")) {
				FirstGetIds = (List<System.Object>)hash["i"];
			}
			if (hash.ContainsKey("x")) {
				IsChapter1FirstClear = (bool)hash["x"];
			}
			// Required like "g"; a missing "j" aborts the parse after the fields above are already
			// set.
			Items = new List<ItemResponse>();
			foreach (var obj_Items in (List<System.Object>)hash["j"]) {
				ItemResponse val_Items = new ItemResponse();
				val_Items.FromHash((Dictionary<string, System.Object>)obj_Items);
				Items.Add(val_Items);
			}
			if (hash.ContainsKey("k")) {
				MaxFriends = (List<System.Object>)hash["k"];
			}
			if (hash.ContainsKey("l")) {
				MaxStaminas = (List<System.Object>)hash["l"];
			}
			if (hash.ContainsKey("aa")) {
				MultiResult = new MultiResultResponse();
				MultiResult.FromHash((Dictionary<string, System.Object>)hash["aa"]);
			}
			// Required list of units under "n", parsed with the same UserUnitResponse type used
			// for UpdatedUnits.
			NewUnits = new List<UserUnitResponse>();
			foreach (var obj_NewUnits in (List<System.Object>)hash["n"]) {
				UserUnitResponse val_NewUnits = new UserUnitResponse();
				val_NewUnits.FromHash((Dictionary<string, System.Object>)obj_NewUnits);
				NewUnits.Add(val_NewUnits);
			}
			if (hash.ContainsKey("o")) {
				NextArea = new UserAreaResponse();
				NextArea.FromHash((Dictionary<string, System.Object>)hash["o"]);
			}
			if (hash.ContainsKey("p")) {
				NextChapter = new UserChapterResponse();
				NextChapter.FromHash((Dictionary<string, System.Object>)hash["p"]);
			}
			if (hash.ContainsKey("q")) {
				NextExps = (List<System.Object>)hash["q"];
			}
			if (hash.ContainsKey("r")) {
				NextStage = new UserStageResponse();
				NextStage.FromHash((Dictionary<string, System.Object>)hash["r"]);
			}
			// Score comes from "ae" through QuestScoreResponse, which has required keys of its
			// own, so a partial score dictionary throws here.
			if (hash.ContainsKey("ae")) {
				Score = new QuestScoreResponse();
				Score.FromHash((Dictionary<string, System.Object>)hash["ae"]);
			}
			if (hash.ContainsKey("s")) {
				Story = new StoryResponse();
				Story.FromHash((Dictionary<string, System.Object>)hash["s"]);
			}
			if (hash.ContainsKey("t")) {
				Title = (string)hash["t"];
			}
			if (hash.ContainsKey("af")) {
				// Unlike DropItems, this list is created only inside the key check, so
				// UpdatedStages is null, not empty, when "af" is absent. Updates under "v" behaves
				// the same way.
				UpdatedStages = new List<UserStageResponse>();
				foreach (var obj_UpdatedStages in (List<System.Object>)hash["af"]) {
					UserStageResponse val_UpdatedStages = new UserStageResponse();
					val_UpdatedStages.FromHash((Dictionary<string, System.Object>)obj_UpdatedStages);
					UpdatedStages.Add(val_UpdatedStages);
				}
			}
			// This is the last required list; if "u" is missing, every property above has already
			// been assigned.
			UpdatedUnits = new List<UserUnitResponse>();
			foreach (var obj_UpdatedUnits in (List<System.Object>)hash["u"]) {
				UserUnitResponse val_UpdatedUnits = new UserUnitResponse();
				val_UpdatedUnits.FromHash((Dictionary<string, System.Object>)obj_UpdatedUnits);
				UpdatedUnits.Add(val_UpdatedUnits);
			}
			if (hash.ContainsKey("v")) {
				Updates = new List<UpdateInfoResponse>();
				foreach (var obj_Updates in (List<System.Object>)hash["v"]) {
					UpdateInfoResponse val_Updates = new UpdateInfoResponse();
					val_Updates.FromHash((Dictionary<string, System.Object>)obj_Updates);
					Updates.Add(val_Updates);
				}
			}
			if (hash.ContainsKey("w")) {
				UserExp = (int)hash["w"];
			}
		}
	}
}
