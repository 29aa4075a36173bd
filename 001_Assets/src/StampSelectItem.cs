/*
 * One selectable stamp slot. It shows a stamp's sprite, enables its button only while a stamp is
 * set, marks selection with the frame sprite and forwards clicks to the observer given in Prepare.
 * Every SetStamp clears the selection, and only SetCursor(true) sets it.
 */
using UnityEngine;

public class StampSelectItem : MonoBehaviour
{
	[SerializeField]
	UIButton button;
    [SerializeField]
	UISprite frameSprite;
    [SerializeField]
    UI2DSprite stampSprite;
    [SerializeField]
    UILabel settingLabel;

	public Stamp Stamp { get; private set; }
	public bool IsSelected { get; private set; }
    public UIButton Button { get { return button; } }
    public UI2DSprite Sprite { get { return stampSprite; } }

    private IStampSelectObserver observer;


    public void Awake()
    {
        // The button starts disabled until a stamp arrives, and SetStamp uses button without a
        // null check, so it must be assigned before stamps are set.
        if (button != null)
        {
            //ボタンを押した時，OnClickStampを呼び出す..
            button.SetOnClick(OnClickStamp);

            //最初はボタンをひっこめておく
            button.isEnabled = false;
        }
    }

    public void Prepare(IStampSelectObserver observer, Stamp stamp)
    {
        this.observer = observer;

        SetStamp(stamp);

        SetCursor(false);
    }

    public void SetCursor(bool isSelected)
    {
        IsSelected = isSelected;
        // The frame is visible only while the slot is selected.
        if (IsSelected)
        {
            frameSprite.gameObject.SetActive(true);
        }
        else
        {
            frameSprite.gameObject.SetActive(false);
        }
    }

    //スタンプをスタンプボタンにはめ込む
    public void SetStamp(Stamp stamp)
    {
		this.Stamp = stamp;

        // A null stamp disables the button and clears the sprite, so an empty slot cannot be
        // clicked.
        if (Stamp != null)
        {
            button.isEnabled = true;
            stampSprite.sprite2D = Stamp.Sprite;
        }
        else
        {
            button.isEnabled = false;
            stampSprite.sprite2D = null;
        }
		SetCursor (false);
    }

    private void OnClickStamp()
    {
        // Before Prepare there is no observer, so clicks do nothing.
        if (observer != null)
        {
            //スタンプボタンを押したときにOnClickStampを呼び出して
            observer.OnClickStamp(this);
        }
    }

    public void SetText(string text) {
        settingLabel.text = text;
        settingLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the label without clearing its text, and a later SetText shows it again.
    /// </summary>
    public void DisableText() {
        settingLabel.gameObject.SetActive(false);
    }

}
