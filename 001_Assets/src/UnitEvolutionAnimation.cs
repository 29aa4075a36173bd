/*
 * Plays a unit evolution sequence on an Animator. Prepare must run first: it stores both unit
 * actors and the rarity effect, and it disables and hides the animator. Play shows the animator,
 * chooses a clip by the evolved rarity, plays the evolution sound and returns a Deferred.
 * OnExchange swaps the base actor for the evolved one. OnRareEffect starts the rarity effect, and
 * OnFinish resolves the Deferred.
 */
using UnityEngine;
using Promises;

public class UnitEvolutionAnimation : MonoBehaviour
{
    private UIActor baseUnitMotion;
    private UIActor evolutionUnitMotion;
    private GachaRarityAnimation gachaRarityAnimation;
    private Animator animator;

    private Deferred animationDeferred;

    private int evolvedRarityId;

    public void Prepare(UIActor baseUnitMotion, UIActor evolutionUnitMotion,
                        GachaRarityAnimation rarityAnimation, int evolvedRarityId)
    {
        this.baseUnitMotion = baseUnitMotion;
        this.evolutionUnitMotion = evolutionUnitMotion;

        // Both actors' parents share one position and scale, so the swap in OnExchange shows the
        // evolved unit in the same spot.
        this.baseUnitMotion.transform.parent.localPosition = new Vector3(0, -230);
        this.evolutionUnitMotion.transform.parent.localPosition = new Vector3(0, -230);

        this.baseUnitMotion.ContainerScale = new Vector3(2, 2);
        this.evolutionUnitMotion.ContainerScale = new Vector3(2, 2);

        this.gachaRarityAnimation = rarityAnimation;

        animator = GetComponent<Animator>();
        animator.enabled = false;
        animator.gameObject.SetActive(false);

        // Cleared so that an OnFinish before the next Play resolves nothing.
        animationDeferred = null;

        this.baseUnitMotion.gameObject.SetActive(true);
        this.evolutionUnitMotion.gameObject.SetActive(false);

        this.evolvedRarityId = evolvedRarityId;
    }

    public void Teardown()
    {
        Destroy(baseUnitMotion);
        Destroy(evolutionUnitMotion);
        gachaRarityAnimation.Teardown();
        this.gachaRarityAnimation = null;
    }

    public Deferred Play()
    {
        var deferred = new Deferred();

        animator.enabled = true;
        animator.gameObject.SetActive(true);

        var animationName = "UnitEvolution";
        // A PrismRare id selects UnitEvolution2 and a Starry id selects UnitEvolution4. Any other
        // id keeps UnitEvolution.
        switch (evolvedRarityId)
        {
            case (int)Rarity.PrismRare:
                animationName = "UnitEvolution2";
                break;
            case (int)Rarity.Starry:
                animationName = "UnitEvolution4";
                break;
        }

        animator.Play(animationName);

        // Kept so OnFinish can resolve it; a later Play replaces it.
        animationDeferred = deferred;

        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.Evolution);

        return deferred;
    }

    public void Stop()
    {
        // Stop only hides the animator; it does not resolve the pending Deferred.
        animator.enabled = false;
        animator.gameObject.SetActive(false);
    }

    public void HideRarity()
    {
        gachaRarityAnimation.Hide();
    }

    public void OnExchange()
    {
        baseUnitMotion.gameObject.SetActive(false);
        evolutionUnitMotion.gameObject.SetActive(true);
        evolutionUnitMotion.Animation.Victory();
    }

    public void OnRareEffect()
    {
        gachaRarityAnimation.Play();
    }

    public void OnFinish()
    {
        if (animationDeferred != null)
        {
            animationDeferred.Resolve();
        }
    }
}
