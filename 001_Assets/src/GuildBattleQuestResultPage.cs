/*
 * Shows the outcome of a guild battle quest: guild points, defense experience with its level
 * gauge, and contribution points, each counted up from zero after the page slides in.
 * Prepare(Dictionary) stores the response and fills the labels before the base Prepare runs. The
 * base Prepare loads assets, slides the page in and starts CountAnimationCoroutine, which runs the
 * three count-ups in order under one cancellation token tied to countAnimationDisposable. The
 * first tap disposes that composite, which cuts the count short and lets OnFinishCountAnimation
 * write every final value; the next tap calls Teardown. The nested data classes copy response
 * values, and Format builds the label strings.
 */
using API;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniLinq;
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using GameKit;

public class GuildBattleQuestResultPage : Page {

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel baseInformationLabel;

    [SerializeField] private UILabel guildPointBaseValueLabel;
    [SerializeField] private UILabel guildPointBaseEffectValueLabel;
    [SerializeField] private UILabel guildPointFacilityEffectValueLabel;
    [SerializeField] private UILabel guildPointFeverEffectValueLabel;
    [SerializeField] private UILabel guildPointTotalValueLabel;

    [SerializeField] private UILabel defenseExpBaseValueLabel;
    [SerializeField] private UILabel defenseExpBaseEffectValueLabel;
    [SerializeField] private UILabel defenseExpComboCountLabel;
    [SerializeField] private UILabel defenseExpComboValueLabel;
    [SerializeField] private UILabel defenseExpLevelValueLabel;
    [SerializeField] private UILabel defenseExpTotalValueLabel;
    [SerializeField] private UILabel defenseExpNextValueLabel;
    [SerializeField] private UISlider defenseExpSlider;

    [SerializeField] private UILabel contributionPtBaseValueLabel;

    [SerializeField] private UILabel otherLabel;
    
    /// <summary>
    /// Set by PrepareParameters; the base Prepare tears the page down at once when it is still
    /// null.
    /// </summary>
    private API.BattleResultResponse response;
    private GuildBattle.AreaType areaType;
    private GuildBattle.DifficultyType difficultyType;

    /// <summary>
    /// Holds the outer count-animation subscription, and its disposal also cancels the token passed
    /// to each count-up, so disposing it is how a tap skips the animation. It is created once with
    /// the page and not replaced anywhere here.
    /// </summary>
    private CompositeDisposable countAnimationDisposable = new CompositeDisposable();

    /// <summary>
    /// Action run by OnPress: null while presses should do nothing, a skip action during the
    /// count-up, then a Teardown action once the final values are shown.
    /// </summary>
    private Action touchDelegate;

    private GuildPointData guildPoint;
    private DefenseExpData defenseExp;
    private ContributionPointData contributionPoint;

    /// <summary>
    /// Looked up on first access and cached; it uses the same child path that Reset wires the
    /// labels from.
    /// </summary>
    public Transform ResultTransform
    {
        get
        {
            if (resultTransform == null)
            {
                resultTransform = transform.Find("QuestResult/Result");
            }
            return resultTransform;
        }
    }
    private Transform resultTransform;

    /// <summary>
    /// Order matters: the parameters must be stored before the base Prepare runs, because that
    /// method checks response and tears the page down when it is missing.
    /// </summary>
    public void Prepare(Dictionary<string, object> parameters) {
        PrepareCache();
        PrepareParameters(parameters);
        Prepare();
    }
    
