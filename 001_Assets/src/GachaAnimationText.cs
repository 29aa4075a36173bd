/*
 * Controls the label at TextAreaPanel/TextArea in the animation container. Show sets its text and
 * local position and activates it, and it needs Prepare to have run first.
 */
using UnityEngine;

public class GachaAnimationText {
    UIPanel textAreaPanel;
    UILabel textArea;
    
    public GachaAnimationText(){ }

    public UILabel TextArea {
        get { return textArea; }
    }

    public void Prepare(GameObject containerObject) {
        textAreaPanel = containerObject.transform.Find("TextAreaPanel").GetComponent<UIPanel>();
        textArea = textAreaPanel.transform.Find("TextArea").GetComponent<UILabel>();
    }

    public void Show(string text, Vector3 position) {
        textArea.text = text;
        textArea.transform.localPosition = position;
        textArea.gameObject.SetActive(true);
    }

    /// <summary>
    /// The null check lets Hide run before Prepare or after Teardown without touching a label.
    /// </summary>
    public void Hide() {
        if (textArea != null) {
            textArea.gameObject.SetActive(false);
        }
    }

    public void Teardown() {
        Hide();
        textAreaPanel = null;
        textArea = null;
    }
}
