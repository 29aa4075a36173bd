/*
 * Shows the chain-success effect. Before it plays, Prepare sets the pitch of the first sound on
 * its sound trigger from the chain count, so higher chains sound higher.
 */
using System;
using UnityEngine;


/// <summary>
/// チェインエフェクト.
/// </summary>
public class ChainSuccessEffect : MonoBehaviour
{
	#region Serializable classes
	[Serializable]
	public class EffectColors
	{
		public Color normal				= Color.white;
		public Color heal				= Color.white;
		public Color chargeSp			= Color.white;
		public Color reduceWaitTime		= Color.white;
	}
	#endregion

	#region Fields
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private SoundEventTrigger soundEventTrigger;

	[SerializeField]
	private EffectColors effectColors;
	#endregion

	#region Public Methods
	/// <summary>
	/// エフェクト直前の準備処理.
	/// </summary>
	public void Prepare( int chainCount )
	{
		// サウンド再生時の補正.
		this.PrepareSound( chainCount );
	}

	// サウンド再生時のピッチ値一時制御.
	private void PrepareSound( int chainCount )
	{
		// nullのときは諦める.
		if( this.soundEventTrigger == null )
		{
			return;
		}

		// soundObjectがnullならさらに諦める.
		var soundObject = this.soundEventTrigger.GetSound(0);
		if( soundObject == null )
		{
			return;
		}

		// 比率からピッチ値を制御する.
		var ratio		= Mathf.Clamp( chainCount, 0, 5 ) / 5f;
		var pitch		= Mathf.Lerp( 0.9f, 1.1f, ratio );

		soundObject.pitch.SetMinMaxValue( pitch );
	}
	#endregion
}
