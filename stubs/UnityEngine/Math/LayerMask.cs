// Stand-in for UnityEngine's LayerMask (Unity is not available here): the layer name table (Unity's
// built-in layers, and the game's one named user layer).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layer names, and the one user layer the game's project names (8, "DialogUI", the dialog
		// camera's); the other slots are empty.
		static readonly string[] s_Names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"DialogUI", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			return s_Names[layer];
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(s_Names, layerName);
		}
	}
}
