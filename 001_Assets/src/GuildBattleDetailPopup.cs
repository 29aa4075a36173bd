/*
 * Runs a tabbed detail popup with area, ability and party panes. Open turns on the overlay,
 * restores the last chosen tab, wires the close and tab buttons, subscribes to the battle
 * service's fetch events and builds a Popup that shows this panel. While the popup is open, each
 * fetch event reloads asset bundles and then refreshes the ability pane, and Update ticks the
 * ability timer once isPrepared is set. Close undoes this in order: it hides the popup, clears the
 * flag, drops the subscription and hides the overlay. The chosen tab survives between opens.
 */
using System;
using UnityEngine;
using UniRx;
using Promises;

public class GuildBattleDetailPopup : MonoBehaviour
{
	public enum ViewType
	{
		None,
		AreaInfo,
		AbilityInfo,
		PartyInfo
	}

	[SerializeField]
	private GuildBattleAreaInfo areaInfo;

	[SerializeField]
	private GuildBattleAbilityInfo abilityInfo;

	[SerializeField]
	private GuildBattlePartyInfo partyInfo;

	[SerializeField]
	private UIButton partyInfoTabButton;

	[SerializeField]
	private UISprite partyInfoTabOverlaySprite;

	[SerializeField]
	private UIButton abilityInfoTabButton;

	[SerializeField]
	private UISprite abilityInfoTabOverlaySprite;

	[SerializeField]
	private UIButton areaInfoTabButton;

	[SerializeField]
	private UISprite areaInfoTabOverlaySprite;

	/// <summary>
	/// Starts on the area tab. SwitchViewType updates this value and Close leaves it alone, so
	/// reopening shows the last tab used.
	/// </summary>
	private ViewType currentViewType = ViewType.AreaInfo;
	private Popup popup;
	private IDisposable updateStream;
	private bool isPrepared;

	private static GuildBattleDetailPopup instance;
	/// <summary>
	/// Adapts PopupBase to this component's transform, so Show and Hide act on the detail panel.
	/// </summary>
	private class Popup : PopupBase
	{
		private Transform transform;

		public Popup(Transform transform)
		{
			this.transform = transform;
		}

		protected override Transform PopupTransform
		{
			get
			{
				return transform;
			}
		}

		public Promise Open()
		{
			return Show();
		}

		public Promise Close()
		{
			return Hide();
		}
	}

	#region Property
	public GuildBattleAreaInfo AreaInfo
	{
		get
		{
			return areaInfo;
		}
	}

	public GuildBattleAbilityInfo AbilityInfo
	{
		get
		{
			return abilityInfo;
		}
	}

	public GuildBattlePartyInfo PartyInfo
	{
		get
		{
			return partyInfo;
		}
	}

	public UIButton PartyInfoTabButton 
	{ 
		get { return partyInfoTabButton; } 
	}

	public UISprite PartyInfoTabOverlaySprite 
	{ 
		get { return partyInfoTabOverlaySprite; } 
	}

	public UIButton AbilityInfoTabButton 
	{ 
		get { return abilityInfoTabButton; } 
	}

	public UISprite AbilityInfoTabOverlaySprite 
	{ 
		get { return abilityInfoTabOverlaySprite; } 
	}

	public UIButton AreaInfoTabButton 
	{ 
		get { return areaInfoTabButton; } 
	}

	public UISprite AreaInfoTabOverlaySprite 
	{ 
		get { return areaInfoTabOverlaySprite; } 
	}

	public static GuildBattleDetailPopup Instance
	{
		get
		{
			if( instance == null )
			{
				// Found by scene path on first use and attached if it is missing. This needs an
				// object named L5 with a child named BattleDetailPopup, or the lookup throws.
				instance = GameObject.Find("L5").transform.Find("BattleDetailPopup").gameObject.AddMissingComponent<GuildBattleDetailPopup>();
			}
			return instance;
		}
	}
	#endregion

	#region Public
	public Promise Open()
	{
		// Opening while already open hides the old Popup first; PrepareView then replaces it with
		// a new one.
		if(popup != null)
		{
			popup.Close();
		}

		GuildBattlePopupOverlay.Instance.SetView(true);

		SwitchViewType(currentViewType);

		// Each pane has its own close button, so the same delegate is attached to all three.
		SetCloseButton(new EventDelegate(() => {
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.Cancel);
			Close();
		}));
		SetTabButton(PartyInfoTabButton, ViewType.PartyInfo);
		SetTabButton(AbilityInfoTabButton, ViewType.AbilityInfo);
		SetTabButton(AreaInfoTabButton, ViewType.AreaInfo);

