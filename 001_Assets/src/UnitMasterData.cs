/*
 * Snapshot of hero or monster master data. Each of the three static factories fills a mutable
 * Parameter from a server response or from defaults, and the single constructor copies it into
 * properties with private setters. During the copy it looks up the attribute with
 * Unit.Attribute.Find and clamps the size type into the SizeType range. Fields a factory leaves
 * unset keep their defaults of 0, null or false, so monster instances have null skill, ability and
 * equipment data. List properties hold the same list objects as the Parameter, so later edits to
 * those lists show through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ヒーロー/モンスターマスターデータのパラメータ保管用クラス
/// </summary>
public class UnitMasterData {

    /// <summary>
    /// Mutable bag of raw values that a factory fills before construction. The constructor copies
    /// each field as is, except attributeId and sizeTypeId, which it converts.
    /// </summary>
    public class Parameter {
        public int id;
        public string name;
        public string description;
        public int rarityId;
        public int attributeId;
        public int realmId;
        public int speciesId;
        public int maxLevel;
        public int baseHp;
        public int baseAtk;
        public int maxHp;
        public int maxAtk;
        public int awakeMaxHp;
        public int awakeMaxAtk;
        /// <summary>
        /// Already typed as UnitRange here; CreateHero casts the raw response value into it.
        /// </summary>
        public UnitRange atkRange;
        public int atkReach;
        public List<float> atkRates;
        public int speed;
        public int awakeLimit;
        public API.LeaderSkillResponse leaderSkillResponse;
        public API.UnitActiveSkillResponse activeSkillResponse;
        public List<API.AbilityResponse> abilityResponseList;
        public int partnerAbilityId;
        public int maxPartnerCount;
        public bool sellable;
        public int sizeTypeId;
        public int strongTypeId;
        public int kindTypeId;
        public int breakStatus;
        public int storyId;
        public int typeId;
        public int seriesId;
        public int addSellPrice;
        public int albumIndex;
        public float resizeRatio;
        public List<int> equipableTypes;
        public List<string> useEffectNames;
        public API.GuildBattleBaseEffectResponse baseEffect;
        public string kana;
    }

    /// <summary>
    /// Values run from 1 to 5. ToSizeType clamps any raw id into this range, so 0 becomes
    /// ExtraSmall and 9 becomes ExtraLarge.
    /// </summary>
    public enum SizeType {
        ExtraSmall = 1, Small = 2, Medium = 3, Large = 4, ExtraLarge = 5
    }

    // ------------------------------------------------------------------------
    #region プロパティ


    public int Id { get; private set; }

    public string Name { get; private set; }

    public int RarityId { get; private set; }

    /// <summary>
    /// Resolved from the raw attribute id by Unit.Attribute.Find in the constructor.
    /// </summary>
    public Unit.Attribute Attribute { get; private set; }

    public int RealmId { get; private set; }

    /// <summary>
    /// 種族
    /// </summary>
    public int SpeciesId { get; private set; }

    /// <summary>
    /// 最大レベル
    /// </summary>
    public int MaxLevel { get; private set; }

    /// <summary>
    /// HP基礎値
    /// </summary>
    public int BaseHp { get; private set; }

    /// <summary>
    /// 攻撃力基礎値
    /// </summary>
    public int BaseAtk { get; private set; }

    /// <summary>
    /// HP最大値
    /// </summary>
    public int MaxHp { get; private set; }

    /// <summary>
    /// 攻撃力最大値
    /// </summary>
    public int MaxAtk { get; private set; }

    /// <summary>
    /// 攻撃タイプ
    /// </summary>
    public UnitRange AtkRange { get; private set; }

    /// <summary>
    /// 攻撃射程
    /// </summary>
    public int AtkReach { get; private set; }

    /// <summary>
    /// 1回あたり刻みダメージ倍率
    /// </summary>
    public List<float> AtkRates { get; private set; }

    /// <summary>
    /// 速さ(ms)
    /// </summary>
    public int Speed { get; private set; }

    /// <summary>
    /// 加護上限
    /// </summary>
    public int AwakeLimit { get; private set; }

    /// <summary>
    /// リーダースキル情報
    /// </summary>
    public API.LeaderSkillResponse LeaderSkillResponse { get; private set; }

    /// <summary>
    /// ユニットスキル情報
    /// </summary>
    public API.UnitActiveSkillResponse ActiveSkillResponse { get; private set; }

    /// <summary>
    /// アビリティ情報
    /// </summary>
    public List<API.AbilityResponse> AbilityResponseList { get; private set; }

    /// <summary>
    /// 相方ID
    /// </summary>
    public int PartnerAbilityId { get; private set; }

    /// <summary>
    /// 同時パーティ可能数
    /// </summary>
    public int MaxPartnerCount { get; private set; }

    /// <summary>
    /// エフェクトを作っているかどうか
    /// </summary>
    public bool HasOwnEffect { get; private set; }

    /// <summary>
    /// 売れるか
    /// </summary>
    public bool Sellable { get; private set; }

    /// <summary>
    /// サイズタイプID
    /// </summary>
    public SizeType SizeTypeId { get; private set; }

    /// <summary>
    /// 得意武器種別ID
    /// </summary>
    public int StrongTypeId { get; private set; }

    /// <summary>
    /// 種族ID
    /// </summary>
    public int KindTypeId { get; private set; }

    /// <summary>
    /// ストーリーID
    /// </summary>
    public int StoryId { get; private set; }

    /// <summary>
    /// 種別ID
    /// </summary>
    public int TypeId { get; private set; }

    /// <summary>
    /// 作品ID
    /// </summary>
    public int SeriesId { get; private set; }

    /// <summary>
    /// 売却ボーナス値
    /// </summary>
    public int AddSellPrice { get; private set; }

    /// <summary>
    /// 図鑑表示番号
    /// </summary>
    public int AlbumIndex { get; private set; }

    /// <summary>
    /// 装備可能な種類
    /// </summary>
    public List<int> EquipableTypes { get; private set; }

    /// <summary>
    /// 使用エフェクト名群
    /// </summary>
    public List<string> UseEffectNames { get; private set; }

    /// <summary>
    /// ベース拠点効果
    /// </summary>
    public API.GuildBattleBaseEffectResponse BaseEffect { get; private set; }

    /// <summary>
    /// 読み仮名
    /// </summary>
    public string Kana { get; private set; }


    #endregion


    // ------------------------------------------------------------------------
    #region コンストラクタ
    public UnitMasterData(Parameter parameter) {
        // Copies each Parameter field one to one. Lists and response objects are shared by
        // reference, not duplicated.
        this.Id = parameter.id;
        this.Name = parameter.name;
        this.RarityId = parameter.rarityId;
        this.Attribute = Unit.Attribute.Find(parameter.attributeId);
        this.RealmId = parameter.realmId;
        this.SpeciesId = parameter.speciesId;
        this.MaxLevel = parameter.maxLevel;
        this.BaseHp = parameter.baseHp;
        this.BaseAtk = parameter.baseAtk;
        this.MaxHp = parameter.maxHp;
        this.MaxAtk = parameter.maxAtk;
        this.AtkRange = parameter.atkRange;
        this.AtkReach = parameter.atkReach;
        this.AtkRates = parameter.atkRates;
        this.Speed = parameter.speed;
        this.AwakeLimit = parameter.awakeLimit;
        this.LeaderSkillResponse = parameter.leaderSkillResponse;
        this.ActiveSkillResponse = parameter.activeSkillResponse;
        this.AbilityResponseList = parameter.abilityResponseList;
        this.PartnerAbilityId = parameter.partnerAbilityId;
        this.MaxPartnerCount = parameter.maxPartnerCount;
        this.Sellable = parameter.sellable;
        // Clamped, so an out-of-range id from the data still maps to a defined SizeType.
        this.SizeTypeId = ToSizeType(parameter.sizeTypeId);
        this.StrongTypeId = parameter.strongTypeId;
        this.KindTypeId = parameter.kindTypeId;
        this.StoryId = parameter.storyId;
        this.TypeId = parameter.typeId;
        this.SeriesId = parameter.seriesId;
        this.AddSellPrice = parameter.addSellPrice;
        this.AlbumIndex = parameter.albumIndex;
        this.EquipableTypes = parameter.equipableTypes;
        this.UseEffectNames = parameter.useEffectNames;
        this.BaseEffect = parameter.baseEffect;
        this.Kana = parameter.kana;
    }
    #endregion


    // ------------------------------------------------------------------------
    #region 静的生成関数
    public static UnitMasterData CreateHero(API.UnitMasterDataResponse response) {
        // Maps every hero field from the response. The hero response supplies no size, so heroes
        // are always Medium.
        var parameter = new Parameter();

        parameter.id = response.Id;
        parameter.name = response.Name;
        parameter.rarityId = response.RarityId;
        parameter.attributeId = response.AttributeId;
        parameter.realmId = response.RealmId;
        parameter.speciesId = response.SpeciesId;
        parameter.maxLevel = response.MaxLevel;
        parameter.baseHp = response.BaseHp;
        parameter.baseAtk = response.BaseAtk;
        parameter.maxHp = response.MaxHp;
        parameter.maxAtk = response.MaxAtk;
        parameter.atkRange = (UnitRange)response.AtkRange;
        parameter.atkReach = response.AtkReach;
        parameter.atkRates = new List<float>();
        // Copies each rate into a new float list that does not share the response's collection;
        // response.AtkRates must be non-null for foreach.
        foreach (var rate in response.AtkRates) parameter.atkRates.Add((float)rate);
        parameter.speed = response.Speed;

        parameter.awakeLimit = response.AwakeLimit;
        parameter.leaderSkillResponse = response.LeaderSkill;
        parameter.activeSkillResponse = response.ActiveSkill;
        parameter.abilityResponseList = response.Abilities;
        parameter.partnerAbilityId = response.PartnerAbilityId;
        parameter.maxPartnerCount = response.MaxPartnerCount;
        parameter.sellable = response.Sellable;

        parameter.storyId = response.StoryId;
        parameter.speciesId = response.SpeciesId;
        parameter.typeId = response.TypeId;
        parameter.seriesId = response.SeriesId;
        parameter.addSellPrice = response.AddSellPrice;
        parameter.albumIndex = response.AlbumIndex;
        // Each equipable type is cast to int into a new list; response.EquipableTypes must be
        // non-null.
        parameter.equipableTypes = response.EquipableTypes.Select(type => (int)type).ToList();

        parameter.sizeTypeId = (int)SizeType.Medium;

        // Cast<string> throws InvalidCastException during ToList if any element is not a string.
        parameter.useEffectNames = response.UseEffectNames.Cast<string>().ToList();
        parameter.baseEffect = response.BaseEffect;
        parameter.kana = response.Kana;

        return new UnitMasterData(parameter);
    }

    /// <summary>
    /// Only the id, attribute, name, size and effect names come from the monster response. Every
    /// other field, including HP, attack and skills, stays at its default of 0, null or false.
    /// </summary>
    public static UnitMasterData CreateMonster(API.MonsterMasterDataResponse response) {
        var parameter = new Parameter();

        parameter.id = response.Id;
        parameter.attributeId = response.AttributeId;
        parameter.name = response.Name;

        // モンスターの属性は0で、属性判定で問題が起こることがある。
        // 基本使われないが属性は暫定として近接で生成しておく。
        parameter.atkRange = UnitRange.Near;

        // モンスターは使用しない
        parameter.atkRates = new List<float>(0);
        // The raw size id is clamped in the constructor; for example, 7 becomes ExtraLarge.
        parameter.sizeTypeId = response.SizeTypeId;
        parameter.useEffectNames = response.UseEffectNames.Cast<string>().ToList();

        return new UnitMasterData(parameter);
    }

    /// <summary>
    /// Builds a placeholder monster from only an id: the name dummy, a fixed attribute id, Medium
    /// size and empty lists. It needs no response.
    /// </summary>
    public static UnitMasterData CreateDummyMonster(int masterId) {
        var parameter = new Parameter();

        parameter.id = masterId;
        parameter.attributeId = 4;
        parameter.name = "dummy";

        // モンスターの属性は0で、属性判定で問題が起こることがある。
        // 基本使われないが属性は暫定として近接で生成しておく。
        parameter.atkRange = UnitRange.Near;

        // モンスターは使用しない
        parameter.atkRates = new List<float>(0);
        parameter.sizeTypeId = (int)SizeType.Medium;
        // Empty rather than null, so enumerating the effect names yields no items instead of
        // throwing.
        parameter.useEffectNames = new List<string>(0);

        return new UnitMasterData(parameter);
    }

    /// <summary>
    /// サイズタイプをモデルに変換する
    /// </summary>
    private static SizeType ToSizeType(int sizeTypeId) {
        // Mathf.Clamp with bounds 1 and 5: 0 gives ExtraSmall, 3 stays Medium and 8 gives
        // ExtraLarge.
        return (SizeType)UnityEngine.Mathf.Clamp(sizeTypeId, (int)SizeType.ExtraSmall, (int)SizeType.ExtraLarge);
    }
    #endregion
}
