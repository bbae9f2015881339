using Microsoft.Xna.Framework;

namespace HeroesOfHat.UI.Billboarding
{
    /// <summary>
    /// Data only container for a billboard. Prevents problems with shared static variables that represent data between two time-based systems.
    /// </summary>
    public struct BillboardWrapper
    {
        /// <summary>
        /// Speed given to every new wrapper unless it is changed afterwards.
        /// </summary>
        public static readonly float DEFAULT_SPEED = 2f;

        public Vector3 InitialPosition;

        public Vector2 MovementRange;
        public float Speed;

        public BillboardMovement MovementType;

        public Billboard Billboard;

        public bool IsDynamic;

        public BillboardWrapper(Billboard bb, bool isDynamic)
        {
            this.IsDynamic = isDynamic;
            this.Billboard = bb;
            // Takes the billboard's position at construction as the origin of its movement.
            InitialPosition = bb.Position;
            MovementRange = Vector2.Zero;
            Speed = DEFAULT_SPEED;
            MovementType = BillboardMovement.Idle;
        }
    }
}
