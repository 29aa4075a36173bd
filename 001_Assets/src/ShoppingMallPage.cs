/*
 * Shows the shopping mall screen: Prepare loads the animation bundle, starts a per-frame spin of
 * the home background cloud and adds the animation prefab before sliding in. Teardown stops the
 * spin and destroys the animation. The tap handlers push this page on the stack and tear it down
 * before opening the next page.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

public class ShoppingMallPage : Page
{
	/// <summary>
	/// AssetBundleName
	/// </summary>
	private readonly string SHOPPING_MALL_ANIM = "MyPage/ShoppingMallAnim";
    
	/// <summary>
	/// 各種イベントリソース
	/// </summary>
	private CompositeDisposable eventResources;

	/// <summary>
	/// ショッピングモール画面アニメ
	/// </summary>
	private GameObject shoppingPageAnimation;
	
	public override void Prepare()
	{
		HideSubHeader();
		UseSubFooter();
		UseBackground("MyPage/ShoppingMall", false, false);
		PrepareAssetBundle().Done(delegate
		{
			this.PrepareCloud();
			this.PrepareAnimation();
			this.Prepared();
			this.Enable();
			this.SlideInAll().Done(delegate
			{
				Page.manager.EnableAllButtons();
			});
		});
	}

	protected override void PrepareAssetBundleCore()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(SHOPPING_MALL_ANIM, 0, false);
	}

	/// <summary>
	/// クラウド準備
	/// </summary>
	private void PrepareCloud()
	{
		eventResources = new CompositeDisposable();

		var background = Page.manager.HomeBackgroundTransform;
		var cloudTransform = background.Find("MypageCloud");

		// The cloud turns about z by deltaTime times CLOUD_ROTATION_SPEED degrees per frame, e.g.
		// speed 10 at 0.02 s adds 0.2 degrees; eventResources holds the subscription for Teardown.
		this.UpdateAsObservable().Subscribe(_ =>
		{
			var rotateValue = Time.deltaTime * MyPage.CLOUD_ROTATION_SPEED;
			cloudTransform.rotation *= Quaternion.AngleAxis(rotateValue, Vector3.forward);
		}).AddTo(eventResources);
	}

	/// <summary>
	/// アニメーション表示準備
	/// </summary>
	private void PrepareAnimation()
	{
		var effect = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(SHOPPING_MALL_ANIM);

		// ショッピングモール画面インスタンス
		if (effect != null)
		{
			// If the load returns null, no animation is shown and Teardown's null check skips
			// destroying it.
			shoppingPageAnimation = NGUITools.AddChild(this.gameObject, effect);
		}
	}

	public override void Teardown()
	{
		// The cloud stops and the animation goes at once, before the slide-out; the null checks
		// make a repeated call harmless.
		if (eventResources != null)
		{
			eventResources.Dispose();
			eventResources = null;
		}

		if (shoppingPageAnimation != null)
		{
			GameObject.Destroy(shoppingPageAnimation);
			shoppingPageAnimation = null;
		}

		this.SlideOutAll().Done(delegate
		{
			this.Disable();
		});
	}

    public void OnDressupItemTap()
    {
        // Pushing before tearing down lets the next page return here.
        Page.stack.Push(this);
        this.Teardown();
        Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
        BoutiquePage page = Page.PreparePagePrefab<BoutiquePage>("ShoppingMall/Prefabs", "BoutiquePanel", GameObject.Find("L2"), anchor, false);
        page.Prepare();
    }
 
	public void OnMedalTap()
	{
		Page.stack.Push(this);
		this.Teardown();
		ItemTradesPage.Show(ItemTradesPage.MEDAL_PAGE_ID);
	}
	
	public void OnMultiMedalTap()
	{
		Page.stack.Push(this);
		this.Teardown();
		ItemTradesPage.Show(ItemTradesPage.MULTI_MEDAL_PAGE_ID);
	}	

	public void OnGuildMedalTap()
	{
		Page.stack.Push(this);
		this.Teardown();
		ItemTradesPage.Show(ItemTradesPage.GUILD_MEDAL_PAGE_ID);
	}
	
	public void OnEventTap()
	{
	}
	
	public void OnPvPTap()
	{
	}
}
