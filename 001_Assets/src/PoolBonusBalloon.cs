/*
 * Toggles a balloon that shows the player's pool bonus level, progress toward the next level and
 * level-based motion effects. The public Prepare loads the motion animation asset when none is
 * loaded, then caches the tween and status transforms and flips the balloon open or closed. Open
 * fills the status from UserService before playing the tween forward, and Close plays it in
 * reverse. Teardown closes the balloon and removes the animation, so the next Prepare fetches it
 * again.
 */
using System;
using UniRx;
using UnityEngine;

public class PoolBonusBalloon : MonoBehaviour 
{
	private Transform poolBonusTransform;
	private UIPlayTween uiPlayTween;

	private Transform statusTransform;
	private Transform motionTransform;

	private bool isOpened;

	public void Prepare(Transform poolBonusTransform)
	{
		this.poolBonusTransform = poolBonusTransform;

        // Fetches only when no motion is loaded and the balloon is closed; otherwise the toggle
        // runs at once.
        if (motionTransform == null && !isOpened)
        {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("Mypage/PoolBonusBalloonAnimation");
            SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable()
                .Subscribe(_ =>
                {
                    var prefab = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>("Mypage/PoolBonusBalloonAnimation");
                    // If the asset does not load, motionTransform stays null and PrepareStatus
                    // skips the motion levels.
                    if (prefab != null)
                    {
                        var newPrefab = NGUITools.AddChild(transform.Find("Balloon/Animator").gameObject, prefab);
                        newPrefab.name = prefab.name;
                        newPrefab.transform.localPosition = prefab.transform.localPosition;
                        motionTransform = newPrefab.transform.Find("PoolBonusGet");
                    }

                    PrepareCache();
                    Prepare();
                });
        }
        else
        {
            PrepareCache();
            Prepare();
        }
    }

	private void Prepare()
	{
		if(isOpened)
		{
			Close();
		}
		else
		{
			Open();
		}
    }
    
	private void PrepareCache()
	{
		uiPlayTween = poolBonusTransform.GetComponent<UIPlayTween>();
		statusTransform = transform.Find("Balloon/Status");
	}

	private void PrepareStatus()
	{
		var poolBonus = SingletonMonoBehaviour<UserService>.Instance.PoolBonus;
        if (motionTransform != null)
        {
            // Activates children Lv2 up to MotionType: a MotionType of 3 turns on Lv2 and Lv3,
            // while 1 or less turns on none.
            for(int i = 2; i <= poolBonus.MotionType; i++)
            {
                var motiongi = motionTransform.Find(string.Format("Lv{0}", i));
                if(motiongi != null)
                {
                    motiongi.gameObject.SetActive(true);
                }
            }
        }
		statusTransform.Find("Lv").GetComponent<UILabel>().text = string.Format("おさんぽLv.{0}", poolBonus.Level);
		statusTransform.Find("Slider").GetComponent<UISlider>().value = poolBonus.CollectZeruRate;
		string text = string.Empty;
		if(poolBonus.IsMaxLevel)
		{
			text = "レベルMAXです";
		}
		else
		{
            text = string.Format("あと{0}ゼル拾うとLvUP", StringExtensions.NumberWithDelimiter(poolBonus.ReminingZeruTillNextLevel));
		}
		statusTransform.Find("Next").GetComponent<UILabel>().text = text;
	}

	private void Open()
	{
		PrepareStatus();
		uiPlayTween.Play(true);
		isOpened = true;
	}

    public void Teardown()
    {
        Close();
		motionTransform = null;
		NGUITools.DestroyChildren(transform.Find("Balloon/Animator"));
    }

	private void Close()
	{
		// Prevents the reverse tween from playing when the balloon is already closed, as when
		// Teardown runs on a closed balloon.
		if(!isOpened)
		{
			return;
		}
		uiPlayTween.Play(false);
		isOpened = false;
	}
}
