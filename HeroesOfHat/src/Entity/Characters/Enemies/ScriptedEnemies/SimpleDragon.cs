/*
 * Drives a flying boss that follows the closest hero inside a fixed box and fires a three-way
 * fireball spread every two seconds. Only touching a chandelier can hurt it. Update moves it each
 * frame and runs a small state machine: Flying counts down to Shooting, Shooting calls Shoot,
 * which fires once and returns to Flying, and WaitingToRespawn counts down to Revive. OnCollide
 * sends chandelier contact to HandleDeath, which spends one of three hits per life. The last hit
 * sets Dead and calls EndGame, which lays out collectables and a level-finish trigger, while
 * Respawn restores all three hits.
 */
namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    using HeroesOfHat.Entity.Platforms;
    using HeroesOfHat.Entity.Projectiles;
    using HeroesOfHat.StatusEffects;
    using static HeroesOfHat.Utility.HoHConstants;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using XNAnimation;

    /// <summary>
    /// The dragon's life is counted by hitTimes rather than by health, and ApplyDamage is
    /// overridden to do nothing.
    /// </summary>
    class SimpleDragon : Enemy
    {
        /// <summary>
        /// Update acts on Flying, Shooting and WaitingToRespawn. Dead stops all movement and
        /// shooting until Respawn is called.
        /// </summary>
        enum DragonState
        {
            Dead,
            Flying,
            Shooting,
            WaitingToRespawn
        }

        /// <summary>
        /// Seconds of Flying between volleys; timeBeforeNextShoot is reset to this after each
        /// countdown.
        /// </summary>
        static readonly float SHOOT_INTERVAL = 2;
        /// <summary>
        /// MIN_X..MAX_X and MIN_Y..MAX_Y bound the point the dragon steers toward. The hero's
        /// position is clamped into this box, so the dragon follows the hero only inside these
        /// limits and otherwise hovers at the nearest edge.
        /// </summary>
        static readonly float MIN_X = 98;
        static readonly float MAX_X = 135;
        static readonly float MIN_Y = -28;
        static readonly float MAX_Y = -10;
        /// <summary>
        /// Units per second. Vertical and horizontal speeds are separate because Update sets the Y
        /// and X velocity independently.
        /// </summary>
        static readonly float VERTICAL_SPEED = 8;
        static readonly float HORIZONTAL_SPEED = 5;
        /// <summary>
        /// The three fireball directions are unit vectors, so every fireball moves at this same
        /// speed.
        /// </summary>
        static readonly float FIREBALL_SPEED = 8;
        /// <summary>
        /// Dead zone around the target on each axis. Within 0.25 the axis velocity is zeroed, which
        /// keeps the dragon from overshooting and reversing every frame around the target.
        /// </summary>
        static readonly float FUDGE_FACTOR = 0.25f;
        /// <summary>
        /// Seconds spent in WaitingToRespawn after a non-final hit before Revive runs.
        /// </summary>
        static readonly float RESPAWN_TIME = 10;
        /// <summary>
        /// Horizontal speed of the knockback given to a hero touching the dragon. Its sign is
        /// chosen per collision so the hero is pushed away.
        /// </summary>
        static readonly float KNOCK_BACK_SPEED = 20;
        static readonly float KNOCK_BACK_TIME = 0.3f; // the time the knockback effect lasts

        /// <summary>
        /// Holds the skinned model's clips and bone transforms. It is updated every frame, draws
        /// the dragon and supplies the bone used to place fireballs.
        /// </summary>
        DragonAnimationController dac;
        DragonState dragonState;
        /// <summary>
        /// Counts down only in Flying; reaching zero or below switches to Shooting.
        /// </summary>
        float timeBeforeNextShoot;
        float respawnTimeLeft;
        bool hitFlag;
        /// <summary>
        /// Hits left before the final death. It is public, so other code can read or change it.
        /// Revive leaves it as it is, and Respawn restores it to 3.
        /// </summary>
        public int hitTimes = 3;

        /// <summary>
        /// The rotation and scale arguments are not passed on: the base gets a fixed quarter turn
        /// about Y and unit scale, and Rotation is then set to face left to match Facing. The
        /// Kinematic group is used while flying; HandleDeath switches it to Free, and Revive or
        /// Respawn set it back.
        /// </summary>
        public SimpleDragon(SkinnedModel model, Vector3 position, Quaternion rotation, Vector3 scale, Levels.WorldManager engine)
            : base(model, position, Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(90)), new Vector3(1, 1, 1), engine)
        {
            // The first volley comes after a full interval.
            timeBeforeNextShoot = SHOOT_INTERVAL;
            Facing = FacingDirection.Left;
            dragonState = DragonState.Flying;
            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -((float)Math.PI / 2));
            physicsGroup = PhysicsGroup.Kinematic;
            dac = new DragonAnimationController(this, model, engine.level.Content);
            // With animationState already Fly, the Flying check in Update does not crossfade to
            // Fly again on the first frames.
            dac.animationState = DragonAnimationState.Fly;
            dac.crossFadeToClip(DragonAnimationState.Fly);
        }

        public override void Update(GameTime gameTime)
        {
            // The base update and the animation run even when Dead, so the death clip keeps
            // playing after the early return below.
            base.Update(gameTime);
            dac.Update(gameTime);
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (dragonState == DragonState.Dead)
                return;
            Hero hero;
            // heroPosition drives facing, steering and the side on which fireballs spawn.
            Vector3 heroPosition = FindClosestHeroPosition(out hero);
            // face hero to shoot eventually, and move towards the hero as well
            if (dragonState != DragonState.WaitingToRespawn)
            {
                // The dragon turns only when the hero is strictly on the other side; an equal X
                // keeps the current facing. Facing and Rotation change together because Shoot
                // reads Facing for its directions.
                if (heroPosition.X < Position.X && Facing == FacingDirection.Right)
                {
                    Facing = FacingDirection.Left;
                    Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -((float)Math.PI / 2));
                }
                else if (heroPosition.X > Position.X && Facing == FacingDirection.Left)
                {
                    Facing = FacingDirection.Right;
                    Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, ((float)Math.PI / 2));
                }
                // Example: a hero at Y = -40 clamps to -28. With the dragon at -20 the gap is 8,
                // which is above the dead zone, and the target is lower, so the velocity becomes
                // straight down at 8.
                float targetY = MathHelper.Clamp(heroPosition.Y, MIN_Y, MAX_Y);
                if (Math.Abs(targetY - Position.Y) < FUDGE_FACTOR)
                {
                    // These assignments replace the whole vector, so X and Z are zeroed here and X
                    // is set again below.
                    velocity = Vector3.Zero;
                }
                else if (targetY < Position.Y)
                {
                    velocity = Vector3.Down * VERTICAL_SPEED;
                }
                else if (targetY > Position.Y)
                {
                    velocity = Vector3.Up * VERTICAL_SPEED;
                }
                // Example: a hero at X = 150 clamps to 135. A dragon at 120 gets velocity.X = +5;
                // at 134.9 it is within 0.25, so X stops.
                float targetX = MathHelper.Clamp(heroPosition.X, MIN_X, MAX_X);
                if (Math.Abs(targetX - Position.X) < FUDGE_FACTOR)
                {
                    velocity.X = 0;
                }
                else if (targetX < Position.X)
                {
                    velocity.X = -HORIZONTAL_SPEED;
                }
                else if (targetX > Position.X)
                {
                    velocity.X = HORIZONTAL_SPEED;
                }
            }
            // In WaitingToRespawn the steering block above is skipped, so velocity keeps whatever
            // value it last had.
            switch (dragonState)
            {
                case (DragonState.Flying):
                    {
                        // Once a non-Fly clip, such as the fire-breath clip started by Shoot, has
                        // finished, the dragon returns to the looping fly clip.
                        if (dac.animationState != DragonAnimationState.Fly && dac.animationController.HasFinished)
                        {
                            dac.crossFadeToClip(DragonAnimationState.Fly);
                            dac.animationController.LoopEnabled = true;
                        }
                        // Example: at 60 frames per second the countdown loses about 0.0167 per
                        // frame and reaches zero after about 120 Flying frames.
                        timeBeforeNextShoot -= elapsedSeconds;
                        if (timeBeforeNextShoot <= 0) // time to shoot
                        {
                            timeBeforeNextShoot = SHOOT_INTERVAL;
                            // Shooting lasts one frame because Shoot sets the state back to
                            // Flying. The timer is not decremented on that frame.
                            dragonState = DragonState.Shooting;
                        }
                        break;
                    }
                case (DragonState.Shooting):
                    {
                        Shoot(heroPosition, gameTime);
                        break;
                    }
                case (DragonState.WaitingToRespawn):
                    {
                        // Revive restores flying but keeps the reduced hitTimes.
                        respawnTimeLeft -= elapsedSeconds;
                        if (respawnTimeLeft <= 0)
                            Revive();
                        break;
                    }
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Drawing is handed entirely to the animation controller with the current matrices.
            dac.Draw(viewMatrix, projectionMatrix);
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Collisions are ignored while Dead or waiting. This also keeps repeated chandelier
            // contact from counting as extra hits.
            if (dragonState != DragonState.Dead && dragonState != DragonState.WaitingToRespawn)
            {
                // Chandelier contact is the only path to spending a hit, since ApplyDamage below
                // does nothing.
                if (other is Chandelier)
                {
                    HandleDeath();
                }
                Hero hero = other as Hero;
                if (hero != null)
                {
                    // A hero already under a Push effect of rank 1 or more is not knocked back
                    // again, so continuous contact does not restack the knockback every frame.
                    if (hero.StatusEffects.GetRank(StatusEffectType.Push) < 1)
                    {
                        // Example: with the dragon at X = 100 and the hero at 102, the dragon is
                        // to the hero's left. The speed is +20, and the hero is pushed toward
                        // larger X, away from the dragon.
                        float knockSpeed = Position.X < hero.Position.X ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;
                        LogicalStatusEffect knockEffect = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Weak, knockSpeed, KNOCK_BACK_TIME);
                        hero.StatusEffects.AddEffect(ref knockEffect);
                        Audio.AudioManager.PlaySound(Audio.AudioManager.DRAGON_WING);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores all damage, so weapons and fireballs cannot lower the dragon's hit count; only
        /// HandleDeath spends hits.
        /// </summary>
        public override void ApplyDamage(float damage)
        {
        }

        /// <summary>
        /// Example: hitTimes 3 becomes 2 and then 1, each time followed by RESPAWN_TIME seconds of
        /// waiting. The third hit makes it 0, sets Dead and spawns the EndGame layout.
        /// </summary>
        protected override void HandleDeath()
        {
            // Calls the base damage handler with zero, bypassing the empty override in this class.
            base.ApplyDamage(0);
            // hitFlag allows one hit per life; it is cleared in Revive and Respawn, so further
            // chandelier contacts before then are ignored.
            if (!hitFlag && dragonState != DragonState.WaitingToRespawn)
            {
                hitFlag = true;
                hitTimes--;
                if (hitTimes == 0)
                {
                    dragonState = DragonState.Dead;
                    EndGame();
                }
                else
                {
                    dragonState = DragonState.WaitingToRespawn;
                    respawnTimeLeft = RESPAWN_TIME;
                }
                // Switched from Kinematic to Free for the death or waiting period; Revive and
                // Respawn set it back.
                physicsGroup = PhysicsGroup.Free;
                dac.crossFadeToClip(DragonAnimationState.Die);
            }
        }

        /// <summary>
        /// Returns to Flying after a wait. hitTimes is untouched, so the hit count carries over
        /// between lives, and timeBeforeNextShoot resumes from its last value.
        /// </summary>
        public void Revive()
        {
            dragonState = DragonState.Flying;
            physicsGroup = PhysicsGroup.Kinematic;
            hitFlag = false;
        }

        /// <summary>
        /// Full reset back to three hits. hitFlag is cleared here as well.
        /// </summary>
        public override void Respawn()
        {
            // State and physics group are restored as in Revive. respawnTimeLeft and
            // timeBeforeNextShoot are left as they were.
            dragonState = DragonState.Flying;
            physicsGroup = PhysicsGroup.Kinematic;
            hitTimes = 3;
            hitFlag = false;
        }

        /// <summary>
        /// Places a fixed layout of collectables, all with id 3 and the same model, in columns that
        /// run downward from (96, -23, 0), then a level-finish trigger beyond the last one. The
        /// first collectable's size sets the grid: rows are height * 1.5 apart, and columns step by
        /// 0.75, 1.6 (altwidth) or 2.2 (bigwidth) widths.
        /// </summary>
        void EndGame()
        {
            Model collectableModel = WorldManager.level.Content.Load<Model>("Models/collectablepage");
            int id = 3;
            Vector3 startpos = new Vector3(96, -23, 0);
            Vector3 localpos = startpos;
            Collectable collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            float width = collectable.Width;
            float height = collectable.Height;
            // Example: with height 2, texthalfheight is 1 and each row step is 3, so a three-row
            // column sits at Y -23, -26 and -29.
            float texthalfheight = height * 0.5f;
            float altwidth = width * 1.6f;
            float bigwidth = width * 2.2f;
            // Every later collectable is spaced with the Width and Height read from this first
            // instance.
            WorldManager.AddEntity(collectable);

            localpos.X += width * 1.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            // Moves back halfway between the first two items and drops a row at a time, forming a
            // column below the gap between them.
            localpos.X -= width * 0.75f;
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            // Each new column resets Y to startpos.Y and advances X; Y then steps down one row per
            // collectable.
            localpos.Y = startpos.Y;
            localpos.X += altwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            // The middle row is skipped, so the second collectable of this column sits two rows
            // down.
            localpos.Y -= 2 * (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += altwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            // A single collectable on the bottom row, two row steps below the start.
            localpos.Y = startpos.Y - 2 * (height + texthalfheight);
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            // After a wider gap comes a zigzag. Each step moves half a width right, going down two
            // rows, then between the second and first rows, and finally back up to the top row.
            localpos.X += bigwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y += (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y += (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y += (height + texthalfheight);
            localpos.X += width * 0.5f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += altwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += altwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            // Two collectables on a diagonal, half a row and then a full row below the start, each
            // 0.75 width further right.
            localpos.Y = startpos.Y - (height + texthalfheight) * 0.5f;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight) * 0.5f;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            localpos.X += width * 0.75f;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);

            localpos.Y = startpos.Y;
            // In the last column the second item is only one height down, and the third is scaled
            // 1.2 instead of 2.
            localpos.X += bigwidth;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= height;
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 2, WorldManager);
            WorldManager.AddEntity(collectable);
            localpos.Y -= (height + texthalfheight);
            collectable = new Collectable(id, collectableModel, localpos, Quaternion.CreateFromAxisAngle(Vector3.Up, -90f), Vector3.One * 1.2f, WorldManager);
            WorldManager.AddEntity(collectable);

            Model triggerModel = WorldManager.level.Content.Load<Model>("Models/level_finish_trigger");
            // The trigger goes 1.1 altwidth (1.76 widths) right of the last collectable and 1.5
            // heights above it.
            WorldManager.AddEntity(new Triggers.LevelFinish(triggerModel, new Vector3(localpos.X + altwidth * 1.1f, localpos.Y + height * 1.5f, 0), Quaternion.Identity, Vector3.One, WorldManager));
        }

        /// <summary>
        /// The state is set back to Flying first, so each entry into Shooting fires exactly one
        /// volley before the fire-breath clip and sound play.
        /// </summary>
        void Shoot(Vector3 heroPosition, GameTime gameTime)
        {
            dragonState = DragonState.Flying;
            // The bone's absolute transform is in model space. Multiplying by the entity Transform
            // gives its world matrix, and transforming the origin through it gives the bone's
            // world position.
            Matrix bottomLipMatrix = dac.animationController.GetBoneAbsoluteTransform("BottomLip");
            Matrix combinedMatrix = bottomLipMatrix * Transform;
            Vector3 fireballLocation = Vector3.Transform(Vector3.Zero, combinedMatrix);
            // The spawn point is lowered by half the dragon's height and then moved half its width
            // toward the hero's side.
            fireballLocation.Y -= Height * 0.5f;
            if (heroPosition.X < fireballLocation.X)
            {
                fireballLocation.X -= Width * 0.5f;
            }
            else
            {
                fireballLocation.X += Width * 0.5f;
            }
            // Three unit directions toward the facing side: 45 degrees up, level and 45 degrees
            // down. Example: facing left, the first is about (-0.707, 0.707, 0), so at speed 8 its
            // velocity is about (-5.66, 5.66, 0).
            Vector3 facingDir = Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, 1, 0)) : Vector3.Normalize(new Vector3(1, 1, 0));
            Vector3 facingDir2 = Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, 0, 0)) : Vector3.Normalize(new Vector3(1, 0, 0));
            Vector3 facingDir3 = Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, -1, 0)) : Vector3.Normalize(new Vector3(1, -1, 0));
            // A quarter turn about Up, matching the dragon's own facing rotation.
            Quaternion rotation = Facing == FacingDirection.Left ? Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)Math.PI / 2) : Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI / 2);
            // The fireballs come from the world's shared pool, with this dragon as owner and the
            // standard lifetime, and still have to be added to the world below.
            Fireball fireball1 = (Fireball)WorldManager.FireballPool.Acquire(fireballLocation, rotation, Vector3.One, this, facingDir, Fireball.FIREBALL_LIFETIME, gameTime);
            Fireball fireball2 = (Fireball)WorldManager.FireballPool.Acquire(fireballLocation, rotation, Vector3.One, this, facingDir2, Fireball.FIREBALL_LIFETIME, gameTime);
            Fireball fireball3 = (Fireball)WorldManager.FireballPool.Acquire(fireballLocation, rotation, Vector3.One, this, facingDir3, Fireball.FIREBALL_LIFETIME, gameTime);
            // Direct damage comes from DragonConstants, with no status effects.
            fireball1.SetValues((float)DragonConstants.FIREBALL_DIRECT_DAMAGE, FIREBALL_SPEED * facingDir, new LogicalStatusEffect[] { });
            fireball2.SetValues((float)DragonConstants.FIREBALL_DIRECT_DAMAGE, FIREBALL_SPEED * facingDir2, new LogicalStatusEffect[] { });
            fireball3.SetValues((float)DragonConstants.FIREBALL_DIRECT_DAMAGE, FIREBALL_SPEED * facingDir3, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(fireball1);
            WorldManager.AddEntity(fireball2);
            WorldManager.AddEntity(fireball3);
            dac.crossFadeToClip(DragonAnimationState.FireBlowStraightAhead);
            Audio.AudioManager.PlaySound(Audio.AudioManager.DRAGON_FIRE_ONE);
        }
    }
}
