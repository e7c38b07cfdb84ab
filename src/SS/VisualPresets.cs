/*
 * Stores layout sizes and offsets, zoom, a letter limit, colour presets and button priority
 * entries as a ScriptableObject asset; it has no behaviour, and the initializers supply defaults
 * for newly created assets.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SS {

public class VisualPresets : ScriptableObject {

	[System.Serializable]
	public class ElementColorPreset {
		public string nameSubstring;
		public Color color;
	}

	[System.Serializable]
	public class ButtonsUsage {
		public string button;
		public int priority;
	}

	public Vector2 offset;
	public float selectionWidth = 5f;
	public float toolPanelWidth = 250f;
	public float elementWidth = 150f;
	public float elementHeight = 40f;
	public float xOffset = 200f;
	public float yOffset = 60f;
	public int maxLetters = 17;
	public List<ElementColorPreset> colorPresets = new List<ElementColorPreset>();
	public List<ButtonsUsage> buttonUsage = new List<ButtonsUsage>();

	public float zoom = 1.0f;
}

}
