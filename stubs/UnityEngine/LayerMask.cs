// Stand-in for UnityEngine: LayerMask and the project's layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] layerNames = new string[32];

		static LayerMask()
		{
			layerNames[0] = "Default";
			layerNames[1] = "TransparentFX";
			layerNames[2] = "Ignore Raycast";
			layerNames[4] = "Water";
			layerNames[5] = "UI";
			string[] user = { "2D UI", "Units", "FrontUnits", "BackUnits", "Particle" };
			for (int i = 0; i < user.Length; i++) {
				layerNames[8 + i] = user[i];
			}
		}

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < layerNames.Length; i++) {
				if (layerNames[i] == layerName) {
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= layerNames.Length) {
				return "";
			}
			return layerNames[layer] ?? "";
		}

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }
	}
}
