/*
 * Shows a full-screen background sprite with an opaque or transparent material, an optional zoom
 * blur and a uniform scale. `Show` first tries to load the sprite through `ResourceService`. If
 * that returns nothing, it asks the service to fetch the asset and runs the same load again when
 * the fetch emits. `Hide` and `Show` share `SetActive`, which can also move the "MainCamera" tag
 * onto this manager's camera.
 */
using UnityEngine;
using UniRx;

public class BackgroundManager : SingletonMonoBehaviour<BackgroundManager> {
	[SerializeField]
	private Camera camera;
	private Camera Camera {
		get {
			return camera;
		}
	}

	[SerializeField]
	private ZoomBlur blur;
	private ZoomBlur Blur {
		get {
			return blur;
		}
	}

	private Material opaqueMaterial;
	private Material transparentMaterial;

	#region define
	[SerializeField]
	private SpriteRenderer spriteRenderer;
	#endregion

	private void Awake() {
		// The opaque material is the renderer's own startup material, so opaque backgrounds go
		// back to it after a transparent one has been shown.
		opaqueMaterial = spriteRenderer.material;
		transparentMaterial = new Material(Shader.Find("Custom/ChromaPack/ChromaPack-SpriteTransparent"));
	}

	public void ShowTitleBG() {
		SetActive(true);
		spriteRenderer.sprite = Resources.Load<Sprite>("Sprites/Title/TitleBG");
	}

	public void Show(string backgroundName = null, bool willBlur = false, bool opaque = true, bool isInterlockedCamera = false,
		float scale = 98f) {

		SetActive(true, isInterlockedCamera);
		if (string.IsNullOrEmpty(backgroundName)) {
			return;
		}
		// The second '/'-separated segment is used as the sprite name, so "Field/Forest" is
		// compared as "Forest".
		var spriteName = backgroundName.Split('/')[1];
		// If the same sprite is already showing, only the blur is updated, and the load, material
		// and scale steps are skipped.
		if (spriteRenderer.sprite != null && spriteRenderer.sprite.name.Equals(spriteName)) {
			SetBlur(willBlur);
			return;
		}

		var sprite = LoadBackgroundSprite(backgroundName, willBlur, opaque, scale);
		// リソースが存在していたら早期リターン
		if (sprite != null) {
			return;
		}

		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetBackground (backgroundName), 0, false).Subscribe (_ => {
			LoadBackgroundSprite(backgroundName, willBlur, opaque, scale);
		});		
	}

	private Sprite LoadBackgroundSprite(string backgroundName, bool willBlur, bool opaque, float scale) {
		var sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite (AssetPath.GetBackground (backgroundName));
		if (sprite != null) {
			spriteRenderer.material = opaque ? opaqueMaterial : transparentMaterial;
			spriteRenderer.sprite = sprite;
			spriteRenderer.transform.localScale = new Vector3 (scale, scale, scale);
			SetBlur(willBlur);
			return sprite;
		}
		return null;
	}

	private void SetBlur(bool willBlur) {
		// Energy-saving mode forces the blur off whatever the caller asked for.
		if (!SingletonMonoBehaviour<UserService>.Instance.Player.Configuration.EnergySaving) {
			Blur.enabled = willBlur;
		} else {
			Blur.enabled = false;
		}
	}

	public void Hide(bool isInterlockedCamera = false) {
		SetActive(false, isInterlockedCamera);
	}

	private void SetActive(bool isActive, bool isInterlockedCamera = false) {
		if (isInterlockedCamera) {
			Camera.tag = isActive ? "MainCamera" : "Untagged";
		}
		spriteRenderer.gameObject.SetActive(isActive);
		if (!isActive) {
			// Clearing the sprite on hide makes the next `Show` reload even the same background,
			// rather than taking the name-match shortcut.
			spriteRenderer.sprite = null;
		}
	}
}
