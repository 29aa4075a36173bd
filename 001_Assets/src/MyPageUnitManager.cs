/*
 * Shows the primary party's non-dummy units on the my-page screen and makes them react to taps.
 * Prepare creates or reuses one child per party slot, named by its 1-based slot number and placed
 * using the two tables. Teardown deactivates every child CharacterModel, and RefreshUnits runs
 * Teardown and then Prepare. Update turns each press into at most one reaction and then blocks
 * taps for half a second, using the two flags as shared state.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// マイページユニット表示処理を管理するマネージャークラス
/// </summary>
public class MyPageUnitManager : MonoBehaviour
{
    #region Constant Property

    /// <summary>
    /// ユニット位置の設定
    /// </summary>
    readonly public Dictionary<int, Vector3> UNIT_POSITION_MAP = new Dictionary<int, Vector3>()
	{
		{ 1, new Vector3(22,-157,-0.02f) },
		{ 2, new Vector3(-187,-240,-0.04f) },
		{ 3, new Vector3(172,-256,-0.03f) },
		{ 4, new Vector3(-53,-31,-0.0f) },
		{ 5, new Vector3(118,-20,-0.01f) }
	};

    /// <summary>
    /// ユニットスケールの設定
    /// </summary>
    readonly private Dictionary<int, Vector3> UNIT_SCALE_MAP = new Dictionary<int, Vector3>()
	{
		{ 1, new Vector3(-0.95f, 0.95f, 0.95f) },
		{ 2, new Vector3(1.0f, 1.0f, 1.0f) },
		{ 3, new Vector3(-1.0f, 1.0f, 1.0f) },
		{ 4, new Vector3(0.9f, 0.9f, 0.9f) },
		{ 5, new Vector3(-0.9f, 0.9f, 0.9f) }
	};

    #endregion

    #region Private Property

    /// <summary>
    /// タップロックフラグ
    /// </summary>
    private bool IsTapLocked { get; set; }

    /// <summary>
    /// タップ中フラグ
    /// </summary>
    private bool IsTapping { get; set; }

    #endregion

    #region Public Method

    /// <summary>
    /// 準備
    /// </summary>
    public void Prepare()
    {
        //オブジェクト有効化
        GameObject Inst = this.gameObject;
        Inst.SetActive(true);


        //プレファブの指定
        GameObject model = Resources.Load<GameObject>("Battle/Prefabs/Unit/Unit");
        Party p = SingletonMonoBehaviour<UserService>.Instance.PrimaryParty;
        foreach (Unit u in p.Units)
        {
            if (u.IsDummy)
            {
                continue;
            }
            // The 0-based list index plus one gives the child's name and the map key. For example,
            // the third slot (index 2) becomes child "3" at position (172,-256,-0.03) with a
            // flipped x scale. Only keys 1 to 5 exist, so creating a child for any other slot
            // throws KeyNotFoundException.
            int unitOrdinal = p.Units.IndexOf(u) + 1;
            Transform t = Inst.transform.Find(unitOrdinal.ToString());
            // An existing child is reused as it is, so position and scale are set only when the
            // child is first created.
            if (t == null)
            {
                var obj = NGUITools.AddChild(Inst, model);
                obj.name = unitOrdinal.ToString();
                obj.transform.localPosition = UNIT_POSITION_MAP [unitOrdinal];
                obj.transform.localScale = UNIT_SCALE_MAP [unitOrdinal];
                t = obj.transform;
            }
            CharacterModel c = t.GetComponent<CharacterModel>();
            c.Prepare(u, Inst);
            c.Animation.MyPageLoop();
            c.Animation.ClearOverlayColor();
            GameObject e = t.gameObject;
            e.SetActive(true);
        }
    }

    /// <summary>
    /// 後片付け
    /// </summary>
    public void Teardown()
    {
        // Passing true also returns inactive children, so models hidden by an earlier teardown are
        // included.
        CharacterModel[] cms = this.transform.GetComponentsInChildren<CharacterModel>(true);
        foreach (CharacterModel character in cms)
        {
            character.Teardown();
            character.Unit.Refresh();
            character.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ユニットを更新
    /// </summary>
    public void RefreshUnits()
    {
        // Teardown hides every model first, and Prepare reactivates only the current non-dummy
        // slots. A slot that has become a dummy therefore stays hidden.
        Teardown();
        Prepare();
    }

    #endregion

    #region Unity Event

    /// <summary>
    /// 更新イベント
    /// </summary>
    private void Update()
    {
        if (IsTapLocked)
        {
            return;
        }

        // IsTapping stays true until a frame with no tap, so a held tap fires only once, even
        // after the lock has expired.
        if (MobileInput.IsTapped)
        {
            if (IsTapping)
            {
                return;
            }
            TapLock();
            OnCharacterTapped();
            // Invoke finds TapUnlock by its name string. If that method is renamed, the lock is
            // never released.
            Invoke("TapUnlock", 0.5f);
            IsTapping = true;
        }
        else
        {
            IsTapping = false;
        }

    }

    #endregion

    #region Event

    /// <summary>
    /// タップ時イベント
    /// </summary>
    private void OnCharacterTapped()
    {
        CharacterModel model = MobileInput.GetTappedComponent<CharacterModel>();
        if (model == null)
        {
            return;
        }

        // The sound plays for any tapped model, including one in a pinch.
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);

        // ピンチ時はリアクションを遷移しない
        if (model.Unit.IsPinch)
        {
            return;
        }

        // The integer Range excludes its upper bound, so it returns 0, 1 or 2. That gives a 1-in-3
        // chance of victory and 2-in-3 of damage.
        if (UnityEngine.Random.Range(0, 3) == 0)
        {
            model.Animation.MyPageVictory().Done(() => model.Animation.MyPageIdle());
        }
        else
        {
            model.Animation.MyPageDamage().Done(
                () => model.Animation.MyPageIdle()
            );
            // The integer Range returns 10 to 20. The HP loss happens at once, not when the
            // animation finishes.
            model.Unit.Hp -= UnityEngine.Random.Range(10, 21);
        }
    }

    #endregion

    #region Private Method

    /// <summary>
    /// タップロック
    /// </summary>
    private void TapLock()
    {
        IsTapLocked = true;
    }

    /// <summary>
    /// タップロック解除
    /// </summary>
    private void TapUnlock()
    {
        IsTapLocked = false;
    }

    #endregion
}
