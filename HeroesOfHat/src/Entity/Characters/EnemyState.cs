namespace HeroesOfHat.Entity.Characters
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///     The behaviour states of an enemy.
    /// </summary>
    public enum EnemyState
    {
        /// <summary>
        /// Engaging in an attack pattern
        /// </summary>
        Attacking,

        // Engaging in an alt attack pattern
        Attacking_alt,
        
        // Enemy is waiting for the attack CD to give up
        AttackCD,

        /// <summary>
        /// Is cycling through set pattern
        /// </summary>
        Cycling,

        /// <summary>
        /// Enemy is charging barrier
        /// </summary>
        ChargingUP,

        /// <summary>
        /// Moving in a charge attack after ChargingUP.
        /// </summary>
        Charging,

        /// <summary>
        /// Dead State
        /// </summary>
        Dead,
        /// <summary>
        /// Busy interacting with something.
        /// </summary>
        Interacting,
        /// <summary>
        /// Chasing a target.
        /// </summary>
        Pursuing,
        /// <summary>
        /// Enemy is in a state of knock down / execution-able
        /// </summary>
        Stunned,
        /// <summary>
        /// Enemy is on fire
        /// </summary>
        OnFire,
        /// <summary>
        /// Enemy is returning to path
        /// </summary>
        Returning,

        /// <summary>
        /// Default activity
        /// </summary>
        Default
    }

    
    
}
