/*
 * Shows a confirmation popup that locks the page's buttons while it is open. OK opens the
 * configured store URL and Cancel only dismisses; both paths re-enable the buttons before closing.
 */
using System;
using UnityEngine;
using UniRx;

public class ReviewPopup : PopupComponent
{
    #region PopupComponent

    protected override void PrepareOnce()
    {
        Page.manager.DisableAllButtons();
        var popUpTransform = transform.Find("PopUp");
        var okButton = popUpTransform.Find("OK").GetComponent<UIButton>();
        okButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ShowStore();
            })
            .AddTo(this);
        var cancelButton = popUpTransform.Find("Cancel").GetComponent<UIButton>();
        cancelButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                Page.manager.EnableAllButtons();
                Close();
            })
            .AddTo(this);
    }

    #endregion

    private void ShowStore()
    {
        Application.OpenURL(Setting.Instance.StoreURL);
        // Undoes the lock taken in PrepareOnce, mirroring the Cancel path.
        Page.manager.EnableAllButtons();
        Close();
    }
}
