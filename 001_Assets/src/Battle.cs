using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// 1回のクエストバトルの状態.
/// 参加プレイヤー・パーティ・Wave・各ストアを持つ.
/// </summary>
public class Battle
{
    public enum GameType
    {
        Solo        = 0,    // ソロ.
        Multi       = 1,    // マルチ.
        GuildBattle = 2,    // ギルドバトル.
        Story       = 3,    // ストーリー.
        Advance     = 4,    // 挑戦クエスト.
    }

    public enum UnitGenre
    {
        Normal      = 0,
    }

    static readonly float ENEMY_OFFSET = 0.0f;

    public static Battle Instance { get; private set; }

    List<Wave> waves;
    BattleFlag battleFlags;

    public Battle(QuestProgressData questProgressData)
    {
        Instance = this;

        QuestProgressData = questProgressData;
        RoomPropertyDispatcher = new RoomPropertyDispatcher();
        State = new ReactiveProperty<BattleState>(BattleState.Init);
        Result = RoomPropertyDispatcher.Register(BattleRoomProperty.BattleResult, BattleResult.None);

        PlayerList = questProgressData.BuildBattlePlayerList(this);
        Regulation = new BattleRegulation(this, questProgressData.BattleRegulation);

        UnitStore = new UnitStore(this);
        TurnStore = new TurnStore(this);
        ComboStore = new ComboStore(this);
        SphereStore = new SphereStore(this);
        SphereStore.Prepare();
        MeasurementStore = new MeasurementStore(this);
        TakingBox = new TakingBox(this);
        Timer = new BattleTimer(this);

        var heroParty = questProgressData.BuildHeroParty(this);
        AssignHeroParty(heroParty);
        questProgressData.ApplyCommonStatusEffect(this, heroParty);
        foreach (var leaderSkill in heroParty.LeaderSkillList) {
            foreach (var unit in BattleUnitUtil.SelectTargetUnitsForCommonEffect(heroParty.AssignedUnits, leaderSkill.TargetType, leaderSkill.ParamMap)) {
                unit.PassiveStatusEffect.AddLeaderSkill(leaderSkill);
            }
        }
        foreach (var unit in heroParty.AssignedUnits) {
            unit.PassiveStatusEffect.PrepareCache();
            unit.CurrentHp = unit.GaugeHp = unit.CurrentMaxHp;
        }
        heroParty.FieldStatusEffect.CacheStatusEffects(heroParty.AssignedUnits.SelectMany(unit => unit.PassiveStatusEffect.StatusEffectList).ToList());
        heroParty.FieldStatusEffect.RefreshCache(true);
        UnitStore.SetHeroParty(heroParty);

        BuildWaves();
        WaveIndex = 0;
        WaveStartIndex = -1;
    }

    /// <summary>
    /// パーティのユニットをプレイヤーに割り当てて ID を振る.
    /// マルチでは先頭から人数で均等に分ける.
    /// </summary>
    void AssignHeroParty(BattleParty party)
    {
        int unitsPerPlayer = Mathf.Max(party.Count / Mathf.Max(PlayerList.Count, 1), 1);
        for (int i = 0; i < party.Count; i++) {
            var unit = party.Units[i];
            if (unit.IsDummy) {
                continue;
            }
            int playerIndex = Mathf.Min(i / unitsPerPlayer, PlayerList.Count - 1);
            unit.SetOwner(PlayerList[playerIndex]);
            unit.GenerateUniqueId(i, 0);
        }

        foreach (var player in PlayerList) {
            player.SetUnitOwner(party.AssignedUnits.Where(unit => unit.OwnerPlayer == player).ToList());
        }
    }

    void BuildWaves()
    {
        var enemyMap = new Dictionary<int, API.QuestEnemyResponse>();
        if (QuestProgressData.Enemies != null) {
            foreach (var enemy in QuestProgressData.Enemies) {
                enemyMap[enemy.Id] = enemy;
            }
        }

        var dropItems = QuestProgressData.DropItems ?? new List<API.DropItemResponse>();
        var responses = QuestProgressData.Waves ?? new List<API.WaveResponse>();
        waves = new List<Wave>(responses.Count);
        for (int i = 0; i < responses.Count; i++) {
            waves.Add(Wave.Create(i, responses[i], enemyMap, dropItems));
        }
    }

