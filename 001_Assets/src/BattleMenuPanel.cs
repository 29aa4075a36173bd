/*
 * Battle menu root. It opens on its top page unless it is locked or already open, and when it is
 * locked while open it closes at once, without tweens.
 */
using UnityEngine;
using UniRx;

public class BattleMenuPanel : BattlePageController {

    bool isLock = false;

    public void Show()
    {
        if (isLock) {
            return;
        }
        if (gameObject.activeSelf) {
            return;
        }

        gameObject.SetActive(true);
        PushPage(topPage);
    }

    public void SetLock(bool isLock)
    {
        this.isLock = isLock;
        if (isLock && gameObject.activeSelf) {
            ExitImmediate();
        }
    }
}
