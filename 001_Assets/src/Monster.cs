// 敵
public class Monster : Unit
{
	public Monster(string id, Unit.Parameter parameter) : base(id, UnitType.Monster, parameter) { }
	public Monster(Monster monster) : base(monster)
	{
		// Sets the type to Monster after the base Unit copy, whatever the copied unit held.
		Type = UnitType.Monster;
	}

	/// <summary>
	/// Builds a battle monster from a quest enemy response. The response Id as a string becomes the
	/// unit id, and HP, attack, defense rate and speed come from the response. SP is fixed at 0 and
	/// one action per turn is allowed.
	/// </summary>
	public static Monster Create(API.QuestEnemyResponse response)
	{
		var id = response.Id.ToString();
		var attribute = Unit.Attribute.Find(response.Master.AttributeId);

		Unit.Parameter parameter = new Unit.Parameter();
		// 種類
		parameter.masterId = response.Master.Id;
		// ステータス
		parameter.maxHp = response.Hp;
		parameter.maxSp = 0;
		parameter.attack = response.Atk;
		parameter.maxActionCount = 1;
		parameter.dfRate = response.DfRate;
		parameter.speed = response.Speed;
		// ジャンル
		parameter.genre = Battle.UnitGenre.Normal;
		// 初期位置
		parameter.positionId = 1;
		// 初期レベル
		parameter.level = 0;
		parameter.exp = 0;
		// マスター
		parameter.master = UnitMasterData.CreateMonster(response.Master);
		return new Monster(id, parameter);
	}

	/// <summary>
	/// Builds a monster from a master id alone, through UnitMasterData.CreateDummyMonster, with the
	/// fixed id "master" and 1000 max HP; other Parameter fields keep their defaults.
	/// </summary>
	public static Monster Create(int masterId)
	{
		Unit.Parameter parameter = new Unit.Parameter();
		parameter.masterId = masterId;
		parameter.maxHp = 1000;
		parameter.master = UnitMasterData.CreateDummyMonster(masterId);
		return new Monster("master", parameter);
	}
}
