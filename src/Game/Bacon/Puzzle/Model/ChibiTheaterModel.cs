using UnityEngine;
using System.Collections.Generic;
namespace Game.Bacon.Puzzle.Model
{
	/// <summary>
	/// chibiTheater.csv を基にしたデータ構造
	/// </summary>
	public class ChibiTheaterModel
	{

		/// <summary>
		/// 基本設定
		/// </summary>
		public ChibiSettingsModel settings;

		/// <summary>
		/// ホーム同行時のセリフ
		/// </summary>
		public List<ChibiActionModel> home;

		/// <summary>
		/// ログインボーナス時のセリフ
		/// </summary>
		public List<ChibiActionModel> loginBonus;

		/// <summary>
		/// パズル開始前のセリフ
		/// </summary>
		public List<ChibiActionModel> start;

		/// <summary>
		/// パズル終了20秒前のセリフ
		/// </summary>
		public List<ChibiActionModel> lastBonus;

		/// <summary>
		/// ドリンクにて時間回復時のセリフ
		/// </summary>
		public List<ChibiActionModel> energyDrink;

		/// <summary>
		/// フィーバータイム突入時のセリフ
		/// </summary>
		public List<ChibiActionModel> fever;

		/// <summary>
		/// ボス想い出発生時のセリフ
		/// </summary>
		public List<ChibiActionModel> special;

		/// <summary>
		/// リザルト時のセリフ key == ランク
		/// C, C+, B, B+, A, A+, S, SS, SSS
		/// </summary>
		public Dictionary<string, List<ChibiActionModel>> result;

		/// <summary>
		/// コンボ時のセリフ key == コンボ数
		/// x1~x?
		/// </summary>
		public Dictionary<string, List<ChibiActionModel>> combo;

		/// <summary>
		/// Returns full volume (1.0) when no settings were loaded, so playback never goes silent
		/// for missing settings.
		/// </summary>
		public float GetVolume ()
		{
			if (settings != null) {
				return settings.volume;
			}

			return 1.0f;
		}

		/// <summary>
		/// 指定リストの中からランダムに１つ取得
		/// </summary>
		/// <returns>The random action.</returns>
		/// <param name="list">List.</param>
		public ChibiActionModel GetRandomAction (List<ChibiActionModel> list)
		{
			// A null or empty list yields a fresh empty action instead of null, so callers can
			// read fields without checking.
			if (list == null) {
				return new ChibiActionModel ();
			}
			if (list.Count == 0) {
				return new ChibiActionModel ();
			}
			// Random.Range with int arguments excludes the upper bound, so every index from 0 to
			// Count-1 can be picked.
			return list [Random.Range (0, list.Count)];
		}

		/// <summary>
		/// ホームでのアクション取得
		/// </summary>
		/// <returns>The home action.</returns>
		public ChibiActionModel GetHomeAction ()
		{
			return GetRandomAction (home);
		}

		/// <summary>
		/// ログインボーナス時でのアクション取得
		/// </summary>
		/// <returns>The login bonus action.</returns>
		public ChibiActionModel GetLoginBonusAction ()
		{
			return GetRandomAction (loginBonus);
		}

		/// <summary>
		/// パズル開始前でのアクション取得
		/// </summary>
		/// <returns>The start action.</returns>
		public ChibiActionModel GetStartAction ()
		{
			return GetRandomAction (start);
		}

		/// <summary>
		/// パズル終了20秒前でのアクション取得
		/// </summary>
		/// <returns>The last bonus action.</returns>
		public ChibiActionModel GetLastBonusAction ()
		{
			return GetRandomAction (lastBonus);
		}

		/// <summary>
		/// ドリンク時のアクション取得
		/// </summary>
		/// <returns>The energy drink action.</returns>
		public ChibiActionModel GetEnergyDrinkAction ()
		{
			return GetRandomAction (energyDrink);
		}

		/// <summary>
		/// フィーバー時のアクション取得
		/// </summary>
		/// <returns>The fever action.</returns>
		public ChibiActionModel GetFeverAction ()
		{
			return GetRandomAction (fever);
		}

		/// <summary>
		/// ボス想い出発生時のアクション取得
		/// </summary>
		/// <returns>The special action.</returns>
		public ChibiActionModel GetSpecialAction ()
		{
			return GetRandomAction (special);
		}

