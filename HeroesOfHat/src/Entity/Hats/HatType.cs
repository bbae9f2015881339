namespace HeroesOfHat.Entity.Hats
{
    /// <summary>
    /// A hero's hat slots, in the order of its hatCollection.
    /// </summary>
    public enum HatType
    {
        Archer,
        Jester,
        Dragon
    }
}
