/*
 * Root of the battle UI, exposing the header, footer, menus, dialogs and camera. Prepare readies
 * the header, footer and combo number, then sets up stamps. In solo battles the stamp button is
 * hidden; in other battles it toggles a stamp selector created beside it, and each pick is sent
 * through HeadQuarter. PlayGameOverAsync runs the game-over animation, and SetEnableInput switches
 * the UI camera that carries input.
 */
using UnityEngine;
using UniRx;

using System;

public class BattleUILayer : BattleLayer {

    [SerializeField] FieldTapListener fieldTapListener;
    public FieldTapListener FieldTapListener {
        get { return fieldTapListener; }
    }
    
    [SerializeField] public Transform layer1;
    [SerializeField] public Transform layer2;
    [SerializeField] public Transform layer3;
    [SerializeField] public Transform layer4;
    [SerializeField] public Transform layer5;

    [SerializeField] public BattleHeader header;
    public BattleHeader Header { 
        get { return header; } 
    }

    [SerializeField] BattleFooter footer;
    public BattleFooter Footer { 
        get { return footer; } 
    }

    [SerializeField] public UICamera uiCamera;
    [SerializeField] public ComboNumberPresenter comboNumber;

    [SerializeField] SkillDialogPresenter skillDialog;
    public SkillDialogPresenter SkillMenu {
        get { return skillDialog; }
    }

    [SerializeField] BattleMenuPanel battleMenu;
    public BattleMenuPanel BattleMenu {
        get { return battleMenu; }
    }

    [SerializeField] GameObject gameOverAnimation;
    public GameObject GameOverAnimation {
        get { return gameOverAnimation; }
    }

    [SerializeField] MultiMessage multiMessage;
    public MultiMessage MultiMessage {
        get { return multiMessage; }
    }

    [SerializeField] UIButton stampButton;
    public UIButton StampButton {
        get { return stampButton; }
        set { stampButton = value; }
    }

    public bool IsStampSelectVisible {
        // Stays false in solo battles, where the selector is never created.
        get { return stampSelect != null && stampSelect.gameObject.activeSelf; }
    }

    public void Prepare()
    {
        header.Prepare();
        footer.Prepare();
        comboNumber.Prepare();
        PrepareStampButton();
    }

    public void Teardown()
    {
    }

    StampSelectModel stampSelect;
    void PrepareStampButton()
    {
        if (Battle.IsSolo) {
            stampButton.gameObject.SetActive(false);
            return;
        }
        stampButton.gameObject.SetActive(true);

        stampButton.OnClickAsObservable().Subscribe(_ => {
            StatusPopupManager.HideStatus();
            stampSelect.Toggle();
        }).AddTo(this);

        // The selector shares the button's parent and position, so it opens where the button is.
        var stampModelObject = StampSelectModel.Create(stampButton.transform.parent, stampButton.transform.position);
        stampSelect = stampModelObject;
        // A pick hides the selector and sends only the stamp's Id.
        stampSelect.ObserveSelectStamp().Subscribe(stampItem => {
            stampSelect.Hide();
            HeadQuarter.SendStampMessage(stampItem.Stamp.Id);
        }).AddTo(this);

        stampSelect.Hide();
    }

    public IObservable<UniRx.Unit> PlayGameOverAsync()
    {
        SingletonMonoBehaviour<AudioService>.Instance.StopBGM();

        GameOverAnimation.SetActive(true);
        // AddMissingComponent reuses an existing GameOverModel, so a repeated game over does not
        // stack components.
        var gameOverModel = NGUITools.AddMissingComponent<GameOverModel>(GameOverAnimation);

        // Emissions are skipped while the stamp selector is open. The first emission after that is
        // taken and torn down, and the returned observable then signals once and completes.
        return gameOverModel.PlayAsync().
            Where(_ => !IsStampSelectVisible). // ... スタンプ中は再生しない　 (つづけるボタンは押せるので復帰できる)
            Take(1). // ... without this method, ForEachAsync will cause an error with .. 
            ForEachAsync(model => {
            model.Teardown();
        });
    }

    public void SetEnableInput(bool isEnable)
    {
        if (isEnable) {
            // NGUI's UICamera handles UI input, so disabling it stops taps reaching this layer's
            // widgets.
            uiCamera.enabled = true;
        } else {
            uiCamera.enabled = false;
        }
    }
}
