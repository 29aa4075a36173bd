/*
 * Shows one start-dash achievement as a poster with an item icon, background, count label and a
 * stamp that marks it as cleared. Prepare stores the achievement and resets the stamped and opened
 * flags, and it must run before Initialize or ShouldOpen, since both read Achievement. Initialize
 * fills the visuals and shows the button. A reward received earlier is stamped at once, while the
 * animated clear stamp is left to the caller. Stamping by either path sets IsStamped and disables
 * the button, and Hide marks the poster as opened.
 */
using System;
using UniRx;
using UnityEngine;

public class StartDashAchievementPoster : MonoBehaviour
{
	/// <summary>
	/// Shared by every poster and loaded from Resources only the first time a poster needs it.
	/// </summary>
	private static RuntimeAnimatorController animationController;

	[SerializeField]
	private int id;

	[SerializeField]
	private UI2DSprite itemIcon;

	[SerializeField]
	private UI2DSprite bg;

	[SerializeField]
	private UILabel itemLabel;

	[SerializeField]
	private AnimatedAlpha stampAlpha;

	[SerializeField]
	public UIButton button;

	private Animator animator;

	private static RuntimeAnimatorController AnimationController
	{
		get
		{
			if (animationController == null)
			{
				animationController = Resources.Load<RuntimeAnimatorController>("Commons/Animation/Anim/StartDashMissionAnimation");
			}
			return animationController;
		}
	}

	public int Id
	{
		get
		{
			return id;
		}
		private set
		{
			id = value;
		}
	}

	private Animator Animator
	{
		get
		{
			if (animator == null)
			{
				// The Animator lives on the "Animation" child and is added there only if absent,
				// then bound to the shared controller.
				Transform transform = base.transform.Find("Animation");
				animator = transform.gameObject.AddMissingComponent<Animator>();
				animator.runtimeAnimatorController = AnimationController;
			}
			return animator;
		}
	}

	public StartDashAchievement Achievement { get; private set; }

	public bool IsStamped { get; private set; }

	public bool IsOpened { get; private set; }

	public bool ShouldOpen
	{
		get
		{
			// True only for a poster that is stamped, not yet hidden, and whose reward was just
			// received.
			return IsStamped && !IsOpened && Achievement.IsNowReceived;
		}
	}

	public void Prepare(StartDashAchievement achievement)
	{
		Achievement = achievement;
		IsStamped = false;
		IsOpened = false;
	}

	public void Initialize()
	{
		itemIcon.sprite2D = Item.FindSprite(Achievement.ItemType, Achievement.ChildMasterId, Achievement.ItemParams);
		bg.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Common/StartDashMission1");
		// The count is shown with thousands separators, so a Count of 1500 becomes "×1,500".
		itemLabel.text = string.Format("×{0:#,0}", Achievement.Count);
		// Rewards received before this session get the static stamp here, and just-received ones
		// stay unstamped for the clear animation.
		if (Achievement.IsReceived && !Achievement.IsNowReceived)
		{
			ShowStamp();
		}
		Show();
	}

	public void Show()
	{
		base.transform.Find("Animation/Button").gameObject.SetActive(true);
	}

	public void Hide()
	{
		IsOpened = true;
		base.transform.Find("Animation/Button").gameObject.SetActive(false);
	}

	public void ShowStamp()
	{
		stampAlpha.alpha = 1f;
		IsStamped = true;
		DisableButton();
	}

	public void DisableButton()
	{
		button.enabled = false;
	}

	public IObservable<UniRx.Unit> PlayClearedStampAnimationAsObservable()
	{
		IObservable<UniRx.Unit> result = Animator.PlayAsObservable("StartDashAchievementClear");
		// The flags and the button change as soon as this method runs, not when the returned
		// observable completes.
		IsStamped = true;
		DisableButton();
		return result;
	}
}
