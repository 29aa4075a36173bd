using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトを並べて持つアセット
/// </summary>
public class SpriteContainer : ScriptableObject {
	[SerializeField]
	private List<Sprite> spriteList = new List<Sprite>();

	public List<Sprite> SpriteList {
		get { return spriteList; }
	}

	public int Count {
		get { return spriteList.Count; }
	}
}
