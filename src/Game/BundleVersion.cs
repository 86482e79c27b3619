/*
 * Holds the app version string as one read-only static value.
 */
namespace Game
{
    /// <summary>
    /// アプリバージョン
    /// </summary>
    public static class BundleVersion
    {
        public static readonly string version = "1.0.8";
    }
}
