/*
 * Base for world entities drawn from a skinned model; one constructor hands an ordinary model to
 * the base, and the other gives the base null and keeps the skinned model itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using XNAnimation;

namespace HeroesOfHat.Entity
{
    public abstract class AnimatedWorldEntity : WorldEntity
    {
        public SkinnedModel skinnedModel;

        public AnimatedWorldEntity(Microsoft.Xna.Framework.Graphics.Model mod, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine): base(mod, pos, rot, scl, engine)
        {
            
        }

        public AnimatedWorldEntity(SkinnedModel mod, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine) : base(null, pos, rot, scl, engine)
        {
            this.skinnedModel = mod;
        }
    }
}
