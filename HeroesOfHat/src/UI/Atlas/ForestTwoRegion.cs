namespace HeroesOfHat.UI.Atlas
{
    /// <summary>
    ///     All the regions for the ForestTwoAtlas
    /// </summary>
    public enum ForestTwoRegion
    {
        /// <summary>
        /// Forest two atlas region for the recall switch.
        /// </summary>
        RecallSwitch, 
        None
    }
}
