using UnityEngine;
using System.Collections.Generic;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class DropItemRarityModel
	{
		/// <summary>
		/// rate is out of 10000; the rates in a list are summed in order by GetItemRarity.
		/// </summary>
		public ItemRarity rarity;
		public int rate;
	}

	public class TargetEffectModel
	{

		/// <summary>
		/// ターゲットエフェクトに付与する数値ごとのデータ
		/// </summary>
		public class LevelModel
		{
			/// <summary>
			/// One level entry of a target effect, giving its type and its rate.
			/// </summary>
			public int		level;
			public int		type;
			public	int		rate;
		}

		/// <summary>
		/// ターゲットエフェクト名称
		/// </summary>
		public string							name;
		/// <summary>
		/// ターゲットエフェクトのタイプ
		/// </summary>
		public int								type;

		/// <summary>
		/// ターゲットエフェクトの確率
		/// </summary>
		public int rate;

		/// <summary>
		/// ターゲットエフェクトの数値データ
		/// </summary>
		public List<LevelModel>					levels;
	}
}
