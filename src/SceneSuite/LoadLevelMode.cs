namespace SceneSuite
{
    public enum LoadLevelMode
    {
        Normal,
        /// <summary>
        /// Another name for Normal: loading the level replaces the scenes already loaded.
        /// </summary>
        Replace = Normal,
        Additive,
        /// <summary>
        /// Loads additively, then destroys what was already loaded.
        /// </summary>
        AdditiveAndDestroy,
    }
}
