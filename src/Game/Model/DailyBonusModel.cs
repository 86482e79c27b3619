/*
 * Data shapes for the daily login bonus response: the top-level model with comment, stamp count,
 * bonus table, surplus entry and optional prefab, story and webview strings, plus table rows and
 * their image type and value.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model {
	// ログインボーナス取得 テーブル以外の値
	public class DailyBonusModel : RESTModel {
		public string comment;
		public int stampCount;
		public List<DailyBonusTableModel> bonus;
		public DailyBonusTableModel surplusBonus;
		public string bundleprefab;
		public string story;
		public string webview;
    }

	// ログインボーナス取得 テーブルの値
	public class DailyBonusTableModel : ModelSuite.Model {
		public string name;
		public int count;
		public bool highLight;
		public DailyBonusImageModel image;
    }

	// ログインボーナス取得 テーブルのimage
	public class DailyBonusImageModel : ModelSuite.Model {
		public string type;
		public string value;
    }
}
