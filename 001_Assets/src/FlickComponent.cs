using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 対象オブジェクト上のフリック(左右)を調べる
/// 押している間は毎フレームonUpdate、離した時にonRelease(フリックしたか)、フリックならonFlick
/// </summary>
public class FlickComponent : MonoBehaviour {
	public enum Direction {
		Left,
		Right,
	}

	/// <summary>
	/// フリックとみなす移動量(ワールド座標)
	/// </summary>
	public float threshold = 0.1f;

	public Action<Direction> onFlick;
	public Action<bool> onRelease;
	public Action onUpdate;

	private List<GameObject> targets = new List<GameObject>();
	private Camera targetCamera;
	private Vector3 pressPoint;

	public bool IsPressed { get; private set; }

	/// <summary>
	/// 押し始めたフレームか
	/// </summary>
	public bool IsTouchChanged { get; private set; }

	/// <summary>
	/// cameraを省くとメインカメラを使う
	/// </summary>
	public void Prepare(List<GameObject> targets, Camera camera = null) {
		this.targets = targets;
		targetCamera = camera != null ? camera : Camera.main;
	}

	public Vector3 GetTouchPoint() {
		var point = targetCamera.ScreenToWorldPoint(Input.mousePosition);
		point.z = 0f;
		return point;
	}

	private void Update() {
		IsTouchChanged = false;

		if (!IsPressed) {
			if (targetCamera != null && Input.GetMouseButtonDown(0) && IsOnTarget()) {
				IsPressed = true;
				IsTouchChanged = true;
				pressPoint = GetTouchPoint();
			}
		} else if (!Input.GetMouseButton(0)) {
			IsPressed = false;
			Release();
		}

		if (onUpdate != null) {
			onUpdate();
		}
	}

	private void Release() {
		float dx = GetTouchPoint().x - pressPoint.x;
		bool flicked = Mathf.Abs(dx) >= threshold;
		if (onRelease != null) {
			onRelease(flicked);
		}
		if (flicked && onFlick != null) {
			onFlick(dx < 0f ? Direction.Left : Direction.Right);
		}
	}

	private bool IsOnTarget() {
		var ray = targetCamera.ScreenPointToRay(Input.mousePosition);
		foreach (var target in targets) {
			if (target == null || !target.activeInHierarchy) {
				continue;
			}
			var collider = target.GetComponent<Collider>();
			RaycastHit hit;
			if (collider != null && collider.Raycast(ray, out hit, float.MaxValue)) {
				return true;
			}
		}
		return false;
	}

	private void OnDisable() {
		IsPressed = false;
		IsTouchChanged = false;
	}
}
