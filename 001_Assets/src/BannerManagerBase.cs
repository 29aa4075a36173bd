/*
 * Runs an endlessly looping banner carousel on an NGUI scroll view. Update compares the scroll
 * view's x position with gap times distance. When a page boundary is crossed, it moves the banner
 * at the far end to the opposite end and shifts gap, so the strip never runs out. After
 * MOVING_INTERVAL idle seconds it advances Current, which centers the next banner and sets
 * isScrolling until centering ends. Update does nothing until isPrepared is true, and Prepare does
 * not set it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerManagerBase : MonoBehaviour
{
	protected const float MOVING_INTERVAL = 5.0f;
	/// <summary>
	/// Scales the boundary thresholds in Update so they sit slightly closer to zero than an exact
	/// multiple of distance.
	/// </summary>
	protected const float MARGIN = 0.99999f;

	[SerializeField]
	protected UIScrollView scrollView;
	[SerializeField]
	protected Transform pagePointRoot;

	protected UIPanel scrollViewPanel;
	protected UICenterOnChild centerOnChild;

	protected float distance;
	/// <summary>
	/// Net count of wrap moves, raised by left-side wraps and lowered by right-side ones.
	/// </summary>
	protected int gap;
	
	protected List<Transform> banners;
	protected List<UISprite> pagePoints;

	protected float movedTime;
	protected bool isScrolling;
	protected bool isPrepared;

	public virtual void Prepare()
	{
		isScrolling = false;
		movedTime = Time.time;
		scrollViewPanel = scrollView.GetComponent<UIPanel>();
		scrollView.onDragStarted = () => {

			// Dragging resets the idle timer, so auto-advance waits a full interval after the user
			// touches the strip.
			movedTime = Time.time;
		};
	}

	void Update()
	{
		if(!isPrepared || isScrolling)
		{
			return;
		}
		if(banners.Count <= 0)
		{
			return;
		}

		int index;
		Transform banner;

		// 左側へのスクロール
		if(scrollView.transform.localPosition.x > (gap * distance * MARGIN))
		{
			if(gap >= 0)
			{
				// With 3 banners and gap 0 this picks index 2, so the last banner jumps 3 *
				// distance to sit before the first.
				index = (banners.Count - gap % banners.Count - 1) % banners.Count;
			}
			else
			{
				index = Mathf.Abs(gap + 1) % banners.Count;
			}
			
			banner = banners[index];
			banner.localPosition = new Vector2(banner.localPosition.x - (banners.Count * distance), banner.localPosition.y);
			
			gap ++;
			movedTime = Time.time;

			OnChangedPage(GetCurrentRight());
		}
		// 右側へのスクロール
		else if(scrollView.transform.localPosition.x < ((gap - 1) * distance * MARGIN))
		{
			if(gap > 0)
			{
				index = (banners.Count - (gap - 1) % banners.Count - 1) % banners.Count;
			}
			else
			{
				// With 3 banners and gap 0 this picks index 0, so the first banner jumps past the
				// last.
				index = Mathf.Abs(gap) % banners.Count;
			}
			
			banner = banners[index];
			banner.localPosition = new Vector2(banner.localPosition.x + (banners.Count * distance), banner.localPosition.y);
			
			gap --;
			movedTime = Time.time;

			OnChangedPage(GetCurrentLeft());
		}
		else
		{
			if(Time.time > (movedTime + MOVING_INTERVAL))
			{
				movedTime = Time.time;
				Current += 1;
			}
		}
	}

	/// <summary>
	/// 左側のcurrentを取得
	/// </summary>
	/// <returns>The current.</returns>
	private int GetCurrentLeft()
	{
		if(distance == 0.0f)
		{
			return 0;
		}

		// Rounds to the nearest page, so offset 250 with distance 100 gives 3 before wrapping into
		// range.
		int n = (int)((scrollViewPanel.clipOffset.x/distance) + 0.5f) % banners.Count;
		if(n < 0)
		{
			return (banners.Count + n) % banners.Count;
		}
		else
		{
			return n;
		}
	}

	/// <summary>
	/// 右側のcurrentを取得
	/// </summary>
	/// <returns>The current.</returns>
	private int GetCurrentRight()
	{
		if(distance == 0.0f)
		{
			return 0;
		}

		int idx = (banners.Count + (int)((scrollViewPanel.clipOffset.x / distance) - 0.5f) % banners.Count) % banners.Count;
		if(idx < 0)
		{
			return (banners.Count + idx) % banners.Count;
		}
		
		return idx;
	}

	public int Current
	{
		get
		{
			// 右に連続スクロール
			if(scrollViewPanel.clipOffset.x > 0.0f)
			{
				return GetCurrentLeft();
			}
			// 左に連続スクロール
			else
			{
				return GetCurrentRight();
			}
		}
		set
		{
			int n = 0;
			
			if(value >= 0)
			{
				n = value % banners.Count;
			}
			else
			{
				// With 3 banners, a value of -1 gives 3 + (-1) = 2, the last banner.
				n = banners.Count + value % banners.Count;
			}
			
			isScrolling = true;

			OnChangedPage(n);
			
			// Update stays paused by isScrolling until this callback reports that centering
			// finished.
			CenterOnChild.onFinished = () =>
			{
				isScrolling = false;
			};
			
			CenterOnChild.CenterOn(banners[n]);
		}
	}

	public UICenterOnChild CenterOnChild
	{
		// Finds the first UICenterOnChild among children, inactive ones included, and caches it.
		get { return centerOnChild ?? (centerOnChild = GetComponentsInChildren<UICenterOnChild>(true)[0]); }
	}

	/// <summary>
	/// ページが変わったときの処理
	/// </summary>
	/// <param name="pageId">Page identifier.</param>
	protected virtual void OnChangedPage(int pageId)
	{
	}
}
