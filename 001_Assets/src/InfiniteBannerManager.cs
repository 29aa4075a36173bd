/*
 * Runs an endlessly looping horizontal banner carousel. Prepare must run first to cache the scroll
 * panel; Update waits until a subclass sets isPrepared. When the view scrolls past one banner
 * width, the banner at the far end is moved by the width of the whole strip to the other side, and
 * gap counts these shifts. If nothing moves for MOVING_INTERVAL seconds, it advances one page.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteBannerManager : MonoBehaviour
{
	protected const float MOVING_INTERVAL = 3f;

	protected const float MARGIN = 0.98f;

	[SerializeField]
	protected UIScrollView scrollView;

	[SerializeField]
	protected Transform pagePointRoot;

	protected UIPanel scrollViewPanel;

	protected UICenterOnChild centerOnChild;

	protected float distance;

	/// <summary>
	/// Net number of wraps: each move of a banner from the right end to the left adds one, and each
	/// opposite move subtracts one.
	/// </summary>
	protected int gap;

	protected List<Transform> banners;

	protected List<UISprite> pagePoints;

	/// <summary>
	/// Time of the last drag or page change, which resets the auto-advance timer.
	/// </summary>
	protected float movedTime;

	protected bool isScrolling;

	protected bool isPrepared;

	public int Current
	{
		get
		{
			if (scrollViewPanel.clipOffset.x > 0f)
			{
				return GetCurrentLeft();
			}
			return GetCurrentRight();
		}
		set
		{
			// Wraps the index into range, e.g. with 3 banners, -1 becomes 2 and 4 becomes 1.
			int num = (value < 0) ? (banners.Count + value % banners.Count) : (value % banners.Count);
			isScrolling = true;
			OnChangedPage(num);
			CenterOnChild.onFinished = delegate
			{
				isScrolling = false;
			};
			CenterOnChild.CenterOn(banners[num]);
		}
	}

	public UICenterOnChild CenterOnChild => centerOnChild ?? (centerOnChild = GetComponentsInChildren<UICenterOnChild>(true)[0]);

	public void Prepare()
	{
		isScrolling = false;
		movedTime = Time.time;
		scrollViewPanel = scrollView.GetComponent<UIPanel>();
		scrollView.onDragStarted = delegate
		{
			movedTime = Time.time;
		};
	}

	private void Update()
	{
		if (!isPrepared || isScrolling || banners.Count <= 0)
		{
			return;
		}
		// MARGIN 0.98 makes the wrap happen slightly before a full banner width. With gap 0, the
		// last banner moves to the left end.
		if (scrollView.transform.localPosition.x > (float)gap * distance * MARGIN)
		{
			int index = (gap < 0) ? (Mathf.Abs(gap + 1) % banners.Count) : (banners.Count - gap % banners.Count - 1);
			Transform transform = banners[index];
			transform.localPosition = new Vector2(transform.localPosition.x - (float)banners.Count * distance, transform.localPosition.y);
			gap++;
			movedTime = Time.time;
			OnChangedPage(GetCurrentRight());
		}
		else if (scrollView.transform.localPosition.x < (float)(gap - 1) * distance * MARGIN)
		{
			// Mirrors the branch above. With gap 0, banner 0 moves to the right end.
			int index2 = (gap > 0) ? (banners.Count - (gap - 1) % banners.Count - 1) : ((-gap) % banners.Count);
			Transform transform2 = banners[index2];
			transform2.localPosition = new Vector2(transform2.localPosition.x + (float)banners.Count * distance, transform2.localPosition.y);
			gap--;
			movedTime = Time.time;
			OnChangedPage(GetCurrentLeft());
		}
		else if (Time.time > movedTime + MOVING_INTERVAL)
		{
			movedTime = Time.time;
			Current++;
		}
	}

	private int GetCurrentLeft()
	{
		if (distance == 0f)
		{
			return 0;
		}
		// Rounds to the nearest page, e.g. clipOffset 240 with distance 100 gives (int)2.9 = 2.
		int num = (int)(scrollViewPanel.clipOffset.x / distance + 0.5f) % banners.Count;
		if (num >= 0)
		{
			return num;
		}
		return (banners.Count + num) % banners.Count;
	}

	private int GetCurrentRight()
	{
		if (distance == 0f)
		{
			return 0;
		}
		// Used when clipOffset is not positive, e.g. -240 with distance 100 gives (int)-2.9 = -2,
		// and with 3 banners (3 + -2) % 3 = 1.
		int num = (banners.Count + (int)(scrollViewPanel.clipOffset.x / distance - 0.5f) % banners.Count) % banners.Count;
		if (num >= 0)
		{
			return num;
		}
		return (banners.Count + num) % banners.Count;
	}

	protected virtual void OnChangedPage(int pageId)
	{
	}
}
