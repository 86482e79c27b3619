using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class StageStateModel
	{
		public string name;
		public int dropItemRate;
		/// <summary>
		/// Length of the phase in seconds; GetStateList also adds it to timeLimit for the boost
		/// state.
		/// </summary>
		public float second;
		public bool extend;

		public override string ToString ()
		{
			return string.Format ("[StageStateModel : id = {0}, second = {1}]", name, second);
		}
	}
}
