/*
 * Shows a swipeable series of how-to-play images for an event or screen id; OK becomes usable only
 * on the last image. WaitForPopupClose creates the popup and fetches that id's SpriteContainer
 * under a load level keyed by the popup's instance id. It then opens the popup and waits for it to
 * close, and afterwards destroys it and unloads that level. PrepareOnce builds one grid item and
 * one indicator per sprite, each named from 1 upward, and the arrow buttons find pages by those
 * names. Pressing OK stores a per-id flag that makes IsShow return false from then on.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class HowToPlayPopup : PopupComponent
{
	public enum ScreenIds
	{
		GuildBattle = 1000,
		/// <summary>
		/// Multi takes the value 1001 by enum numbering.
		/// </summary>
		Multi
	}

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private UICarousel carousel;

	[SerializeField]
	private UIButton leftArrowButton;

	[SerializeField]
	private UIButton rightArrowButton;

	[SerializeField]
	private UIButton okButton;

	[SerializeField]
	private GameObject scrollViewItemPrefab;

	[SerializeField]
	private GameObject indicatorItemPrefab;

	private int id;

	private SpriteContainer sprites;

	public static IEnumerator WaitForPopupClose(EventContext context, GameObject obj = null)
	{
		yield return WaitForPopupClose(context.EventId, obj);
	}

	public static IEnumerator WaitForPopupClose(int id, GameObject obj = null)
	{
		HowToPlayPopup popup = Popup(obj);
		// The instance id gives this popup its own load level, so UnloadAssets frees only the
		// assets fetched for it.
		int loadLevel = popup.GetInstanceID();
		string assetPath = AssetPath(id);
		SingletonMonoBehaviour<ResourceService>.Instance.AddLoadLevel(loadLevel);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(assetPath.ToLower());
		yield return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().ToYieldInstruction();
		SpriteContainer sprites = SingletonMonoBehaviour<ResourceService>.Instance.LoadScriptableObject<SpriteContainer>(assetPath);
		if (sprites == null)
		{
			// If no SpriteContainer loads, the coroutine ends without opening the popup.
			yield break;
		}
		popup.Open(id, sprites);
		yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
		UnityEngine.Object.Destroy(popup.gameObject);
		SingletonMonoBehaviour<ResourceService>.Instance.UnloadAssets(loadLevel);
	}

	private static HowToPlayPopup Popup(GameObject obj)
	{
		return PopupComponent.PreparePopupPrefab<HowToPlayPopup>("Event/Prefabs", "EventHowToPlayPopup", obj);
	}

	public static string AssetPath(int id)
	{
		return string.Format("Event/{0}/HowToPlaySpriteList", id);
	}

	public void Open(int id, SpriteContainer sprites)
	{
		this.id = id;
		this.sprites = sprites;
		Open();
	}

	protected override void PrepareOnce()
	{
		PrepareList();
		PrepareIndicator();
		leftArrowButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickArrowL();
		}).AddTo(this);
		rightArrowButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickArrowR();
		}).AddTo(this);
		okButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickOk();
		}).AddTo(this);
		carousel.onCenter = delegate
		{
			UpdateButton();
		};
		// Each open prepares the grid's flick component with the carousel's centering and plays a
		// swipe sound on every flick.
		OnOpenAsObservable().Subscribe(delegate
		{
			FlickCarouselComponent component = grid.GetComponent<FlickCarouselComponent>();
			component.Prepare(carousel.centerOnChild);
			component.onFlick = delegate
			{
				SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
			};
		});
	}

	private void PrepareList()
	{
		for (int i = 0; i < sprites.Count; i++)
		{
			// Items are named 1 to Count, matching the one-based carousel index that
			// OnClickArrowCore looks up with Find.
			int num = i + 1;
			string text = num.ToString();
			GameObject gameObject = NGUITools.AddChild(grid.gameObject, scrollViewItemPrefab);
			gameObject.name = text;
			UI2DSprite component = gameObject.GetComponent<UI2DSprite>();
			component.sprite2D = sprites.SpriteList[i];
		}
		grid.Reposition();
		scrollView.ResetPosition();
	}

	private void PrepareIndicator()
	{
		for (int i = 0; i < sprites.Count; i++)
		{
			int num = i + 1;
			string text = num.ToString();
			GameObject gameObject = NGUITools.AddChild(carousel.IndicatorTransform.gameObject, indicatorItemPrefab);
			gameObject.name = text;
		}
		carousel.IndicatorTransform.GetComponent<UIGrid>().Reposition();
		// Starts centered on page 1 and sets the OK button state before any swipe.
		carousel.UpdateOnCenter(1);
		UpdateButton();
	}

	public void OnClickOk()
	{
		PrefsUtil.Instance.EventData.Set(GetPrefsKey(id), true);
		PrefsUtil.Instance.EventData.Save();
		Close();
	}

	public void OnClickArrowL()
	{
		OnClickArrowCore(-1);
	}

	public void OnClickArrowR()
	{
		OnClickArrowCore(1);
	}

	public void OnClickArrowCore(int sign)
	{
		UICenterOnChild uICenterOnChild = carousel.centerOnChild;
		// The target page is clamped to 1..ChildCount, so on page 3 of 3 a right press centers
		// page 3 again.
		int num = Mathf.Clamp(carousel.CurrentIndex + sign, 1, carousel.ChildCount);
		Transform transform = grid.transform.Find(num.ToString());
		if (transform != null)
		{
			uICenterOnChild.CenterOn(transform);
		}
	}

	private void UpdateButton()
	{
		// OK is enabled only on the last page, so the player cannot press it before reaching the
		// end.
		if (carousel.CurrentIndex == carousel.ChildCount)
		{
			okButton.isEnabled = true;
		}
		else
		{
			okButton.isEnabled = false;
		}
	}

	public static bool IsShow(EventContext context)
	{
		// Outside an event session the popup is never offered, whatever the saved flag says.
		if (!context.InSession)
		{
			return false;
		}
		return IsShow(context.EventId);
	}

	public static bool IsShow(int id)
	{
		string key = GetPrefsKey(id);
		if (PrefsUtil.Instance.EventData.ContainsKey(key))
		{
			return false;
		}
		return true;
	}

	private static string GetPrefsKey(int eventId)
	{
		// For id 42 the key is event_how_to_play_42.
		return string.Format("event_how_to_play_{0}", eventId);
	}
}