		StartFetchStream();
		return PrepareView();
	}
		
	public void Close()
	{
		// Does nothing when the popup is not open, so the overlay is turned off only once per
		// open.
		if(popup != null)
		{
			popup.Close();
			popup = null;
			isPrepared = false;
			StopFetchStream();

			GuildBattlePopupOverlay.Instance.SetView(false);
		}
	}

	public void SetCloseButton(EventDelegate ev)
	{
		AreaInfo.CloseButton.onClick.Clear();
		AreaInfo.CloseButton.onClick.Add(ev);

		AbilityInfo.CloseButton.onClick.Clear();
		AbilityInfo.CloseButton.onClick.Add(ev);

		PartyInfo.CloseButton.onClick.Clear();
		PartyInfo.CloseButton.onClick.Add(ev);
	}
	#endregion

	#region Private
	private Promise PrepareView()
	{
		popup = new Popup(transform);

		AreaInfo.Prepare();
		AbilityInfo.Prepare();
		PartyInfo.Prepare();

		isPrepared = true;
		return popup.Open();
	}

	private void StartFetchStream()
	{
		// Stopping first keeps a repeated Open from stacking subscriptions.
		StopFetchStream();

		updateStream =
			SingletonMonoBehaviour<GuildBattleService>.Instance
				.OnFetchAsObservable()
				.Subscribe(x => 
					{
						// The ability pane refreshes only after the bundle promise completes. Only
						// Done is attached, so a failed fetch leaves the pane as it was.
						SingletonMonoBehaviour<GuildBattleService>.Instance
							.FetchGuildBattleFetchAssetBundlesPromise()
							.Done(() => {
								AbilityInfo.UpdateView();
							});
					}
				)
				;
	}

	private void StopFetchStream()
	{
		if(updateStream != null)
		{
			updateStream.Dispose();
			updateStream = null;
		}
	}

	private void Update()
	{
		// Runs every frame. The flag keeps UpdateTime from running before the panes are prepared
		// and after Close.
		if(!isPrepared) return;
		abilityInfo.UpdateTime();
	}

	private void SetTabButton(UIButton button, ViewType viewType)
	{
		button.isEnabled = true;
		// Clearing first keeps repeated opens from piling up duplicate click handlers.
		button.onClick.Clear();
		button.onClick.Add(new EventDelegate(() => {
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
			SwitchViewType(viewType);
		}));
	}

	private void SwitchViewType(ViewType viewType)
	{
		// Exactly one pane is active at a time. ViewType.None matches no case, so it changes
		// nothing.
		switch (viewType)
		{
			case ViewType.PartyInfo:
				SetPartyInfoView(true);
				SetAbilityInfoView(false);
				SetAreaInfoView(false);
				break;

			case ViewType.AbilityInfo:
				SetPartyInfoView(false);
				SetAbilityInfoView(true);
				SetAreaInfoView(false);
				break;

			case ViewType.AreaInfo:
				SetPartyInfoView(false);
				SetAbilityInfoView(false);
				SetAreaInfoView(true);
				break;
		}
	}

	private void SetPartyInfoView(bool view)
	{
		PartyInfo.gameObject.SetActive(view);
		// The overlay sprite covers tabs that are not selected and is hidden on the selected one.
		PartyInfoTabOverlaySprite.gameObject.SetActive(!view);

		if(view) currentViewType = ViewType.PartyInfo;
	}

	private void SetAbilityInfoView(bool view)
	{
		AbilityInfo.gameObject.SetActive(view);
		AbilityInfoTabOverlaySprite.gameObject.SetActive(!view);

		if(view) currentViewType = ViewType.AbilityInfo;
	}

	private void SetAreaInfoView(bool view)
	{
		AreaInfo.gameObject.SetActive(view);
		AreaInfoTabOverlaySprite.gameObject.SetActive(!view);

		if(view) currentViewType = ViewType.AreaInfo;
	}
	#endregion
}
