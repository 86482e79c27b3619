namespace SceneSuite
{
    public enum LoadLevelMode
    {
        Normal,
        Additive,
        /// <summary>
        /// Loads additively, then destroys what was already loaded.
        /// </summary>
        AdditiveAndDestroy,
    }
}
