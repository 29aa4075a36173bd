/*
 * Shows a unit's cut-in sprite and changes the page background when its own object is centered in
 * the carousel while it is in the foreground. Awake subscribes to the nearest parent
 * UICenterOnChild. SetForeground also enables or disables an attached UIButton.
 */
using UnityEngine;

public class UnitIllustView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer illustSprite;
    private bool isForeground;

    void Awake()
    {
        var uiCenterOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (uiCenterOnChild != null)
        {
            uiCenterOnChild.onCenter += this.OnCenter;
        }
    }

    public void Prepare(Unit unit)
    {
        this.illustSprite.enabled = true;
        this.illustSprite.sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.CutinPath);
        this.SetForeground(false);
    }

    public void Teardown()
    {
        this.illustSprite.enabled = false;
        this.illustSprite.sprite = null;
    }

    private void OnCenter(GameObject centeredObject)
    {
        if (centeredObject != this.gameObject)
        {
            return;
        }

        this.OnCenterInternal();
    }

    public void SetForeground(bool isForeground)
    {
        this.isForeground = isForeground;
        var uiButton = this.GetComponent<UIButton>();
        if (uiButton != null)
        {
            uiButton.isEnabled = isForeground;
        }
        // Applies the background immediately when set to the foreground, without waiting for a
        // centering.
        this.OnCenterInternal();
    }

    private void OnCenterInternal()
    {
        if (!this.isForeground)
        {
            return;
        }

        if (Page.current != null)
        {
            Page.current.UseBackground("MyPage/UnitDetailBG");
        }
    }
}
