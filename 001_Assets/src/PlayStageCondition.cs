/*
 * Holds one stage's party-formation requirement from its API response and checks a party against
 * it. ValidateParty tests the requirements in a fixed order: attribute, realm, series, then group
 * 1. It returns at the first requirement that is present, so later requirements are not checked.
 * ValidateResult reports success and, for the attribute, realm and group checks, the units that
 * failed.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using API;

public class PlayStageCondition
{
	#region Static Methods

	#endregion

	#region Constructors

	public PlayStageCondition(PlayStageConditionResponse response)
	{
		this.playStageConditionResponse = response;
		this.AttributeId = response.Requirements.AttributeId;
		this.RealmId = response.Requirements.RealmId;
		this.StageId = response.StageId;
		this.GroupId = response.Requirements.GroupId;
		if (response.Requirements.RequiredSeriesIds != null)
		{
			// Casts each required series id to int; without this list HasSeriesIdCondition is
			// false.
			this.RequiredSeriesIds = response.Requirements.RequiredSeriesIds.ConvertAll(id => (int)id);
		}
	}

	#endregion

	#region Public Properties

	public int AttributeId { get; private set; }
	public int RealmId { get; private set; }
	public int StageId { get; private set; }
	public int GroupId { get; private set; }
	public List<int> RequiredSeriesIds { get; private set; }

	/// <summary>
	/// An AttributeId or RealmId of zero means that requirement is absent.
	/// </summary>
	public bool HasAttributeCondition { get { return this.AttributeId != 0; } }
	public bool HasRealmCondition { get { return this.RealmId != 0; } }
	public bool HasSeriesIdCondition { get { return this.RequiredSeriesIds != null; } }
	/// <summary>
	/// Only group id 1 turns the group check on; ValidateParty then needs every unit's GroupId to
	/// be 1.
	/// </summary>
	public bool IsOnlyArtCondition { get { return this.GroupId == 1; } }
	public string Description { get{ return playStageConditionResponse.Description; } }

	#endregion

	#region Public Methods

	// 条件を満たすかを判定
	public ValidateResult ValidateParty(List<Unit> units, Companion companion)
	{
		// ダミーを除外
		IEnumerable<Unit> unitsWithoutCompanion = units.Where(unit => !unit.IsDummy);

		// Adds the companion's helper, so the attribute, realm and group checks apply to it too;
		// companion must not be null.
		List<Unit> mergedUnitsList = new List<Unit>(unitsWithoutCompanion);
		mergedUnitsList.Add(companion.HelperUnit);

		// 属性
		if (this.HasAttributeCondition)
		{
			// Matching is by reference, so each unit's Attr must be the very instance Find
			// returns.
			var attributeCondition = Unit.Attribute.Find(this.AttributeId);
			// マッチしてないやつ全リストアップ
			var failConditionUnits = mergedUnitsList.Where(unit => !object.ReferenceEquals(unit.Attr, attributeCondition)).ToList();
			// リターン
			if(failConditionUnits.Count >= 1)
				return new ValidateResult(false, failConditionUnits);
			else
				return new ValidateResult(true);
		}

		// 勢力
		if (this.HasRealmCondition)
		{
			// Lists every unit, the helper included, whose master realm differs from the required
			// one.
			var failConditionUnits = mergedUnitsList.Where(unit => !(unit.Master.RealmId == this.RealmId)).ToList();
			if(failConditionUnits.Count >= 1)
				return new ValidateResult(false, failConditionUnits);
			else
				return new ValidateResult(true);
		}

		// 作品
		if (this.HasSeriesIdCondition)
		{
			// Each required series must appear on at least one non-dummy party unit; the
			// companion's helper is not counted here. Failing units are not listed, and an empty
			// id list passes because All is true on empty.
			var successed = this.RequiredSeriesIds.All(seriesId =>
				unitsWithoutCompanion.Any(unit => unit.Master.SeriesId == seriesId)
			);
			return new ValidateResult(successed);
		}

		// アート
		if (this.IsOnlyArtCondition)
		{
			var failConditionUnits = mergedUnitsList.Where(unit => !(unit.GroupId == this.GroupId)).ToList();
			if(failConditionUnits.Count >= 1)
				return new ValidateResult(false, failConditionUnits);
			else
				return new ValidateResult(true);
		}

		// No requirement is present, so the party passes.
		return new ValidateResult(true);
	}

	public class ValidateResult
	{
		// バリデーションが成功したかどうか
		// failConditionUnitssがあればfalse
		public bool successed;

		// 条件と合わない要素
		public List<Unit> failConditionUnits;

		// コンストラクタ
		public ValidateResult(bool successed)
		{
			// A result without failing units gets an empty list, never null.
			this.successed = successed;
			failConditionUnits = new List<Unit>();
		}

		public ValidateResult(bool successed, List<Unit> failConditionUnits)
		{
			this.successed = successed;
			// Keeps the given list as it is, without copying it.
			this.failConditionUnits = failConditionUnits;
		}
	}
	#endregion

	#region Private Properties
	private API.PlayStageConditionResponse playStageConditionResponse;
	#endregion
}
