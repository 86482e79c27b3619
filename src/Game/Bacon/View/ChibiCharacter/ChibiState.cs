/*
 * Chibi character states; the DW_ entries form a second set alongside the plain ones.
 */
namespace Game.Bacon.View.ChibiCharacter
{
    /// <summary>
    /// ちびキャラの状態
    /// </summary>
	public enum ChibiState
    {
        Wait,
        Walk,
        Run,
        Fall,
        Happy,
        Delight,
        DW_Wait,
        DW_Hurry,
        DW_Fever,
        DW_Happy,
        DW_Delight,
    }
}
