// Stand-in for SpriteStudio: Script_SpriteStudio_Root (plays its animations' frames on the frame loop and calls back at the end).
using System;
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
	public enum PlayStyle
	{
		NO_CHANGE = -1
	}

	// Returns whether the object stays; false destroys it.
	public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root scriptRoot, GameObject objectControl);

	public delegate void FunctionCallBackUserData(Script_SpriteStudio_Root scriptRoot, string nameParts, int indexParts, int indexAnimation, int frameDecode, int frameKeyData, Library_SpriteStudio.Data.AttributeUserData data, bool flagWayBack);

	// One animation of the data: its name, speed and length in frames.
	[Serializable]
	public class AnimationData
	{
		public string Name = "";
		public int FramePerSecond = 30;
		public int CountFrame;
	}

	public AnimationData[] TableAnimation = new AnimationData[0];
	public Material[] TableMaterial = new Material[0];
	public FunctionCallBackPlayEnd FunctionPlayEnd;
	public FunctionCallBackUserData FunctionUserData;
	public bool flagInstanceLoop;

	int indexAnimation;
	int timesPlay = 1;
	float rateTime = 1f;
	int timesPlayed;
	float frame;
	bool playing;

	public int IndexGetAnimation(string name)
	{
		for (int i = 0; i < TableAnimation.Length; i++) {
			if (TableAnimation[i] != null && TableAnimation[i].Name == name) {
				return i;
			}
		}
		return -1;
	}

	// Starts an animation; -1 (or 0 for the rate) keeps the present setting. timesPlay 0 repeats without end.
	public bool AnimationPlay(int indexAnimation = -1, int timesPlay = -1, int frameInitial = -1, float rateTime = 0f, PlayStyle kindStylePlay = PlayStyle.NO_CHANGE, string labelRangeStart = "", int frameRangeOffsetStart = int.MinValue, string labelRangeEnd = "", int frameRangeOffsetEnd = int.MaxValue)
	{
		if (indexAnimation >= 0) {
			if (indexAnimation >= TableAnimation.Length && TableAnimation.Length > 0) {
				return false;
			}
			this.indexAnimation = indexAnimation;
		}
		if (timesPlay >= 0) {
			this.timesPlay = timesPlay;
		}
		if (rateTime != 0f) {
			this.rateTime = rateTime;
		}
		frame = frameInitial >= 0 ? frameInitial : 0;
		timesPlayed = 0;
		playing = true;
		return true;
	}

	public void AnimationStop()
	{
		playing = false;
	}

	public bool AnimationCheckPlay()
	{
		return playing;
	}

	int CountFrame {
		get {
			AnimationData data = indexAnimation < TableAnimation.Length ? TableAnimation[indexAnimation] : null;
			return data == null ? 0 : data.CountFrame;
		}
	}

	int FramePerSecond {
		get {
			AnimationData data = indexAnimation < TableAnimation.Length ? TableAnimation[indexAnimation] : null;
			return data == null || data.FramePerSecond <= 0 ? 30 : data.FramePerSecond;
		}
	}

	void Update()
	{
		if (!playing) {
			return;
		}
		frame += Time.deltaTime * FramePerSecond * Math.Abs(rateTime);
		int count = CountFrame;
		while (playing && frame >= count) {
			timesPlayed++;
			if (timesPlay > 0 && timesPlayed >= timesPlay) {
				End();
				return;
			}
			if (count <= 0) {
				frame = 0f;
				return;
			}
			frame -= count;
		}
	}

	void End()
	{
		playing = false;
		frame = CountFrame;
		if (FunctionPlayEnd != null && !FunctionPlayEnd(this, gameObject)) {
			Destroy(gameObject);
		}
	}
}

// Stand-in for SpriteStudio: the draw manager that sets the render queue of the animations under it.
public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
	public int OffsetDrawQueue;
}
