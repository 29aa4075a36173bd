/*
 * Drives left and right arrow buttons for a grid that UICenterOnChild centers. Start attaches
 * OnCenter to the grid's UICenterOnChild once and syncs the arrows. OnEnable re-syncs on later
 * enables. The first OnEnable runs before Start, while centerOnChild is still null, which is why
 * Start calls OnEnable itself. Arrow clicks only request a neighbouring child. CenterIndex changes
 * when onCenter reports the newly centered object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIListArrow : MonoBehaviour
{
    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIButton leftButton;

    [SerializeField]
    private UIButton rightButton;

    [SerializeField]
    private bool hideDisableButton;

    // 子から参照
    public int CenterIndex { get; private set; }

    private UICenterOnChild centerOnChild;

    void Start()
    {
        if (this.centerOnChild == null)
        {
            this.centerOnChild = this.grid.GetComponent<UICenterOnChild>();
            if (this.centerOnChild != null)
            {
                this.centerOnChild.onCenter += OnCenter;
            }
        }
        this.OnEnable();
    }

    void OnEnable()
    {
        if (this.centerOnChild != null)
        {
            OnCenter(this.centerOnChild.centeredObject);
        }
    }

    public void OnLeftArrowClick()
    {
        // The target index is clamped in CenterOn, so clicking past either end re-centers the
        // first or last child.
        CenterOn(this.CenterIndex - 1);
    }

    public void OnRightArrowClick()
    {
        CenterOn(this.CenterIndex + 1);
    }

    void OnCenter(GameObject centeredObject)
    {
        if (centeredObject == null)
        {
            return;
        }
        var childList = GetChildList();
        // グリッドの子供じゃなかったら何が起きていてもスルー
        int index = childList.IndexOf(centeredObject.transform);
        if (index < 0)
        {
            return;
        }
        // Set only for objects found in the grid's child list.
        this.CenterIndex = index;
        UpdateArrowButtons(index, childList.Count);
    }

    void CenterOn(int centerIndex)
    {
        var childList = GetChildList();
        // With 5 children, -1 becomes 0 and 5 becomes 4.
        var index = Mathf.Clamp(centerIndex, 0, childList.Count - 1);
        if (this.centerOnChild != null)
        {
            this.centerOnChild.CenterOn(childList[index]);
        }
    }

    void UpdateArrowButtons(int index, int childCount)
    {
        // Either hides or disables each arrow. With 5 children, index 0 turns off only the left
        // arrow, index 4 only the right, and indices 1 to 3 keep both on.
        if (hideDisableButton)
        {
            this.leftButton.gameObject.SetActive(0 < index);
            this.rightButton.gameObject.SetActive(index < childCount - 1);
        }
        else
        {
            this.leftButton.isEnabled = 0 < index;
            this.rightButton.isEnabled = index < childCount - 1;
        }
    }

    private List<Transform> GetChildList()
    {
        return this.grid.GetChildList();
    }
}
