/*
 * Castle atlas regions: only the chandelier, then None as the last value.
 */
namespace HeroesOfHat.UI.Atlas
{
    public enum CastleRegion
    {
        Chandelier, None
    }
}
