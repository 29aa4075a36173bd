/*
 * Shows the guild battle result effect. Prepare stores the result, parents a particle instance
 * under the scene object named EffectCamera and fills the rating and guild rank labels. Teardown
 * destroys that particle by its fixed name and then this object.
 */
using UnityEngine;

/// <summary>
/// ギルドバトルリザルト画面で発生するエフェクト
/// </summary>
public class GuildBattleResultEffect : MonoBehaviour {

  /// <summary>
  /// パーティクルオブジェクト名
  /// </summary>
  static readonly string PARTICLE_OBJECT_NAME = "GuildBattleResultParticle";

  public GameObject ParticlePrefab;

  /// <summary>
  /// エフェクトカメラのトランスフォーム
  /// </summary>
  Transform effectCameraTransform;

  /// <summary>
  /// エフェクトカメラのトランスフォーム
  /// </summary>
  Transform EffectCameraTransform {
    get {
      if (effectCameraTransform == null) {
        // Looked up once and cached; GameObject.Find returns null when no active EffectCamera
        // exists, and then .transform throws.
        effectCameraTransform = GameObject.Find("EffectCamera").transform;
      }
      return effectCameraTransform;
    }
  }
  
  /// <summary>
  /// ギルドバトル結果
  /// </summary>
  GuildBattleResult result;
  
  /// <summary>
  /// ギルドバトル結果
  /// </summary>
  public GuildBattleResult Result {
    get {
      return result;
    }
    set {
      result = value;
    }
  }
  
  /// <summary>
  /// エフェクト準備
  /// </summary>
  public void Prepare(GuildBattleResult result) {
    Result = result;
    PrepareParticle();
    PrepareText();
  }

  /// <summary>
  /// エフェクト消去
  /// </summary>
  public void Teardown() {
    TeardownParticle();
    Destroy(gameObject);
  }

  /// <summary>
  /// パーティクルの位置調整
  /// </summary>
  void PrepareParticle() {
    if (ParticlePrefab != null) {
      // Skipped when no prefab is set; TeardownParticle checks the same field, so both must agree.
      GameObject particle = Instantiate(ParticlePrefab);
      particle.transform.parent = EffectCameraTransform;
      particle.transform.localScale = Vector3.one;
      particle.transform.localPosition = Vector3.zero;
      // The fixed name is how TeardownParticle finds this instance again.
      particle.name = PARTICLE_OBJECT_NAME;
    }
  }

  /// <summary>
  /// テキストの更新
  /// </summary>
  void PrepareText() {
    UILabel ratingLabel = transform.Find("Text/Status").GetComponent<UILabel>();
    UILabel rankLabel = transform.Find("Text/Rank").GetComponent<UILabel>();

    string ratingDiffStr = Result.ChangeRating.ToString();
    switch (Result.Result) {
    case GuildBattleHistoryResult.Win :
      // A win shows a green "+N"; for example, rating 1500 with change 20 gives "1500 ([00FF00]+20
      // [FFFFFF])".
      ratingDiffStr = string.Format("[00FF00]+{0} [FFFFFF]", ratingDiffStr);
      break;
    case GuildBattleHistoryResult.Lose :
      // A loss shows the change in red with no added sign, so any sign comes from ChangeRating
      // itself.
      ratingDiffStr = string.Format("[FF0000]{0} [FFFFFF]", ratingDiffStr);
      break;
    case GuildBattleHistoryResult.Draw :
      // A draw replaces the number with the no-change text; any other result leaves the plain
      // number.
      ratingDiffStr = "変動なし";
      break;
    default :
      break;
    }
    
    ratingLabel.text = string.Format("{0} ({1})", Result.Rating, ratingDiffStr);    
    // The rank comes from UserService's guild, not from the result passed to Prepare.
    rankLabel.text = string.Format("ギルドランク {0}", UserService.Instance.Guild.RankName);
  }

  /// <summary>
  /// パーティクルの消去
  /// </summary>
  void TeardownParticle() {
    if (ParticlePrefab != null) {
      // Finds the particle by name; it throws if the particle was already removed.
      Destroy(EffectCameraTransform.Find(PARTICLE_OBJECT_NAME).gameObject);
    }
  }
}
