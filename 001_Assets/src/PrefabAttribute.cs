using System;

/// <summary>
/// クラスのプレハブの置き場所(Resourcesからのパス)
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class PrefabAttribute : Attribute {
	public string Path { get; private set; }

	public PrefabAttribute(string path) {
		Path = path;
	}
}
