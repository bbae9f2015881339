namespace HeroesOfHat.UI.Atlas
{
    /// <summary>
    ///     All the regions for the CaveAtlas
    /// </summary>
    public enum CaveRegion
    {
        /// <summary>
        /// Cave atlas regions for gliding and key prompts.
        /// </summary>
        DragonGlide,
        Key_Platform,
        Key_Bomb,
        None
    }
}
