/*
 * Names puzzle voice lines: a start line, combo lines grouped by a number from 40 down to 3 with
 * two or three variants each, a last-bonus line, result lines for each rank from SS through D, and
 * lines for energy drink, fever and special blocks. Values are implicit and sequential, so
 * inserting an entry shifts the values after it.
 */
namespace Game.Bacon.Puzzle.Sound
{
    public enum VoiceType
    {
        Start,

        Combo40_1,
        Combo40_2,
        Combo40_3,

        Combo25_1,
        Combo25_2,
        Combo25_3,

        Combo20_1,
        Combo20_2,
        Combo20_3,

        Combo15_1,
        Combo15_2,
        Combo15_3,

        Combo10_1,
        Combo10_2,
        Combo10_3,

        Combo7_1,
        Combo7_2,

        Combo5_1,
        Combo5_2,

        Combo3_1,
        Combo3_2,

        LastBonus,

        ResultSS_1,
        ResultSS_2,
        ResultSS_3,

        ResultS_1,
        ResultS_2,
        ResultS_3,

        ResultA_1,
        ResultA_2,

        ResultB_1,
        ResultB_2,

        ResultC_1,
        ResultC_2,

        ResultD_1,
        ResultD_2,

        EnergyDrink,
        Fever,
        SpecialBlock,
    }
}
