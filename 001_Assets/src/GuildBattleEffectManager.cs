/*
 * Drives the guild battle screen's visual effects: smoke, swords, GP gains, fever, ability
 * targets, target markers and the battle-end sequence. UpdateEffects refreshes the ongoing effects
 * and then queues a one-shot sequence through StartEffectsCoroutine, which snapshots the fetched
 * effects data, waits for any running sequence, stops every tracked coroutine and starts
 * EffectsCoroutine. That sequence either ends the battle (a popup when time is over, otherwise a
 * full or short end sequence) or plays occupation bonus, fever start and ability effects one after
 * another. Once an end sequence begins, IsDisplayingBattleEndEffect blocks further updates until
 * Prepare clears it. The Debug methods feed dummy response data into the same components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using API;

public class GuildBattleEffectManager : GuildBattleMonoBehaviour {
  // エフェクトコンポーネント
  [SerializeField]
  private GuildBattleSmokeEffect smokeEffect;
  [SerializeField]
  private GuildBattleSwordEffect swordEffect;
  [SerializeField]
  private GuildBattleTargetMarkerEffect targetMarkerEffect;
  [SerializeField]
  private GuildBattleFeverEffect feverEffect; // フィーバー
  [SerializeField]
  private GuildBattleGPEffect gpEffect; // GPエフェクト
  [SerializeField]
  private GuildBattleAbilityEffect abilityEffect; // ギルドアビリティ対象表示
  [SerializeField]
  private GuildBattleEndEffect battleEndEffect; // バトル終了演出

  /// <summary>
  /// Handle of the running EffectsCoroutine; StartEffectsCoroutine waits on it so sequences never
  /// overlap, and only StopEffectsCoroutine sets it back to null.
  /// </summary>
  private Coroutine mainCoroutine;
  /// <summary>
  /// These handles let StopEffectsCoroutine interrupt the sub-sequences; they are cleared only
  /// there, not when a sub-sequence finishes on its own.
  /// </summary>
  private Coroutine occupationBonusEffectCoroutine;
  private Coroutine feverStartEffectCoroutine;
  private Coroutine guildAbilityEffectsCoroutine;
  private Coroutine battleEndEffectCoroutine;

  /// Properties
  public bool IsDisplayingBattleEndEffect { get; private set; }
  /// <summary>
  /// checkUnitId is set in the Inspector and used as the unit for both dummy abilities in
  /// DebugGuildAbilityEffectCheck.
  /// </summary>
  [Space(8)]
  [SerializeField]
  private int checkUnitId;

  /// <summary>
  /// Seconds to wait after the WIN/LOSE effect before switching to the guild page.
  /// </summary>
  private readonly float BACK_TO_GUILD_SCENE_TIME = 5f;
  /// <summary>
  /// Starting unit ids for dummy ability targets; each debug press advances the counter by two, so
  /// ally ids go 1,2 then 3,4 on the next press.
  /// </summary>
  private int allyUnitId = 1;
  private int enemyUnitId = 100;

  /// <summary>
  /// ギルドエフェクト準備
  /// </summary>
  public void Prepare() {
    // Resets the fever, GP and ability components; smoke, sword, marker and end effects are not
    // reset here.
    feverEffect.Prepare();
    gpEffect.Prepare();
    abilityEffect.Prepare();

    // Prepare is the only place the end flag is cleared and the touch overlay, which both end
    // sequences turn on, is turned off again.
    IsDisplayingBattleEndEffect = false;
    UILayer.SetActiveTouchOverlay(false);
  }

  /// <summary>
  /// ギルドエフェクト一時停止
  /// </summary>
  public void Teardown() {
    // Only the coroutines are stopped; component state stays as it was until Prepare.
    StopEffectsCoroutine();
  }

  /// <summary>
  /// ギルドエフェクト即時更新
  /// </summary>
  public void UpdateEffectsOnce() {
    // Hides smoke and sword effects without starting any sequence or touching GP, fever or
    // abilities.
    smokeEffect.HideAllSmokeEffects();
    swordEffect.HideAllSwordEffects();
  }

  /// <summary>
  /// ギルドエフェクト更新
  /// </summary>
  public void UpdateEffects() {
    // While the end sequence plays, a new sequence would call StopEffectsCoroutine and cut it off,
    // so updates are ignored.
    if (IsDisplayingBattleEndEffect) {
      return;
    }

    smokeEffect.UpdateSmokeEffect();
    swordEffect.UpdateSwordEffect();
    gpEffect.UpdateGetGPEffects();
    feverEffect.UpdateView();

    // Each call starts its own waiter; several calls in a row queue behind mainCoroutine rather
    // than running at once.
    StartCoroutine(StartEffectsCoroutine());
  }

  /// <summary>
  /// ターゲットマーカー作成
  /// </summary>
  /// <param name="area">Area.</param>
  public void CreateTargetMarker(GuildBattle.AreaType area) {
    targetMarkerEffect.CreateTargetMarker(area);
  }

  /// <summary>
  /// エフェクト一気に処理するコルーチン
  /// </summary>
  /// <param name="effectsData">Effects data.</param>
  IEnumerator EffectsCoroutine(GuildBattleEffectsData effectsData) {
    // A battle that ended by time-over shows only the popup; none of the effects below run.
    if (SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.IsEndedTimeOver) {
      ShowBattleEndedPopup();
      yield break;
    }

    GuildBattleOccupationBonusesData occupationBonusData = effectsData.OccupationBonuses;

    // A finished battle plays exactly one end sequence, chosen by FullFinishedEffect, and skips
    // the bonus, fever and ability effects.
    if (effectsData.Finished) {
      // 演出フルコース
      if (effectsData.FullFinishedEffect) {
        battleEndEffectCoroutine = StartCoroutine(BattleEndEffectFullCoroutine(occupationBonusData));
      }
      else {
        battleEndEffectCoroutine = StartCoroutine(BattleEndEffectShortCoroutine());
      }

      yield return battleEndEffectCoroutine;
      yield break;
    }

    // Bonus, fever start and abilities are each awaited, so they play in this order and never
    // overlap.
    if (occupationBonusData.IsTriggeredOccupationBonus) {
      occupationBonusEffectCoroutine = StartCoroutine(gpEffect.OccupationBonusEffectCoroutine(occupationBonusData));
      yield return occupationBonusEffectCoroutine;
    }

    if (effectsData.Fever) {
      feverStartEffectCoroutine = StartCoroutine(feverEffect.FeverStartEffectCoroutine());
      yield return feverStartEffectCoroutine;
    }

    List<GuildBattleMemberAbilityData> memberAbilitiyDatas = effectsData.MemberAbilities;
    // An empty ability list skips the ability effect; the list itself must not be null.
    if (memberAbilitiyDatas.Count > 0) {
      guildAbilityEffectsCoroutine = StartCoroutine(abilityEffect.GuildAbilityEffectsCoroutine(memberAbilitiyDatas));
      yield return guildAbilityEffectsCoroutine;
    }
  }

  /// <summary>
  /// エフェクトコルーチン開始
  /// </summary>
  IEnumerator StartEffectsCoroutine() {
    // Cloned at call time, so data fetched while this waiter is queued does not change what this
    // sequence plays.
    GuildBattleEffectsData effectsData = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Effects.Clone();
    // Waits for the current sequence; if another waiter replaced mainCoroutine in the meantime, it
    // waits again on the new one, and it stops waiting once mainCoroutine is still the handle it
    // waited on, or at once when nothing is running.
    Coroutine waiting = mainCoroutine;
    while (waiting != null) {
      yield return waiting;
      if (mainCoroutine == waiting) {
        break;
      }
      waiting = mainCoroutine;
    }
    // Clears leftover sub-sequence handles before the new sequence starts.
    StopEffectsCoroutine();
    mainCoroutine = StartCoroutine(EffectsCoroutine(effectsData));
  }

  /// <summary>
  /// ギルドエフェクトコルーチンストップ
  /// </summary>
  void StopEffectsCoroutine() {
    // Each handle is stopped and nulled, and null handles are skipped, so calling this repeatedly
    // is harmless.
    if (mainCoroutine != null) {
      StopCoroutine(mainCoroutine);
      mainCoroutine = null;
    }

    if (occupationBonusEffectCoroutine != null) {
      StopCoroutine(occupationBonusEffectCoroutine);
      occupationBonusEffectCoroutine = null;
    }

    if (feverStartEffectCoroutine != null) {
      StopCoroutine(feverStartEffectCoroutine);
      feverStartEffectCoroutine = null;
    }

    if (guildAbilityEffectsCoroutine != null) {
      StopCoroutine(guildAbilityEffectsCoroutine);
      guildAbilityEffectsCoroutine = null;
    }

    if (battleEndEffectCoroutine != null) {
      StopCoroutine(battleEndEffectCoroutine);
      battleEndEffectCoroutine = null;
    }
  }

  /// <summary>
  /// バトルエンドポップアップ出力
  /// </summary>
  void ShowBattleEndedPopup() {
    // The switch to the guild page happens only in the Done callback, after the message popup is
    // dismissed.
    GuildBattleDetailPopup.Instance.Close();
    Popup.Instance.Message("このギルドバトルは終了しています").Done(() => {
      GuildBattleManager.GetController().SwitchGuildPage();
    });
  }

  /// <summary>
  /// 演出短縮時のバトル終了演出開始
  /// </summary>
  IEnumerator BattleEndEffectShortCoroutine() {
    // Guard against a second end sequence; the flag stays true until Prepare.
    if (IsDisplayingBattleEndEffect) {
      yield break;
    }

    GuildBattleDetailPopup.Instance.Close();
    UILayer.Log.Close();

    IsDisplayingBattleEndEffect = true;
    // The overlay stays on through the wait and the page switch; nothing here turns it off.
    UILayer.SetActiveTouchOverlay(true);

    // WIN/LOSEの出力
    UILayer.Header.CorrectlyGPView();
    // The header GP view is corrected just before this, and the WIN/LOSE effect is awaited to
    // completion.
    yield return StartCoroutine(battleEndEffect.GuildBattleEndEffectCoroutine());

    // 待機時間
    yield return new WaitForSeconds(BACK_TO_GUILD_SCENE_TIME);

    // Reached BACK_TO_GUILD_SCENE_TIME (5) seconds after the WIN/LOSE effect ends.
    GuildBattleManager.GetController().SwitchGuildPage();
  }

  /// <summary>
  /// 演出フル、占領ボーナスの演出が追加される。
  /// </summary>
  IEnumerator BattleEndEffectFullCoroutine(GuildBattleOccupationBonusesData bonusData) {
    // Same guard and overlay handling as the short version, but it plays time-up, then the
    // occupation bonus GP effect, then WIN/LOSE, each awaited in turn.
    if (IsDisplayingBattleEndEffect) {
      yield break;
    }

    UILayer.Log.Close();
    GuildBattleDetailPopup.Instance.Close();
    IsDisplayingBattleEndEffect = true;
    UILayer.SetActiveTouchOverlay(true);

    // バトル終了と時間切れの演出
    yield return StartCoroutine(battleEndEffect.GuildBattleTimeUpCoroutine());
    // 占領ボーナス付きGP獲得演出
    yield return StartCoroutine(gpEffect.OccupationBonusEffectCoroutine(bonusData));
    // WIN/LOSEの演出
    yield return StartCoroutine(battleEndEffect.GuildBattleEndEffectCoroutine());

    // 待機時間
    yield return new WaitForSeconds(BACK_TO_GUILD_SCENE_TIME);

    GuildBattleManager.GetController().SwitchGuildPage();
  }

  //---Debug用メソッド---

  /// <summary>
  /// デバッグ用エフェクト出力
  /// </summary>
  public void DebugShowAttackEffect() {
    // Three dummy attack responses with keys a to d, user ids 1 to 3 and a random 0–99 value under
    // b.
    List<FetchBattleMemberAttackResponse> dummyResponses = new List<FetchBattleMemberAttackResponse>();
    for (int i = 0; i < 3; i++) {
      var res = new FetchBattleMemberAttackResponse();
      var resHash = new Dictionary<string, object>();

      resHash.Add("a", (i + 1)); // user_id
      resHash.Add("b", UnityEngine.Random.Range(0, 100)); // 速度
      resHash.Add("c", 1);
      resHash.Add("d", "1");

      res.FromHash(resHash);
      dummyResponses.Add(res);
    }

    // Existing attacks in the shared fetch data are cleared before the dummies are passed in; only
    // the ongoing effects and page are refreshed, and no sequence starts.
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Effects.MemberAttacks.Clear();
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Effects.UpdateMemberAttacks(dummyResponses);

    smokeEffect.UpdateSmokeEffect();
    swordEffect.UpdateSwordEffect();
    gpEffect.UpdateGetGPEffects();

    UILayer.Page.UpdateView();
  }

  /// <summary>
  /// デバッグ用エフェクト非表示
  /// </summary>
  public void DebugHideAttackEffect() {
    // Refreshing with an empty attack list removes the attack-driven effects.
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Effects.MemberAttacks.Clear();

    smokeEffect.UpdateSmokeEffect();
    swordEffect.UpdateSwordEffect();
    gpEffect.UpdateGetGPEffects();

    UILayer.Page.UpdateView();
  }

  /// <summary>
  /// 占領ボーナスエフェクト出力
  /// </summary>
  public void DebugOccupationBonusEffect() {
    // Each effect debug method stops running sequences first so the effect plays on its own.
    StopEffectsCoroutine();

    FetchBattleOccupationBonusResponse dummyResponse = new FetchBattleOccupationBonusResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    // 必要に応じて乱数修正
    dummyResponseHash.Add("a", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("b", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("c", UnityEngine.Random.Range(0, 100));
    // These three keys differ between the occupation-bonus debug methods (1,2,3 here, all 1 and
    // all 2 in the next two); a to c are random 0–99.
    dummyResponseHash.Add("d", 1);
    dummyResponseHash.Add("e", 2);
    dummyResponseHash.Add("f", 3);

    dummyResponse.FromHash(dummyResponseHash);
    GuildBattleOccupationBonusesData ownedBonusData = new GuildBattleOccupationBonusesData();
    ownedBonusData.UpdateFromResponse(dummyResponse);

    // Played directly rather than through EffectsCoroutine, so mainCoroutine stays null and no
    // handle tracks it.
    StartCoroutine(gpEffect.OccupationBonusEffectCoroutine(ownedBonusData));
  }

  /// <summary>
  /// デバッグ用占領ボーナス全制圧エフェクト出力
  /// </summary>
  public void DebugOccupationBonusAllEffect() {
    StopEffectsCoroutine();

    FetchBattleOccupationBonusResponse dummyResponse = new FetchBattleOccupationBonusResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    // 必要に応じて乱数修正
    dummyResponseHash.Add("a", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("b", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("c", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("d", 1);
    dummyResponseHash.Add("e", 1);
    dummyResponseHash.Add("f", 1);

    dummyResponse.FromHash(dummyResponseHash);
    GuildBattleOccupationBonusesData ownedBonusData = new GuildBattleOccupationBonusesData();
    ownedBonusData.UpdateFromResponse(dummyResponse);

    StartCoroutine(gpEffect.OccupationBonusEffectCoroutine(ownedBonusData));
  }

  /// <summary>
  /// デバッグ用占領ボーナス全敵制圧エフェクト出力
  /// </summary>
  public void DebugOccupationBonusAllLostEffect() {
    StopEffectsCoroutine();

    FetchBattleOccupationBonusResponse dummyResponse = new FetchBattleOccupationBonusResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    // 必要に応じて乱数修正
    dummyResponseHash.Add("a", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("b", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("c", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("d", 2);
    dummyResponseHash.Add("e", 2);
    dummyResponseHash.Add("f", 2);

    dummyResponse.FromHash(dummyResponseHash);
    GuildBattleOccupationBonusesData otherBonusData = new GuildBattleOccupationBonusesData();
    otherBonusData.UpdateFromResponse(dummyResponse);

    StartCoroutine(gpEffect.OccupationBonusEffectCoroutine(otherBonusData));
  }

  /// <summary>
  /// デバッグ用フィーバーエフェクト出力
  /// </summary>
  public void DebugFeverEffect() {
    StopEffectsCoroutine();

    FetchBattleFeverResponse dummyResponse = new FetchBattleFeverResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    // The start is the current Unix time and the end 20 seconds later.
    dummyResponseHash.Add("a", (int)TimeTools.UnixTime());
    dummyResponseHash.Add("b", (int)TimeTools.UnixTime() + 20);
    dummyResponseHash.Add("c", 50);

    dummyResponse.FromHash(dummyResponseHash);
    // Written into the shared Fetch.Fever state, so anything reading fever data sees the dummy
    // values.
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Fever.UpdateFromResponse(dummyResponse);

    StartCoroutine(feverEffect.FeverStartEffectCoroutine());
  }


  /// <summary>
  /// デバッグ用ギルドアビリティ味方対象エフェクト出力
  /// </summary>
  public void DebugGuildAbilityEffectAlly() {
    StopEffectsCoroutine();

    List<GuildBattleMemberAbilityData> ally = new List<GuildBattleMemberAbilityData>();
    // デバッグ用ダミーデータの作成
    for (int i = 0; i < 2; i++) {
      var dummyResponse = new FetchBattleMemberAbilityResponse();
      var dummyResponseHash = new Dictionary<string, object>();

      dummyResponseHash.Add("a", "こうかせつめい");
      dummyResponseHash.Add("b", false);
      dummyResponseHash.Add("c", 1);
      dummyResponseHash.Add("d", "アビリティ名");
      // Uses the running allyUnitId, so each of the two entries targets a different unit.
      dummyResponseHash.Add("e", allyUnitId);
      dummyResponseHash.Add("f", "1");

      dummyResponse.FromHash(dummyResponseHash);
      GuildBattleMemberAbilityData abilityData = new GuildBattleMemberAbilityData();
      abilityData.UpdateFromResponse(dummyResponse);
      ally.Add(abilityData);

      allyUnitId++; // 違うユニットを参照するように
    }

    StartCoroutine(abilityEffect.GuildAbilityEffectsCoroutine(ally));
  }

  /// <summary>
  /// デバッグ用ギルドアビリティ敵対象エフェクト出力
  /// </summary>
  public void DebugGuildAbilityEffectEnemy() {
    StopEffectsCoroutine();

    List<GuildBattleMemberAbilityData> enemy = new List<GuildBattleMemberAbilityData>();
    // デバッグ用ダミーデータの作成
    for (int i = 0; i < 2; i++) {
      var dummyResponse = new FetchBattleMemberAbilityResponse();
      var dummyResponseHash = new Dictionary<string, object>();

      dummyResponseHash.Add("a", "こうかせつめい");
      dummyResponseHash.Add("b", true);
      dummyResponseHash.Add("c", 1);
      dummyResponseHash.Add("d", "アビリティ名");
      // Unlike the ally version, b is true here and the ids continue from 100.
      dummyResponseHash.Add("e", enemyUnitId);
      dummyResponseHash.Add("f", "1");

      dummyResponse.FromHash(dummyResponseHash);
      GuildBattleMemberAbilityData abilityData = new GuildBattleMemberAbilityData();
      abilityData.UpdateFromResponse(dummyResponse);
      enemy.Add(abilityData);

      enemyUnitId++; // 違うユニットを参照するように
    }

    StartCoroutine(abilityEffect.GuildAbilityEffectsCoroutine(enemy));
  }

  /// <summary>
  /// デバッグ用ギルドアビリティ自分対象エフェクト出力
  /// </summary>
  public void DebugGuildAbilityEffectMyself() {
    StopEffectsCoroutine();

    List<GuildBattleMemberAbilityData> enemy = new List<GuildBattleMemberAbilityData>();

    var dummyResponse = new FetchBattleMemberAbilityResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    dummyResponseHash.Add("a", "こうかせつめい");
    dummyResponseHash.Add("b", true);
    dummyResponseHash.Add("c", 1);
    dummyResponseHash.Add("d", "アビリティ名");
    dummyResponseHash.Add("e", 1);
    // f is the player's own Id, whereas the other ability debug methods pass "1".
    dummyResponseHash.Add("f", SingletonMonoBehaviour<UserService>.Instance.Player.Id);

    dummyResponse.FromHash(dummyResponseHash);
    GuildBattleMemberAbilityData abilityData = new GuildBattleMemberAbilityData();
    abilityData.UpdateFromResponse(dummyResponse);
    enemy.Add(abilityData);

    StartCoroutine(abilityEffect.GuildAbilityEffectsCoroutine(enemy));
  }

  /// <summary>
  /// バトル終了エフェクトフル演出出力
  /// </summary>
  public void DebugBattleEndFullEffect() {
    // The end sequence started below sets IsDisplayingBattleEndEffect, so after one run both end
    // debug methods do nothing until Prepare.
    StopEffectsCoroutine();

    FetchBattleOccupationBonusResponse dummyResponse = new FetchBattleOccupationBonusResponse();
    var dummyResponseHash = new Dictionary<string, object>();

    // 必要に応じて乱数修正
    dummyResponseHash.Add("a", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("b", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("c", UnityEngine.Random.Range(0, 100));
    dummyResponseHash.Add("d", 1);
    dummyResponseHash.Add("e", 2);
    dummyResponseHash.Add("f", 3);

    dummyResponse.FromHash(dummyResponseHash);
    GuildBattleOccupationBonusesData ownedBonusData = new GuildBattleOccupationBonusesData();
    ownedBonusData.UpdateFromResponse(dummyResponse);

    // Started without storing a handle, so a later StopEffectsCoroutine cannot interrupt it.
    StartCoroutine(BattleEndEffectFullCoroutine(ownedBonusData));
  }


  /// <summary>
  /// バトル終了エフェクト短縮演出出力
  /// </summary>
  public void DebugBattleEndShortEffect() {
    StopEffectsCoroutine();

    StartCoroutine(BattleEndEffectShortCoroutine());
  }

  /// <summary>
  /// バトル終了ポップアップ出力
  /// </summary>
  public void DebugBattleEndPopup() {
    StopEffectsCoroutine();

    ShowBattleEndedPopup();
  }

  /// <summary>
  /// Debug sets the rest time15 minute12 sec.
  /// </summary>
  public void DebugSetRestTime15Min12Sec() {
    // 912 seconds = 15 × 60 + 12.
    DebugSetRestTime(912);
  }
  
  /// <summary>
  /// Debug sets the rest time12 sec.
  /// </summary>
  public void DebugSetRestTime12Sec() {
    DebugSetRestTime(12);
  }

  /// <summary>
  /// Debug sets the rest time3 minute2 sec.
  /// </summary>
  public void DebugSetRestTime3Min2Sec() {
    // 182 seconds = 3 × 60 + 2.
    DebugSetRestTime(182);
  }
  
  /// <summary>
  /// Debug sets the rest time18 minute2 sec.
  /// </summary>
  public void DebugSetRestTime18Min2Sec() {
    // 1082 seconds = 18 × 60 + 2.
    DebugSetRestTime(1082);
  }

  /// <summary>
  /// Debug sets the rest time.
  /// </summary>
  /// <param name="time">Time.</param>
  void DebugSetRestTime(int time) {
    // Overwrites the shared rest time directly, so the value holds only until the code that sets
    // LocalRestTime changes it again.
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LocalRestTime = time;
  }

  // GPをランダムで。
  public void DebugGPRandom() {
    FetchBattleGpResponse dummyAllyResponse = new FetchBattleGpResponse();
    var dummyAllyResponseHash = new Dictionary<string, object>();

    // Each part is random 0–499, and d is their sum, e.g. 120 + 300 + 45 = 465.
    int fromGpRandom = UnityEngine.Random.Range(0, 500);
    int krGpRandom = UnityEngine.Random.Range(0, 500);
    int deathGpRandom = UnityEngine.Random.Range(0, 500);

    dummyAllyResponseHash.Add("a", fromGpRandom);
    dummyAllyResponseHash.Add("b", krGpRandom);
    dummyAllyResponseHash.Add("c", deathGpRandom);
    dummyAllyResponseHash.Add("d", fromGpRandom + krGpRandom + deathGpRandom);

    dummyAllyResponse.FromHash(dummyAllyResponseHash);
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.AllyGP.UpdateFromResponse(dummyAllyResponse);

    FetchBattleGpResponse dummyEnemyResponse = new FetchBattleGpResponse();
    var dummyEnemyResponseHash = new Dictionary<string, object>();

    int fromGpEnemyRandom = UnityEngine.Random.Range(0, 500);
    int krGpEnemyRandom = UnityEngine.Random.Range(0, 500);
    int deathGpEnemyRandom = UnityEngine.Random.Range(0, 500);

    dummyEnemyResponseHash.Add("a", fromGpEnemyRandom);
    dummyEnemyResponseHash.Add("b", krGpEnemyRandom);
    dummyEnemyResponseHash.Add("c", deathGpEnemyRandom);
    dummyEnemyResponseHash.Add("d", fromGpEnemyRandom + krGpEnemyRandom + deathGpEnemyRandom);

    dummyEnemyResponse.FromHash(dummyEnemyResponseHash);
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.EnemyGP.UpdateFromResponse(dummyEnemyResponse);

    // Views are refreshed by hand because no fetch triggers them here.
    UILayer.Header.UpdateView();
    UILayer.Footer.UpdateView();
    UILayer.Page.UpdateView();
  }

  // ギルドアビリティ取得をランダムで。
  public void DebugRandomGuildAbility() {
    List<FetchBattleGuildAbilitiyResponse> dummyGuildAbilitiesResponses = new List<FetchBattleGuildAbilitiyResponse>();
    for (int i = 0; i < 3; i++) {
      var res = new FetchBattleGuildAbilitiyResponse();
      var resHash = new Dictionary<string, object>();

      // The end is startAt plus the random 10–29 value, e.g. 20 gives an end 20 seconds after now.
      int startAt = (int)TimeTools.UnixTime();
      int consumeBP = UnityEngine.Random.Range(10, 30);
      int endAt = startAt + consumeBP;

      resHash.Add("a", startAt);
      resHash.Add("b", consumeBP);
      resHash.Add("c", endAt);
      resHash.Add("d", i);
      resHash.Add("e", i);
      resHash.Add("f", consumeBP); // guild_ability.consume_bp
      resHash.Add("g", (i));
      resHash.Add("h", i.ToString());
      resHash.Add("i", "あいうえお");

      res.FromHash(resHash);
      dummyGuildAbilitiesResponses.Add(res);
    }

    // Replaces the guild abilities in the shared fetch data with the three dummies.
    SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.UpdateGuildAbilities(dummyGuildAbilitiesResponses);

    UILayer.Footer.UpdateView();
  }

  // 通信停止。
  public void DebugStopFetch() {
    // Stops the service's subscription; UI refreshes tied to fetches stop as a result.
    SingletonMonoBehaviour<GuildBattleService>.Instance.StopSubscribe();
  }

  // 通信開始。
  public void DebugFetchNow() {
    // Both the service subscription and the manager's UI refresh subscription are started again.
    SingletonMonoBehaviour<GuildBattleService>.Instance.StartSubscribe();
    SingletonMonoBehaviour<GuildBattleManager>.Instance.StartSubscribeUpdateUIWhenFetchBattle();
  }

  // ユニットチェック用ギルドアビリティエフェクト出力
  public void DebugGuildAbilityEffectCheck() {
    StopEffectsCoroutine();

    List<GuildBattleMemberAbilityData> ally = new List<GuildBattleMemberAbilityData>();
    // デバッグ用ダミーデータの作成
    for (int i = 0; i < 2; i++) {
      var dummyResponse = new FetchBattleMemberAbilityResponse();
      var dummyResponseHash = new Dictionary<string, object>();

      dummyResponseHash.Add("a", "こうかせつめい");
      // The first entry uses false like the ally debug and the second true like the enemy debug,
      // both on checkUnitId, so one unit can be checked both ways.
      dummyResponseHash.Add("b", (i == 0 ? false : true));
      dummyResponseHash.Add("c", 1);
      dummyResponseHash.Add("d", "アビリティ名");
      dummyResponseHash.Add("e", checkUnitId);
      dummyResponseHash.Add("f", "1");

      dummyResponse.FromHash(dummyResponseHash);
      GuildBattleMemberAbilityData abilityData = new GuildBattleMemberAbilityData();
      abilityData.UpdateFromResponse(dummyResponse);
      ally.Add(abilityData);
    }

    StartCoroutine(abilityEffect.GuildAbilityEffectsCoroutine(ally));
  }

  /// <summary>
  /// メニューを非表示
  /// </summary>
  public void HideDebugMenu() {
    // Viewを隠す。
    Transform L6Transform = UILayer.L6Transform;
    // Requires an EffectDebug child with View and Hide under L6Transform; View and Hide are
    // toggled as opposites.
    L6Transform.FindChild("EffectDebug").FindChild("View").gameObject.SetActive(false);
    L6Transform.FindChild("EffectDebug").FindChild("Hide").gameObject.SetActive(true);
  }

  /// <summary>
  /// メニューを表示
  /// </summary>
  public void ShowDebugMenu() {
    // Viewを出す。
    Transform L6Transform = UILayer.L6Transform;
    // The reverse of HideDebugMenu.
    L6Transform.FindChild("EffectDebug").FindChild("View").gameObject.SetActive(true);
    L6Transform.FindChild("EffectDebug").FindChild("Hide").gameObject.SetActive(false);
  }
}
