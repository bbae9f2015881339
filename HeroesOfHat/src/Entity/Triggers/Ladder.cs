using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// Trigger the lets a player climb a ladder
    /// </summary>
    public sealed class Ladder : Trigger, ITriggerTarget
    {
        #region Constructor

        /// <summary>
        /// Registers the ladder as its own trigger target, so OnTriggerEnter and OnTriggerExit on
        /// this object receive the enter and exit events.
        /// </summary>
        public Ladder(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager mgr)
            : base(m, pos, rot, scl, mgr)
        {
            this.AddLink(this);
        }

        #endregion

        /// <summary>
        /// Draws the ladder at the provided position/rotation/size.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Bone transforms are copied every frame but never used below; the mesh is placed by
            // the entity Transform alone.
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);

            for (int i = 0; i < this.drawMesh.Effects.Count; i++)
            {
                // The cast throws if the mesh was built with any effect other than BasicEffect.
                BasicEffect effect = (BasicEffect)drawMesh.Effects[i];

                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                effect.World = this.Transform;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }

            drawMesh.Draw();
        }

        /// <summary>
        /// Called when a character enters the ladder trigger
        /// </summary>
        /// <param name="trig">The Ladder</param>
        /// <param name="source">the character entering the trigger</param>
        /// <param name="time">Game time</param>
        public void OnTriggerEnter(Trigger trig, WorldEntity source, GameTime time)
        {
            Hero player = source as Hero;
            if (player != null)
            {
                //add the movement handler
                if (!player.InfoBillboard.IsActive)
                {
                    if (player.InfoBillboard.CurrentType == UI.HeroAtlasRegion.Tap_A)
                    {
                        player.InfoBillboard.IsActive = true;
                    }
                    else
                    {
                        if (player.InfoBillboard.SetBillboard(UI.HeroAtlasRegion.Tap_A))
                        {
                            player.InfoBillboard.IsActive = true;
                        }
                    }
                }
                player.ExpressionModule.SetExpression(UI.GoblinExpression.Concentration);
                // Appending puts the ladder handlers last, after the hero's own handlers, which
                // the jump handling below relies on when it walks the lists backwards.
                player.InteractionHandler.AddLast(this.heroInteractionHandler);
                // No movement handler is added on entry; climbing only starts once jump is pressed
                // while the ladder's movement handler is not last.
                player.ControlHandler.AddLast(this.heroControlHandler);

            }

        }

        /// <summary>
        /// Called when a character exits hte ladder trigger
        /// </summary>
        /// <param name="trig">The Ladder</param>
        /// <param name="source">the character entering the trigger</param>
        /// <param name="time">Game time</param>
        public void OnTriggerExit(Trigger trig, WorldEntity source, GameTime time)
        {
            //remove the movement handler
            Hero player = source as Hero;
            if (player != null)
            {
                // The same teardown runs in heroMovementHandler when the hero is no longer a
                // collider, so both paths end in the same state; keep them matched.
                player.ExpressionModule.SetExpression(UI.GoblinExpression.Concentration, UI.UIExpressionModule.CONCENTRATION_ROLLOFF_TIME);
                player.InteractionHandler.Remove(this.heroInteractionHandler);
                player.physicsGroup = PhysicsGroup.Free;
                player.MovementHandler.Remove(this.heroMovementHandler);
                player.ControlHandler.Remove(this.heroControlHandler);
                if (player.InfoBillboard.IsActive && player.InfoBillboard.CurrentType == UI.HeroAtlasRegion.Tap_A)
                {
                    player.InfoBillboard.IsActive = false;
                }
                if (player.Facing == FacingDirection.Left)
                {
                    // Restores the sideways facing that climbing replaced with
                    // Quaternion.Identity: a quarter turn about Up, positive for Left and negative
                    // otherwise.
                    player.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                }
                else
                {
                    player.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                }
                if(player.AnimationController.animationState != HeroAnimationState.Jump)
                    player.animationController.crossFadeToClip(HeroAnimationState.Jump);

            }


        }

        /// <summary>
        /// Move the player as they climb the ladder
        /// </summary>
        /// <param name="hero">The player climbing the ladder</param>
        /// <param name="gameTime">Game time</param>
        public void heroMovementHandler(Hero hero, GameTime gameTime)
        {
            // This catches a hero who left the trigger without an exit event reaching this
            // handler, and runs the full exit teardown.
            if (!this.colliders.ContainsKey(hero))
            {
                hero.ExpressionModule.SetExpression(UI.GoblinExpression.Concentration, UI.UIExpressionModule.CONCENTRATION_ROLLOFF_TIME);
                hero.InteractionHandler.Remove(this.heroInteractionHandler);
                hero.physicsGroup = PhysicsGroup.Free;
                hero.MovementHandler.Remove(this.heroMovementHandler);
                hero.ControlHandler.Remove(this.heroControlHandler);
                if (hero.InfoBillboard.IsActive && hero.InfoBillboard.CurrentType == UI.HeroAtlasRegion.Tap_A)
                {
                    hero.InfoBillboard.IsActive = false;
                }
                if (hero.Facing == FacingDirection.Left)
                {
                    hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                }
                else
                {
                    hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                }
                if (hero.AnimationController.animationState != HeroAnimationState.Jump)
                    hero.animationController.crossFadeToClip(HeroAnimationState.Jump);
                // Return so a hero who has left is not snapped back onto the ladder below.
                return;
            }

            hero.Rotation = Quaternion.Identity;
            // Snaps the hero to the ladder's X and to half the hero's width inside the trigger's
            // Max.Z face, keeping their current height.
            WorldManager.moveEntity(hero, new Vector3(this.Position.X, hero.Position.Y, AABB.Max.Z - (hero.Width/2)));

            // Only vertical stick input moves the hero; horizontal velocity is cleared. For
            // example, a stick Y of 0.5 gives half of LADDER_CLIMBING_SPEED.
            float move_speed = hero.owningPlayer.Input.MovementVector().Y * ClimbingConstants.LADDER_CLIMBING_SPEED;
            hero.velocity = new Vector3(0, move_speed, 0);
            if (Math.Abs(hero.velocity.Y) > 0)
            {
                if (hero.AnimationController.animationState != HeroAnimationState.RopeClimb)
                    hero.AnimationController.crossFadeToClip(HeroAnimationState.RopeClimb);
            }
            else
            {
                if (hero.AnimationController.animationState != HeroAnimationState.RopeClimbStop)
                    hero.AnimationController.crossFadeToClip(HeroAnimationState.RopeClimbStop);
            }

            // Adds the ladder's own velocity, so a moving ladder carries the climber along.
            hero.velocity += velocity;
        }

        /// <summary>
        /// Handle player interactions while climbing the ladder
        /// </summary>
        /// <param name="hero">The player climbing the ladder</param>
        /// <param name="gameTime">Game time</param>
        public void heroInteractionHandler(Hero hero, GameTime gameTime)
        {
			//if the hero's jump button is pressed
            if (hero.owningPlayer.Input.IsPressed(hero.owningPlayer.Input.Layout.Jump))
            {
				//if the hero isn't jumping off the ladder
                if (hero.MovementHandler.Last.Value == this.heroMovementHandler)
                {
                    //add a button billboard
                    if (!hero.InfoBillboard.IsActive)
                    {
                        if (hero.InfoBillboard.CurrentType == UI.HeroAtlasRegion.Tap_A)
                        {
                            hero.InfoBillboard.IsActive = true;
                        }
                        else
                        {
                            if (hero.InfoBillboard.SetBillboard(UI.HeroAtlasRegion.Tap_A))
                            {
                                hero.InfoBillboard.IsActive = true;
                            }
                        }
                    }
					//set the heroes normal handlers in place of the ladder handlers, and then
					//call them right away to set velocity
                    hero.MovementHandler.Remove(this.heroMovementHandler);
                    hero.physicsGroup = PhysicsGroup.Free;
                    // Marking the hero grounded lets the normal handler treat the press as a jump
                    // from the ground.
                    hero.IsGrounded = true;
                    hero.MovementHandler.Last.Value(hero, gameTime);
                    LinkedListNode<Hero.HeroInputDelegate> itr = hero.InteractionHandler.Last;
                    // Steps backwards to the ladder's interaction handler and calls the one just
                    // before it, the hero's normal interaction handler. This assumes the ladder's
                    // handler is in the list and is not first, otherwise it throws a null
                    // reference.
                    while (itr.Value.Target != this)
                    {
                        itr = itr.Previous;
                    }
                    itr.Previous.Value(hero, gameTime);
                    if (hero.Facing == FacingDirection.Left)
                    {
                        hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                    }
                    else
                    {
                        hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                    }
                    if(hero.AnimationController.animationState != HeroAnimationState.Jump)
                        hero.animationController.crossFadeToClip(HeroAnimationState.Jump);

                }
				//else move the hero away from the ladder
                else
                {
                    //remove the button billboard
                    if (hero.InfoBillboard.IsActive && hero.InfoBillboard.CurrentType == UI.HeroAtlasRegion.Tap_A)
                    {
                        hero.InfoBillboard.IsActive = false;
                    }
                    // Clears the jump flag and resets the active hat so the press that grabbed the
                    // ladder does not also jump or trigger the hat.
                    hero.JumpFlag = false;
                    if (hero.activeHat != null)
                    {
                        hero.activeHat.ResetHat(true);
                    }
					//remove the climbing handlers and replace them with normal handlers
                    if (hero.MovementHandler.Last.Value.Method.DeclaringType == typeof(Ladder))
                    {
                        hero.MovementHandler.RemoveLast();
                    }
                    hero.MovementHandler.AddLast(this.heroMovementHandler);
                    // Kinematic takes the climber out of free physics, so gravity does not act
                    // while climbing.
                    hero.physicsGroup = PhysicsGroup.Kinematic;
                }
            }
            
        }

		/// <summary>
		/// This is a hack to allow the player to attack while climbing the ladder.
		/// It owuld be prefered to refactors charaters' ControlHandlers to use
		/// Handler objects instead of LinkedLists so this hack wouldn't be neccesary.
		/// </summary>
        public void heroControlHandler(Hero hero, GameTime gameTime)
        {
            // While climbing, the ladder handler is last and nothing runs here. Off the ladder but
            // still inside the trigger, the hero's previous control handler is called, which lets
            // attacks work. It relies on the same list order as the interaction handler.
            if (hero.MovementHandler.Last.Value != this.heroMovementHandler)
            {
                LinkedListNode<Hero.HeroInputDelegate> itr = hero.ControlHandler.Last;
                while (itr.Value.Target != this)
                {
                    itr = itr.Previous;
                }
                itr.Previous.Value(hero, gameTime);
            }
        }
    }
}