		/// <summary>
		/// コンボ時のアクション
		/// </summary>
		/// <returns>The combo action.</returns>
		/// <param name="comboCount">Combo count.</param>
		public ChibiActionModel GetComboAction (int comboCount)
		{
			// Keys are combo counts as strings, e.g. combo 3 looks up "3"; a count with no entry
			// gets an empty action.
			if (ExistsComboAction (comboCount)) {
				return GetRandomAction (combo [comboCount.ToString ()]);
			}

			return GetRandomAction (null);
		}

		/// <summary>
		/// リザルトアクション取得
		/// </summary>
		/// <returns>The result action.</returns>
		/// <param name="rank">Rank.</param>
		public ChibiActionModel GetResultAction (string rank)
		{
			// Strips "+" so "A+" and "A" share the same lines; only the bare ranks need keys in
			// result.
			var compareRank = rank.Replace ("+", string.Empty);
			if (ExistsResultAction (compareRank)) {
				return GetRandomAction (result [compareRank]);
			}

			return GetRandomAction (null);
		}


		/// <summary>
		/// コンボアクションが存在するか
		/// </summary>
		/// <returns><c>true</c>, if combo action was existsed, <c>false</c> otherwise.</returns>
		/// <param name="comboCount">Combo count.</param>
		public bool ExistsComboAction (int comboCount)
		{
			// Throws if combo is null, unlike GetPlayVoiceNames, which checks for it.
			return combo.ContainsKey (comboCount.ToString ());
		}

		/// <summary>
		/// リザルトアクションが存在するか
		/// </summary>
		/// <returns><c>true</c>, if result action was existsed, <c>false</c> otherwise.</returns>
		public bool ExistsResultAction (string rank)
		{
			return result.ContainsKey (rank);
		}

		/// <summary>
		/// コンボアクションの最大数
		/// </summary>
		/// <returns>The key max.</returns>
		public int ComboKeyMax ()
		{
			// Every key must parse as an integer or int.Parse throws; with no keys the result is
			// 0.
			int max = 0;
			foreach (string key in combo.Keys) {
				int count = int.Parse (key);
				if (count > max) {
					max = count;
				}
			}
			return max;
		}

		/// <summary>
		/// アクションリストからボイスキューの名称を取得
		/// </summary>
		/// <returns>The voice names.</returns>
		/// <param name="actions">Actions.</param>
		List<string> GetVoiceNames (List<ChibiActionModel> actions)
		{
			var names = new List<string> ();

			if (actions == null) {
				return names;
			}

			// Null voice entries are added as they are; nothing here filters them.
			for (int i = 0; i < actions.Count; i++) {
				var voice = actions [i].voice;
				names.Add (voice);
			}
			return names;
		}

		/// <summary>
		/// 使用されるボイスキューの名称を全取得
		/// </summary>
		/// <returns>The play voice names.</returns>
		public string[] GetPlayVoiceNames ()
		{
			// Home and loginBonus lines are left out; only lines used during a puzzle are
			// gathered. Duplicates are kept.
			List<string> voiceNames = new List<string> ();
			voiceNames.AddRange (GetVoiceNames (start));
			voiceNames.AddRange (GetVoiceNames (lastBonus));
			voiceNames.AddRange (GetVoiceNames (energyDrink));
			voiceNames.AddRange (GetVoiceNames (fever));
			voiceNames.AddRange (GetVoiceNames (special));
			if (combo != null) {
				foreach (var key in combo.Keys) {
					var comboActions = combo [key];
					voiceNames.AddRange (GetVoiceNames (comboActions));
				}
			}

			return voiceNames.ToArray ();
		}

		/// <summary>
		/// リザルトで使用されるボイスキューの名称を全取得
		/// </summary>
		/// <returns>The result voice names.</returns>
		public string[] GetResultVoiceNames ()
		{
			// Result lines are gathered separately so they can be loaded apart from the in-puzzle
			// voices.
			List<string> voiceNames = new List<string> ();
			if (result != null) {
				foreach (var key in result.Keys) {
					var resultActions = result [key];
					voiceNames.AddRange (GetVoiceNames (resultActions));
				}
			}
			return voiceNames.ToArray ();
		}
	}
}
