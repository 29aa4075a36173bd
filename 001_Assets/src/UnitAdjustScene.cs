/*
 * Holds inspector-set references for previewing one unit in each display form: attack button, rare
 * or normal cut-in, ally or enemy guild battle cut-in, and motion. selectType picks the form, and
 * textureOffset and textureScale hold placement values.
 */
using UnityEngine;

public class UnitAdjustScene : MonoBehaviour
{
	// 選択対象
	public SelectType selectType;
	// 選択中のユニットID
	public int unitId;
	// 同時表示中のユニットID
	public int duplicateUnitId;

	// 現在のデータ内容
	public UnitLocalData data;
	// ユニット画像取得用データ
	public Sprite unitSprite;

	// 効果がない場合のチェック用フラグ
	public bool isValid;

	// 攻撃ボタン
	public GameObject attackButtonObject;
	public UI2DSprite attackButton;
	public UnityEngine.Material attackButtonMaterial;

	// カットイン（レアリティ）
	public GameObject cutinRareObject;
	public UI2DSprite cutinRareSprite;

	// カットイン（ノーマル）
	public GameObject cutinNormalObject;
	public UI2DSprite cutinNormalSprite;

	// ギルドバトル用カットイン(味方)
	public GameObject guildBattleCutinBlueObject;
	public UI2DSprite guildBattleCutinBlueSprite;

	// ギルドバトル用カットイン(敵)
	public GameObject guildBattleCutinRedObject;
	public UI2DSprite guildBattleCutinRedSprite;

	// モーション
	public GameObject motionObject;
	public GameObject motionParentObject;
	public CharacterAnimation motionAnimation;
	public GameObject motionPrefab;
	public GameObject motionInstance;
	public UnitMotionType motionType;

	/// <summary>
	/// These default to no offset and a scale of 1.
	/// </summary>
	public UnityEngine.Vector2 textureOffset = Vector2.zero;
	public float textureScale = 1;

	/// <summary>
	/// Unity serializes enum fields by number, so these explicit values keep the selections already
	/// saved in the inspector tied to the same entries.
	/// </summary>
	public enum SelectType
	{
		AttackButton = 0,	// 攻撃ボタン
		CutinRare = 1,		// カットイン（レアリティ）
		CutinNormal = 2,	// カットイン（ノーマル）
		GuildBattleCutinAlly = 3,	// ギルドバトル用カットイン（味方）
		GuildBattleCutinEnemy = 4,	// ギルドバトル用カットイン（敵）
		Motion = 5,			// モーション
	}

	void Start ()
	{

	}
}
