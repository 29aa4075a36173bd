/*
 * Decodes the multi-player quest start reply into typed parts. These are lists of ailments, drops,
 * enemies, multi users, updates and waves; the required battle regulation; two int values; and the
 * optional battle configuration, battle stage and story. Each list element and nested hash is
 * handed to a new child response's FromHash. Keys "l", "m" and "h" are checked with ContainsKey,
 * and their properties stay unset when absent. Every other key is read directly and throws
 * KeyNotFoundException when missing.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiQuestStartResponse
	/// </summary>
	public class MultiQuestStartResponse : Response
	{
		/// <summary>
		/// 状態異常
		/// </summary>
		public List<AilmentResponse> Ailments { get; private set; }

		/// <summary>
		/// 戦闘設定
		/// </summary>
		public BattleConfigurationResponse BattleConfiguration { get; private set; }

		/// <summary>
		/// 戦闘ルール情報
		/// </summary>
		public BattleRegulationResponse BattleRegulation { get; private set; }

		/// <summary>
		/// 戦闘ステージ情報
		/// </summary>
		public BattleStageResponse BattleStage { get; private set; }

		/// <summary>
		/// ドロップアイテム情報
		/// </summary>
		public List<DropItemResponse> DropItems { get; private set; }

		/// <summary>
		/// 敵情報
		/// </summary>
		public List<QuestEnemyResponse> Enemies { get; private set; }

		/// <summary>
		/// フィーバーモード
		/// </summary>
		public int FeverMode { get; private set; }

		/// <summary>
		/// マルチユーザーリスト
		/// </summary>
		public List<MultiUserResponse> MultiUsers { get; private set; }

		/// <summary>
		/// クエストセッションID
		/// </summary>
		public string QuestSessionId { get; private set; }

		/// <summary>
		/// シークレットコード
		/// </summary>
		public int SecretCode { get; private set; }

		/// <summary>
		/// ストーリー情報
		/// </summary>
		public StoryResponse Story { get; private set; }

		/// <summary>
		/// 情報更新情報
		/// </summary>
		public List<UpdateInfoResponse> Updates { get; private set; }

		/// <summary>
		/// Waveの情報
		/// </summary>
		public List<WaveResponse> Waves { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Lists are created fresh before filling, so a list key holding an empty list yields
			// an empty list rather than null.
			this.Ailments = new List<AilmentResponse>();
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new AilmentResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Ailments.Add(res);
			}

			// Battle configuration is optional in the reply, so callers must null-check
			// BattleConfiguration, because it is set only when key "l" is present.
			if (hash.ContainsKey("l"))
			{
				this.BattleConfiguration = new BattleConfigurationResponse();
				this.BattleConfiguration.FromHash((Dictionary<string, object>)hash["l"]);
			}

			// Unlike configuration and stage, the regulation under key "b" is required and always
			// constructed.
			this.BattleRegulation = new BattleRegulationResponse();
			this.BattleRegulation.FromHash((Dictionary<string, object>)hash["b"]);

			if (hash.ContainsKey("m"))
			{
				this.BattleStage = new BattleStageResponse();
				this.BattleStage.FromHash((Dictionary<string, object>)hash["m"]);
			}

			this.DropItems = new List<DropItemResponse>();
			foreach (var v in (List<object>)hash["c"])
			{
				var res = new DropItemResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.DropItems.Add(res);
			}

			this.Enemies = new List<QuestEnemyResponse>();
			foreach (var v in (List<object>)hash["d"])
			{
				var res = new QuestEnemyResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Enemies.Add(res);
			}

			// FeverMode and SecretCode use direct unboxing casts, so the boxed value must be
			// exactly an int; a boxed long or double throws InvalidCastException.
			this.FeverMode = (int)hash["e"];

			this.MultiUsers = new List<MultiUserResponse>();
			foreach (var v in (List<object>)hash["f"])
			{
				var res = new MultiUserResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.MultiUsers.Add(res);
			}

			this.QuestSessionId = (string)hash["g"];
			this.SecretCode = (int)hash["k"];

			// Story is set only when key "h" is present; otherwise it keeps its previous value,
			// which is null on a new object.
			if (hash.ContainsKey("h"))
			{
				this.Story = new StoryResponse();
				this.Story.FromHash((Dictionary<string, object>)hash["h"]);
			}

			this.Updates = new List<UpdateInfoResponse>();
			foreach (var v in (List<object>)hash["i"])
			{
				var res = new UpdateInfoResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Updates.Add(res);
			}

			this.Waves = new List<WaveResponse>();
			foreach (var v in (List<object>)hash["j"])
			{
				var res = new WaveResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Waves.Add(res);
			}
		}
	}
}
