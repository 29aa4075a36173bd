/*
 * Unit subtype for a player-owned hero. Create maps an API unit response into a Unit.Parameter,
 * turning id lists into strings and abilities into UnitAbility objects and filling fixed values
 * for sp, defense rate, action count and position. It then pushes the response's master data into
 * UserService before constructing the Hero.
 */
using UnityEngine;

/// <summary>
/// The user hero.
/// </summary>
public class Hero : Unit
{
	/// <summary>
	/// Initializes a new instance of the <see cref="Hero"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="parameter">Parameter.</param>
	public Hero(string id, Parameter parameter)
				: base(id, UnitType.Hero, parameter)
	{
	}
	
	public Hero(Hero hero)
				: base(hero)
	{
		this.Type = UnitType.Hero;
	}
	
	/// <summary>
	/// Create the specified response.
	/// </summary>
	/// <param name="response">Response.</param>
	public static Hero Create(API.UserUnitResponse response)
	{
		string id = response.Id;

		var param = new Unit.Parameter ();
		param.masterId = response.Master.Id;
		param.maxHp = response.Hp;
		param.maxSp = 10; // 旧仕様
		param.skill = response.Skill;
		param.skillLevel = response.SkillLevel;
		param.attack = response.Atk;
		param.dfRate = 1.0f; // 旧仕様
		param.maxActionCount = 1; // 旧仕様
		// Partner and belonging ids arrive as object lists; ToString turns each entry into the
		// string id Unit.Parameter takes, so numeric ids become decimal strings.
		param.partnerIds = response.PartnerIds.ConvertAll ((object val) => {
			return val.ToString ();
		});

		param.belongingIds = response.BelongingIds.ConvertAll ((object val) => {
			return val.ToString ();
		});
		param.belongingStatus = (Unit.BelongingType)response.BelongingStatus;
		param.unlockPartnerCount = response.UnlockPartnerCount;
		param.displayNewBadge = response.DisplayNewBadge;
		param.speed = response.Master.Speed;
		param.genre = Battle.UnitGenre.Normal;
		param.positionId = 3; // 旧仕様
		param.level = response.Level;
		param.exp = response.Exp;
		param.totalExp = response.TotalExp;
		param.nextExp = response.NextExp;
		param.skillExp = response.SkillExp;
		param.skillTotalExp = response.SkillTotalExp;
		param.skillNextExp = response.SkillNextExp;
		param.favorite = response.Favorite;
		param.awakeCount = response.AwakeCount;
		param.awakeCountByItem = response.AwakeCountByItem;
		param.abilities = response.Abilities.ConvertAll<UnitAbility>((API.UnitAbilityResponse r) => {
			return new UnitAbility(r);
		});
		param.evolutionMaps = response.EvolutionMaps;
		// Job type and group come from the nested master record, not the unit record; the int type
		// id is cast straight to JobType.
		param.jobType = (JobType)response.Master.TypeId; // master から持ってくる
		param.groupId = response.Master.GroupId; // master から持ってくる
		param.dressup = response.Dressup;
		param.createdAt = response.CreatedAt;
		
		// レリクス
		if (response.RegaliaIds != null) {
			// Entries are cast, not converted, so each must already be a string or the cast
			// throws; when RegaliaIds is null neither regalia field is set here, while the max
			// count below is copied in every case.
			param.regaliaIds = response.RegaliaIds.ConvertAll<string>(value => (string)value);
			param.regalias = response.Regalias;
		}
		param.maxRegaliaCount = response.MaxRegaliaCount;

		// ユニットマスターデータをもらってきた情報で更新する
		SingletonMonoBehaviour<UserService>.Instance.UpdateUnitMasterData(response.Master);
		
		return new Hero (id, param);
	}
}