    public override void Prepare() {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        if(response == null) {
            Teardown();
            return;
        }

        SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
        HideFooter();
        HideSubFooter();
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/Common");
        PreparePart();

        // The loading screen is hidden, the page marked prepared and slid in only after the asset
        // bundle loads; the count animation starts once the slide-in is done, so values never
        // count while the page is still moving.
        PrepareAssetBundle(LoadingManager.Param.Scene).Done(() => {
            SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
            Prepared();
            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);

                // Finally runs OnFinishCountAnimation both when the coroutine ends normally and
                // when its subscription is disposed by a tap, so the final values are written on
                // either path.
                Observable.FromCoroutine(() => CountAnimationCoroutine(), false)
                    .Finally(OnFinishCountAnimation)
                    .Subscribe()
                    .AddTo(countAnimationDisposable);
            });
        });
    }

    public override void Teardown() {
        // Touch is switched off first so presses during the slide-out can't run the touch action
        // again.
        SetTouchEnable(false);

        SlideOutAll().Done(() => {
            Disable();

            manager.EnableAllButtons();

            // The cast throws InvalidCastException if the current controller is not a
            // MyPageController.
            var controller = (MyPageController)SingletonMonoBehaviour<LocateService>.Instance.GetCurrentController();
            controller.SwitchGuildBattle(null);
        });
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the inspector. It wires every
    /// serialized label and the slider by child path under QuestResult/Result, so renaming those
    /// children breaks this wiring.
    /// </summary>
    private void Reset() {
        var root = transform.Find("QuestResult/Result");

        titleLabel = root.FindComponent<UILabel>("Title");
        baseInformationLabel = root.FindComponent<UILabel>("Title/Label");

        guildPointBaseValueLabel = root.FindComponent<UILabel>("GP/Contents/ClearReward/Value/Label");
        guildPointBaseEffectValueLabel = root.FindComponent<UILabel>("GP/Contents/BaseEffect/Value/Label");
        guildPointFacilityEffectValueLabel = root.FindComponent<UILabel>("GP/Contents/FacilityEffect/Value/Label");
        guildPointFeverEffectValueLabel = root.FindComponent<UILabel>("GP/Contents/FeverEffect/Value/Label");
        guildPointTotalValueLabel = root.FindComponent<UILabel>("GP/Contents/Total/Value/Label");

        defenseExpBaseValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/ClearReward/Value/Label");
        defenseExpBaseEffectValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/BaseEffect/Value/Label");
        defenseExpComboCountLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/ComboBonus/Number");
        defenseExpComboValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/ComboBonus/Magnification");
        defenseExpLevelValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/DefenseLevel/Label");
        defenseExpTotalValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/Total/Value/Label");
        defenseExpNextValueLabel = root.FindComponent<UILabel>("DefenseEXP/Contents/ToNextLevel/Label");
        defenseExpSlider = root.FindComponent<UISlider>("DefenseEXP/Contents/ResultGauge/Slider");

        contributionPtBaseValueLabel = root.FindComponent<UILabel>("ContributionPt/Contents/ClearReward/Value/Label");

        otherLabel = root.FindComponent<UILabel>("Other/Label");
    }

    protected override void PrepareAssetBundleCore() {
    }

    private void PrepareCache() {
    }

    /// <summary>
    /// The BoxCollider on this object is what receives presses for OnPress; a missing collider is
    /// ignored without error.
    /// </summary>
    private void SetTouchEnable(bool isEnable) {
        BoxCollider collider = GetComponent<BoxCollider>();

        if(collider != null) {
            collider.enabled = isEnable;
        }
    }

    private void PreparePart() {
        GameObject root = transform.Find("QuestResult").gameObject;
        // Registers the QuestResult child with two world-space points converted from this page's
        // local space, both at local y -50, one at local x 1000 and one at x 0.
        AddPart(root, transform.TransformPoint(new Vector3(1000.0f, -50.0f, 0.0f)), transform.TransformPoint(new Vector3(0.0f, -50.0f, 0.0f)));
    }

    private void PrepareParameters(Dictionary<string, object> parameters) {
        // The keys "response", "baseId" and "difficultId" must all be present. The ids are unboxed
        // with (int), so they must be boxed ints; a boxed long or short throws
        // InvalidCastException.
        response = (API.BattleResultResponse)parameters["response"];
        areaType = (GuildBattle.AreaType)(int)parameters["baseId"];
        difficultyType = (GuildBattle.DifficultyType)(int)parameters["difficultId"];

        titleLabel.text = string.Format("{0} {1}", GuildBattleUtil.GetAreaFullName(areaType), response.BaseInformation.UnitName);
        baseInformationLabel.text = string.Format("（防衛Lv.{0}／{1}覚醒／{2}）", response.BaseInformation.BaseLevel, response.BaseInformation.AwakeCount, GuildBattleUtil.GetDifficultyName(difficultyType));

        guildPoint = new GuildPointData(response.GuildPoint);
        guildPointBaseValueLabel.text = Format.Number(guildPoint.rewardValue);
        guildPointBaseEffectValueLabel.text = Format.Rate(guildPoint.baseEffectRate);
        guildPointFacilityEffectValueLabel.text = Format.Rate(guildPoint.facilityRate);
        guildPointFeverEffectValueLabel.text = Format.Rate(guildPoint.feverRate);
        // The total starts at 0 so ShowGuildPointCoroutine can count it up from there.
        guildPointTotalValueLabel.text = Format.Number(0);

        defenseExp = new DefenseExpData(response.DefenseExp);
        defenseExpBaseValueLabel.text = Format.Number(defenseExp.rewardValue);
        defenseExpBaseEffectValueLabel.text = Format.Rate(defenseExp.baseEffectRate);
        defenseExpComboCountLabel.text = Format.Number(defenseExp.maxComboCount);
        defenseExpComboValueLabel.text = Format.Rate(defenseExp.maxComboRate);
        defenseExpTotalValueLabel.text = Format.Number(0);
        defenseExpLevelValueLabel.text = Format.DefenseLevel(defenseExp.currentLevel);
        defenseExpNextValueLabel.text = string.Empty;
        // The gauge starts at the fractional part of minLevel: with minLevel 3.4, currentLevel is
        // 3 and the slider shows 0.4.
        defenseExpSlider.value = Mathf.Clamp01(defenseExp.minLevel - defenseExp.currentLevel);

        contributionPoint = new ContributionPointData(response.ContributionPoint);
        contributionPtBaseValueLabel.text = Format.Number(0);

        otherLabel.text = string.Empty;
    }

    private IEnumerator CountAnimationCoroutine() {
        // First tap: the action clears itself before disposing, because the disposal runs
        // OnFinishCountAnimation through Finally, and that installs the Teardown action; clearing
        // afterwards would wipe it.
        touchDelegate = () => {
            touchDelegate = null;
            if(countAnimationDisposable != null) {
                countAnimationDisposable.Dispose();
            }
        };
        SetTouchEnable(true);

        // One token serves all three count-ups. Disposing the composite cancels the count-up in
        // progress and, by disposing the outer subscription, stops the steps that remain.
        CancellationToken cancel = new CancellationToken(countAnimationDisposable);

        yield return ShowGuildPointCoroutine(cancel);
        yield return ShowDefenseExpCoroutine(cancel);
        yield return ShowContributionPointCoroutine(cancel);

        ShowOtherLabel();
    }

    private void OnFinishCountAnimation() {
        OnFinishGuildPoint();
        OnFinishDefenseExp();
        OnFinishContributionPoint();
        ShowOtherLabel();

        // Second stage: once the final values are shown, the next tap tears the page down. The
        // action clears itself so it runs only once.
        touchDelegate = () => {
            Teardown();
            touchDelegate = null;
        };
    }

    private struct DeltaTime
    {
        public float StartTime { get; set; }
        public float ElapsedTime { get; set; }
    }
    /// <summary>
    /// Emits time progress from UpdateAsObservable through TimeProgress over dueTime seconds;
    /// callers use it as the t of Mathf.Lerp, which clamps to 0..1.
    /// </summary>
    private IObservable<float> ValueTo(float dueTime) {
        return this.UpdateAsObservable().TimeProgress(dueTime);
    }
    /// <summary>
    /// Same progress, mapped from start to end by EaseUtil.Easing with the given easing, linear by
    /// default.
    /// </summary>
    private IObservable<float> ValueTo(float start, float end, float dueTime, EasingType easingType = EasingType.Linear) {
        return this.UpdateAsObservable().TimeProgress(dueTime).Select(t => EaseUtil.Easing(easingType, start, end, t));
    }

    private IEnumerator ShowGuildPointCoroutine(CancellationToken cancel) {
        // A zero total skips the animation; the label keeps the 0 from PrepareParameters until
        // OnFinishCountAnimation writes the total.
        if(guildPoint.totalValue == 0) {
            yield break;
        }

        // Finally writes the exact total on completion or cancellation, since the (int) cast of
        // the lerp truncates; for example, t 0.999 of 1000 shows 999.
        yield return ValueTo(0.5f)
            .Finally(OnFinishGuildPoint)
            .Do(t => {
                var val = Mathf.Lerp(0, guildPoint.totalValue, t);
                guildPointTotalValueLabel.text = Format.Number((int)val);
            })
            .ToYieldInstruction(cancel);
    }

    private IEnumerator ShowDefenseExpCoroutine(CancellationToken cancel) {
        if(defenseExp.totalValue == 0) {
            yield break;
        }

        // Half a second per level crossed, at least 0.5. From minLevel 3.4 to maxLevel 5.9 is 2.5
        // levels, which gives 1.25 seconds; from 3.4 to 3.6 gives the 0.5 floor.
        var dueTime = Mathf.Max((defenseExp.maxLevel - defenseExp.minLevel) * 0.5f, 0.5f);
        yield return ValueTo(dueTime)
            .Finally(OnFinishDefenseExp)
            .Do(t => {
                // Level and gauge move together. At t 0.5 from 3.4 to 5.9, levelDecimal is 4.65,
                // so the level is 4 and the slider is 0.65.
                var levelDecimal = Mathf.Lerp(defenseExp.minLevel, defenseExp.maxLevel, t);
                var level = Mathf.FloorToInt(levelDecimal);

                defenseExpSlider.value = Mathf.Clamp01(levelDecimal - level);

                var totalValue = Mathf.Lerp(0, defenseExp.totalValue, t);
                defenseExpTotalValueLabel.text = Format.Number((int)totalValue);

                // currentLevel is raised only when the floor crosses a whole level, so the level
                // label changes once per level rather than every frame.
                if(defenseExp.currentLevel < level) {
                    defenseExp.currentLevel = level;
                    defenseExpLevelValueLabel.text = Format.DefenseLevel(level);
                }
            })
            .ToYieldInstruction(cancel);
    }

    private IEnumerator ShowContributionPointCoroutine(CancellationToken cancel) {
        if(contributionPoint.totalValue == 0) {
            yield break;
        }

        yield return ValueTo(0.5f)
            .Finally(OnFinishContributionPoint)
            .Do(t => {
                var val = Mathf.Lerp(0, contributionPoint.totalValue, t);
                contributionPtBaseValueLabel.text = Format.Number((int)val);
            })
            .ToYieldInstruction(cancel);
    }

    private void ShowOtherLabel() {
        // Without a base effect, otherLabel stays empty; only a positive BattlePoint writes the
        // recovery message.
        if(response.BaseEffect == null) {
            return;
        }

        if(response.BaseEffect.BattlePoint > 0) {
            otherLabel.text = Format.RecoverBP(response.BaseEffect.BattlePoint);
        }
    }

    private void OnFinishGuildPoint() {
        guildPointTotalValueLabel.text = Format.Number(guildPoint.totalValue);
    }

    private void OnFinishDefenseExp() {
        defenseExpTotalValueLabel.text = Format.Number(defenseExp.totalValue);
        defenseExpLevelValueLabel.text = Format.DefenseLevel(Mathf.FloorToInt(defenseExp.maxLevel));
        defenseExpNextValueLabel.text = Format.NextLevel(defenseExp.nextExp);
        // The gauge ends at the fractional part of maxLevel: 5.9 gives about 0.9, and a whole 6.0
        // gives an empty gauge.
        defenseExpSlider.value = defenseExp.maxLevel - Mathf.FloorToInt(defenseExp.maxLevel);
    }

    private void OnFinishContributionPoint() {
        contributionPtBaseValueLabel.text = Format.Number(contributionPoint.totalValue);
    }

    /// <summary>
    /// NGUI press callback: only the press-down edge acts, and only when a touch action is
    /// installed.
    /// </summary>
    public void OnPress(bool pressed) {
        if(pressed == false) {
            return;
        }

        if(touchDelegate == null) {
            return;
        }

        touchDelegate();
    }

    /// <summary>
    /// Copies guild point values from the response. A null response leaves the total at 0 and the
    /// rates null, which Format.Rate shows as a dash.
    /// </summary>
    class GuildPointData {
        public int totalValue;
        public int rewardValue;
        public string baseEffectRate;
        public string facilityRate;
        public string feverRate;

        public int currentValue;
        public int currentValueWas;

        public GuildPointData(API.BattleGuildPointResultResponse response) {
            if(response == null) {
                return;
            }

            totalValue = response.Value;
            rewardValue = response.Values.CastGetValue<int>("reward");
            baseEffectRate = response.Rates.CastGetValue<string>("base_effect");
            facilityRate = response.Rates.CastGetValue<string>("facility");
            feverRate = response.Rates.CastGetValue<string>("fever");

            currentValue = response.Current;
            // Value before this battle: a current of 1500 with a gain of 300 gives 1200.
            currentValueWas = currentValue - totalValue;
        }
    }

    /// <summary>
    /// Copies defense experience and the level gauge. A null response sets both gauge ends and the
    /// level to 1, so the gauge stays empty and no count-up runs.
    /// </summary>
    class DefenseExpData {
        public int totalValue;
        public int rewardValue;
        public string baseEffectRate;
        public string maxComboRate;

        public int currentValue;
        public int currentValueWas;
        public int maxComboCount;
        public int nextExp;

        /// <summary>
        /// Gauge position before the battle as this page reads it: the whole part is the level and
        /// the fraction is the slider, so 3.4 is level 3 at 0.4.
        /// </summary>
        public float minLevel;

        /// <summary>
        /// Gauge position after the battle, read the same way.
        /// </summary>
        public float maxLevel;

        /// <summary>
        /// Whole level shown most recently; ShowDefenseExpCoroutine raises it as the gauge passes
        /// each level.
        /// </summary>
        public int currentLevel;

        public DefenseExpData(API.BattleDefenseExpResultResponse response) {
            if(response == null) {
                minLevel = 1.0f;
                maxLevel = 1.0f;
                currentLevel = 1;
                return;
            }

            totalValue = response.Value;
            rewardValue = response.Values.CastGetValue<int>("reward");
            baseEffectRate = response.Rates.CastGetValue<string>("base_effect");
            maxComboRate = response.Rates.CastGetValue<string>("max_combo");

            currentValue = response.Current;
            currentValueWas = currentValue - totalValue;
            maxComboCount = response.MaxComboCount;

            // Experience still needed, never negative. NextExp 1200 with a current of 1000 gives
            // 200; a current above NextExp gives 0.
            nextExp = Mathf.Max(response.NextExp - currentValue, 0);

            minLevel = response.Gauge.MinValue;
            maxLevel = response.Gauge.MaxValue;
            currentLevel = Mathf.FloorToInt(minLevel);
        }
    }

    /// <summary>
    /// Copies contribution points; a null response leaves the total at 0, so its count-up is
    /// skipped.
    /// </summary>
    class ContributionPointData {
        public int totalValue;
        public int rewardValue;

        public ContributionPointData(API.BattleContributionPointResultResponse response) {
            if(response == null) {
                return;
            }

            totalValue = response.Value;
            rewardValue = response.Values.CastGetValue<int>("reward");
        }
    }

    static class Format {
        public static string Number(int value) {
            return value.NumberWithDelimiter();
        }
        /// <summary>
        /// Inserts the delimited number into the format string at {0}.
        /// </summary>
        public static string NumberFormat(string format, int value) {
            return string.Format(format, Number(value));
        }
        /// <summary>
        /// Null or empty rates show as a dash; any other string is shown unchanged.
        /// </summary>
        public static string Rate(string value) {
            if(string.IsNullOrEmpty(value)) {
                return "-";
            }
            return value;
        }
        public static string DefenseLevel(int value) {
            return string.Format("防衛Lv.{0}", value);
        }
        public static string NextLevel(int value) {
            return NumberFormat("次のレベルまで {0}", value);
        }
        public static string RecoverBP(int value) {
            return string.Format("拠点効果により、BPが{0}回復", value);
        }
    }
}
