/*
 * Runs a ladder that slides back and forth along a path, is its own trigger target, and carries
 * heroes who climb it. Entering the trigger adds this ladder's interaction and control handlers to
 * the hero's handler lists and shows a Tap_A prompt. Pressing jump appends heroMovementHandler,
 * which pins the hero to the ladder's front face and adds the ladder's velocity to the climb. A
 * second jump, leaving the trigger, or dropping out of colliders detaches the hero again. Update
 * reverses the path at its ends and turns the spinner mesh.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;
using HeroesOfHat.UI;

namespace HeroesOfHat.Entity.Triggers
{
    public sealed class LadderBackForth : Trigger, ITriggerTarget
    {
        //The default start position of the move operation
        public Vector3 startPosition;
        //the default end position of the move operation
        public Vector3 endPosition;
        //the maximum distance that a ladder can travel along the path
        public float MaxDistance;
        /// <summary>
        /// Optional; Draw and Update skip all spinner work when the model has no mesh named
        /// Spinner.
        /// </summary>
        public ModelMesh spinnerMesh;
        public float spinnerRotation;

        public LadderBackForth( Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager mgr,Vector3 velocity,Vector3 endPos):base(m,pos,rot,scl,mgr)
        {
            // Linking the trigger to itself makes its own OnTriggerEnter and OnTriggerExit receive
            // the hero events.
            AddLink(this);
            startPosition = pos;
            endPosition = endPos;
            // MaxDistance is fixed here from the spawn position, and Update compares against it
            // for the rest of the ladder's life.
            MaxDistance = (Position - endPosition).Length();
            this.velocity = velocity;
            foreach (ModelMesh mesh in model.Meshes)
            {
                if (mesh.Name == "Spinner")
                {
                    spinnerMesh = mesh;
                    spinnerRotation = 0f;
                }
                else if (mesh.Name == "DrawMesh")
                {
                    // Draw relies on the model containing a mesh named DrawMesh.
                    drawMesh = mesh;
                }
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            //This is where the mesh orientation is set, as well 
            //as our camera and projection.
            foreach (BasicEffect be in drawMesh.Effects)
            {                 
                be.EnableDefaultLighting();
                be.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);                    
                be.World = Transform;
                be.View = viewMatrix;
                be.Projection = projectionMatrix;
            }
            //Draw the mesh, using the effects set above.
            drawMesh.Draw();
            if (spinnerMesh != null)
            {       
                foreach (BasicEffect be in spinnerMesh.Effects)
                {
                    be.EnableDefaultLighting();
                    be.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                    // The spin is applied before Transform, so it turns about the mesh's own Y
                    // axis.
                    be.World = Matrix.CreateRotationY(spinnerRotation)* Transform;
                    be.View = viewMatrix;
                    be.Projection = projectionMatrix;
                }
                //Draw the mesh, using the effects set above.
                spinnerMesh.Draw();
            }
        }

        public void OnTriggerEnter(Trigger trig, WorldEntity source, GameTime time)
        {
            // Only heroes interact with the ladder; other entities are ignored.
            Hero target = source as Hero;
            if (target != null)
            {
                if (!target.InfoBillboard.IsActive)
                {
                    // The prompt is reused if it already shows Tap_A. Otherwise it is switched,
                    // and only shown if SetBillboard accepts the change.
                    if (target.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_A)
                    {
                        target.InfoBillboard.IsActive = true;
                    }
                    else
                    {

                        if (target.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_A))
                        {
                            target.InfoBillboard.IsActive = true;
                        }
                    }
                }
                target.ExpressionModule.SetExpression(GoblinExpression.Concentration);
                // Only the interaction and control handlers are added here. The movement handler
                // is added when the hero presses jump.
                target.InteractionHandler.AddLast(heroInteractionHandler);
                target.ControlHandler.AddLast(heroControlHandler);
            }
        }

        public void OnTriggerExit(Trigger trig, WorldEntity source, GameTime time)
        {
            Hero target = source as Hero;
            if (target != null)
            {
                // This is the same detach sequence heroMovementHandler runs when the hero drops
                // out of colliders.
                target.ExpressionModule.SetExpression(GoblinExpression.Concentration, UIExpressionModule.CONCENTRATION_ROLLOFF_TIME);
                target.InteractionHandler.Remove(heroInteractionHandler);
                target.physicsGroup = PhysicsGroup.Free;
                // LinkedList.Remove returns false when the handler is absent, so this is harmless
                // for a hero who never climbed.
                target.MovementHandler.Remove(heroMovementHandler);
                target.ControlHandler.Remove(heroControlHandler);
                if (target.InfoBillboard.IsActive && target.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_A)
                {
                    target.InfoBillboard.IsActive = false;
                }
                // Climbing sets the rotation to identity, so the side-facing turn is restored from
                // Facing.
                if (target.Facing == (FacingDirection.Left))
                {
                    target.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                }
                else
                {
                    target.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                }
                if (target.AnimationController.animationState != HeroAnimationState.Jump)
                {
                    target.animationController.crossFadeToClip(HeroAnimationState.Jump);
                }
            }
        }

        /// <summary>
        /// Runs while the hero is attached. If the hero is no longer among the trigger's colliders,
        /// it detaches them and returns without moving them.
        /// </summary>
        public void heroMovementHandler(Hero hero, GameTime gameTime)
        {
            if (!colliders.ContainsKey(hero))
            {
                hero.ExpressionModule.SetExpression(GoblinExpression.Concentration, UIExpressionModule.CONCENTRATION_ROLLOFF_TIME);
                hero.InteractionHandler.Remove(heroInteractionHandler);
                hero.physicsGroup = PhysicsGroup.Free;
                hero.MovementHandler.Remove(heroMovementHandler);
                hero.ControlHandler.Remove(heroControlHandler);
                if (hero.InfoBillboard.IsActive && hero.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_A)
                {
                    hero.InfoBillboard.IsActive = false;
                }
                if (hero.Facing == (FacingDirection.Left))
                {
                    hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                }
                else
                {
                    hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                }
                if (hero.AnimationController.animationState != HeroAnimationState.Jump)
                {
                    hero.animationController.crossFadeToClip(HeroAnimationState.Jump);
                }
                return;
            }
            // Identity rotation turns the hero toward the ladder.
            hero.Rotation = Quaternion.Identity;
            // The hero is snapped to the ladder's X and to its front face, which is the box's
            // Max.Z less half the hero's width. Height is kept, so climbing alone changes Y.
            WorldManager.moveEntity(hero, new Vector3(Position.X, hero.Position.Y, AABB.Max.Z - (hero.Width/2f)));
            // Only the stick's Y drives the climb, with X and Z zeroed. Example: stick Y 0.5 with
            // the ladder moving at (2,0,0) gives (2, 0.5 × LADDER_CLIMBING_SPEED, 0).
            hero.velocity = new Vector3(
            0,
            hero.owningPlayer.Input.MovementVector.Invoke().Y * HoHConstants.ClimbingConstants.LADDER_CLIMBING_SPEED,
            0f);
            // RopeClimb plays while moving and RopeClimbStop while still, each started only if not
            // already playing.
            if (Math.Abs(hero.velocity.Y)>0f)
            {
                if (hero.AnimationController.animationState != HeroAnimationState.RopeClimb)
                {
                    hero.AnimationController.crossFadeToClip(HeroAnimationState.RopeClimb);
                }
            }
            else
            {
                if (hero.AnimationController.animationState != HeroAnimationState.RopeClimbStop)
                {
                    hero.AnimationController.crossFadeToClip(HeroAnimationState.RopeClimbStop);
                }
            }
            // The ladder's own velocity is added last so the hero rides along with it.
            hero.velocity += velocity;
        }

        public override void Update(GameTime gameTime)
        {
            // Passing MaxDistance from the start swaps the ends and reverses direction. Example:
            // start (0,0,0) and end (10,0,0) give MaxDistance 10. At 10.2 the start becomes
            // (10,0,0), and the ladder heads back.
            if ((startPosition - Position).Length() > MaxDistance)
            {
                Vector3 temp = startPosition;
                startPosition = endPosition;
                endPosition = temp;
                velocity = -velocity;
            }
            if (spinnerMesh != null)
            {
                if (velocity != Vector3.Zero)
                {
                    // The spinner turns one full turn per second while moving and a quarter turn
                    // per second while still, wrapped to [0, 2π).
                    spinnerRotation = (float)((spinnerRotation + Math.PI*2 * gameTime.ElapsedGameTime.TotalSeconds) % (Math.PI * 2));
                }
                else
                {
                    spinnerRotation = (float)((spinnerRotation + Math.PI/2 * gameTime.ElapsedGameTime.TotalSeconds) % (Math.PI * 2));
                }
            }
            base.Update(gameTime);
        }

        public void heroInteractionHandler(Hero hero, GameTime gameTime)
        {
            if (hero.owningPlayer.Input.IsPressed(hero.owningPlayer.Input.Layout.Jump))
            {
                // If this ladder's handler is the last movement handler, the hero is attached and
                // the jump detaches them.
                if (hero.MovementHandler.Last.Value == heroMovementHandler)
                {
                    if (!hero.InfoBillboard.IsActive)
                    {
                        if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_A)
                        {
                            hero.InfoBillboard.IsActive = true;
                        }
                        else
                        {

                            if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_A))
                            {
                                hero.InfoBillboard.IsActive = true;
                            }
                        }
                    }
                    hero.MovementHandler.Remove(heroMovementHandler);
                    hero.physicsGroup = PhysicsGroup.Free;
                    // The hero is marked grounded before the now-last movement handler runs in
                    // this same frame.
                    hero.IsGrounded = true;
                    hero.MovementHandler.Last.Value(hero, gameTime);
                    // Walks back from the tail to this ladder's own interaction entry and calls
                    // the entry before it, so the jump press reaches the handler that preceded the
                    // ladder.
                    LinkedListNode<Hero.HeroInputDelegate> i = hero.InteractionHandler.Last;
                    while (i.Value.Target!=this)
                    { 
                        i = i.Previous;
                    }
                    i.Previous.Value(hero, gameTime);
                    if (hero.Facing == (FacingDirection.Left))
                    {
                        hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                    }
                    else
                    {
                        hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                    }
                    if (hero.AnimationController.animationState != HeroAnimationState.Jump)
                    {
                        hero.animationController.crossFadeToClip(HeroAnimationState.Jump);
                    }
                }
                else
                {
                    if (hero.InfoBillboard.IsActive && hero.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_A)
                    {
                        hero.InfoBillboard.IsActive = false;
                    }
                    // Clearing JumpFlag keeps the press that attaches to the ladder from also
                    // making the hero jump. The active hat is reset as well.
                    hero.JumpFlag = false;
                    if (hero.activeHat != null)
                    {
                        hero.activeHat.ResetHat(true);
                    }
                    // A movement handler declared by Ladder is dropped first, so moving onto this
                    // ladder replaces that climb instead of stacking on it.
                    if (hero.MovementHandler.Last.Value.Method.DeclaringType==typeof(Ladder))
                    {
                        hero.MovementHandler.RemoveLast();
                    }
                    hero.MovementHandler.AddLast(heroMovementHandler);
                    // Kinematic physics lets heroMovementHandler set position and velocity
                    // directly while climbing.
                    hero.physicsGroup = PhysicsGroup.Kinematic;
                }
            }
        }

        public void heroControlHandler(Hero hero, GameTime gameTime)
        {
            // While attached, nothing is forwarded to earlier control handlers. Otherwise the call
            // passes to the control handler just before this ladder's entry, found the same way as
            // in heroInteractionHandler.
            if (hero.MovementHandler.Last.Value != heroMovementHandler)
            {
                LinkedListNode<Hero.HeroInputDelegate> i = hero.ControlHandler.Last;
                while (i.Value.Target != this)
                {
                    i = i.Previous;
                }
                i.Previous.Value(hero, gameTime);
            }
        }

    }
}
