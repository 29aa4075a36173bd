/*
 * Shows or hides a message by toggling its own GameObject, and Hide also empties the label. Reset,
 * the Unity editor callback, wires the label and background from children named Label and BG.
 */
using UnityEngine;

public class MultiMessage : MonoBehaviour
{
    [SerializeField]
    private UILabel messageLabel;

    [SerializeField]
    private UISprite backgroundSprite;

    public void Show(string message)
    {
        this.gameObject.SetActive(true);
        this.messageLabel.text = message;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.messageLabel.text = string.Empty;
    }

    void Reset()
    {
        Transform cachedTransform = this.transform;
        this.messageLabel = cachedTransform.FindComponent<UILabel>("Label");
        this.backgroundSprite = cachedTransform.FindComponent<UISprite>("BG");
    }
}
