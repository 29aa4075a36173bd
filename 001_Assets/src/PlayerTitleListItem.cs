/*
 * List entry for a title: a frame marks the selected title, UpdateFrameSprite can toggle that
 * frame later, and a click passes this item to the given callback.
 */
using System;
using UnityEngine;
using UniRx;

public class PlayerTitleListItem : PlayerTitleItem {
    [SerializeField]
    UISprite frameSprite;

    public void Prepare(Degree degree, Action<PlayerTitleListItem> onClick) {
        Prepare(degree);
        UpdateFrameSprite(degree.Selected);

        var button = GetComponent<UIButton>();
        button.OnClickAsObservable().Subscribe(_ => {
            if (onClick != null) {
                onClick(this);
            }
        });
    }

    public void UpdateFrameSprite(bool active) {
        frameSprite.gameObject.SetActive(active);
    }
}
