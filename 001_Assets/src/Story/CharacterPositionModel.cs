using System.Collections.Generic;
using UnityEngine;

namespace Story
{

/// <summary>
/// キャラクターごとの立ち位置データ（顔・感情アイコンの位置）と、構図から決まる表示位置.
/// </summary>
public class CharacterPositionModel : ScriptableObject
{
	public PositionData positionData = new PositionData();

	public string Side { get; private set; }

	public Vector3 Position { get; private set; }

	// 構図ごとの立ち位置のX座標.
	static readonly Dictionary<CompositionModel.Composition, Dictionary<string, float>> SIDE_POSITION_MAP =
		new Dictionary<CompositionModel.Composition, Dictionary<string, float>>
	{
		{ CompositionModel.Composition.None,               new Dictionary<string, float> { { "Left", -280f }, { "Center", 0f }, { "Right", 280f } } },
		{ CompositionModel.Composition.Left,               new Dictionary<string, float> { { "Left", -200f }, { "Center", 0f }, { "Right", 280f } } },
		{ CompositionModel.Composition.Right,              new Dictionary<string, float> { { "Left", -280f }, { "Center", 0f }, { "Right", 200f } } },
		{ CompositionModel.Composition.Center,             new Dictionary<string, float> { { "Left", -280f }, { "Center", 0f }, { "Right", 280f } } },
		{ CompositionModel.Composition.LeftAndRight,       new Dictionary<string, float> { { "Left", -280f }, { "Center", 0f }, { "Right", 280f } } },
		{ CompositionModel.Composition.LeftCenterAndRight, new Dictionary<string, float> { { "Left", -140f }, { "Center", 0f }, { "Right", 280f } } },
		{ CompositionModel.Composition.LeftAndCenterRight, new Dictionary<string, float> { { "Left", -280f }, { "Center", 0f }, { "Right", 140f } } },
		{ CompositionModel.Composition.EqualInterval,      new Dictionary<string, float> { { "Left", -360f }, { "Center", 0f }, { "Right", 360f } } },
	};

	/// <summary>
	/// 構図と立ち位置（Left / Center / Right）から表示位置を決める.
	/// </summary>
	public void Prepare(CompositionModel compositionModel, API.CharaPositionResponse response)
	{
		Side = string.IsNullOrEmpty(response.Side) ? "Center" : response.Side;

		var composition = compositionModel != null ? compositionModel.composition : CompositionModel.Composition.None;
		Dictionary<string, float> sidePositions;
		if (!SIDE_POSITION_MAP.TryGetValue(composition, out sidePositions)) {
			sidePositions = SIDE_POSITION_MAP[CompositionModel.Composition.None];
		}

		float x;
		sidePositions.TryGetValue(Side, out x);
		Position = new Vector3(x, 0f, 0f);
	}

	/// <summary>
	/// 読み込んだアセットは共有されるので、段落ごとに複製して持つ.
	/// </summary>
	public CharacterPositionModel Clone()
	{
		var clone = Instantiate(this);
		clone.positionData = positionData;
		clone.Side = Side;
		clone.Position = Position;
		return clone;
	}
}

}
