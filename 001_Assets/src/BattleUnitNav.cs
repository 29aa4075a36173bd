/*
 * Floating status bar bound to a unit's object. Prepare picks the boss or normal HP gauge and
 * shows the boss icon, enemy letter, SP gauge and player number as the unit calls for. It also
 * tints monster gauges by attribute and attaches the bar to the unit with a 12-unit downward
 * offset. Visibility has two sources: Show keeps the bar up until Hide, while any gauge change
 * shows it for VISIBLE_DURATION seconds, counted down in Update only after Hide.
 */
using UnityEngine;
using UniRx;

public class BattleUnitNav : MonoBehaviour {

    [SerializeField] UnitHpGaugeModel hpGauge;
    [SerializeField] UnitHpGaugeModel bossHpGauge;
    [SerializeField] UnitSpGaugeModel spGauge;
    [SerializeField] UISprite bossIcon;
    [SerializeField] UILabel enemyLabel;
    [SerializeField] MultiPlayerNumberLabel playerNumberLabel;

    GameObject unitObject;

    UnitHpGaugeModel targetHpGauge;

    bool isVisible;
    /// <summary>
    /// Seconds left before a gauge change stops keeping the nav shown; 0 means no timer is running.
    /// </summary>
    float visibleDuration;
    static readonly float VISIBLE_DURATION = 1.6f;

    public void Prepare(BattleUnit unit, GameObject unitObject)
    {
        if (unit.IsBigMonster) {
            targetHpGauge = bossHpGauge;
            bossHpGauge.gameObject.SetActive(true);
            hpGauge.gameObject.SetActive(false);
        } else {
            targetHpGauge = hpGauge;
            bossHpGauge.gameObject.SetActive(false);
            hpGauge.gameObject.SetActive(true);
        }

        targetHpGauge.Prepare(unit);
        targetHpGauge.OnValueChanged().Subscribe(_ => {
            OnUpdateGaugeValue();
        });

        if (unit.IsStageBoss) {
            bossIcon.gameObject.SetActive(true);
            bossIcon.transform.localPosition = ComputeIconPosition(unit);
        } else {
            bossIcon.gameObject.SetActive(false);
        }

        // ... 敵のアルファベット表示
        if (unit.IsEnemySide && !unit.IsStageBoss) {
            // Only enemies that are not the stage boss get a letter; the stage boss shows the boss
            // icon in the same spot.
            enemyLabel.text = unit.PartyIndexToAlphabet;
            enemyLabel.gameObject.SetActive(true);
            enemyLabel.transform.localPosition = ComputeIconPosition(unit);
        } else {
            enemyLabel.gameObject.SetActive(false);
        }

        if (unit.IsHero) {
            spGauge.gameObject.SetActive(true);
            spGauge.Prepare(unit);
            spGauge.OnValueChanged().Subscribe(_ => {
                OnUpdateGaugeValue();
            });

            playerNumberLabel.SetPlayerNumber(unit.OwnerPlayer.PlayerNumber);
        } else {
            spGauge.gameObject.SetActive(false);
            playerNumberLabel.Hide();
        }
            
        if (unit.IsMonster && hpGauge.Slider.backgroundWidget != null) {
            targetHpGauge.Slider.backgroundWidget.color = unit.Attr.BaseColor;
        }

        this.unitObject = unitObject;
        var binder = GetComponent<TransformBinder>();
        binder.Bind(unitObject, new Vector2(0, -12f));
    }

    public void Show()
    {
        isVisible = true;
        visibleDuration = 0;
        gameObject.SetActive(true);
    }

    public void Hide(bool isForce = false)
    {
        isVisible = false;
        // Unless forced, a gauge change keeps the nav up until its timer runs out. For example, a
        // change 0.5 s before Hide still leaves the full 1.6 s, because the countdown only starts
        // once isVisible is false.
        if (isForce || visibleDuration <= 0) {
            visibleDuration = 0;
            gameObject.SetActive(false);
        }
    }
        
    Vector3 ComputeIconPosition(BattleUnit unit)
    {
        // Big monsters use -128 on x and others use -60, for both the boss icon and the enemy
        // letter.
        var x = unit.IsBigMonster ? -128f : -60f;
        return new Vector3(x, 0, 0);
    }

    void OnUpdateGaugeValue()
    {
        gameObject.SetActive(true);
        visibleDuration = VISIBLE_DURATION;
    }

    void Update()
    {
        if (isVisible || visibleDuration <= 0) {
            return;
        }
        visibleDuration -= Time.deltaTime;

        if (visibleDuration <= 0) {
            visibleDuration = 0;
            gameObject.SetActive(false);
        }
    }
}
