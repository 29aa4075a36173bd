/*
 * Header toggle for auto battle. Prepare paints the button from the timer's current state. In solo
 * battles only, it wires clicks to toggle auto and repaints on every timer setting change; in
 * other battles the button is hidden.
 */
using UnityEngine;
using UniRx;

public class BattleAutoButton : BattleMonoBehaviour {
    [SerializeField] UIButton button;
    public UIButton Button { 
        get { return button; } 
    }

    [SerializeField] UISprite buttonSprite;
    [SerializeField] UISprite iconSprite;
    [SerializeField] UILabel iconLabel;

    void Awake()
    {
        if (button == null) {
            button = GetComponent<UIButton>();
        }
    }

    public void Prepare()
    {
        // Painting runs before the solo check, so the state is set even on a button that then gets
        // hidden.
        OnChange(Battle.Timer);
        if (Battle.IsSolo) {
            EventDelegate.Add(button.onClick, OnClickAuto);
            Battle.Timer.OnChangeSetting.Subscribe(OnChange).AddTo(this);
        } else {
            gameObject.SetActive(false);
        }
    }

    void OnClickAuto()
    {
        Battle.Timer.ToggleAuto();
        StatusPopupManager.HideStatus();
    }

    void OnChange(BattleTimer timer)
    {
        if (timer.IsAuto) {
            buttonSprite.spriteName = "BattleAutoButton";
            iconLabel.color = Color.white;
        } else {
            buttonSprite.spriteName = "BattleAutoButton2";
            iconLabel.color = new Color(0.73f, 0.73f, 0.73f);
        }
    }
}
