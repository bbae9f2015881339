/*
 * Lists the attack moves, from biting to a downward fire blast, with None for no attack.
 */
namespace HeroesOfHat.Entity.Characters.Enemies
{
    public enum AttackState
    {
        Biting,
        TailSmack,
        FireBlowStand,
        TripleFireBall,
        FrontSlam,
        WingBat1,
        WingBat2,
        FireBlastDown,
        None
    }
}
