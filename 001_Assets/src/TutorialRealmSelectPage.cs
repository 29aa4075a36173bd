/*
 * Tutorial page where the player picks a realm from a carousel and joins it. PrepareOnce sets up
 * the page chrome and caches the components under RealmSelect. It then wires the carousel so the
 * labels follow the centered item, and registers the slide-in part. The execute button asks for
 * confirmation and sends the carousel index as the realm id. On a true result it applies the
 * returned updates, slides the page out and then advances the tutorial.
 */
using UnityEngine;

public class TutorialRealmSelectPage : ObservablePage
{
	private UICarousel carousel;
	private UIGrid carouselGrid;
	private UILabel informationLabel;
	private UILabel executeButtonLabel;
	private UIButton executeButton;

    protected override void PrepareOnce()
	{
        UseBackground("MyPage/RealmBG");
        HideHeader();
		HideFooter();
		HideSubFooter();
		// Must run before PrepareCarousel, which uses the cached carousel, grid and labels.
		PrepareCache();
		Enable();
		PrepareCarousel();

		PreparePart();
	}

	private void PrepareCache()
	{
		var realm = transform.Find("RealmSelect");

		carousel = realm.FindComponent<UICarousel>("Scroll View");
		carouselGrid = realm.FindComponent<UIGrid>("Scroll View/Grid");
		informationLabel = realm.FindComponent<UILabel>("Information");
		executeButtonLabel = realm.FindComponent<UILabel>("Button/Label");
		executeButton = realm.FindComponent<UIButton>("Button");
	}

	private void PreparePart()
	{
		var part = transform.Find("RealmSelect").gameObject;
		// The part moves between the local point 1000 units to the right and the page origin, both
		// converted to world space.
		AddPart(part, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(Vector3.zero));
	}

	private void PrepareCarousel()
	{
		var flickCarouselComponent = carouselGrid.GetComponent<FlickCarouselComponent>();
		flickCarouselComponent.Prepare(carousel.centerOnChild, 1);
		flickCarouselComponent.onFlick = (direction) =>
		{
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
        };
		carousel.onCenter = (carousel) =>
		{
			UpdateRealmDisplay();
        };

		// Fills the labels once up front, because onCenter fires only when the carousel recenters.
		UpdateRealmDisplay();
	}

	private void UpdateRealmDisplay()
	{
		var displayIndex = carousel.CurrentIndex;
		// The carousel index is used directly as the key into RealmDisplayStringMap. The same
		// index becomes the realm id on execute.
		var realm = Guild.RealmDisplayStringMap[displayIndex];
		informationLabel.text = string.Format("{0}に所属しますか？", realm);
		executeButtonLabel.text = string.Format("{0}に所属する", realm);
	}

	public void OnArrowClick(GameObject gameObject)
	{
		var centerOnChild = carousel.centerOnChild;
		var displayIndex = carousel.CurrentIndex;

		// The arrows keep the index within 1 to 6. For example, at 6 arrowR leaves it at 6 and the
		// carousel recenters on the same child.
		if (gameObject.name == "arrowL" && displayIndex > 1)
		{
			displayIndex--;
		}
		if (gameObject.name == "arrowR" && displayIndex < 6)
		{
			displayIndex++;
		}

		// Grid children are looked up by name, so they must be named by their index.
		var transform = carouselGrid.transform.Find(displayIndex.ToString());
		centerOnChild.CenterOn(transform);
	}

	public void OnExecuteButtonClick()
	{
		var realmId = carousel.CurrentIndex;
		var realm = Guild.RealmDisplayStringMap[realmId];

		var popupMessage = string.Format("{0}に所属します。\nよろしいですか？", realm);
		Popup.Instance.Confirm(popupMessage).Done(() =>
		{
			var request = new API.ChoiceRealmRequest();
			request.RealmId = realmId;
			API.Requester.StartWith(request).Done(res =>
			{
				var response = (API.ChoiceRealmResponse)res;
				// A false result leaves the page as it is. A failed request only logs the error
				// message.
				if (response.Result)
				{
					SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);

					SlideOutAll().Done(() =>
					{
						// The tutorial step advances only after every part has slid out, and the
						// page is disabled after that.
						ProgressTutorialStep();
						Disable();
					});
				}
			}).Fail(res =>
			{
				var errorRes = (API.ErrorResponse)res;
                Debug.Log(errorRes.Message);
			});
		});
	}
}
