namespace Game.Model.Work
{
    /// <summary>
    /// ガチャ結果でゲットできたアイテムの上限タイプ
    /// </summary>
    public enum GotItemType
    {
        /// <summary>
        /// 解放チケット
        /// </summary>
        Release = 1,

        /// <summary>
        /// ブーストアイテム
        /// </summary>
        Boost = 2,
    }
}
