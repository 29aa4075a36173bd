/*
 * Header toggle for double speed, shown only in solo battles. Prepare paints it from the timer and
 * subscribes to setting changes. While auto is on, the button is disabled and drawn off; otherwise
 * it is drawn on or off from IsHighSpeed.
 */
using UnityEngine;
using UniRx;

public class BattleSpeedButton : BattleMonoBehaviour {
    [SerializeField] UIButton button;

    public UIButton Button { 
        get { return button; } 
    }

    [SerializeField] UISprite buttonSprite;
    [SerializeField] UISprite iconSprite;

    void Awake()
    {
        if (button == null) {
            button = GetComponent<UIButton>();
        }
    }

    public void Prepare()
    {
        OnChange(Battle.Timer);
        if (Battle.IsSolo) {
            // Set replaces any delegates already on onClick, so calling Prepare again still leaves
            // one click handler.
            EventDelegate.Set(button.onClick, OnClickHighSpeed);
            Battle.Timer.OnChangeSetting.Subscribe(OnChange).AddTo(this);
        } else {
            gameObject.SetActive(false);
        }
    }

    void OnClickHighSpeed()
    {
        Battle.Timer.ToggleHighSpeed();
    }

    void OnChange(BattleTimer time)
    {
        if (time.IsAuto) {
            button.isEnabled = false;
            SetDisable();
        } else {
            button.isEnabled = true;
            if (time.IsHighSpeed) {
                SetEnable();
            } else {
                SetDisable();
            }
        }
    }

    void SetEnable()
    {
        buttonSprite.spriteName = "BattleAutoButton";
        iconSprite.spriteName = "BattleSpeedIcon";
    }

    void SetDisable()
    {
        buttonSprite.spriteName = "BattleAutoButton2";
        iconSprite.spriteName = "BattleSpeedIcon2";
    }
}
