/*
 * Collects the results of one puzzle play: counters set by callers, a list of match logs and a
 * list of dropped items. Item blocks become DropItemModel entries, each with a count of 1, so
 * dropItemNum sums counts instead of counting rarities. Match logs come from MatchModel.MatchLog
 * through AddMatchLogs. Both getters return the internal lists themselves, so anything a caller
 * adds to them is seen by this model.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class StageResultModel
	{
		private List<MatchLogModel> _matchLogs = new List<MatchLogModel> ();
		private List<DropItemModel> _dropItems = new List<DropItemModel> ();
	
		public string puzzleSessionId;
		public int blockNum;
		public int matchNum;
		public int comboNum;
		public int feverNum;
		public int drinkNum;
		public int bombNum;
		public int targetNum;
		public int targetGetNum;
		public int totalScore;
		public float currentEnergy;
		public float currentEnergyValue;
		public int currentCombo;

		/// <summary>
		/// ドロップアイテム数量
		/// </summary>
		/// <value>The item number.</value>
		public int dropItemNum {
			// Recomputed on every read. Since AddItemBlock always stores count 1, three item
			// blocks give 1 + 1 + 1 = 3.
			get {
				var num = 0;
				foreach (DropItemModel model in _dropItems) {
					num += model.count;
				}
				return num;
			}
		}

		/// <summary>
		/// ドロップアイテムを追加
		/// </summary>
		/// <param name="block">Block.</param>
		public void AddItemBlock (BlockController block)
		{
			if (block == null)
				return;
			// Non-item blocks are dropped here, so AddItemBlocks can be handed a whole match's
			// block list.
			if (block.type != BlockType.Item)
				return;

			var model = new DropItemModel ();
			model.rarity = block.rarity;
			model.count = 1;
			_dropItems.Add (model);
		}


		/// <summary>
		/// ドロップアイテムを追加
		/// </summary>
		/// <param name="blocks">Blocks.</param>
		public void AddItemBlocks (List<BlockController> blocks)
		{
			if (blocks == null)
				return;
		
			for (int i = 0; i < blocks.Count; i++) {
				var block = blocks [i];
				AddItemBlock (block);
			}
		}

		/// <summary>
		/// ドロップアイテムを取得
		/// </summary>
		/// <returns>The drop items.</returns>
		public List<DropItemModel> GetDropItems ()
		{
			return _dropItems;
		}

		/// <summary>
		/// マッチログを追加
		/// </summary>
		/// <param name="log">Match log.</param>
		public void AddMatchLog (MatchLogModel log)
		{
			if (log == null)
				return;

			// MatchLogModel defines no Equals, so Contains compares references and only skips
			// re-adding the very same object. AddMatchLogs builds a fresh log for each call, so
			// those are never skipped.
			if (!_matchLogs.Contains (log)) {
				_matchLogs.Add (log);
			}
		}

		/// <summary>
		/// マッチログを追加
		/// </summary>
		/// <param name="matches">Matches.</param>
		public void AddMatchLogs (List<MatchModel> matches)
		{
			if (matches == null)
				return;
		
			for (int i = 0; i < matches.Count; i++) {
				MatchModel model = matches [i];
				// MatchLog creates a new MatchLogModel on each call.
				AddMatchLog (model.MatchLog ());
			}
		}

		/// <summary>
		/// マッチログを取得
		/// </summary>
		/// <returns>The match logs.</returns>
		public List<MatchLogModel> GetMatchLogs ()
		{
			return _matchLogs;
		}

		/// <summary>
		/// 適当な情報を出力
		/// </summary>
		public override string ToString ()
		{
			string output = "itemNum = ";
			// Prints the number of entries, not the summed count that dropItemNum gives.
			output += _dropItems.Count.ToString () + "\n";
			foreach (DropItemModel model in _dropItems) {
				output += model.rarity.ToString () + " : " + model.count + "\n";
			}
			return output;
		}
	}
}
