/*
 * Spawns a pooled effect under the effect camera wherever the UI camera reports a press or drag,
 * unless energy saving is on. Awake makes this object NGUI's generic and fall-through handler.
 * OnPress and OnDrag both go through TapEvent, and TapEffect gives each effect a TimerComponent
 * that returns it to the pool.
 */
using UnityEngine;

public class TapEffectManager : SingletonMonoBehaviour<TapEffectManager> {
	private const float INSIDE_SCREEN_OFFSET = 0.5f;
	private const float TOUCH_EVENT_INTERVAL = 0.01f;
	private float lastTouched = 0;
	private GameObject _effectCameraObject = null;
	private GameObject EffectCameraObject {
		get {
			if (_effectCameraObject == null) {
				_effectCameraObject = GameObject.Find("EffectCamera");	
			}
			return _effectCameraObject;
		}
	}

	/// <summary>
	/// While the configuration page is open, its energy-saving switch is read instead of the saved
	/// setting, so toggling it previews the change at once.
	/// </summary>
	private bool IsEnable {
		get {
			if (Page.current != null && Page.current is ConfigurationPage) {
				var configPage = (ConfigurationPage)Page.current;
				return !configPage.energySavingSwitchButton.Value; // 설정창에 미리보기 함수
			}
			return !SingletonMonoBehaviour<UserService>.Instance.Player.Configuration.EnergySaving;
		}
	}

	GameObject tapEffectPrefab;
	GameObject dragEffectPrefab;
	
	public void Awake() {
		UICamera.genericEventHandler = gameObject;
		UICamera.fallThrough = gameObject;

		tapEffectPrefab = Resources.Load<GameObject>("Common/Prefabs/Effect/TapEffect");
		dragEffectPrefab = Resources.Load<GameObject>("Common/Prefabs/Effect/TapParticle");
	}

	void TapEvent(bool isDragged) {
		if (!IsEnable) {
			return;
		}
		TapEffect(EffectCameraObject.GetComponent<Camera>().ScreenToWorldPoint(UICamera.currentTouch.pos), isDragged);
		lastTouched = Time.realtimeSinceStartup; // !!!!!!!!!!! timeScale 의 영향을 받지 않음.
	}

	void TapEffect(Vector3 position, bool isDragged) {
		var targetPrefab = isDragged ? dragEffectPrefab : tapEffectPrefab;
		var effectObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(targetPrefab, EffectCameraObject.transform, position);
		if (effectObject == null) {
			return;
		}
		// Drag particles are played and released after 2 s, tap effects after 0.5 s;
		// AddMissingComponent reuses a pooled object's timer, which Prepare resets.
		if (isDragged) {
			var timer = NGUITools.AddMissingComponent<TimerComponent>(effectObject);
			timer.Prepare(2f, () => {
				SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(effectObject);
			});
			var ps = effectObject.GetComponent<ParticleSystem>();
			ps.Play();
		}
		else {
			var timer = NGUITools.AddMissingComponent<TimerComponent>(effectObject);
			timer.Prepare(0.5f, () => {
				SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(effectObject);
			});
		}

	}

	void OnPress(bool isPressed) {
		if (isPressed) {
			TapEvent(false);
		}
	}

	void OnDrag() {
		// A drag spawns an effect only if more than 0.01 s of real time has passed since the last
		// effect; drag events inside that window are dropped.
		if (Time.realtimeSinceStartup - lastTouched > TOUCH_EVENT_INTERVAL) {
			TapEvent(true);
		}
	}
}
