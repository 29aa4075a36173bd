/*
 * Scales every child particle system and puts their renderers on a chosen sorting layer and order.
 * Awake collects the systems, inactive ones included, and applies both settings only in play mode.
 * OnValidate refreshes the list and the sorting while editing.
 */
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
	[SerializeField]
	private int sortingOrder;
	
	[SerializeField]
	private ParticleSystem[] particles;

	[SerializeField]
	public float scale = 1f;
    
    [SerializeField, SortingLayer()]
    private string sortingLayerName = "Default";


	private void Awake()
	{
        particles = GetComponentsInChildren<ParticleSystem>( true );

		if( Application.isPlaying )
		{
			ScaleParticles();

            SetSortingLayer();
        }
    }


    private void OnValidate()
	{
		particles = GetComponentsInChildren<ParticleSystem>( true );

        SetSortingLayer();
    }

	private void ScaleParticles()
	{
		// スケールが変わっていない場合はスキップ
		if( Mathf.Approximately( scale, 1f ) )
		{
			return;
		}

		foreach( ParticleSystem particle in particles )
		{
			// Values are multiplied in place, so each call compounds: SetScale(2) twice gives four
			// times the original size.
			particle.startSize *= scale;
			particle.startSpeed *= scale;
			particle.startRotation *= scale;
			particle.transform.localScale *= scale;

			// OnAwakeがTrueの場合、シーン遷移時にもエフェクトが残り続けているケースが見受けられるのでOnAwakeもスケールが変更されたら再生をかける
			if( particle.playOnAwake && Application.isPlaying )
			{
				particle.Play();
			}
		}
	}
    
    public void SetSortingLayer(string sortingLayerName, int sortingOrder)
    {
        this.sortingLayerName = sortingLayerName;
        this.sortingOrder = sortingOrder;

        SetSortingLayer();
    }


    private void SetSortingLayer()
    {
        foreach (var particle in particles)
        {
            var renderer = particle.GetComponent<Renderer>();

            if (renderer != null)
            {
                renderer.sortingLayerName = sortingLayerName;
                renderer.sortingOrder = sortingOrder;
            }
        }
    }

    public void SetScale(float scale)
    {
        this.scale = scale;

        ScaleParticles();
    }
}
