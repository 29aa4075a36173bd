/*
 * Drives the battle combo display from ComboManager streams. Chain counts show a chain number with
 * a bonus sprite, or an overkill effect once every monster's gauge HP is gone, and combo counts
 * show a combo number plus a combo-level badge. Awake hides all four roots, and Prepare must run
 * afterwards to subscribe. Each shown effect first goes through InitializeComponents, which resets
 * the shared animator and marks the display as shown. While shown, a guard result either plays a
 * guard animation or makes the display disappear, and both clear the chain part; entering the
 * animator's Hide state deactivates every root.
 */
using UniLinq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class ComboNumberPresenter : BattleUIBase
{
    [SerializeField]
    Animator animator;

    [SerializeField]
    ChainNumberEffect chainNumberEffect;

    [SerializeField]
    ComboNumberEffect comboNumberEffect;

    [SerializeField]
    ComboLevelContent comboLevel;

    [SerializeField]
    OverKillContent overKill;

    [System.Serializable]
    private struct ChainNumberEffect
    {
        public GameObject rootObject;
        public Animator animator;
        public SpriteNumbers number1;
        public SpriteNumbers number2;
        public UISprite postfixSprite1;
        public UISprite postfixSprite2;
        public UISprite bonusRateSprite;
    }

    [System.Serializable]
    private struct ComboNumberEffect
    {
        public GameObject rootObject;
        public Animator animator;
        public SpriteNumbers number;
        public UISprite postfixSprite;
    }

    [System.Serializable]
    public class ComboLevelContent
    {
        public GameObject rootObject;
        public Animator animator;
        public UISprite levelSprite;
    }

    [System.Serializable]
    public class OverKillContent
    {
        public GameObject rootObject;
        public Animator animator;
    }


    /// <summary>
    /// True from a Show trigger until a guard failure. Guard handlers do nothing while it is false,
    /// so after a failed guard later guard results are no-ops until the next chain or combo is
    /// shown.
    /// </summary>
    bool isShowed = false;

    void Awake()
    {
        chainNumberEffect.rootObject.SetActive(false);
        comboNumberEffect.rootObject.SetActive(false);
        comboLevel.rootObject.SetActive(false);
        overKill.rootObject.SetActive(false);
        isShowed = false;
    }

    /// <summary>
    /// Subscriptions are tied to this component's lifetime through AddTo. The Hide-state hook is
    /// set up only when the animator carries an ObservableStateMachineTrigger behaviour.
    /// </summary>
    public void Prepare()
    {
        //Setup Events
        ComboManager.Instance.ChainCount.Subscribe(x => ShowChainNumberEffect(x)).AddTo(this);
        ComboManager.Instance.ComboCount.Subscribe(x => ShowComboNumberEffect(x)).AddTo(this);
        ComboManager.Instance.OnComboGuard().Subscribe(result => OnComboGuard(result)).AddTo(this);

        ObservableStateMachineTrigger stateMachine = this.animator.GetBehaviour<ObservableStateMachineTrigger>();
        if (stateMachine != null)
        {
            stateMachine.OnStateEnterAsObservable().Where(info => info.StateInfo.IsName("Hide")).Subscribe(_ =>
            {
                HideAll(); //消えるために必要
            });
        }
    }

    bool IsOverKill()
    {
        // With an empty monster party All returns true, so that case also counts as overkill.
        if (UnitManager.MonsterParty.Units.All(u => u.Unit.GaugeHp <= 0))
        {   //全ての敵がゲージを失ったらオーバーキル
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs on every show path, so repeated chains or combos re-fire Show and undo any leftover
    /// fade, offset, scale or rotation on the animator's transform.
    /// </summary>
    void InitializeComponents()
    {
        animator.GetComponent<AnimatedAlpha>().alpha = 1f;
        animator.transform.localPosition = Vector3.zero;
        animator.transform.localScale = Vector3.one;
        animator.transform.localRotation = Quaternion.identity;

        animator.SetTrigger("Show");
        isShowed = true;
    }

    void HideAll()
    {
        comboNumberEffect.rootObject.SetActive(false);
        comboLevel.rootObject.SetActive(false);
        chainNumberEffect.rootObject.SetActive(false);
        overKill.rootObject.SetActive(false);
    }

    void ShowChainNumberEffect(int chainCount)
    {
        // Counts below one, including the 0 passed by the guard handlers, clear the chain and
        // overkill displays without touching the combo part.
        if (chainCount < 1)
        {
            chainNumberEffect.rootObject.SetActive(false);
            overKill.rootObject.SetActive(false);
            return;
        }

        InitializeComponents();

        if (!IsOverKill())
        {
            chainNumberEffect.rootObject.SetActive(true);
            chainNumberEffect.number1.SetAmount(chainCount, true);
            chainNumberEffect.number2.SetAmount(chainCount, true);
            // The bonus index is clamped to 1..5 and zero-padded: chain 3 gives ChainBonus03, and
            // chain 8 gives ChainBonus05.
            chainNumberEffect.bonusRateSprite.spriteName = string.Format("ChainBonus{0:00}", Mathf.Clamp(chainCount, 1, 5));
            chainNumberEffect.animator.SetTrigger("Chain");
            chainNumberEffect.animator.SetInteger("ChainCount", chainCount);

            overKill.rootObject.SetActive(false);
        }
        else
        {
            //Overkill
            overKill.rootObject.SetActive(true);
            overKill.animator.SetTrigger("OverKill");
            chainNumberEffect.rootObject.SetActive(false);
        }
    }

    void ShowComboNumberEffect(int comboCount)
    {
        // Unlike the chain path, a zero combo count leaves any combo number already on screen in
        // place.
        if (comboCount < 1)
        {
            return;
        }

        InitializeComponents();

        comboNumberEffect.rootObject.SetActive(true);
        comboNumberEffect.number.SetAmount(comboCount, true);
        comboNumberEffect.animator.SetTrigger("Combo");
        comboNumberEffect.animator.SetInteger("ComboCount", comboCount);

        this.ShowComboLevel(ComboLevelTemplate.GetComboLevel(comboCount));
    }

    void ShowComboLevel(ComboLevelTemplate comboLevel)
    {
        // Levels below one show no badge, although the combo number has already been shown by the
        // caller.
        if (comboLevel.Level < 1)
        {
            return;
        }

        InitializeComponents();

        this.comboLevel.rootObject.SetActive(true);
        this.comboLevel.levelSprite.spriteName = comboLevel.SpriteName;
        this.comboLevel.animator.SetTrigger("ComboLevel");
    }

    void OnComboGuard(GuardResult result)
    {
        if (GuardManager.IsGuardResultSuccess(result))
        {
            OnGuardSuccess();
        }
        else
        {
            OnGuardFailure();
        }
    }

    public void OnGuardSuccess()
    {
        if (!isShowed)
            return;
        animator.GetComponent<AnimatedAlpha>().alpha = 1.0f;
        animator.SetTrigger("Guard");
        ShowChainNumberEffect(0);  // 面倒なのでGuard時にチェイン表示を消す
    }

    public void OnGuardFailure()
    {
        if (!isShowed)
            return;
        animator.SetTrigger("Disappear");
        isShowed = false;
        ShowChainNumberEffect(0);  // 面倒なのでDispair時にチェイン表示を消す
    }
}
