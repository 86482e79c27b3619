/*
 * Lookup table of sound-effect names. SoundManager indexes seNames with (int)SEType, so the entry
 * order must follow the SEType enum exactly. Inserting or removing an entry shifts every later
 * effect onto the wrong sound.
 */
using UnityEngine;
namespace Game.Bacon.Puzzle.Sound
{
	#region ItemReiryoku
	// 使ってるサウンドの名前
	#endregion
	
	public class SoundName
	{
		/// <summary>
		/// Public, static and mutable, so reassigning or editing this array changes what every
		/// PlaySE and StopSE call uses.
		/// </summary>
		public static string[] seNames = {
			"se_puzzle_start",
			"se_puzzle_block_move",
			"se_puzzle_block_miss",
			"se_puzzle_block_fall",
			"se_puzzle_block_explode",
			"se_puzzle_block_explode_1",
			"se_puzzle_block_explode_2",
			"se_puzzle_block_explode_3",
			"se_puzzle_block_explode_4",
			"se_puzzle_block_explode_5",
			"se_puzzle_block_explode_6",
			"se_puzzle_block_explode_7",
			"se_puzzle_block_explode_8",
			"se_puzzle_fever_start",
			"se_puzzle_fever_block_explode",
			"se_puzzle_special_appear",
			"se_puzzle_target_appear",
			"se_puzzle_special_explode",
			"se_puzzle_energy_explode",
			"se_puzzle_countdown",
			"se_puzzle_case_appear_normal",
			"se_puzzle_case_appear_rare",
			"se_puzzle_case_catch_normal",
			"se_puzzle_case_catch_rare",
			"se_puzzle_clear_extend",
			"se_puzzle_clear_scorebar",
			"se_puzzle_case_open",
			"se_puzzle_itemcatch_rare",
			"se_puzzle_clear_rank",
			"se_puzzle_clear_experiencebar",
			"se_puzzle_clear_leveup"
		};
	}
}
