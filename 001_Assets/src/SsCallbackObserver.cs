using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// SpriteStudio のアニメーション再生中、指定フレームに達した SsCallback を呼ぶ.
/// フレームは Prepare からの経過時間(30fps)で数える.
/// </summary>
public class SsCallbackObserver
{
	public static readonly int FRAME_RATE = 30;

	readonly List<SsCallback> callbackList = new List<SsCallback>();
	System.IDisposable updateDisposable;
	float startTime;

	public void Add(SsCallback callback)
	{
		callbackList.Add(callback);
	}

	public void Prepare(Script_SpriteStudio_Root root)
	{
		Teardown(false);
		startTime = Time.time;
		foreach (var callback in callbackList) {
			callback.executed = false;
		}
		updateDisposable = Observable.EveryUpdate().Subscribe(_ => Check());
	}

	void Check()
	{
		int frame = Mathf.FloorToInt((Time.time - startTime) * FRAME_RATE);
		bool isAllExecuted = true;
		foreach (var callback in callbackList.ToArray()) {
			if (callback.executed) {
				continue;
			}
			if (frame >= callback.frame) {
				callback.Execute();
			} else {
				isAllExecuted = false;
			}
		}
		if (isAllExecuted) {
			Teardown(false);
		}
	}

	public void Teardown()
	{
		Teardown(true);
	}

	void Teardown(bool isClear)
	{
		if (updateDisposable != null) {
			updateDisposable.Dispose();
			updateDisposable = null;
		}
		if (isClear) {
			callbackList.Clear();
		}
	}
}
