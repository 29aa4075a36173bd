/*
 * Drives an art-egg drop display. Prepare looks up the animator, sprites and labels under the
 * prefab and hides the object with its animator off. Show fills in the dropped item and makes it
 * visible, and Play starts the animation and returns its observable. The calls must come in that
 * order, because Show and Play use references that only Prepare sets.
 */
using API;
using System;
using UniRx;
using UnityEngine;

public class DropArtPart : MonoBehaviour
{
	private static readonly string ART_EGG_ANIMATION_NAME = "ArtEggAnimation";

	public Animator animator;

	public SpriteRenderer artSprite;

	public SpriteRenderer eggSprite;

	public UISprite newSprite;

	public UILabel countLabel;

	public AnimationEventHook animationEvent;

	public DropArtPart() : base()
	{
	}

	public void Prepare()
	{
		this.animator = this.transform.Find(DropArtPart.ART_EGG_ANIMATION_NAME).GetComponent<Animator>();
		this.animationEvent = this.transform.Find(DropArtPart.ART_EGG_ANIMATION_NAME).GetComponent<AnimationEventHook>();
		this.artSprite = this.transform.Find(DropArtPart.ART_EGG_ANIMATION_NAME + "/Art").GetComponent<SpriteRenderer>();
		this.eggSprite = this.transform.Find(DropArtPart.ART_EGG_ANIMATION_NAME + "/Icon").GetComponent<SpriteRenderer>();
		this.newSprite = this.transform.Find("New").GetComponent<UISprite>();
		this.countLabel = this.transform.Find("Label").GetComponent<UILabel>();
		// The object starts hidden with its animator disabled, so the animation cannot run before
		// Play turns it on.
		base.gameObject.SetActive(false);
		this.animator.enabled = false;
	}

	public void Show(DropItemResponse dropItemResponse, bool isFirstGet)
	{
		ItemType type = (ItemType)dropItemResponse.TypeId;
		int childMasterId = dropItemResponse.ChildMasterId;
		this.artSprite.sprite = Item.FindSprite(type, childMasterId, dropItemResponse.Params);
		this.newSprite.gameObject.SetActive(isFirstGet);
		// The count is shown with an x prefix, so a count of 3 reads "x3".
		this.countLabel.text = string.Format("x{0}", dropItemResponse.Count);
		base.gameObject.SetActive(true);
	}

	public IObservable<UniRx.Unit> Play()
	{
		this.animator.enabled = true;
		return animator.PlayDefaultAsObservable();
	}
}
