/*
 * Ad targeting genders with UNKNOWN at 0, and the positions a banner can take.
 */
namespace MATSDK
{
    public enum MATAdGender
    {
        UNKNOWN = 0,
        MALE = 1,
        FEMALE = 2
    }

    public enum MATBannerPosition
    {
        BOTTOM_CENTER,
        TOP_CENTER
    }
}
