/*
 * A plain data record for one visual effect, with public mutable fields and a private constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace HeroesOfHat.VisualEffects
{
    public struct VisualEffect
    {
        public float alpha;
        public Quaternion rotation;
        public float lifeTime;
        public VisualEffectType type;
        public Vector3 pos;
        public bool isEnabled;
        public float scale;
        public Vector2 transitionMod;
        public Vector3 diffuse;

        /// <summary>
        /// The only way to get the constructor's values: type None, zero position, transition and
        /// lifetime, full alpha, unit scale, identity rotation, white diffuse and disabled. Writing
        /// new VisualEffect() instead leaves alpha and scale at 0.
        /// </summary>
        public static VisualEffect EmptyEffect()
        {
            return new VisualEffect(VisualEffectType.None, Vector3.Zero, Vector2.Zero, 0f);
        }

        private VisualEffect(VisualEffectType t, Vector3 loc, Vector2 transitionMod, float time)
        {
            alpha = 1.0f;
            rotation = Quaternion.Identity;
            lifeTime = time;
            pos = loc;
            isEnabled = false;
            type = t;
            scale = 1f;
            diffuse = Vector3.One;
            this.transitionMod = transitionMod;
        }
    }
}
