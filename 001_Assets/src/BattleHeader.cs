/*
 * Gives access to the battle header's menu, auto and speed buttons, turn order, wave label,
 * counters and skill name label. Prepare sets up the auto and speed buttons and seeds three
 * counters from the battle's TakingBox: coins from CoinCount, boxes from the number of DropItems
 * and units from the number of ArtEggs.
 */
using UnityEngine;

public class BattleHeader : BattleUIBase {

    [SerializeField] UIButton menuButton;
    public UIButton MenuButton {
        get { return menuButton; }
    }

    [SerializeField] BattleAutoButton autoButton;
    public BattleAutoButton AutoButton {
        get { return autoButton; }
    }

    [SerializeField] BattleSpeedButton speedButton;
    public BattleSpeedButton SpeedButton {
        get { return speedButton; }
    }

    [SerializeField] public UILabel waveNumberLabel;
    [SerializeField] public TurnOrderPresenter turnOrder;

    [SerializeField] NumbersModel coinCounter;
    public NumbersModel CoinCounter {
        get { return coinCounter; }
    }
    [SerializeField] NumbersModel boxCounter;
    public NumbersModel BoxCounter {
        get { return boxCounter; }
    }
    [SerializeField] NumbersModel unitCounter;
    public NumbersModel UnitCounter {
        get { return unitCounter; }
    }

    [SerializeField] SkillNameLabel skillNameLabel;
    public SkillNameLabel SkillNameLabel {
        get { return skillNameLabel; }
    }

    public void Prepare()
    {
        AutoButton.Prepare();
        SpeedButton.Prepare();
        CoinCounter.Set(Battle.TakingBox.CoinCount);
        BoxCounter.Set(Battle.TakingBox.DropItems.Count);
        UnitCounter.Set(Battle.TakingBox.ArtEggs.Count);
    }

    public void ShowTurnOrder()
    {
        turnOrder.gameObject.SetActive(true);
    }

    public void HideTurnOrder()
    {
        turnOrder.gameObject.SetActive(false);
    }

    public void SetWaveNumber(int currentCount, int totalCount)
    {
        // Writes current over total; for example, 2 and 5 give "2/5".
        waveNumberLabel.text = string.Format("{0}/{1}", currentCount, totalCount);
    }
}
