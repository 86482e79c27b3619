/*
 * Static table that maps character id strings to ordered arrays of voice clip names. The static
 * constructor fills three ids with forty names each before first use. VoiceManager indexes a row
 * by (int)VoiceType, so a name's position in its array decides which situation it plays for.
 * GetVoiceNames is the lookup that does not throw.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Game.Bacon.Puzzle.Sound
{
	#region ItemReiryoku
	// ボイスの名前
	#endregion
	
	public class VoiceName
	{

		/// <summary>
		/// Public and static, so any code can replace or edit the whole table.
		/// </summary>
		public static Dictionary<string, string[]> voiceNames;

		static VoiceName ()
		{
			// The table is built in a local variable and assigned only at the end, so voiceNames
			// is set once every entry has been added.
			Dictionary<string, string[]> voiceData = new Dictionary<string, string[]> ();
			// ひより
			voiceData.Add ("2", new string[] {
				"hhpz001",
				"hhpz002",
				"hhpz003",
				"hhpz004",
				"hhpz005",
				"hhpz006",
				"hhpz007",
				"hhpz008",
				"hhpz009",
				"hhpz010",
				"hhpz011",
				"hhpz012",
				"hhpz013",
				"hhpz014",
				"hhpz015",
				"hhpz016",
				"hhpz017",
				"hhpz018",
				"hhpz019",
				"hhpz020",
				"hhpz021",
				"hhpz022",
				"hhpz023",
				"hhpz024",
				"hhpz025",
				"hhpz026",
				"hhpz027",
				"hhpz028",
				"hhpz029",
				"hhpz030",
				"hhpz031",
				"hhpz032",
				"hhpz033",
				"hhpz034",
				"hhpz035",
				"hhpz036",
				"hhpz037",
				"hhpz038",
				"hhpz039",
				"hhpz040"
			});
			// みみ
			voiceData.Add ("3", new string[] {
				"mmpz001",
				"mmpz002",
				"mmpz003",
				"mmpz004",
				"mmpz005",
				"mmpz006",
				"mmpz007",
				"mmpz008",
				"mmpz009",
				"mmpz010",
				"mmpz011",
				"mmpz012",
				"mmpz013",
				"mmpz014",
				"mmpz015",
				"mmpz016",
				"mmpz017",
				"mmpz018",
				"mmpz019",
				"mmpz020",
				"mmpz021",
				"mmpz022",
				"mmpz023",
				"mmpz024",
				"mmpz025",
				"mmpz026",
				"mmpz027",
				"mmpz028",
				"mmpz029",
				"mmpz030",
				"mmpz031",
				"mmpz032",
				"mmpz033",
				"mmpz034",
				"mmpz035",
				"mmpz036",
				"mmpz037",
				"mmpz038",
				"mmpz039",
				"mmpz040"
			});
			// くるみ
			voiceData.Add ("4", new string[] {
				"kkpz001",
				"kkpz002",
				"kkpz003",
				"kkpz004",
				"kkpz005",
				"kkpz006",
				"kkpz007",
				"kkpz008",
				"kkpz009",
				"kkpz010",
				"kkpz011",
				"kkpz012",
				"kkpz013",
				"kkpz014",
				"kkpz015",
				"kkpz016",
				"kkpz017",
				"kkpz018",
				"kkpz019",
				"kkpz020",
				"kkpz021",
				"kkpz022",
				"kkpz023",
				"kkpz024",
				"kkpz025",
				"kkpz026",
				"kkpz027",
				"kkpz028",
				"kkpz029",
				"kkpz030",
				"kkpz031",
				"kkpz032",
				"kkpz033",
				"kkpz034",
				"kkpz035",
				"kkpz036",
				"kkpz037",
				"kkpz038",
				"kkpz039",
				"kkpz040"
			});
			voiceNames = voiceData;
		}

		public static string[] GetVoiceNames (string charaId)
		{
			// An unknown id gives an empty array, so callers can loop over the result without
			// checking for null. Indexing voiceNames directly would throw instead.
			if (!voiceNames.ContainsKey (charaId)) {
				return new string[0];
			}
			// Returns the stored array itself, so a caller that edits it changes the shared table.
			return voiceNames [charaId];
		}
	}
}
