/*
 * A boss-level trigger that breaks a chandelier's chain. In the fight phases FirstAir and
 * SecondGround, once the fight has started, a qualifying hit on the trigger sets a flag, and the
 * next Update takes out the trigger and the chain link and switches the chandelier platform to
 * PhysicsGroup.Free. A hit qualifies from a pushing hero, from a hero's Fireball or Arrow, or from
 * an Explosion of a hero's JesterJumpBomb. The trigger, the platform and the hero causing the hit
 * must all be on the same side of X = 0.
 */
namespace HeroesOfHat.Entity.Triggers
{
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.Entity.Characters.Enemies;
    using HeroesOfHat.Entity.Misc;
    using HeroesOfHat.Entity.Platforms;
    using HeroesOfHat.Entity.Projectiles;
    using HeroesOfHat.Entity.Projectiles.Hero_Specific;
    using HeroesOfHat.Levels;
    using HeroesOfHat.Scenes;
    using HeroesOfHat.Scenes.Levels;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class ChandelierBreak : Trigger, ITriggerTarget
    {
        private bool chainUnbroken;

        private bool breakChandelier;

        private bool hitGround;

        private GamePlayScene lvl;

        private Dragon dragon;

        public ChandelierBreak(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager)
            : base(m, pos, rot, scl, manager)
        
        {
            // chainUnbroken makes the break happen only once, even when several hits land in the
            // same frame.
            this.chainUnbroken = true;
            this.breakChandelier = false;
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BasicEffect effect in this.drawMesh.Effects)
            {
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                effect.World = Transform;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }

            this.drawMesh.Draw();

        }


        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            // The dragon is cached here, and Update reads it later; that works because
            // breakChandelier only becomes true in this method.
            this.dragon = ((BossLevel)this.WorldManager.level).Dragon;
            if (this.dragon.PhaseChandelier.platform != null)
            {
                if (this.dragon.CurrentPhase == FightPhaseState.FirstAir || this.dragon.CurrentPhase == FightPhaseState.SecondGround)
                {
                    // A positive product of X coordinates means both lie on the same side of X =
                    // 0, e.g. trigger X 5 and platform X 3 give 15, while platform X -3 gives -15
                    // and no break; an X of exactly 0 never matches.
                    if (this.chainUnbroken && this.dragon.PhaseChandelier.platform.Position.X * trigger.Position.X > 0 && this.dragon.StartFight)
                    {
                        // A hero breaks the chain only while under a Push effect, since GetRank
                        // returns -1 for an effect the hero doesn't have.
                        if (cause is Hero && trigger.Position.X * cause.Position.X > 0 && cause.StatusEffects.GetRank(HeroesOfHat.StatusEffects.StatusEffectType.Push) != -1)
                        {
                            this.breakChandelier = true;
                            this.chainUnbroken = false;
                            base.OnCollide(cause, time);
                        }
                        Projectile p = cause as Projectile;
                        if (cause is Fireball)
                        {
                            if (p.Owner is Hero && trigger.Position.X * p.Owner.Position.X > 0)
                            {
                                this.breakChandelier = true;
                                this.chainUnbroken = false;
                                base.OnCollide(cause, time);
                            }
                        }
                        if (cause is Arrow)
                        {
                            if (p.Owner is Hero && trigger.Position.X * p.Owner.Position.X > 0)
                            {
                                this.breakChandelier = true;
                                this.chainUnbroken = false;
                                base.OnCollide(cause, time);
                            }
                        }
                        if (cause is Explosion)
                        {
                            // For an explosion, the side check uses the bomb's owner's position,
                            // not the bomb's, and that owner must be a hero.
                            if (p.Owner is JesterJumpBomb && trigger.Position.X * ((JesterJumpBomb)p.Owner).Owner.Position.X > 0 && ((JesterJumpBomb)((Explosion)cause).Owner).Owner is Hero)
                            {
                                this.breakChandelier = true;
                                this.chainUnbroken = false;
                                base.OnCollide(cause, time);
                            }
                        }
                    }
                }
            }

        }
 
        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
        }

        public override void Update(GameTime time)
        {
            if (this.breakChandelier == true)
            {
                // This block runs on every Update while the flag stays true, removing the trigger
                // and link and freeing the chandelier platform.
                this.WorldManager.RemoveEntity(this);
                this.WorldManager.RemoveEntity(this.dragon.PhaseChandelier.link);
                this.dragon.PhaseChandelier.platform.physicsGroup = PhysicsGroup.Free;
            }
        }
    }
}
