namespace Game.Bacon.Puzzle.Model
{
    public enum MatchType
    {
		/// <summary>
		/// 通常のマッチ（消すのみ）
		/// </summary>
        Normal = 1,
		/// <summary>
		/// 4つマッチしたときに発動
		/// </summary>
        Bomb = 2,
		/// <summary>
		/// 5つマッチしたときに発動
		/// </summary>
        CrossBomb = 3,
        /// <summary>
        /// Special and Fever have no fixed match count.
        /// </summary>
        Special = 4,

        Fever = 5,
    }
}
