/*
 * Base for hats that take over a hero's controls. Three Controls delegates (movement, interaction,
 * hatControls) hold the current handlers, and derived hats can swap them; ResetHat restores
 * movement and hatControls to their defaults. The hero's handlers are routed through the three
 * handler methods. The movement and interaction handlers hold back input while the hero is
 * attacking and release it once hatAttackTime seconds have passed since Hero.lastAttackTime.
 * heroControlHandler samples the hat's button and routes to either the hero's default control or
 * the hat's own. Six boolean states are packed in one BitArray behind properties, and isCharged
 * also toggles the hero's charge billboard.
 */
using System;
using System.Collections;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HeroesOfHat.Entity.Hats
{
    public abstract class Hat
    {
        #region Controls delegate
        protected delegate void Controls(GameTime gameTime);
        #endregion
        
        #region Fields
        
        protected Hat.Controls movement, interaction, hatControls;
        protected Model model;
        internal float hatAttackTime; //During this time, the hero should not be able to do anything at all, because he's attacking.
        #endregion

        #region BitArray Flags
        /// <summary>
        /// Bit 0 is isHeld, 1 isHeldAtLeast, 2 isReleased, 3 isCharged, 4 isAvailable and 5
        /// hasSecondaryCondition; all start false.
        /// </summary>
        BitArray hatFlags = new BitArray(6);
        #endregion

        #region Abstract methods
        protected abstract void defaultControls(GameTime gameTime); // Normal A controls.
        #endregion
        
        #region Constructor
        public Hat(Model model, Hero hero, ContentManager content)
        {
            this.model = model;
            // Hero must be assigned before isCharged, because the isCharged setter only hides the
            // charge billboard when Hero is not null.
            Hero = hero;
            isCharged = false;
            movement = new Hat.Controls(defaultMovement);
            interaction = new Hat.Controls(defaultInteraction);
            hatControls = new Hat.Controls(defaultControls);
        }
        #endregion

        #region Controls
        /// <summary>
        /// Reads the Hero property rather than the hero argument. With lastAttackTime 10.0 and
        /// hatAttackTime 0.5, calls at 10.4 seconds do nothing. The first call after 10.5 sets the
        /// hero Ready and moves in the same frame.
        /// </summary>
        public void heroMovementHandler(Hero hero, GameTime gameTime)
        {
            if (Hero.State != CharacterExclusiveState.Attacking)
            {
                movement(gameTime);
            }
            else // if he's attacking
            {
                if (gameTime.TotalGameTime.TotalSeconds - Hero.lastAttackTime > hatAttackTime)
                {
                    // We should have stopped attacking by now.
                    Hero.State = CharacterExclusiveState.Ready;
                    movement(gameTime);
                }
            }
        }

        public void heroInteractionHandler(Hero hero, GameTime gameTime)
        {
            if (Hero.State != CharacterExclusiveState.Attacking)
            {
                interaction(gameTime);
            }
            else // if he's attacking
            {
                if (gameTime.TotalGameTime.TotalSeconds - Hero.lastAttackTime > hatAttackTime)
                {
                    // We should have stopped attacking by now.
                    Hero.State = CharacterExclusiveState.Ready;
                    // Unlike the movement handler, ending the attack here also cross-fades the
                    // hero back to the Idle clip.
                    Hero.AnimationController.crossFadeToClip(HeroAnimationState.Idle);
                    interaction(gameTime);
                }
            }
        }

        public void heroControlHandler(Hero hero, GameTime gameTime)
        {
            // Button state is read before the Ready check, so isHeld and isReleased stay current
            // even in frames where the hat does nothing else.
            isHeld = hero.owningPlayer.Input.IsHeld(Button);
            isReleased = hero.owningPlayer.Input.IsReleased(Button);

            //there's something that's preventing the hero from actually attacking.
            if (Hero.State != CharacterExclusiveState.Ready) 
            {
                return;
            }
            
            // With the button neither held nor released, the hat is reset without stopping
            // vibration, and the hero's default control runs instead.
            if (!(isHeld || isReleased))
            {
                ResetHat(false);
                Hero.defaultControl(hero, gameTime);
            }
            else
            {
                hatControls(gameTime);
            }
        }
        #endregion

        /// <summary>
        /// Clearing isCharged also hides the charge billboard, while the interaction delegate is
        /// left as it is. Passing endVib as true additionally stops controller vibration through
        /// the owning player's input.
        /// </summary>
        public virtual void ResetHat(bool endVib)
        {
            isCharged = false;
            isHeldAtLeast = false;

            movement = new Hat.Controls(defaultMovement);
            hatControls = new Hat.Controls(defaultControls);
            
            if (endVib)
            {
                Hero.owningPlayer.Input.EndVibration();
            }
        }

        public virtual void Update(GameTime gameTime) { }

        protected virtual void defaultMovement(GameTime gameTime)
        {
            Hero.defaultMovement(Hero, gameTime);
        }

        protected virtual void defaultInteraction(GameTime gameTime)
        {
            Hero.defaultInteraction(Hero, gameTime);
        }

        public virtual void DrawOnHero(Matrix viewMatrix, Matrix projectionMatrix, float scale)
        {
            if (model == null)
            {
                return;
            }
            
            // Expects the hat model to contain a mesh named DrawMesh.
            ModelMesh hatMesh = model.Meshes["DrawMesh"];
            Matrix headTransform;

            foreach (BasicEffect effect in hatMesh.Effects)
            {
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(.33f, .33f, .33f);
                // Read inside the loop, so each effect gets the head bone's current absolute
                // transform.
                headTransform = Hero.AnimationController.animationController.GetBoneAbsoluteTransform("Head");
                                   
                // Applied left to right: hat scale, the head bone's absolute transform, hero
                // scale, hero rotation, a half turn about Y, then the hero's world position.
                effect.World = Matrix.CreateScale(scale) * headTransform * 
                               Matrix.CreateScale(HoHConstants.GameConstants.HERO_SCALE) *
                               Matrix.CreateFromQuaternion(Hero.Rotation) *
                               Matrix.CreateRotationY(MathHelper.Pi) * // rotate Hat facing same direction as hero.
                               Matrix.CreateTranslation(Hero.Position);
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }
            hatMesh.Draw();
        }
        
        #region Properties
        public Hero Hero { get; set; }
        
        public Model Model
        {
            get { return model; }
        }

        public Buttons Button { get; set; }

        public bool isHeld
        {
            get { return hatFlags[0]; }
            protected set { hatFlags[0] = value; }
        }

        public bool isHeldAtLeast
        {
            get { return hatFlags[1]; }
            protected set { hatFlags[1] = value; }
        }

        public bool isReleased
        {
            get { return hatFlags[2]; }
            protected set { hatFlags[2] = value; }
        }
        
        public bool isCharged
        {
            get { return hatFlags[3]; }
            // Setting true shows the Charge_Tick billboard on the hero and setting false hides it;
            // the billboard is left alone while Hero is null.
            protected set
            { 
                hatFlags[3] = value;
                if (Hero != null)
                {
                    if (value)
                    {
                        Hero.EffectBillboard.SetBillboard(UI.HeroAtlasRegion.Charge_Tick);
                        Hero.EffectBillboard.IsActive = true;
                    }
                    else
                    {
                        Hero.EffectBillboard.IsActive = false;
                    }
                }
            }
        }

        public bool isAvailable
        {
            get { return hatFlags[4]; }
            protected set { hatFlags[4] = value; }
        }

        public bool hasSecondaryCondition
        {
            get { return hatFlags[5]; }
            protected set { hatFlags[5] = value; }
        }

        public Model Weapon
        {
            get;
            set;
        }
        #endregion
    }
}
