/*
 * Turns a match into points: a base score per match type from the rule, plus a combo bonus.
 */
using UnityEngine;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Utility;

namespace Game.Bacon.Puzzle.Common
{
	public class MatchScoreCalculator
	{
		public MatchScoreCalculator() {}

		public static int CalculateScore(MatchModel model, PuzzleRuleModel rule) {
			var matchScore = (decimal)MatchScore(model, rule);
			// For example, combo 1 gives 0.1 and combo 5 gives 0.14, so a base score of 100 at
			// combo 5 yields 100 + 14 = 114. The int cast truncates any fraction.
			var comboMultiple = 0.1m + (model.combo - 1) * 0.01m;

			decimal combBonus = matchScore * comboMultiple;

			var score = (int)(matchScore + combBonus);

			return score;
		}

		public static int MatchScore(MatchModel model, PuzzleRuleModel rule)
		{
			var matchScore = rule.GetMatchScore(model.type);
			if (matchScore == null) return 0;

			int score = 0;
			switch (model.type) {
			case MatchType.Normal:
			case MatchType.Bomb:
			case MatchType.CrossBomb:
				score = matchScore.score;
				break;
			// Special matches scale with the number of blocks cleared, while the other listed
			// types score flat. Unlisted types score 0.
			case MatchType.Special:
				score = matchScore.score * model.blockCount;
				break;
			}
				
			return score;
		}
	}
}
