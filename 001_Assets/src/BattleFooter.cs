/*
 * Holds the battle footer's overlays, sphere icon lists, multiplayer footer, mask and auto
 * overlay, and drives them. Prepare readies the turn overlay and multiplayer footer, loads the
 * stage's mask sprite, and then subscribes to auto-mode changes. Lock hides the turn overlay and
 * deactivates the guard overlay, and Unlock shows the turn overlay again.
 */
using UnityEngine;
using UniRx;

public class BattleFooter : BattleUIBase {

    [SerializeField] TurnOverlay turnOverlay;
    public TurnOverlay TurnOverlay {
        get { return turnOverlay; }
    }

    [SerializeField] GuardOverlay guardOverlay;
    public GuardOverlay GuardOverlay {
        get { return guardOverlay; }
    }

    [SerializeField] SphereIconList sphereIconList;
    public SphereIconList SphereIconList {
        get { return sphereIconList; }
    }
    [SerializeField] GameObject multiSphereObject;
    public GameObject MultiSphereObject {
        get { return multiSphereObject; }
    }
    [SerializeField] SphereIconList[] multiSphereIconLists;
    public SphereIconList[] MultiSphereIconLists {
        get { return multiSphereIconLists; }
    }

    [SerializeField] MultiFooter multiFooter;
    public MultiFooter MultiFooter {
        get { return multiFooter; }
    }

    [SerializeField] UI2DSprite maskSprite;
    public UI2DSprite MaskSprite {
        get { return maskSprite; }
    }

    [SerializeField] Transform autoOverlay;
    public Transform AutoOverlay {
        get { return autoOverlay; }
    }

    public void Prepare()
    {
        turnOverlay.Prepare();
        multiFooter.Prepare();
        MaskSprite.sprite2D = BattleManager.Battle.Stage.LoadMaskSprite();

        PrepareEvents();
    }

    void PrepareEvents()
    {
        // DistinctUntilChanged on IsAuto passes the first setting and after that only flips of
        // auto, so speed-only changes never reach OnAutoChanged.
        Battle.Timer.OnChangeSetting.DistinctUntilChanged(t => t.IsAuto).Subscribe(t => {
            OnAutoChanged(t.IsAuto);
        }).AddTo(this);
    }

    public void Lock()
    {
        turnOverlay.SetVisible(false);
        guardOverlay.Deactivate();
    }

    public void Unlock()
    {
        turnOverlay.SetVisible(true);
        // Assigning GuardCharge its own value leaves the number unchanged; any effect comes from
        // the property setter, and deleting the line as a no-op would drop that effect.
        Battle.HeroParty.GuardCharge = Battle.HeroParty.GuardCharge;
    }

    void OnAutoChanged(bool isAuto)
    {
        if (isAuto) {
            TurnOverlay.OnChangeAuto(isAuto);
            AutoOverlay.gameObject.SetActive(true);
        } else {
            TurnOverlay.OnChangeAuto(isAuto);
            AutoOverlay.gameObject.SetActive(false);
        }
    }
}
