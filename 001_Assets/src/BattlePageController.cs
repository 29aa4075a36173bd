/*
 * Keeps a stack of menu pages where only the top page is active. The first push pauses the battle
 * timer and plays the background tween forward; later pushes deactivate the previous top. Back
 * pops one page and reactivates the page below, or exits when only one page remains. Exit resumes
 * the timer, reverses the background, and hides the controller after the last page's close tween.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;

public class BattlePageController : MonoBehaviour {

    Stack<BattlePageBase> pageStask = new Stack<BattlePageBase>();

    [SerializeField] protected BattlePageBase topPage;
    [SerializeField] GameObject backgroundObject;

    public void PushPage(BattlePageBase page)
    {
        if (pageStask.Count > 0) {
            var top = pageStask.Peek();
            top.Deactivate(); // Deactive top
        } else {
            Battle.Instance.Timer.Pause(); // ゲーム再生停止
            PlayBackgroundTween(true);
        }

        pageStask.Push(page);
        page.Prepare(this);
        page.Activate();
    }

    public void Back()
    {
        if (pageStask.Count > 1) {
            var current = pageStask.Pop();
            current.Deactivate();
            
            var top = pageStask.Peek();// old top
            top.Activate();
        } else {
            Exit();
        }
    }

    public void Exit()
    {
        Battle.Instance.Timer.Resume(); // ゲーム再生再開
        PlayBackgroundTween(false);

        // .. exit last page
        var top = pageStask.Pop();
        // Clearing the stack and hiding the controller wait for the close tween, so the page
        // finishes its animation before this object goes inactive.
        top.Deactivate(page => {
            pageStask.Clear();
            gameObject.SetActive(false);
        });
    }

    public void ExitImmediate()
    {
        Battle.Instance.Timer.Resume();
        while (pageStask.Count > 0) {
            var page = pageStask.Pop();
            page.DeactivateImmediate();
        }
        pageStask.Clear();

        gameObject.SetActive(false);
    }

    void PlayBackgroundTween(bool isForward)
    {
        var tween = backgroundObject.GetComponent<UIPlayTween>();
        if (tween != null) {
            tween.Play(isForward);
        }
    }
}
