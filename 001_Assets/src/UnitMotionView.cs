using UnityEngine;

/// <summary>
/// ユニット詳細のモーション表示(拡大表示の時だけ押せる)
/// </summary>
public class UnitMotionView : MonoBehaviour
{
    private UIActor actor;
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
        this.Teardown();
        this.actor = UIActorService.Instance.Create(unit, this.gameObject);
        this.actor.Prepare(unit);
        this.actor.Animation.MyPageIdle();
        this.SetForeground(false);
    }

    public void Teardown()
    {
        if (this.actor != null)
        {
            Destroy(this.actor.gameObject);
            this.actor = null;
        }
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