    //----------------------------------------------------
    // クエスト情報.

    public QuestProgressData QuestProgressData { get; private set; }

    public GameType Type { get { return QuestProgressData.GameType; } }

    public int QuestId { get { return QuestProgressData.QuestId; } }

    public string QuestSessionId { get { return QuestProgressData.QuestSessionId; } }

    public Companion Companion { get { return QuestProgressData.Companion; } }

    public BattleStage Stage { get { return QuestProgressData.Stage; } }

    public BattleConfiguration Configuration { get { return QuestProgressData.Configuration; } }

    public bool IsTutorial { get { return QuestProgressData.IsTutorial; } }

    public bool IsSolo { get { return Type != GameType.Multi; } }

    public bool IsMulti { get { return Type == GameType.Multi; } }

    public bool IsMasterClient { get { return QuestProgressData.IsMasterClient; } }

    public bool CanContinue { get { return QuestProgressData.CanContinue; } }

    public int QuestContinueAmount { get { return QuestProgressData.QuestContinueAmount; } }

    public bool IsSkipFever { get { return QuestProgressData.IsSkipFever; } }

    public BattleRegulation Regulation { get; private set; }

    public Configuration UserConfiguration
    {
        get { return SingletonMonoBehaviour<UserService>.Instance.Player.Configuration; }
    }

    public float EnemyOffset { get { return ENEMY_OFFSET; } }

    //----------------------------------------------------
    // 状態.

    public ReactiveProperty<BattleState> State { get; private set; }

    public ReactiveProperty<BattleResult> Result { get; private set; }

    public bool IsBattleRunning
    {
        get { return State.Value == BattleState.Ready && Result.Value == BattleResult.None; }
    }

    public BattleTimer Timer { get; private set; }

    public RoomPropertyDispatcher RoomPropertyDispatcher { get; private set; }

    // オート・倍速の設定はソロだけ(マルチには切り替えボタンがなく、制限時間で行動する)
    public void ApplyConfigration()
    {
        if (IsSolo)
        {
            Timer.ApplyUserConfigration();
        }
    }

    public void Start()
    {
        State.Value = BattleState.Ready;
    }

    public void SetBattleConfirmRetry()
    {
        State.Value = BattleState.ConfirmRetry;
    }

    public void SetBattleRetry()
    {
        State.Value = BattleState.Ready;
    }

    // マルチではホストの結果をルームのプロパティで他のプレイヤーに伝える
    public void SetBattleResult(BattleResult result)
    {
        Result.Value = result;
        if (IsMulti && IsMasterClient)
        {
            PhotonPropertyUtil.SetRoomCustomPropertyImmediate(BattleRoomProperty.BattleResult, (int)result);
        }
    }

    public void SetBattleFlag(BattleFlag flag)
    {
        battleFlags |= flag;
    }

    public void Finish()
    {
        State.Value = BattleState.Teardown;
    }

    public void Teardown()
    {
        Timer.Dispose();
        State.Dispose();
        Result.Dispose();
        if (Instance == this) {
            Instance = null;
        }
    }

    //----------------------------------------------------
    // プレイヤー.

    public List<BattlePlayer> PlayerList { get; private set; }

    public int PlayerCount { get { return PlayerList.Count; } }

    public List<BattlePlayer> ValidPlayerList
    {
        get { return PlayerList.Where(player => !player.IsDisconnected).ToList(); }
    }

    public int ValidPlayerCount { get { return ValidPlayerList.Count; } }

    public BattlePlayer LocalPlayer
    {
        get { return PlayerList.FirstOrDefault(player => player.isMe) ?? PlayerList.First(); }
    }

    public BattlePlayer HostPlayer
    {
        get { return PlayerList.FirstOrDefault(player => player.isMasterClient) ?? PlayerList.First(); }
    }

    public BattlePlayer FindBattlePlayer(PhotonPlayer photonPlayer)
    {
        return PlayerList.FirstOrDefault(player => player.PlayerId == photonPlayer.ID);
    }

    /// <summary>
    /// 切断したプレイヤーのユニットをホストに引き継ぐ.
    /// </summary>
    public void DisconnectPlayer(BattlePlayer player)
    {
        player.Disconnect();
        var host = HostPlayer;
        if (host != player) {
            UnitStore.ChangeUnitOwner(player, host);
        }
    }

