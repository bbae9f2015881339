/*
 * Lists the fight phases from before the control grab, through intro, ground, air and stunned
 * phases, to dead.
 */
namespace HeroesOfHat.Entity.Characters.Enemies
{
    public enum FightPhaseState
    {
        BeforeControlGrab,
        PreIntro,
        Intro,
        FirstGround,
        FirstAir,
        FirstStunned,
        SecondGround,
        SecondStunned,
        FinalNotExhausted,
        FinalExhausted,
        Dead
    }
}
