/*
 * Bundles a part name with the texture to use for it, serializable by Unity.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DressupContent {

	public string partsName;
	public Texture2D texture;

	public DressupContent(string partsName, Texture2D texture) {
		this.partsName = partsName;
		this.texture = texture;
	}
}
