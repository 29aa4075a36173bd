/*
 * Plays a wave counter popup that shows the current and total wave numbers as sprites. Instantiate
 * loads the prefab from Resources, parents it under the object found at parentPath and resets its
 * scale. Awake looks up the two count sprites by fixed child paths, stops the animation and hides
 * the object. PlayAsObservable only acts on subscription: it shows the object, sets the sprites,
 * plays the animation once, and when that ends or is unsubscribed, OnFinish hides it and notifies
 * OnPlayFinishAsObservable.
 */
using UnityEngine;
using UniRx;
using System;

public class WaveCountModel : MonoBehaviour {
	public	UISprite	totalCountSprite;
	public	UISprite	currentCountSprite;

	private Subject<UniRx.Unit>	onPlayFinish	= new Subject<UniRx.Unit>();

	private Animation	animation;

	public IObservable<UniRx.Unit> OnPlayFinishAsObservable() {
		return this.onPlayFinish;
	}

	public static WaveCountModel Instantiate( string path, string parentPath ) {
		GameObject	resource	= Resources.Load<GameObject>( path );
		GameObject	instance	= GameObject.Instantiate( resource ) as GameObject;
		Transform	instanceTransform	= instance.transform;
		instanceTransform.parent		= GameObject.Find( parentPath ).transform;
		instanceTransform.localScale	= Vector3.one;
		return instance.GetComponent<WaveCountModel>();
	}

	private void Awake() {
		GameObject	totalCount	= transform.Find( "GameObject/count/totalCount" ).gameObject;
		totalCountSprite	= totalCount.GetComponent<UISprite>();

		GameObject	currentCount	= transform.Find( "GameObject/count/currentCount" ).gameObject;
		currentCountSprite	= currentCount.GetComponent<UISprite>();

		animation	= GetComponent<Animation>();
		animation.Stop();

		gameObject.SetActive( false );
	}

	public IObservable<UniRx.Unit>  PlayAsObservable( int currentCount, int totalCount ) {
		return Observable.Create<UniRx.Unit> (
					observer => {
						gameObject.SetActive( true );
						// For example, totalCount 5 selects the sprite named wave_5.
						this.totalCountSprite.spriteName	= string.Format( "wave_{0}", totalCount );
						this.currentCountSprite.spriteName	= string.Format( "wave_{0}", currentCount );

						return animation.PlayOnceAsObservable()
							.Finally( () => OnFinish() )
							.Subscribe( observer );
					}
				);
	}

	private void OnFinish() {
		animation.Stop();
		this.gameObject.SetActive( false );
		this.onPlayFinish.OnNext( UniRx.Unit.Default );
	}
}
