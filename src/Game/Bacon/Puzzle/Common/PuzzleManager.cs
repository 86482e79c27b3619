/*
 * Gives each derived manager a lazily created single instance, and holds the rule model that Init
 * stores. It also exposes grid settings read from that model.
 */
using UnityEngine;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Common
{
	public class PuzzleManager<T> where T : new()
	{
		private static T _instance = default(T);
		public static T instance {
			get {
				// The instance is created on first access and shared by every later caller of that
				// T.
				if (_instance == null) {
					_instance = new T();
				}
				return _instance;
			}
		}

		protected PuzzleRuleModel _puzzleRule;
		public PuzzleManager() { }
		
		public virtual void Init(PuzzleRuleModel puzzleRule) {
			_puzzleRule = puzzleRule;
		}

		/// <summary>
		/// These properties read _puzzleRule, so they are only usable after Init. For example, 7 by
		/// 7 gives blockNum 49.
		/// </summary>
		protected int blockNum {
			get {
				return blockNumX * blockNumY;
			}
		}

		protected int blockNumX {
			get {
				return _puzzleRule.blockNumX;
			}
		}

		protected int blockNumY {
			get {
				return _puzzleRule.blockNumY;
			}
		}
		
		protected int blockSize {
			get {
				return _puzzleRule.blockSize;
			}
		}

		protected int typeNum {
			get {
				return _puzzleRule.typeNum;
			}
		}
	
		protected int matchNum {
			get {
				return _puzzleRule.matchNum;
			}
		}
	}
}
