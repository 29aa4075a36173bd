/*
 * Plays guild ability cut-ins one after another. `GuildAbilityEffectsCoroutine` first stops and
 * destroys any cut-ins still running. It then closes the unit detail popup and waits for the
 * ability asset bundles to download. Then, for each ability in order, it plays a sound and runs
 * `GuildAbilityEffectCoroutineCore`, waiting for each one to finish. The core coroutine builds one
 * cut-in, records it, and destroys it after `EFFECT_TIME` seconds. `Prepare` must run before the
 * first call, because the stop step walks the two tracking lists it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

// ギルドバトルのアビリティ発動時の演出を行います。
public class GuildBattleAbilityEffect : GuildBattleMonoBehaviour
{
    // 子になるエフェクトのプレハブパス
    private readonly string ALLY_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleCutinEffectBlue";
    private readonly string ENEMY_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleCutinEffectRed";
    private readonly string MYSELF_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleCutinEffectYellow";

    // 味方、敵、自分の3種類のカットインエフェクトプレハブ
    public UnityEngine.Object AllyEffectPrefab
    {
        get
        {
            // The prefab is loaded from Resources on the first read and then cached. A null result
            // is retried on the next read. The enemy and myself properties below work the same
            // way.
            if (allyEffectPrefab == null)
            {
                allyEffectPrefab = Resources.Load(ALLY_EFFECT_PREFAB_PATH);
            }
            return allyEffectPrefab;
        }
    }
    private UnityEngine.Object allyEffectPrefab;
    public UnityEngine.Object EnemyEffectPrefab
    {
        get
        {
            if (enemyEffectPrefab == null)
            {
                enemyEffectPrefab = Resources.Load(ENEMY_EFFECT_PREFAB_PATH);
            }
            return enemyEffectPrefab;
        }
    }
    private UnityEngine.Object enemyEffectPrefab;
    public UnityEngine.Object MyselfEffectPrefab
    {
        get
        {
            if (myselfEffectPrefab == null)
            {
                myselfEffectPrefab = Resources.Load(MYSELF_EFFECT_PREFAB_PATH);
            }
            return myselfEffectPrefab;
        }
    }
    private UnityEngine.Object myselfEffectPrefab;

    // エフェクト表示時間
    private readonly float EFFECT_TIME = 2.0f;

    // カットイン表示中に流れている他のコルーチン
    private List<Coroutine> corountineList;

    // 生成したカットインエフェクト
    private List<GameObject> createdEffectList;

    public void Prepare()
    {
        // These lists are null until this runs, and `StopGuildAbilityEffectCoroutine` reads their
        // `Count` at the start of every `GuildAbilityEffectsCoroutine`.
        corountineList = new List<Coroutine>();
        createdEffectList = new List<GameObject>();
    }

    // ギルド必殺技データを受け取り、ギルド必殺技エフェクトを需要な数だけ生成する
    public IEnumerator GuildAbilityEffectsCoroutine(List<GuildBattleMemberAbilityData> memberAbilitiyDatas)
    {
        // すでに走っているカットインを止める
        StopGuildAbilityEffectCoroutine();

        // ユニットの詳細を閉じる
        GuildBattleDetailPopup.Instance.Close();

        // アセットバンドルのダウンロードを行う
        yield return SingletonMonoBehaviour<GuildBattleService>.Instance.FetchAbilityEffectAssetBundles(memberAbilitiyDatas).ToYieldInstruction();

        // 全てのメンバーのギルドアビリティエフェクトデータを回す
        for (int i = 0; i < memberAbilitiyDatas.Count; i++)
        {
            // The sound plays once per ability, just before that ability's cut-in starts.
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleAbility);

            GuildBattleMemberAbilityData ability = memberAbilitiyDatas[i];
            Coroutine coroutine = StartCoroutine(GuildAbilityEffectCoroutineCore(ability.Name, ability.Level, ability.Description, ability.Unit, ability.IsEnemy, ability.IsMyself));
            corountineList.Add(coroutine);
            // Yielding on the started coroutine makes the loop wait until that cut-in has been
            // destroyed before the next one begins. For example, three abilities take about 6
            // seconds after the download.
            yield return coroutine;
        }
    }

    // ギルドアビリティエフェクトのコルーチン止める
    private void StopGuildAbilityEffectCoroutine()
    {
        // 現在実行中の演出を全て破棄する
        for (int i = 0; i < corountineList.Count; i++)
        {
            // A coroutine stopped during its wait never reaches its own `Destroy` call, so its
            // cut-in stays alive until the loop below removes it.
            StopCoroutine(corountineList[i]);
        }
        corountineList.Clear();

        // 残っているカットインがあったら全て破棄する
        for (int i = 0; i < createdEffectList.Count; i++)
        {
            GameObject createdEffect = createdEffectList[i];
            // Cut-ins whose coroutine already finished were destroyed there, and Unity's
            // overloaded `==` makes them compare equal to null, so they are skipped.
            if (createdEffect != null)
            {
                Destroy(createdEffect);
            }
        }
        createdEffectList.Clear();
    }

    # region Private Methods

    private IEnumerator GuildAbilityEffectCoroutineCore(string abilityName, int level, string description, Unit unit, bool isEnemy, bool isMyself)
    {
        UnityEngine.Object prefab = null;
        // The myself check comes first, so an ability flagged as both myself and enemy still gets
        // the myself prefab.
        if (isMyself)
        {
            prefab = MyselfEffectPrefab;
        }
        else
        {
            prefab = isEnemy
                     ? EnemyEffectPrefab
                     : AllyEffectPrefab;
        }
        var go = Instantiate(prefab) as GameObject;
        // Passing false keeps the prefab's local position, rotation and scale under this object
        // instead of preserving its world placement.
        go.transform.SetParent(transform, false);

        // エフェクトにデータを入れる
        GuildBattleAbilityEffectItem abilityEffectItem = go.GetComponent<GuildBattleAbilityEffectItem>();
        abilityEffectItem.SetUnitSprite(unit);
        abilityEffectItem.SetAbilityNameLabel(abilityName, level);

        // 演出を破棄するためにリストに入れておく
        createdEffectList.Add(go);

        yield return new WaitForSeconds(EFFECT_TIME);

        // エフェクトを破棄
        if (go != null)
        {
            // `go` can already be destroyed if `StopGuildAbilityEffectCoroutine` ran while this
            // coroutine was waiting.
            Destroy(go);
        }
    }

#endregion
}
