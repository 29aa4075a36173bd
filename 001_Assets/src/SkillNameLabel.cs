/*
 * Shows a skill name with a show animation and counts outstanding Show calls, so the hide
 * animation starts only once every Show has been matched by a Hide. Leaving the animator, reported
 * through OnAnimatorExit, deactivates the object and resets the count.
 */
using UnityEngine;

public class SkillNameLabel : MonoBehaviour, IAnimatorExitHandler
{
    public static class Parameter
    {
        public static readonly int ShowTrigger = Animator.StringToHash("Show");
        public static readonly int HideTrigger = Animator.StringToHash("Hide");
    }

    public Animator animator;
    public UILabel nameLabel;

    private int showCount;

    public void Show(string text)
    {
        gameObject.SetActive(true);

        showCount++;
        nameLabel.text = text;
        animator.SetTrigger(Parameter.ShowTrigger);
    }

    public void Hide()
    {
        showCount--;

        // Two Shows then one Hide leave the count at 1, so the label stays visible.
        if (showCount > 0)
        {
            return;
        }

        if (animator.isActiveAndEnabled)
        {
            animator.SetTrigger(Parameter.HideTrigger);
        }
    }

    public void HideImmediate()
    {
        showCount = 0;
        gameObject.SetActive(false);
    }

    public void OnAnimatorExit(Animator animator)
    {
        HideImmediate();
    }
}
