using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// 戦闘のカメラ(画面全体とユニット用)と寄り・引きの演出.
/// </summary>
public class BattleCameraManager : MonoBehaviour
{
	[SerializeField]
	Camera sourceCamera;

	[SerializeField]
	public Camera unitCamera;

	Vector3 defaultPosition;
	float defaultSize;
	bool isDefaultSaved;

	public Camera SourceCamera
	{
		get { return sourceCamera; }
	}

	void SaveDefault()
	{
		if (isDefaultSaved || sourceCamera == null) {
			return;
		}
		defaultPosition = sourceCamera.transform.position;
		defaultSize = sourceCamera.orthographicSize;
		isDefaultSaved = true;
	}

	/// <summary>
	/// position を中心に scale 倍へ寄る.
	/// </summary>
	public IObservable<UniRx.Unit> ZoomTo(Vector3 position, float scale, float duration)
	{
		SaveDefault();
		if (sourceCamera == null) {
			return Observable.Return(UniRx.Unit.Default);
		}
		var to = new Vector3(position.x, position.y, defaultPosition.z);
		return Observable.FromCoroutine(() => MoveCoroutine(to, defaultSize * scale, duration));
	}

	public IObservable<UniRx.Unit> ZoomToDefault(float duration)
	{
		if (sourceCamera == null || !isDefaultSaved) {
			return Observable.Return(UniRx.Unit.Default);
		}
		return Observable.FromCoroutine(() => MoveCoroutine(defaultPosition, defaultSize, duration));
	}

	IEnumerator MoveCoroutine(Vector3 toPosition, float toSize, float duration)
	{
		var cameraTransform = sourceCamera.transform;
		var fromPosition = cameraTransform.position;
		var fromSize = sourceCamera.orthographicSize;
		float elapsed = 0f;
		while (elapsed < duration) {
			elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(elapsed / duration);
			cameraTransform.position = Vector3.Lerp(fromPosition, toPosition, t);
			sourceCamera.orthographicSize = Mathf.Lerp(fromSize, toSize, t);
			yield return null;
		}
		cameraTransform.position = toPosition;
		sourceCamera.orthographicSize = toSize;
	}
}
