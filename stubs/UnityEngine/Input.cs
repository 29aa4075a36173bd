// Stand-in for UnityEngine: Input, touches and key codes. A device nobody touches, unless the host taps.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		RightArrow = 275,
		LeftArrow = 276
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Vector2> pendingTaps = new List<Vector2>();
		static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static int syncedFrame = -1;
		static bool mouseDown;
		static bool mouseUp;
		static bool mouseHeld;
		static Vector3 pointer;
		static Touch[] currentTouches = new Touch[0];

		public static Vector3 mousePosition { get { Sync(); return pointer; } }

		public static Touch[] touches { get { Sync(); return (Touch[])currentTouches.Clone(); } }
		public static int touchCount { get { Sync(); return currentTouches.Length; } }

		public static bool GetMouseButtonDown(int button) { Sync(); return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { Sync(); return button == 0 && mouseUp; }
		public static bool GetMouseButton(int button) { Sync(); return button == 0 && mouseHeld; }
		public static bool GetKeyDown(KeyCode key) { Sync(); return keysDown.Contains(key); }

		// Host side: a tap at a screen point; it goes down in the next frame that reads input and up in a later one.
		internal static void Tap(Vector2 screenPosition)
		{
			pendingTaps.Add(screenPosition);
		}

		// Host side: a key pressed for one frame (Escape is the Android back key).
		internal static void PressKey(KeyCode key)
		{
			pendingKeys.Add(key);
		}

		// The state of a new frame: what was pressed is released, then the next pending press goes down.
		static void Sync()
		{
			if (syncedFrame == Time.frameCount) {
				return;
			}
			syncedFrame = Time.frameCount;
			keysDown.Clear();
			if (pendingKeys.Count > 0) {
				keysDown.Add(pendingKeys[0]);
				pendingKeys.RemoveAt(0);
			}
			mouseDown = false;
			mouseUp = false;
			currentTouches = new Touch[0];
			if (mouseHeld) {
				mouseHeld = false;
				mouseUp = true;
				currentTouches = new Touch[] { new Touch { fingerId = 0, position = pointer, phase = TouchPhase.Ended } };
			}
			else if (pendingTaps.Count > 0) {
				pointer = pendingTaps[0];
				pendingTaps.RemoveAt(0);
				mouseDown = true;
				mouseHeld = true;
				currentTouches = new Touch[] { new Touch { fingerId = 0, position = pointer, phase = TouchPhase.Began } };
			}
		}
	}
}
