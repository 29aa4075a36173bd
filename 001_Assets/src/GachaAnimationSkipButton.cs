/*
 * Wraps the skip button found at TextAreaPanel/Anchor/SkipButton inside the animation container.
 * Prepare looks it up, binds the given action and shows it. Teardown hides it and drops the
 * reference, so Show and Hide must not be called again until the next Prepare.
 */
using System;

using UnityEngine;

public class GachaAnimationSkipButton {
    UIButton skipButton;

    public GachaAnimationSkipButton() { }

    public UIButton SkipButton {
        get { return skipButton; }
    }

    public void Prepare(GameObject containerObject, Action action) {
        var panel = containerObject.transform.Find("TextAreaPanel").GetComponent<UIPanel>();
        skipButton = panel.transform.Find("Anchor/SkipButton").GetComponent<UIButton>();
        skipButton.SetOnClick(action);
        Show();
    }

    public void Show() {
        skipButton.gameObject.SetActive(true);
    }

    public void Hide() {
        skipButton.gameObject.SetActive(false);
    }

    public void Teardown() {
        Hide();
        skipButton = null;
    }
}
