/*
 * Serializable record of a character id with its face and emotion positions.
 */
using System;
using UnityEngine;

namespace Story
{
[Serializable]
public class PositionData
{
	public string characterId;
	public Vector3 facePosition;
	public Vector3 emotionLeftPosition;
	public Vector3 emotionRightPosition;
}

}
