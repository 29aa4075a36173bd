/*
 * Plays the regalia evolution effect. Prepare shows the base regalia, keeps the evolved one and
 * stops the animator. Play turns the visuals and animator on, plays the sound and returns a
 * deferred. OnExchange swaps the shown regalia to the evolved one. OnClick stops everything and
 * resolves the deferred that Play returned.
 */
using UnityEngine;

public class RegaliaEvolutionAnimation : MonoBehaviour
{
	[SerializeField] protected RegaliaSelectButtonParts  buttonParts;
	[SerializeField] protected UISprite                  backgroundSprite;

	private Promises.Deferred animationDeferred;

	private Regalia baseRegalia;
	private Regalia evolvedRegalia;

	private Animator animator;

	public void Prepare(Regalia baseRegalia, Regalia evolvedRegalia)
	{
		this.baseRegalia    = baseRegalia;
		this.evolvedRegalia = evolvedRegalia;

		buttonParts.Prepare(0, this.baseRegalia);

		animator = base.GetComponent<Animator>();
		Stop();

		// Cleared so that a click arriving before the next Play has nothing to resolve.
		animationDeferred = null;
	}

	public void Teardown()
	{
		
	}

	public Promises.Deferred Play()
	{
		var deferredObject = new Promises.Deferred();

		backgroundSprite.SetActiveSafe(true);
		buttonParts.SetActiveSafe(true);

		animator.enabled = true;
		animator.gameObject.SetActive(true);

		// Kept so that OnClick can resolve the promise returned to the caller.
		this.animationDeferred = deferredObject;

		SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.RegaliaEvolution);

		return deferredObject;
	}

	public void Stop()
	{
		backgroundSprite.SetActiveSafe(false);
		buttonParts.SetActiveSafe(false);

		animator.enabled = false;
		animator.gameObject.SetActive(false);
	}

	public void OnClick()
	{
		Stop();

		if(animationDeferred != null) {
			animationDeferred.Resolve();
		}
	}

	public void OnExchange()
	{
		buttonParts.Prepare(0, this.evolvedRegalia);
	}

	public void OnFinish()
	{
		animator.enabled = false;
		animator.gameObject.SetActive(false);
	}
}
