/*
 * Lists the venus fly trap animation states: idle, charge and shut.
 */
namespace HeroesOfHat.Entity.Characters
{
    public enum VenusFlyTrapAnimationState
    {
        Idle,
        Charge,
        Shut,
    }
}
