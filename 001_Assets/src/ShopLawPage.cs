/*
 * Static information page: Prepare sets the header, BGM and background, loads asset bundles,
 * registers the "Byelaw" part and slides in before enabling other buttons; Teardown slides out,
 * then disables.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UniRx;

public class ShopLawPage : Page
{
	public override void Prepare() {
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy( this );

		UseSubHeader( "重要事項の説明" );
		UseBGM( PageBgm.MyPage );
		UseBackground( "MyPage/Common" );

		PrepareAssetBundle().Done( () => {
			PreparePart();
			Prepared();
			Enable();

			SlideInAll().Done( () => {
				Page.manager.EnableOtherButtons( "6_etc" );
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy( this );
			} );
		} );
	}

	void PreparePart() {
		var t = transform.Find( "Byelaw" );

		AddPart( t.gameObject, transform.TransformPoint( new Vector3( 1000.0f, 0f, 0f ) ), transform.TransformPoint( Vector3.zero ) );
	}

	public override void Teardown() {
		SlideOutAll().Done( () => Disable() );
	}

}
