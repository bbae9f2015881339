/*
 * Lists the air phase steps: taking off, flying in, and default.
 */
namespace HeroesOfHat.Entity.Characters.Enemies
{
    public enum AirPhaseState
    {
        TakingOff, FlyingIn, Default
    }
}
