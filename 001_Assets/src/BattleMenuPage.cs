/*
 * Battle menu page. Each time the page controller prepares it, it fills the title with the stage
 * name and wave progress, and the drop panel with coin, item and art counts from the battle's
 * TakingBox. Its buttons push the help page onto the same controller or ask for confirmation
 * before retiring.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class BattleMenuPage : BattlePageBase {

    public Battle Battle { 
        get { return SingletonMonoBehaviour<BattleManager>.Instance.Battle; } 
    }

    [SerializeField] TitleContent title;
    [Serializable]
    public class TitleContent
    {
        public UILabel stageNameLabel;
        public UILabel waveNumberLabel;
    }
    [SerializeField] DropItemContent dropItem;
    [Serializable]
    public class DropItemContent
    {
        public UILabel coinLabel;
        public UILabel dropItemLabel;
        public UILabel dropArtLabel;
    }
    [SerializeField] UIButton helpButton;
    [SerializeField] UIButton retireButton;
    [SerializeField] UIButton backButton;

    [SerializeField] BattleHelpPage helpPage;

    protected override void OnPrepare()
    {
        PrepareTitle();
        PrepareDropItem();
    }

    void PrepareTitle()
    {
        title.stageNameLabel.text = Battle.Stage.StageName;
        // Gives, for example, "Wave 2/3" for the second of three waves.
        title.waveNumberLabel.text = string.Format("Wave {0}/{1}", 
            Battle.CurrentWaveCount, Battle.TotalWaveCount);
    }

    void PrepareDropItem()
    {
        var takingBox = Battle.TakingBox;
        dropItem.coinLabel.text = takingBox.CoinCount.ToString();
        // Items and arts show as a count with a × prefix, for example "×4".
        dropItem.dropItemLabel.text = string.Format("×{0}", takingBox.DropItems.Count);
        dropItem.dropArtLabel.text = string.Format("×{0}", takingBox.ArtEggs.Count);
    }

    public void OnClickHelp()
    {
        PageController.PushPage(helpPage);
    }

    public void OnClickRetire()
    {
        var message = "バトルを途中でリタイアすると\nこのバトルで獲得した\nゼル、アイテムを入手できませんが、\n本当にリタイアしますか？";
        // Retire runs only inside the Done callback of the confirmation.
        Popup.Instance.Confirm(message)
        .Done(() => {
            SingletonMonoBehaviour<BattleManager>.Instance.Retire();
        });
    }
}