    public IEnumerable<int> SecretCodes
    {
        get { return PlayerList.Select(player => player.SecretCode); }
    }

    //----------------------------------------------------
    // ストア.

    public UnitStore UnitStore { get; private set; }
    public TurnStore TurnStore { get; private set; }
    public ComboStore ComboStore { get; private set; }
    public SphereStore SphereStore { get; private set; }
    public MeasurementStore MeasurementStore { get; private set; }
    public TakingBox TakingBox { get; private set; }

    //----------------------------------------------------
    // パーティ・ユニット.

    public BattleParty HeroParty { get { return UnitStore.HeroParty; } }

    public BattleParty MonsterParty { get { return UnitStore.MonsterParty; } }

    public IEnumerable<BattleUnit> CharacterUnits { get { return UnitStore.Units; } }

    public IEnumerable<BattleUnit> LiveUnits { get { return UnitStore.LiveUnits; } }

    public BattleUnit GetCharacterUnit(int uniqueId)
    {
        return UnitStore.FindUnit(uniqueId);
    }

    public BattleParty PartyByType(UnitType type)
    {
        return type == UnitType.Monster ? MonsterParty : HeroParty;
    }

    public BattleParty GetAllyParty(BattleUnit unit)
    {
        return unit.IsPlayerSide ? HeroParty : MonsterParty;
    }

    public BattleParty GetEnemyParty(BattleUnit unit)
    {
        return unit.IsPlayerSide ? MonsterParty : HeroParty;
    }

    //----------------------------------------------------
    // Wave.

    public int WaveIndex { get; private set; }

    public int WaveStartIndex { get; set; }

    public int TotalWaveCount { get { return waves.Count; } }

    public int CurrentWaveCount { get { return WaveIndex + 1; } }

    public Wave CurrentWave
    {
        get { return WaveIndex >= 0 && WaveIndex < waves.Count ? waves[WaveIndex] : null; }
    }

    public bool IsLastBattle { get { return WaveIndex >= TotalWaveCount - 1; } }

    /// <summary>
    /// ボスWaveへ進む時は中間のフィールドを挟む.
    /// </summary>
    public bool DoesFieldChange
    {
        get { return WaveIndex > 0 && CurrentWave != null && CurrentWave.Type == WaveType.BOSS; }
    }

    public void PrepareWave(int waveIndex)
    {
        WaveIndex = waveIndex;
        var wave = CurrentWave;
        if (wave == null) {
            return;
        }
        UnitStore.SetMonsterParty(wave);
        TakingBox.RegisterDropItems(wave);
    }

    //----------------------------------------------------
    // 進行状況の保存.

    public void LoadProgressData()
    {
        QuestProgressData.LoadBattleProgress(this);
    }

    public void SaveProgressData()
    {
        QuestProgressData.SaveBattleProgress(this);
    }

    public void SerializePrefs(Photon.CustomTypeBuffer buffer)
    {
        buffer.WriteInt(WaveIndex);
        buffer.WriteInt(WaveStartIndex);
        buffer.WriteInt((int)battleFlags);
        UnitStore.SerializePrefs(buffer);
        TurnStore.SerializePrefs(buffer);
        ComboStore.SerializePrefs(buffer);
        SphereStore.SerializePrefs(buffer);
        MeasurementStore.SerializePrefs(buffer);
        TakingBox.SerializePrefs(buffer);
    }

    public void DeserializePrefs(Photon.CustomTypeBuffer buffer)
    {
        int waveIndex = buffer.ReadInt();
        WaveStartIndex = buffer.ReadInt();
        battleFlags = (BattleFlag)buffer.ReadInt();
        PrepareWave(waveIndex);
        UnitStore.DeserializePrefs(buffer);
        TurnStore.DeserializePrefs(buffer);
        ComboStore.DeserializePrefs(buffer);
        SphereStore.DeserializePrefs(buffer);
        MeasurementStore.DeserializePrefs(buffer);
        TakingBox.DeserializePrefs(buffer);
    }

    /// <summary>
    /// 結果送信時にサーバーで検証するための情報.
    /// </summary>
    public Dictionary<string, object> ToValidateHash()
    {
        return new Dictionary<string, object> {
            { "units", UnitStore.GetHeroPartyHash() },
            { "wave", WaveIndex },
            { "flags", (int)battleFlags },
        };
    }
}
