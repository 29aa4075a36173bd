/*
 * While timeScale is approximately zero, advances the particle system by the unscaled frame time
 * each Update, children included, so it keeps animating during a pause.
 */
using UnityEngine;

public class UnscaledParticleAnimator : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particle;

    void Awake()
    {
        if (particle == null)
        {
            particle = this.GetComponent<ParticleSystem>();
        }
    }

    void Update()
    {
        if (particle != null && Mathf.Approximately(Time.timeScale, 0))  {
            particle.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
