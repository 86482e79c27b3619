// Stand-in for Unity's immediate-mode GUI (Unity is not available here): GUI.Button answers true for the
// label pressed through Runtime.PressGuiButton (the player's `gui LABEL`) at the next OnGUI pass;
// labels and scroll views draw nothing.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return Gui.Button(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Gui.Button(text); }
		public static bool Button(Rect position, GUIContent content) { return Gui.Button(content == null ? null : content.text); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Gui.Button(content == null ? null : content.text); }

		/// <summary>
		/// Both Label overloads ignore their text, unlike Unity, which draws it.
		/// </summary>
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }

		/// <summary>
		/// Returns the given scroll position unchanged, unlike Unity, which returns it moved by the
		/// user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { normal = new GUIStyleState(); name = ""; }
		public GUIStyle(string styleName) : this() { name = styleName; }

		public string name { get; set; }
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; }
	}

	public class GUIContent
	{
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
		public string text { get; set; }
	}
}

namespace UnityEngine.StandIn
{
	internal static class Gui
	{
		internal static string s_pending;
		static string s_pressing;
		static bool s_hit;
		static List<string> s_buttons = new List<string>();
		internal static List<string> s_lastButtons = new List<string>();

		internal static void Reset() { s_pending = null; s_pressing = null; s_buttons.Clear(); s_lastButtons.Clear(); }

		internal static void BeginPass()
		{
			s_pressing = s_pending;
			s_pending = null;
			s_hit = false;
			s_buttons = new List<string>();
		}

		internal static void EndPass()
		{
			if (s_pressing != null && !s_hit) Debug.LogWarning("gui: no button labelled '" + s_pressing + "' was drawn");
			s_pressing = null;
			s_lastButtons = s_buttons;
		}

		internal static bool Button(string label)
		{
			s_buttons.Add(label);
			if (s_hit || s_pressing == null || label != s_pressing) return false;
			s_hit = true;
			return true;
		}
	}
}
