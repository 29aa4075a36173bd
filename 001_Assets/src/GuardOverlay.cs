/*
 * Keeps one tap record per incoming damage frame, shows a tap target while any frame can still be
 * guarded, and grades each tap by how long before the check it happened. PrepareGuard adds records
 * and returns an observable of the last added record, which emits once ReceiveGuardDamageResult
 * finishes that frame. OnPress and CheckGuardResult both end by re-showing or deactivating the
 * overlay, depending on whether guardable records remain. TeardownGuard removes one source's
 * records and then empties the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// ガード受付オーバーレイクラス
/// </summary>
public class GuardOverlay : BattleMonoBehaviour
{
	[SerializeField]
	private UISprite guardCountSprite;

	[SerializeField]
	private UITweener[] tapTweens;

	private Collider tapCollider;

	private readonly List<GuardTap> guardTapList = new List<GuardTap>();

	/// <summary>
	/// True when no records exist, so OnPress ignores every press.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			return this.guardTapList.Count <= 0;
		}
	}


	private void Awake()
	{
		this.tapCollider = this.GetComponent<Collider>();
		this.Hide();
	}

	public void Activate()
	{
		this.gameObject.SetActive(true);
		this.tapCollider.enabled = true;

		// Only Ready, guardable records count: with three, the sprite becomes "Guard3", while one
		// or zero hides the counter.
		var count = this.guardTapList.Count(tap => tap.CanGuard);
		if (count > 1)
		{
			guardCountSprite.gameObject.SetActive(true);
			this.guardCountSprite.spriteName = string.Format("Guard{0}", count);
		}
		else
		{
			guardCountSprite.gameObject.SetActive(false);
		}

		foreach (var tapTween in this.tapTweens)
		{
			tapTween.ResetToBeginning();
			tapTween.enabled = false;
		}
	}

	public void Deactivate()
	{
		// The early return lets Hide and Clear call this repeatedly while the tweens play only
		// once per activation.
		if (this.tapCollider.enabled == false)
		{
			return;
		}
		this.tapCollider.enabled = false;

		foreach (var tapTween in this.tapTweens)
		{
			tapTween.enabled = false;
			tapTween.Play();
			tapTween.ResetToBeginning();
		}
	}

	public void Hide()
	{
		this.Deactivate();
		this.gameObject.SetActive(false);
	}

	public void Clear()
	{
		this.Deactivate();
		// Unlike Hide, this empties the list, so IsLocked becomes true.
		this.guardTapList.Clear();
		this.gameObject.SetActive(false);
	}

	public void OnPress(bool isDown)
	{
		if (isDown == false)
		{
			return;
		}

		if (this.IsLocked)
		{
			return;
		}

		// ここで確定ではなく、タップの受付を行う

		var guardTap = this.guardTapList.FirstOrDefault(x => x.CanGuard);
		if (guardTap != null)
		{
			guardTap.OnTap();
		}

		// Refreshes the counter: tapping one of three guardable frames shows "Guard2", and tapping
		// the last deactivates the overlay.
		this.OnDeactivateFinished();
	}

	void OnDeactivateFinished()
	{
		var hasAnyGuardTap = this.guardTapList.Any(x => x.CanGuard);
		if (hasAnyGuardTap)
		{
			this.Activate();
		}
		else
		{
			this.Deactivate();
		}
	}

	public IObservable<DamageFrame> PrepareGuard(UnitActor sourceUnit, ICollection<DamageFrame> damageFrames)
	{
		var guardableFrameCount = 0;
		foreach (var damageFrame in damageFrames)
		{
			if (damageFrame.CanGuard)
			{
				guardableFrameCount++;
			}

			// Every frame gets a record, guardable or not, so CheckGuardResult can find it, though
			// non-guardable records never satisfy CanGuard.
			this.guardTapList.Add(new GuardTap(sourceUnit, damageFrame));
		}

		// ガードコマンドが一つ以上存在するならUIを有効化
		if (guardableFrameCount > 0)
		{
			this.Activate();
		}

		// Last() throws when the list is empty, so at least one record must exist here.
		var last = this.guardTapList.Last();
		return last.ObserveDamageResult();
	}

	public void TeardownGuard(UnitActor sourceUnit)
	{
		this.guardTapList.RemoveAll(x => x.sourceUnit == sourceUnit);
		this.Clear();
	}

	public void ReceiveGuardDamageResult(GuardDamageCommand guardDamage)
	{
		// Frames with unknown ids are ignored.
		var guardTap = this.guardTapList.Find(x => x.FrameId == guardDamage.DamageFrame.Id);
		if (guardTap != null)
		{
			guardTap.SetFinish();
		}
	}

	public GuardResultInfo CheckGuardResult(DamageFrame damageFrame)
	{
		var myPlayerIndex = Battle.Instance.LocalPlayer.playerIndex;

		// デフォルトではUntouchedを返す
		var result = new GuardResultInfo(myPlayerIndex, GuardResult.Untouched, damageFrame);

		var guardTap = this.guardTapList.Find(x => x.damageFrame.Id == damageFrame.Id);
		if (guardTap == null)
		{
			return result;
		}

		// Grading moves the record out of Ready, so it stops counting in OnDeactivateFinished.
		result.Result = guardTap.CheckResult();
		this.OnDeactivateFinished();
		return result;
	}

	/// <summary>
	/// A record moves from Ready to Tapped on a press, to WaitResult when graded (directly from
	/// Ready if never tapped), and to Finished when the result arrives.
	/// </summary>
	protected class GuardTap
	{
		public enum State
		{
			Ready,
			Tapped,
			WaitResult,
			Finished
		}

		public UnitActor sourceUnit;
		public DamageFrame damageFrame;
		public State state;
		/// <summary>
		/// An AsyncSubject emits its value only on completion and replays it to later subscribers.
		/// </summary>
		private AsyncSubject<DamageFrame> damageReceiver;

		public float tapTime;


		public GuardTap(UnitActor sourceUnit, DamageFrame damageFrame)
		{
			this.sourceUnit = sourceUnit;
			this.damageFrame = damageFrame;
			tapTime = 0;
			this.state = State.Ready;
		}

		public GuardResult Result { get; private set; }

		public int FrameId { get { return damageFrame.Id; } }

		public bool CanGuard
		{
			get
			{
				return this.damageFrame.CanGuard && this.state == State.Ready;
			}
		}

		public bool IsReady
		{
			get
			{
				return this.state == State.Ready;
			}
		}

		public bool IsFinished
		{
			get
			{
				return state == State.Finished;
			}
		}

		public void OnTap()
		{
			if (!CanGuard)
			{
				return;
			}

			state = State.Tapped;
			// Subtracts the input delta reported for the current touch from the battle clock.
			tapTime = BattleTime.time - MobileInput.GetTapDeltaTime(UICamera.currentTouchID);
		}

		public GuardResult CheckResult()
		{
			if (IsReady)
			{
				// 一切のタップをしていない時
				return SetResult(GuardResult.Untouched);
			}

			var regulation = Battle.Instance.Regulation;
			// マイナスの値にならないように、最大value 0
			var touchDelta = Mathf.Max(BattleTime.time - tapTime, 0);
			if (touchDelta <= regulation.GetGuardThreshold(GuardResult.Perfect))
			{
				return SetResult(GuardResult.Perfect);
			}

			if (touchDelta < regulation.GetGuardThreshold(GuardResult.Good))
			{
				return SetResult(GuardResult.Good);
			}

			return SetResult(GuardResult.Miss);
		}
		
		private GuardResult SetResult(GuardResult result)
		{
			this.Result = result;

			this.state = State.WaitResult;
			return result;
		}


		public void SetFinish()
		{
			this.state = State.Finished;

			// ここでデータが流れていく
			if (damageReceiver != null)
			{
				this.damageReceiver.OnNext(damageFrame);
				this.damageReceiver.OnCompleted();
			}
		}

		public IObservable<DamageFrame> ObserveDamageResult()
		{
			if (damageReceiver == null)
			{
				this.damageReceiver = new AsyncSubject<DamageFrame>();
			}
			return this.damageReceiver.AsObservable();
		}
	}
}
