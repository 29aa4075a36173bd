/*
 * Drives the story speech-bubble window and the wipe transition under the "L4/Story" object. A
 * Window is handed a WindowModel, usually built from an API response by WindowModel.Create. It
 * hides both the wood and the black panels, then shows the one that matches the model's type. For
 * the typewriter type, it also attaches a fresh TypewriterEffect whose finish callback sets
 * IsTypeWriterFinished. Wipe slides its object across the screen with iTween, has the StoryManager
 * show the paragraph once the object passes the centre, and allows proceeding when the tween
 * completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

namespace Story {
	// 吹き出しの窓を制御する。アタッチしない。
	public class Window : MonoBehaviour {

		WindowModel window;
		TypewriterEffect currentTypeWriter;
		Transform woodWindowTransform;
		Transform blackWindowTransform;
		/// <summary>
		/// Starts true so that the first Prepare call does not try to finish a typewriter that does
		/// not exist.
		/// </summary>
		bool isTypewriterFinished = true;

		public bool IsTypeWriterFinished {
			get { return isTypewriterFinished; }
			private set { isTypewriterFinished = value; }
		}

		public TypewriterEffect CurrentTypeWriter {
			get { return currentTypeWriter; }
			private set { currentTypeWriter = value; }
		}

		/// <summary>
		/// The ?? caches each looked-up panel, so GameObject.Find runs only on first access.
		/// </summary>
		Transform WoodWindowTransform => woodWindowTransform ?? (woodWindowTransform = GameObject.Find("L4/Story").transform.Find("Window/Wood"));
		Transform BlackWindowTransform => blackWindowTransform ?? (blackWindowTransform = GameObject.Find("L4/Story").transform.Find("Window/Black"));

		bool UseTypeWriter => window.type == WindowModel.Type.BlackWithTypeWriter;

		/// <summary>
		/// Requires window to be set, which Prepare(WindowModel) does first. A type value that
		/// matches no case falls through and returns the Story root itself.
		/// </summary>
		public Transform WindowTransform {
			get {
				var transform = GameObject.Find("L4/Story").transform;
				switch (window.type) {
				case WindowModel.Type.Wood:
					transform = WoodWindowTransform;
					break;
				case WindowModel.Type.Black:
					transform = BlackWindowTransform;
					break;
				case WindowModel.Type.BlackWithTypeWriter:
					transform = BlackWindowTransform;
					break;
				}
				return transform;
			}
		}

		/// <summary>
		/// Finishes any running typewriter and hides both panels. A null model leaves both panels
		/// hidden and keeps the previous model, so this is also the way to close the window.
		/// </summary>
		public void Prepare(WindowModel window) {
			if (isTypewriterFinished == false) {
				this.currentTypeWriter.Finish();
			}
			WoodWindowTransform.gameObject.SetActive(false);
			BlackWindowTransform.gameObject.SetActive(false);
			if (window == null) {
				return;
			}
			this.window = window;
			Prepare();
		}

		/// <summary>
		/// Writes the text and size into the active panel's Label. Only the typewriter type touches
		/// the typewriter state, so the other types leave IsTypeWriterFinished as it was.
		/// </summary>
		void Prepare () {

			var labelTransform = WindowTransform.Find("Label");
			var label = labelTransform.GetComponent<UILabel>();
			var text = window.text;
			var textSize = window.textSize;

			WindowTransform.gameObject.SetActive(true);

			label.text = text;
			label.fontSize = textSize;
			if (this.UseTypeWriter) {
				var typeWriter = labelTransform.GetComponent<TypewriterEffect>();
				if (typeWriter != null) {
					// Clearing the old callbacks and destroying immediately, rather than at frame
					// end, ensures that the newly added effect is the only one on the label.
					typeWriter.onFinished.Clear();
					GameObject.DestroyImmediate(typeWriter);
				}
				typeWriter = labelTransform.gameObject.AddComponent<TypewriterEffect>();
				typeWriter.keepFullDimensions = true;
				// This callback is the only place that sets the flag back to true after typing
				// starts.
				var ed = new EventDelegate(() => {
					isTypewriterFinished = true;
				});
				typeWriter.onFinished.Add(ed);
				currentTypeWriter = typeWriter;
				isTypewriterFinished = false;
			}
		}
	}

	public class WindowModel {

		public enum Type { // この番号はデータベースで定義しているので、変更不可
			Wood = 1,
			Black = 2,
			BlackWithTypeWriter = 3,
		}

		public string text;
		public int textSize;
		public Type type;

		public WindowModel(string text, int textSize, Type type) {
			this.text = text;
			this.textSize = textSize;
			this.type = type;
		}

		/// <summary>
		/// Returns null for a missing response or empty text, which Window.Prepare treats as hiding
		/// the window. The type number is cast without checking, so values other than 1 to 3 reach
		/// WindowTransform unmatched.
		/// </summary>
		public static WindowModel Create(API.StoryWindowResponse response) {
			if (response == null) {
				return null;
			}
			var text = response.Text;
			if (String.IsNullOrEmpty(text)) {
				return null;
			}
			var textSize = response.TextSize;
			var type = (WindowModel.Type)response.Type;
			return new WindowModel(text, textSize, type);
		}
	}

	// ワイプを制御する。アタッチしない。
	public class Wipe : MonoBehaviour {

		StoryManager manager;

		public void Prepare(StoryManager manager) {
			this.manager = manager;
			Prepare();
		}

		/// <summary>
		/// The parameterless overload relies on manager already being set by Prepare(manager). It
		/// clears both manager flags, then tweens the local x position from -1000 to 1000 over 1.2
		/// seconds with easeInSine. OnUpdateWipe runs on each update and OnCompleteWipe runs at the
		/// end.
		/// </summary>
		public void Prepare() {

			manager.IsSceneChanged = false;
			manager.CanProceed = false;

			var from = new Vector3(-1000.0f, 0.0f, 0.0f);
			var to = new Vector3(1000.0f, 0.0f, 0.0f);

			this.transform.localPosition = from;

			var parameter = new Hashtable();

			parameter.Add("position", to);
			parameter.Add("time", 1.2f);
			parameter.Add("easetype", "easeInSine");
			parameter.Add("islocal", true);

			parameter.Add("onupdate", "OnUpdateWipe");
			parameter.Add("onupdatetarget", this.gameObject);
			parameter.Add("onupdateparams", this.gameObject);
			parameter.Add("oncomplete", "OnCompleteWipe");

			iTween.MoveTo(this.gameObject, parameter);
		}

		/// <summary>
		/// The IsSceneChanged guard makes ShowParagraph run once, the first time x passes 0, so the
		/// paragraph changes behind the middle of the wipe.
		/// </summary>
		void OnUpdateWipe() {

			if (manager.IsSceneChanged == false) {
				if (this.transform.localPosition.x > 0.0f) {
					manager.ShowParagraph();
					manager.IsSceneChanged = true;
				}
			}
		}

		/// <summary>
		/// Proceeding stays blocked for the whole tween, because Prepare cleared CanProceed.
		/// </summary>
		void OnCompleteWipe() {
			manager.CanProceed = true;
		}
	}
}
