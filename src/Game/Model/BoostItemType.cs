namespace Game.Model
{
    /// <summary>
    /// 入手済みのアイテムのタイプ
    /// </summary>
    public enum BoostItemType
    {
        /// <summary>
        /// なし（データの不備とみなす）
        /// </summary>
        None = 0,

        /// <summary>
        /// その他
        /// </summary>
        DropRateUp = 1,
        RareRateUp = 2,
        PresetItem = 3,
        TimeBonus = 4,
        TaskCut = 5,
        AutoPlay = 6,
    }
}
