/*
 * Runs scripted motions for a story character. PlayMotion matches a motion name to one of two
 * kinds of motion: an Animator clip that plays for a fixed time, or an iTween move in local space.
 * Before starting a clip it stops any tween. Before starting a move it removes the old iTween
 * component so the two moves do not compete. Any name it does not recognise just stops the
 * object's tweens.
 */
using UnityEngine;

namespace Story
{
// キャラクター固有のモーション
public class CharacterMotion : MonoBehaviour
{
	private Animator animator;
	
	public Vector3 goalPosition = Vector3.zero;

	/// <summary>
	/// Fetches the Animator again on every call so the private overload always has one. The name
	/// match is exact and case-sensitive, and an unknown name goes to the default branch.
	/// </summary>
	public void PlayMotion(string motion)
	{
		animator = GetComponent<Animator>();
		switch(motion) {
		case "Leap":  				PlayLeap();				break; 
		case "Happy":           	PlayHappy();            break; 
		case "Agitation":           PlayAgitation();           break; 
		case "LeftSlideIn":			LeftSlideIn();			break;
		case "RightSlideIn":		RightSlideIn();			break;
		case "LeftSlideOut":		LeftSlideOut();			break;
		case "RightSlideOut":		RightSlideOut();		break;
		case "RunAwayFromLeft":		RunAwayFromLeft();		break;
		case "RunAwayFromRight":	RunAwayFromRight();		break;
		case "HangAround":			HangAround();			break;
		case "Fall":				Fall();					break;
		case "StandUp":				StandUp();				break;
		default :	StopTween();		break;
		}
	}

	void PlayLeap()
	{
		PlayMotion("StoryCharacterAnimation", 0.3f);
	}

	void PlayHappy()
	{
		PlayMotion("StoryCharacterHappy", 0.6f);
	}

	void PlayAgitation()
	{
		PlayMotion("StoryCharacterAgitation", 0.6f);
	}

	/// <summary>
	/// The Animator stays enabled only for waitTime seconds, then EndPlayMotion disables it, so a
	/// longer clip is cut off where it stands. Rebind runs first so the clip starts from a reset
	/// Animator.
	/// </summary>
	void PlayMotion(string animation, float waitTime)
	{
		StopTween();
		animator.enabled = true;
		animator.Rebind();
		animator.Play(animation);
		Invoke("EndPlayMotion", waitTime);
	}

	void EndPlayMotion()
	{
		animator.enabled = false;
	}

	/// <summary>
	/// The current local position is the destination, so the character must already sit where it
	/// should end. It jumps to x = -700 and slides back over 0.4 s; for example, at x = 200 it
	/// travels from -700 to 200. RightSlideIn mirrors this from x = 700.
	/// </summary>
	void LeftSlideIn()
	{
		PrepareTween();
		var goal = this.transform.localPosition;
		transform.localPosition = new Vector3(-700, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.4f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	void RightSlideIn()
	{
		PrepareTween();
		var goal = this.transform.localPosition;
		transform.localPosition = new Vector3(700, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.4f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	/// <summary>
	/// Exits to x = -875, further out than the -700 that the slide-in starts from.
	/// </summary>
	void LeftSlideOut()
	{
		PrepareTween();
		var goal = new Vector3(-875, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.5f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	void RightSlideOut()
	{
		PrepareTween();
		var goal = new Vector3(875, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.5f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	void RunAwayFromLeft()
	{
		PrepareTween();
		var goal = new Vector3(700, this.transform.localPosition.y, this.transform.localPosition.z);
		transform.localPosition = new Vector3(-700, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.8f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	void RunAwayFromRight()
	{
		PrepareTween();
		var goal = new Vector3(-700, this.transform.localPosition.y, this.transform.localPosition.z);
		transform.localPosition = new Vector3(700, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 0.8f,
				"easetype", "easeInSine",
				"islocal", true
				));
	}

	/// <summary>
	/// Mirrors x around zero and ping-pongs without end. At x = 150 the character swings between
	/// 150 and -150, taking 1.2 s each way, until another motion removes or stops the tween.
	/// </summary>
	void HangAround()
	{
		PrepareTween();
		var goalX = -this.transform.localPosition.x;
		var goal = new Vector3(goalX, this.transform.localPosition.y, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 1.2f,
				"easetype", "easeInOutSine",
				"islocal", true,
				"looptype", iTween.LoopType.pingPong
				));
	}

	void Fall()
	{
		PrepareTween();
		var goal = new Vector3(this.transform.localPosition.x, -1500, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 1.5f,
				"easetype", "easeInQuart",
				"islocal", true
				));
	}

	/// <summary>
	/// As in the slide-ins, the current position is the goal, so the character rises from y = -900
	/// back into place over 1.5 s.
	/// </summary>
	void StandUp()
	{
		PrepareTween();
		var goal = this.transform.localPosition;
		transform.localPosition = new Vector3(this.transform.localPosition.x, -900, this.transform.localPosition.z);
		iTween.MoveTo(this.gameObject,
			iTween.Hash(
				"position", goal,
				"time", 1.5f,
				"easetype", "easeInQuart",
				"islocal", true
				));
	}

	/// <summary>
	/// GetComponent returns one iTween component, and only that one is destroyed before the next
	/// MoveTo adds its own.
	/// </summary>
	void PrepareTween()
	{
		var tween = GetComponent<iTween>();
		if(tween != null)
		{
			Destroy(tween);
		}
	}

	void StopTween()
	{
		iTween.Stop(this.gameObject);
	}
}

}
