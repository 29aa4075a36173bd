/*
 * Shows the target regalia's icon, title, level and exp bar on the composite screen, reading
 * everything from the RegaliaCompositeInfo given to Prepare. Refresh draws the fixed parts from
 * BaseRegalia. UpdateStatus draws the exp slider and next-level marker from the info's preview
 * values. During the composite animation the part hides the exp label, shows an overlay and drives
 * a CompositeSliderAnimation from the base level and exp to the new ones, reporting each level-up
 * to the caller.
 */
using System;
using UnityEngine;
using UniRx;

public class RegaliaCompositeStatusPart : MonoBehaviour
{
	[SerializeField] RegaliaIconPart iconPart;
	[SerializeField] UILabel titleLabel;
	[SerializeField] RegaliaMainEffectPart mainEffectPart;

	[SerializeField] UILabel levelLabel;
	[SerializeField] UILabel nextLevelLabel;
	[SerializeField] GameObject nextLevelObject;
	[SerializeField] UILabel expLabel;
	[SerializeField] GameObject expLabelObject;

	[SerializeField] UISlider expSlider;

	[SerializeField] public GameObject overlayObject;

	private RegaliaCompositeInfo info;

	/// <summary>
	/// Slider fill colors: the normal one, and the one used while the pending exp would cause a
	/// level-up.
	/// </summary>
	[SerializeField] private Color normalExpColor  = new Color32(64, 244, 255, 255);
	[SerializeField] private Color levelUpExpColor = new Color32(255, 153, 0, 255);

	private Regalia Regalia {
		get {
			return info.Regalia;
		}
	}

	private Regalia BaseRegalia {
		get {
			return info.BaseRegalia;
		}
	}

	private void Reset()
	{
		var root = base.transform;
	}

	public void Prepare(RegaliaCompositeInfo compositeInfo)
	{
		info = compositeInfo;
		Refresh();
	}

	public void UpdateStatus()
	{
		UpdateStatus(info.Regalia);
	}

	public void UpdateStatus(Regalia regalia)
	{
		UpdateExpSlider(regalia);
		UpdateLevelUp(regalia);
	}

	/// <summary>
	/// At max level the bar is full and the remaining exp shows 0; otherwise it shows info.RestExp
	/// and info.ExpRatio.
	/// </summary>
	public void UpdateExpSlider(Regalia regalia)
	{
		float value = 0;

		int restExp = 0;
		if(info.IsMaxLevel) {
			restExp = 0;
			value = 1;
		} else {
			restExp = info.RestExp;
			value   = info.ExpRatio;
		}
		expLabel.text = restExp.ToString();
		expSlider.value = value;
		if(info.IsLevelUp) {
			expSlider.foregroundWidget.color = levelUpExpColor;
		} else {
			expSlider.foregroundWidget.color = normalExpColor;
		}

	}

	/// <summary>
	/// The next-level marker appears only when the selection would raise the level, showing the
	/// preview level in either the max-level color or the next-level color.
	/// </summary>
	public void UpdateLevelUp(Regalia regalia)
	{
		if(info.IsLevelUp) {
			nextLevelObject.SetActive(true);

			nextLevelLabel.text = info.Level.ToString();

			if(info.IsMaxLevel) {
				nextLevelLabel.color = RegaliaUtil.LabelColor.MaxLevel;
			} else {
				nextLevelLabel.color = RegaliaUtil.LabelColor.NextLevel;
			}
		} else {
			nextLevelObject.SetActive(false);
		}
	}

	public void Refresh()
	{
		var baseRegalia = info.BaseRegalia;

		iconPart.Prepare(baseRegalia);
		mainEffectPart.Prepare(baseRegalia);

		titleLabel.text = baseRegalia.TitleLabel();

		RegaliaUtil.SetRegaliaLevel(levelLabel, baseRegalia);

		UpdateStatus();
	}

	public void BeginCompositeAnimation()
	{
		UpdateStatus(info.BaseRegalia);

		expLabelObject.gameObject.SetActive(false);
		overlayObject.SetActive(true);
	}

	public void EndCompositeAnimation()
	{
		expLabelObject.gameObject.SetActive(true);
		overlayObject.SetActive(false);
		Refresh();
	}

	/// <summary>
	/// At each level-up the slider reaches, the reached level is shown and the deferred is handed
	/// to onNext. The level label updates and the marker hides once that deferred settles. When the
	/// slider finishes, the part re-prepares from info and then calls onCompleted.
	/// </summary>
	public void PlayCompositeSliderAnimaiton(Action<Promises.Deferred> onNext, Action onCompleted)
	{
		var sliderAnimation = expSlider.GetComponent<CompositeSliderAnimation>();
		sliderAnimation.onLevelUp = deferred => {
			nextLevelLabel.text = sliderAnimation.CurrentLevel.ToString();
			nextLevelObject.SetActive(true);
			deferred.Always(() => {
				nextLevelObject.SetActive(false);
				levelLabel.text = sliderAnimation.CurrentLevel.ToString();
			});
			onNext(deferred);
		};

		var baseRegalia = info.BaseRegalia;
		var baseLevel   = baseRegalia.Level;
		// Exp is shown as a fraction of NextExp clamped to 0..1; for example, 150 of 200 gives
		// 0.75.
		var baseExp     = Mathf.Clamp01((float)baseRegalia.Exp / (float)baseRegalia.NextExp);

		var regalia = info.Regalia;
		var level   = regalia.Level;
		var exp     = Mathf.Clamp01((float)regalia.Exp / (float)regalia.NextExp);

		sliderAnimation.Execute(baseLevel, level, baseExp, exp)
			.Done(() => {
				nextLevelObject.SetActive(false);

				Prepare(info);

				onCompleted();
			});
	}
}
