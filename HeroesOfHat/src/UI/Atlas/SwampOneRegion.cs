namespace HeroesOfHat.UI.Atlas
{
    /// <summary>
    ///     All the regions for the SwampOneAtlas
    /// </summary>
    public enum SwampOneRegion
    {
        /// <summary>
        /// Swamp one atlas regions for jester prompts.
        /// </summary>
        Jester_Archer,
        Jester_Jump,
        Jester_Throw,
        Jester_Detonate,
        None
    }
}
