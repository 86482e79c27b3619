/*
 * SetText overloads for NGUI labels that do nothing when the label is null. The int and float
 * versions turn the number into text with ToString and pass it to the string version.
 */
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.View;

namespace Game.Bacon.Puzzle.Utility
{
	internal static class UILabelExtension
	{
		public static void SetText(this UILabel label, string text)
		{
			if (label != null)
			{
				label.text = text;
			}
		}

		public static void SetText(this UILabel label, int value)
		{
			SetText(label, value.ToString());
		}

		public static void SetText(this UILabel label, float value)
		{
			SetText(label, value.ToString());
		}
	}
}
