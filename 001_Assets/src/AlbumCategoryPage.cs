/*
 * Lets the player choose between the unit album and the monster album. Prepare asks the server for
 * album info, passes it to UserService, loads asset bundles, then enables the page and slides it
 * in. Energy claimed at the start is given back after the fade-in, or at once when the page was
 * reached through "BackButton", which skips the fade. A category click pushes this page onto the
 * stack, tears it down and prepares the AlbumPage component on the same object.
 */
using Promises;
using UnityEngine;

public class AlbumCategoryPage : AlbumPageBase
{
	private string currentButtonName = string.Empty;

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseBackground("MyPage/Common");
		UseSubHeader("図鑑選択");
		CacheTransform();
		ResetAnimationBgColor();
		ShowNoUnitLabel(false);
		// UIButton.current is the button that triggered this call, and its name later decides the
		// initial panel alphas and whether to fade in.
		currentButtonName = UIButton.current.name;
		// Coming from "PictorialBook" shows the category panel and hides the page panel.
		if (currentButtonName == "PictorialBook")
		{
			categoryTransform.GetComponent<AnimatedAlpha>().alpha = 1f;
			pageTransform.GetComponent<AnimatedAlpha>().alpha = 0f;
		}
		API.Requester.StartWith(new API.AlbumInfosRequest()).Done(delegate(API.Response res)
		{
			API.AlbumInfosResponse res2 = (API.AlbumInfosResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.PrepareAlbumMap(res2);
			PrepareAssetBundle().Done(delegate
			{
				Prepared();
				Enable();
				SlideInAll();
				if (currentButtonName != "BackButton")
				{
					FadeIn().Done(delegate
					{
						SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
					});
				}
				else
				{
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				}
			});
		});
	}

	public override void Teardown()
	{
		SlideOutAll().Done(delegate
		{
			Disable();
		});
		// When "Unit" or "Enemy" was pressed, the album stays on screen, so the fade-out is
		// skipped.
		bool flag = IsAlbumPageRemained(UIButton.current);
		if (!flag)
		{
			FadeOut();
		}
	}

	private bool IsAlbumPageRemained(UIButton pressedButton)
	{
		// With no current button, the check returns false and Teardown fades the page out.
		if (pressedButton != null)
		{
			string name = pressedButton.name;
			return name == "Unit" || name == "Enemy";
		}
		return false;
	}

	public void OnUnitAlbumClick()
	{
		Page.stack.Push(this);
		Teardown();
		Album.ContentType contentType = Album.ContentType.Unit;
		GetComponent<AlbumPage>().Prepare(contentType);
	}

	public void OnMonsterAlbumClick()
	{
		Page.stack.Push(this);
		Teardown();
		Album.ContentType contentType = Album.ContentType.Monster;
		GetComponent<AlbumPage>().Prepare(contentType);
	}
}
