/*
 * Carries the end-of-puzzle call. Only the session id, match log, total score and drop items are
 * sent. The other fields are read from the reply: high score, rank, voice, experience before and
 * after, the experience table, items gained and earlier release item stock.
 */
using Game.Bacon.Puzzle.Model;
using System.Collections.Generic;
using Game.Model.Work;
using static Game.Model.MasterModel;
using ModelSuite;

namespace Game.Model
{
	public class PuzzleEndModel : RESTModel
	{
		public List<MatchLogModel> matchInfo;
		public string puzzleSessionId;
		public int totalScore;
		public List<DropItemModel> dropItemInfo;

		public int hiScore;
		public string rank;
		public int voice;
		public int beforeExp;
		public int afterExp;
		public List<ExpTableModel> expMaster;
		public List<GotItemModel> gotItems;

		public List<ItemStockModel> beforeReleaseItems;

		public PuzzleEndModel() : base()
		{
		}

		public override Dictionary<string, object> ToRequestParam()
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request.Add("puzzleSessionId", puzzleSessionId);
			request.Add("matchInfo", matchInfo);
			request.Add("totalScore", totalScore);
			request.Add("dropItemInfo", dropItemInfo);
			return request;
		}

		public class ExpTableModel : ModelSuite.Model
		{
			public int level;
			public int exp;
			public ExpTableModel() : base()
			{
			}
			/// <summary>
			/// Copies a master experience row, storing the master's needExp as exp.
			/// </summary>
			public ExpTableModel(MasterModel.ExpTableModel model)
			{
				level = model.level;
				exp = model.needExp;
			}
		}
	}
}
