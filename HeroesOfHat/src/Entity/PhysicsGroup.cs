namespace HeroesOfHat.Entity
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Describes how the entity is allowed to physically interact.
    /// </summary>
    public enum PhysicsGroup
    {
        /// <summary>
        ///     Free entities are completely free to physically interact.
        /// </summary>
        Free,

        /// <summary>
        ///     Fixed entities are immovable. Examples, Walls, floors.
        /// </summary>
        Fixed,

        /// <summary>
        ///     Platform entities are kinematic 
        ///     entities that the Hero entities can physically walk on. Examples are
        ///     rolling logs, moving platforms.
        /// </summary>
        Platform,

        /// <summary>
        ///     NoCollision entities are completely non-physical entities, meaning they have collision boxes
        ///     but do not engage in collision responses and resolvements.
        /// </summary>
        NoCollision,

        /// <summary>
        ///  Trigger objects.
        /// </summary>
        Trigger,

        /// <summary>
        ///     Projectiles act as arrows (Or ignore whatever is shooting them) Not to
        ///     be used as a generic physics group
        /// </summary>
        Projectile,

        /// <summary>
        ///     Kinematic objects can be pushed by any rigidbody object, and are most often 
        ///     Platforms
        /// </summary>
        Kinematic, 

        ///<summary>
        ///  KillerKrystal; these objects kill everything that comes into it.
        /// </summary>
        KillerKrystal,

        /// <summary>
        ///  Entities that exist only on the local client.
        /// </summary>
        ClientOnly
    }
}
