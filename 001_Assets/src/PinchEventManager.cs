/*
 * Tracks touches reported by a TouchEventManager on the same object and turns exactly two fingers
 * into pinch events. Start subscribes to began, moved and ended/canceled touches, which share
 * touchMap and pinchObject. Status is Will with fewer than two fingers, Progress with exactly two
 * and Fail with more. Each move while in Progress emits a Pinch through the subject that
 * PinchAsObservable creates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// 2本指を他のオブジェクトが期待していないかもしれないので、
/// このコンポーネントがアタッチされたオブジェクトでのみピンチインのイベント処理を行う
/// </summary>
[DisallowMultipleComponent]
public class PinchEventManager : MonoBehaviour 
{
    public enum State
    {
        /// <summary>
        /// ピンチイン/ピンチアウト入力待ち
        /// </summary>
        Will,

        /// <summary>
        /// ピンチイン/ピンチアウト入力中
        /// </summary>
        Progress,

        /// <summary>
        /// 入力失敗
        /// </summary>
        Fail,
    }

	public struct Pinch
	{
		public Vector2 center;
		/// <summary>
		/// This is the ratio of the current finger distance to the distance before this move, not
		/// to the distance at pinch start. For example, 100 to 110 gives 1.1. It is set to 1 when a
		/// pinch begins.
		/// </summary>
		public float scale;
		public TouchEventManager.Touch first;
		public TouchEventManager.Touch second;
	}

	public State Status { get; private set; }

	Subject<Pinch> pinch;

    public void Start () 
	{
        // Adds the touch source to this object if it is not already present.
        var manager = gameObject.AddMissingComponent<TouchEventManager>();

        var pinchObject = new Pinch();

		var touchMap = new Dictionary<int, TouchEventManager.Touch>();

        // Recomputes Status from the finger count after a touch is added or removed.
        Action changeStatus = () =>
        {
            if (touchMap.Count < 2)
            {
                Status = State.Will;
				return;
            }
            if (touchMap.Count == 2)
            {
                // With exactly two touches, the pinch is seeded from the dictionary's enumeration
                // order.
                var values = touchMap.Values;
                pinchObject.first = values.ElementAt(0);
                pinchObject.second = values.ElementAt(1);
                pinchObject.scale = 1f;
                pinchObject.center = (pinchObject.first.position + pinchObject.second.position) / 2f;
                Status = State.Progress;
                return;
            }
            Status = State.Fail;
        };

        // タッチ開始しても2本未満の場合は無視（保存だけして有効にしない）
        manager.TouchBeganAsObservable().Subscribe(touch =>
        {
            touchMap[touch.fingerId] = touch;
            changeStatus();
        }).AddTo(this);

        // ピンチイン・ピンチアウト判定
		manager.TouchMovedAsObservable().Subscribe(touch =>
        {
            if (Status == State.Progress)
            {
                var oldDist = Vector2.Distance(pinchObject.first.position, pinchObject.second.position);
                // A moved finger that is not first is taken as second. This is only valid because
                // Progress means exactly two fingers are tracked.
                if (pinchObject.first.fingerId == touch.fingerId) pinchObject.first = touch;
                else pinchObject.second = touch;
                var dist = Vector2.Distance(pinchObject.first.position, pinchObject.second.position);

                pinchObject.scale = dist / oldDist;
                pinchObject.center = (pinchObject.first.position + pinchObject.second.position) / 2f;

				// Events are emitted only once someone has called PinchAsObservable. Earlier moves
				// are not buffered.
				if (pinch != null)
                {
                    pinch.OnNext(pinchObject);
                }
            }

            // The map is updated in every state, so a later reseed starts from current positions.
            touchMap[touch.fingerId] = touch;
        }).AddTo(this);

		// タッチ終了時は2本あったら終了。それ以外は単に削除するだけ
		manager.TouchEndedAsObservable().Merge(manager.TouchCanceledAsObservable()).Subscribe(touch =>
		{
            if (touchMap.ContainsKey(touch.fingerId))
            {
                touchMap.Remove(touch.fingerId);
            }
            // Dropping from three fingers to two returns to Progress with a freshly seeded pinch.
            changeStatus();
		}).AddTo(this);
    }

	public IObservable<Pinch> PinchAsObservable()
	{
		// Created lazily and shared by all subscribers.
		return pinch ?? (pinch = new Subject<Pinch>());
	}
}
