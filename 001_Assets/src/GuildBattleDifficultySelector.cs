/*
 * Lets the player step through guild battle difficulties by flicking a panel or pressing the
 * arrows. Each step moves GuildBattle.CurrentDifficulty by one enum value, hides the arrow at
 * whichever end is reached and rotates a dial to match. Prepare must run first: it wires the flick
 * and arrow inputs, starts the arrow bobbing tweens and shows the stored difficulty.
 */
using System;
using UnityEngine;
using UniRx;

public class GuildBattleDifficultySelector : GuildBattleUIBase
{
	[SerializeField]
	private UIButton arrowRight;

	[SerializeField]
	private UIButton arrowLeft;

	[SerializeField]
	private UILabel bpLabel;

	[SerializeField]
	private Transform panelTransform;

	[SerializeField]
	private Transform turnTransform;

	#region Turn
	private readonly float TURN_ANGLE = 11f;
	private readonly float TURN_TIME = 0.5f;
	private readonly iTween.EaseType TURN_EASE_TYPE = iTween.EaseType.easeOutExpo;
	#endregion

	#region Public
	public void Prepare()
	{
		FlickComponent flickComponent = panelTransform.GetComponent<FlickComponent>();

		var objList = new System.Collections.Generic.List<GameObject>();
		objList.Add(panelTransform.gameObject);

		// The flick is detected on the panel object only, using the camera found at this UI path.
		flickComponent.Prepare(objList, GameObject.Find("UIRootMain/Panel/Camera").GetComponent<Camera>());

		flickComponent.threshold = 0.1f;
		flickComponent.onFlick = dir => OnFlick(dir); 

		// ThrottleFirst ignores further taps within 0.5 s, so two taps 0.2 s apart step only once.
		// The right arrow acts as a left flick, which raises the difficulty.
		arrowRight
			.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(0.5))
			.Subscribe(_ => OnFlick(FlickComponent.Direction.Left))
			.AddTo(this);

		arrowLeft
			.OnClickAsObservable()
			.ThrottleFirst(TimeSpan.FromSeconds(0.5))
			.Subscribe(_ => OnFlick(FlickComponent.Direction.Right))
			.AddTo(this);

		// Small opposite x swings make the two arrows bob toward and away from each other.
		iTween.MoveBy (
			arrowLeft.transform.parent.gameObject, iTween.Hash(
				"x", 0.01f,
				"time", 0.6f,
				"easeType", iTween.EaseType.easeInOutQuad,
				"loopType", iTween.LoopType.pingPong
			)
		);

		iTween.MoveBy (
			arrowRight.transform.parent.gameObject, iTween.Hash(
				"x", -0.01f,
				"time", 0.6f,
				"easeType", iTween.EaseType.easeInOutQuad,
				"loopType", iTween.LoopType.pingPong
			)
		);

		SetPreviousView();
	}

	private void SetPreviousView()
	{
		var difficulty = SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty;
		UpdateArrow(difficulty);
		RotateByDifficultyType(difficulty);
	}

	private void OnFlick(FlickComponent.Direction dir)
	{
		// Guards the ends before the value changes; SwitchCurrentDifficulty itself does not check
		// the range.
		if(!IsRotatePossible(dir)) return;

		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);

		var d = SwitchCurrentDifficulty(dir);
		UpdateArrow(d);
		RotateByDifficultyType(d);
	}

	private GuildBattle.DifficultyType SwitchCurrentDifficulty(FlickComponent.Direction dir)
	{
		// A right flick lowers the enum by one and a left flick raises it. For example, from
		// Standard a left flick stores Standard + 1, and a further right flick there is refused by
		// IsRotatePossible.
		var sign = dir == FlickComponent.Direction.Right ? -1 : 1;

		var d = (GuildBattle.DifficultyType) SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty + sign;

		SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty = d;
		return d;
	}

	private void UpdateArrow(GuildBattle.DifficultyType difficulty)
	{
		bool right = true;
		bool left = true;

		// Arrows are hidden at the ends: the right arrow at Ultimate and the left arrow at
		// Standard.
		if(difficulty == GuildBattle.DifficultyType.Ultimate) right = false;
		if(difficulty == GuildBattle.DifficultyType.Standard) left = false;

		SetActiveArrow(right, left);
	}

	private void SetActiveArrow(bool right, bool left)
	{
		arrowRight.gameObject.SetActive(right);
		arrowLeft.gameObject.SetActive(left);
	}

	private bool IsRotatePossible(FlickComponent.Direction dir)
	{
		if(dir == FlickComponent.Direction.Right && 
			SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty == GuildBattle.DifficultyType.Standard) 
			return false;

		if(dir == FlickComponent.Direction.Left && 
			SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty == GuildBattle.DifficultyType.Ultimate) 
			return false;

		return true;
	}

	private void RotateByDifficultyType(GuildBattle.DifficultyType difficulty)
	{
		// Standard turns the dial to -11 degrees, Ultimate to +11, and any other difficulty to 0.
		float rotationZ = 0;

		if(difficulty == GuildBattle.DifficultyType.Standard) rotationZ = -TURN_ANGLE;
		if(difficulty == GuildBattle.DifficultyType.Ultimate) rotationZ = TURN_ANGLE; 

		RotateTo(rotationZ);
	}

	private void RotateTo(float rotateZ)
	{
		// Stops the running tween so quick steps don't fight each other; the new rotation starts
		// from the current angle.
		iTween.Stop(turnTransform.gameObject);

		iTween.RotateTo(turnTransform.gameObject,
			iTween.Hash(
				"z", rotateZ,
				"easetype", TURN_EASE_TYPE,
				"time", TURN_TIME
			)
		);
	}

	public void SetBPLabel(int bp)
	{
		bpLabel.text = bp.ToString();
	}
	#endregion
}
