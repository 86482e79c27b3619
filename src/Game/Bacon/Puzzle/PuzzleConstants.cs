namespace Game.Bacon.Puzzle
{
    /// <summary>
    /// Tuning values shared by the match-three puzzle; times are in seconds.
    /// </summary>
    static class PuzzleConstants
    {
        /// <summary>
        /// ブロックの数
        /// </summary>
        public const int blockNum = 7;

        /// <summary>
        /// ブロッククリックエリアのサイズ
        /// </summary>
        public const int blockSize = 85;

        /// <summary>
        /// 色の数
        /// </summary>
        public const int typeNum = (int)Type.BlockColor.Num;

        /// <summary>
        /// マッチするエリアの数
        /// </summary>
        public const int matchNum = 3;

        /// <summary>
        /// プレイ時間
        /// </summary>
        public const float timeLimit = 60.0f;

        /// <summary>
        /// コンボ時間（コンボで加算される時間）
        /// </summary>
        public const float comboTime = 2.0f;

        /// <summary>
        /// フィーバー時間（コンボで加算される時間）
        /// </summary>
        public const float feverTime = 5.0f;

        /// <summary>
        /// ゲーム開始後にカウントダウンを入れるタイミングの時間
        /// </summary>
        public const float countDownTime = 5.0f;

        /// <summary>
        /// ３秒動きがなくなるとヒントが出る
        /// </summary>
        public const float hintTime = 3.0f;

        /// <summary>
        /// フィーバーが開始されるコンボ数
        /// </summary>
        public const int feverComboCount = 5;

        /// <summary>
        /// エナジーの最大値
        /// </summary>
        public const int energyMax = 60;

        /// <summary>
        /// 指定数マッチをするたびにドロップ率が変動する
        /// </summary>
        public const int targetDropRate = 7;

        /// <summary>
        /// コンティニュー時のコスト
        ///   （広告を１０秒程度なら見なくてもいいかな）
        /// </summary>
        public const int extendCost = 3;

        /// <summary>
        /// プリセットするアイテムの数
        ///   1  ・・・  0.5
        ///   2  ・・・  0.7
        /// </summary>
        public const int presetItemNum = 2;

        /// <summary>
        /// 1種類の任務達成カウントの最大値
        ///   ・・・同じ任務が2回分進行する
        /// </summary>
        public const int taskCutNum = 5;

        /// <summary>
        /// ドロップ制御
        /// </summary>
        public const int dropRateUp = 150;
        /// <summary>
        /// Seconds between moves while AutoPlay is active.
        /// </summary>
        public const float autoWait = 2.0f;
        /// <summary>
        /// Cap on reshuffle attempts when building a board.
        /// </summary>
        public const int resetTryCount = 20;

        /// <summary>
        /// 特殊攻撃発動ブロックの数
        /// </summary>
        public const int matchNumBomb = 4;
        /// <summary>
        /// Match lengths 3, 4 and 5 map to MatchType Normal, Bomb and CrossBomb.
        /// </summary>
        public const int matchNumCrossBomb = 5;

        /// <summary>
        /// Rates are out of 10000, so 150 in dropRateUp is 1.5 %.
        /// </summary>
        public const int randomRate = 10000;
    }
}
