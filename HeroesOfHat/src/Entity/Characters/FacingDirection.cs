namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    /// Describes wich direction the character is call facing.
    /// 
    /// </summary>
    public enum FacingDirection
    {
        /// <summary>
        /// Facing in the positive X direction.
        /// </summary>
        Right,

        /// <summary>
        /// Facing in the negative X direction.
        /// </summary>
        Left
    }
}
