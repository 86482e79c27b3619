namespace Game.Bacon.Puzzle.Sound
{
    public enum SEType
    {
        
        /// <summary>
        /// ゲーム開始
        /// </summary>
        Start,
        
        /// <summary>
        /// ブロックのスワイプ（移動）
        /// </summary>
        Move,

        /// <summary>
        /// ブロックのスワイプ（移動失敗）
        /// </summary>
        MoveFail,

        /// <summary>
        /// 落下
        /// </summary>
        Fall,

        /// <summary>
        /// マッチ
        /// </summary>
        Erase,
        /// <summary>
        /// Numbered erase sounds are variants for successive chained matches.
        /// </summary>
        Erase1,
        Erase2,
        Erase3,
        Erase4,
        Erase5,
        Erase6,
        Erase7,
        Erase8,

        /// <summary>
        /// フィーバー開始
        /// </summary>
        FeverStart,

        /// <summary>
        /// フィーバー中のマッチ
        /// </summary>
        FeverErase,

        /// <summary>
        /// 爆弾
        /// </summary>
        BombGenerate,

        /// <summary>
        /// キャラクター
        /// </summary>
        CharacterGenerate,

        /// <summary>
        /// キャラクター効果 爆弾
        /// </summary>
        EffectBomb,

        /// <summary>
        /// キャラクター効果 エナジードリンク
        /// </summary>
        EffectEnergyDrink,

        /// <summary>
        /// カウントダウン
        /// </summary>
        CountDown,

		/// <summary>
		/// アイテム生成
		/// </summary>
		ItemGenerateNormal,
		ItemGenerateRare,

		/// <summary>
		/// アイテム入手
		/// </summary>
		ItemGetNormal,
		ItemGetRare,

        /// <summary>
        /// ゲーム終了
        /// </summary>
        End,

		/// <summary>
		/// リザルト演出
        /// スコア入手
        /// 経験値入手
        /// レベルアップ表示
		/// レアアイテム表示
		/// </summary>
		GainScore,
		/// <summary>
		/// Result sounds are listed in the order the result screen plays them.
		/// </summary>
		CaseOpen,
		GetRare,
        Rank,
        GainExp,
        LevelUp,
    }
}
