/// <summary>
/// Page that sets the my-page BGM and a fixed background, loads bundles, hides the sub footer and
/// slides in; teardown slides out and disables.
/// </summary>
public class PreparationPage : Page
{
    public override void Prepare()
    {
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/PreparationBG");

        PrepareAssetBundle().Done(() =>
        {
            HideSubFooter();

            Prepared();
            Enable();

            SlideInAll();
        });
    }

    public override void Teardown()
    {
        SlideOutAll().Done(() =>
        {
            Disable();
        });
    }
}
