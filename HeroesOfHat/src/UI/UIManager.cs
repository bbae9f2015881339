/*
 * Draws the gameplay heads-up display from one texture atlas: a row of three collectable pages
 * near the top centre, one HUD per hero in a screen corner, and a pulsing join prompt in corners
 * no hero occupies while spawning is allowed. Each hero HUD shows lives, a ten-segment health bar,
 * three hat buttons and a goblin face. The constructor first cuts the atlas into regions, then
 * derives every screen position from those region sizes and the current UI scale. RenderUI runs
 * once per frame inside a single SpriteBatch Begin/End pair and hands each hero's corner to
 * RenderActiveHUD, which calls the button and expression helpers. When the static UISizeLevel
 * setter changes the shared scale, the next RenderUI notices and recomputes the positions.
 */
namespace HeroesOfHat.UI
{
    using HeroesOfHat.Camera;
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.Entity.Hats;
    using HeroesOfHat.Scenes;
    using HeroesOfHat.Users;
    using static HeroesOfHat.Utility.HoHConstants;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    /// <summary>
    /// One instance serves a GamePlayScene and goes through it for content, the sprite batch,
    /// heroes, collectables and the spawn flag; hero and collectable state is read fresh every
    /// frame.
    /// </summary>
    public sealed class UIManager
    {
        /// <summary>
        /// Scale factors for the small, medium and large UI sizes, indexed by the UISize value;
        /// they must stay ascending because UISizeLevel's getter treats them as upper bounds.
        /// </summary>
        private static float[] UIsizes = new float[3] { 0.45f, 0.65f, 0.85f };

        /// <summary>
        /// Each member's numeric value is its slot in UIRegions, so the 51 members must match
        /// UIAtlasRegionCount. RenderUI reaches Press_Start as P1_Icon minus one and the player
        /// icons as P1_Icon plus the quadrant index, so Press_Start must stay directly before
        /// P1_Icon and P1 to P4 must stay consecutive.
        /// </summary>
        private enum UIRegion
        {
            Button_Inactive,
            Button_Charged,
            Health_Empty,
            Health_Half,
            Health_Full,
            Health_Word,
            Health_HeartEmpty,
            Health_HeartFull,
            Page_Empty,
            Page_Full,
            Archer_Empty,
            Archer_ButtonUp,
            Archer_ButtonDown,
            Archer_Arrow,
            Archer_Platform,
            Jester_Empty,
            Jester_ButtonUp,
            Jester_ButtonDown,
            Jester_Bomb,
            Jester_Throw,
            Jester_Detonate,
            Dragon_Empty,
            Dragon_ButtonUp,
            Dragon_ButtonDown,
            Dragon_Fireball,
            Dragon_Glide,
            Dragon_Dash,
            Idle_Back,
            Idle_Face,
            Dead_Back,
            Dead_Face,
            Excitement_Back,
            Excitement_Face,
            Concentration_Back,
            Concentration_Face,
            Scared_Back,
            Scared_Face,
            Scared_Sweat,
            Pain_Back,
            Pain_Face,
            Exhausted_Back,
            Exhausted_Face,
            Exhausted_Sweat,
            Victory_Face,
            Victory_Shades,

            Press_Start,

            P1_Icon,
            P2_Icon,
            P3_Icon,
            P4_Icon,

            Backboard
        };

        /// <summary>
        /// Members are used as indexes 0 to 2 into UIsizes, so their order must follow that array.
        /// </summary>
        public enum UISize
        {
            small,
            medium,
            large
        };

        //Screen segment origin locations  //*screen origin is the top left
        private Vector2[] baseHUDLoc;       //*vectors area the left hand corners of the 4 ui quadrants

        //Render Constants
        private readonly float ANIMATION_TIME = 0.1f;

        //Widget Sizing
        private readonly int UIAtlasRegionCount = 51;

        //XOffsets to go from one corner to the other
        private Vector2 offset_BackboardLoc;

        /// <summary>
        /// These offsets are relative to a quadrant corner from baseHUDLoc (the collectable ones to
        /// quadrant 0), are already multiplied by UIScale, and are rebuilt together by
        /// generateOffsets.
        /// </summary>
        private Vector2 offset_LifeWordLoc;
        private Vector2 offset_LifeHeartLoc;
        /// <summary>
        /// Vertical step between the two life hearts: 1.1 heart heights, leaving a small gap.
        /// </summary>
        private float offset_LifeHeartHeight;

        private Vector2 offset_CollectableLoc;
        /// <summary>
        /// Packs three steps for the collectable row: X moves from the first page to the second,
        /// then Y (negative) and Z move from the second to the third, shifting it back left and
        /// down.
        /// </summary>
        private Vector3 offset_CollectableIteration;

        private Vector2 offset_HealthLoc;
        /// <summary>
        /// Horizontal step between health segments, rounded to whole pixels.
        /// </summary>
        private float offset_Health;

        private Vector2 offset_HatButtonLoc;
        /// <summary>
        /// Horizontal step between the three hat buttons, 1.1 button widths.
        /// </summary>
        private float offset_HatButton;

        /// <summary>
        /// Subtracted from the active button's position to place the charge flair up and left of
        /// it.
        /// </summary>
        private Vector2 offset_FlairCharge;

        /// <summary>
        /// Press-start placements for quadrants in the left column (even indexes) and right column
        /// (odd indexes); offset_PIcon then centres the player icon inside the press-start image.
        /// </summary>
        private Vector2 offset_PressStartLeft;
        private Vector2 offset_PressStartRight;
        private Vector2 offset_PIcon;

        private Texture2D UIAtlas;
        private TextureRegion[] UIRegions;
        /// <summary>
        /// One flag per quadrant, indexed by playerIntIndex: set while drawing hero HUDs and read
        /// by the press-start loop later in the same frame, which clears each flag it finds set.
        /// </summary>
        private bool[] isDrawn;
        private GamePlayScene parentScene;

        /// <summary>
        /// Copy of GameConstants.UISIZE that the current offsets were built with; a mismatch in
        /// RenderUI triggers a rebuild.
        /// </summary>
        private float UIScale = GameConstants.UISIZE;

        /// <summary>
        /// Flips every ANIMATION_TIME seconds and chooses between the upright and the vertically
        /// flipped charge flair.
        /// </summary>
        private bool chargeFlairTicker;
        /// <summary>
        /// Seconds left until the next ticker flip; counts down from ANIMATION_TIME.
        /// </summary>
        private float animationTimer;

        /// <summary>
        /// Regions must exist before generateOffsets runs, since every offset is computed from
        /// region widths and heights.
        /// </summary>
        public UIManager(GamePlayScene parentScene)
        {
            this.parentScene = parentScene;
            UIAtlas = parentScene.Content.Load<Texture2D>("UI/UIAtlas");
            UIRegions = new TextureRegion[UIAtlasRegionCount];
            isDrawn = new bool[GameConstants.MAX_USERS];
            generateRegions();
            generateOffsets();
            animationTimer = ANIMATION_TIME;
        }

        public void RenderUI(CameraBase camera, GameTime gameTime)
        {
            // Subtracts frame time and, once the timer reaches zero or less, resets it to the full
            // interval and flips the ticker; at 0.1 seconds that is about ten flips per second,
            // and a single long frame still yields only one flip.
            animationTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (animationTimer <= 0)
            {
                animationTimer = ANIMATION_TIME;
                chargeFlairTicker = !chargeFlairTicker;
            }

            // A UISizeLevel change only writes GameConstants.UISIZE; this comparison is what
            // rebuilds the cached positions before anything is drawn at the new scale.
            if (GameConstants.UISIZE != UIScale)
            {
                UIScale = GameConstants.UISIZE;
                generateOffsets();
            }

            SpriteBatch batch = parentScene.SceneManager.SpriteBatch;
            // The device's blend and depth-stencil states are captured before drawing and written
            // back after End, so later draws see the same states as before this call.
            BlendState oldState = batch.GraphicsDevice.BlendState;
            DepthStencilState oldState2 = parentScene.SceneManager.SpriteBatch.GraphicsDevice.DepthStencilState;
            batch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            //Draw Base Animation Sprites
            batch.Begin();

            //Draw throught the global UI/Collectables
            Vector2 position = baseHUDLoc[0] + offset_CollectableLoc;
            //Get current index of collectables (b/c the amount isn't known at compile time)
            Func<int, int> tmpcalc = (int i) => parentScene.Collectables[i]?.isCollected == true ? (int)UIRegion.Page_Full : (int)UIRegion.Page_Empty;
            // tmpcalc turns a collectable index into Page_Full when that entry is collected and
            // Page_Empty otherwise, including when the entry is null. Indexes 0, 1 and 2 are read,
            // so Collectables must hold at least three entries.
            UIRegions[tmpcalc(0)].Draw(batch, position, UIScale);
            position.X += offset_CollectableIteration.X;
            UIRegions[tmpcalc(1)].Draw(batch, position, UIScale);
            // With a 78 by 72 page at scale 0.65, X is 30.42, Y is -10.14 and Z is 9.36, so the
            // third page ends 20.28 right of and 9.36 below the first.
            position.X += offset_CollectableIteration.Y;
            position.Y += offset_CollectableIteration.Z;
            UIRegions[tmpcalc(2)].Draw(batch, position, UIScale);

            int x;
            Hero tmphero;
            Vector2 tmpvector;
            //Draw throught every player, drawing their HUD if they're in the game
            for (x = 0; x < GameConstants.MAX_USERS; x++)
            {
                //if their index is within the hero list (e.x. Heroes.Count = 3, max=4; 2 is the highest valid index AKA (Count(3)-1))
                if (x <= parentScene.Heroes.Count - 1)
                {
                    //get their hero instance
                    tmphero = parentScene.Heroes[x];
                    //use their base index as an offset to get the hero quadrant of the HUD
                    tmpvector = baseHUDLoc[tmphero.owningPlayer.playerIntIndex];
                    // The corner comes from the owning player's index, not the hero's place in the
                    // list, so a player with index 2 keeps the bottom-left corner even when theirs
                    // is the only hero. Heroes beyond MAX_USERS are never drawn.
                    RenderActiveHUD(tmpvector, tmphero);
                    //mark that this UI quadrant location has been succesfully drawn
                    isDrawn[tmphero.owningPlayer.playerIntIndex] = true;
                }
            }

            float opac;
            if (parentScene.canSpawn)
            {
                // Opacity follows the absolute sine of twice the game time, pulsing from 0 to 1
                // and back every pi/2, about 1.57, seconds.
                opac = (float)Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 2.0));
                // A quadrant whose flag is set skips the prompt and has its flag cleared, so the
                // next frame starts fresh for it.
                for (x = 0; x < GameConstants.MAX_USERS; x++)
                {
                    //Draw unused HUD locations with pressStart
                    if (!isDrawn[x])
                    {

                        // Press_Start sits at P1_Icon minus one in UIRegion, and the quadrant's
                        // own icon at P1_Icon plus x, so quadrant 2 shows P3_Icon.
                        int regionIndex = (int)UIRegion.P1_Icon;
                        Vector2 finalPos = baseHUDLoc[x];
                        // Quadrants 0 and 2 lie in the left column and 1 and 3 in the right, so
                        // the prompt is centred at 40% or 60% of the backboard width.
                        if (x % 2 == 0)
                            finalPos += offset_PressStartLeft;
                        else
                            finalPos += offset_PressStartRight;

                        // Only the prompt fades with opac; the icon drawn over it stays fully
                        // opaque.
                        UIRegions[regionIndex - 1].Draw(batch, finalPos, UIScale, opac);
                        UIRegions[regionIndex + x].Draw(batch, finalPos + offset_PIcon, UIScale);
                    }
                    else
                        isDrawn[x] = false;
                }
            }
            batch.End();
            parentScene.SceneManager.SpriteBatch.GraphicsDevice.DepthStencilState = oldState2;
            parentScene.SceneManager.SpriteBatch.GraphicsDevice.BlendState = oldState;
        }

        /// <summary>
        /// Draws one hero's HUD at a quadrant corner in back-to-front order: backboard, lives,
        /// health bar, hat buttons, charge flair, then the face on top. It adds to the batch
        /// RenderUI has begun, whose default settings keep call order, so it must only run between
        /// that Begin and End.
        /// </summary>
        private void RenderActiveHUD(Vector2 location, Hero hero)
        {
            SpriteBatch batch = parentScene.SceneManager.SpriteBatch;

            //backboard
            Vector2 position = location + offset_BackboardLoc;
            UIRegions[(int)UIRegion.Backboard].Draw(batch, position, UIScale);

            //Lifedisplay
            position = location + offset_LifeWordLoc;
            UIRegions[(int)UIRegion.Health_Word].Draw(batch, position, UIScale);
            position = location + offset_LifeHeartLoc;
            // Two hearts are stacked vertically, and heart x is full when Lives exceeds x: 1 life
            // shows full then empty, 2 or more show both full, 0 or fewer show both empty.
            int tmpempty = (int)UIRegion.Health_HeartEmpty, tmpfull = (int)UIRegion.Health_HeartFull;
            int x;
            for (x = 0; x < 2; x++)
            {
                if (hero.Lives > x)
                    UIRegions[tmpfull].Draw(batch, position, UIScale);
                else
                    UIRegions[tmpempty].Draw(batch, position, UIScale);
                position.Y += offset_LifeHeartHeight;
            }

            //HealthDisplay
            float hp = hero.Health;
            position = location + offset_HealthLoc;
            Color tmpcolor;
            // The tint depends on total health, so every filled segment shares one colour: 70 and
            // up green, from 40 to just under 70 yellow, below 40 red.
            if (hp >= 70)
                tmpcolor = DisplayConstants.GREEN;
            else if (hp >= 40)
                tmpcolor = DisplayConstants.YELLOW_LIGHT;
            else
                tmpcolor = DisplayConstants.RED_LIGHT;
            // tmphalf holds Health_Empty and tmpempty holds Health_Half; in the partial case
            // below, the untinted Health_Empty image goes first and the tinted Health_Half image
            // is laid over it.
            tmpfull = (int)UIRegion.Health_Full;
            tmpempty = (int)UIRegion.Health_Half;
            int tmphalf = (int)UIRegion.Health_Empty;
            // Ten segments of 10 points each; hp drops by 10 after each, so it is the health left
            // for the current segment. Above 5 gives a full tinted segment, above 0 up to 5 a
            // partial one, otherwise an empty one. Health 43 runs 43, 33, 23, 13, 3, -7: four full
            // yellow segments, one partial, five empty; Health 47 shows five full, since its fifth
            // value is 7.
            for (x = 0; x < 10; x++)
            {
                if (hp > 5)
                    UIRegions[tmpfull].Draw(batch, position, UIScale, tmpcolor);
                else
                {
                    if (hp > 0)
                    {
                        UIRegions[tmphalf].Draw(batch, position, UIScale);
                        UIRegions[tmpempty].Draw(batch, position, UIScale, tmpcolor);
                    }
                    else
                        UIRegions[tmphalf].Draw(batch, position, UIScale);
                }
                hp -= 10;
                position.X += offset_Health;
            }

            //Hat Ability UI display
            //hat button locations
            position = location + offset_HatButtonLoc;
            // Records where the charged active hat's button was drawn; Vector2.Zero means no flair
            // is needed.
            Vector2 tmpvector = Vector2.Zero;
            for (x = 0; x < 3; x++)
            {
                // Slots 0, 1 and 2 always use archer, jester and dragon art, whatever hat is
                // stored there. A null slot draws the empty button, the slot equal to activeHat
                // draws its live state, and any other filled slot draws the idle button with its
                // first icon.
                if (hero.hatCollection[x] == null)
                {
                    //no hat
                    drawEmptyButton(hero, position, x);
                }
                else if (hero.activeHat != null && hero.activeHat.Equals(hero.hatCollection[x]))
                {
                    //active hat
                    drawActiveButton(hero.hatCollection[x], position, x);
                    //flair marker
                    if (hero.hatCollection[x].isCharged)
                        tmpvector = position;
                }
                else
                {
                    //inactive hat
                    drawAvailableButton(position, x);
                }
                position.X += offset_HatButton;
            }
            // Drawn after all three buttons so it lands over them; Button_Charged is 70 pixels
            // against a 48-pixel button, and shifting by 12 unscaled pixels roughly centres it
            // around the button.
            if (tmpvector != Vector2.Zero)
            {
                tmpvector -= offset_FlairCharge;
                // Alternating between normal and vertically flipped draws on each ticker flip
                // makes the flair flicker.
                if (chargeFlairTicker)
                    UIRegions[(int)UIRegion.Button_Charged].Draw(parentScene.SceneManager.SpriteBatch,
                        tmpvector, UIScale, DisplayConstants.YELLOW_LIGHT);
                else
                    UIRegions[(int)UIRegion.Button_Charged].Draw(parentScene.SceneManager.SpriteBatch, tmpvector, UIScale, DisplayConstants.YELLOW_LIGHT, SpriteEffects.FlipVertically, 0);
            }

            //Expression
            renderExpression(location, hero);
        }

        /// <summary>
        /// Draws the pressed button while hat.isHeld, otherwise the raised one, then an icon for
        /// the move the hat would perform. For jester and dragon, hasSecondaryCondition wins over
        /// isHeldAtLeast, so detonate or glide shows even while held; the archer slot checks only
        /// isHeldAtLeast, choosing platform over arrow. Only the hat's flags are read.
        /// </summary>
        private void drawActiveButton(Hat hat, Vector2 location, int hatIndex)
        {
            switch (hatIndex)
            {
                case 0:
                    //recently used condition (button press/use)
                    if (hat.isHeld)
                        UIRegions[(int)UIRegion.Archer_ButtonDown].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    else
                        UIRegions[(int)UIRegion.Archer_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);

                    //primary/secondary(hold) conditions
                    if (hat.isHeldAtLeast)
                    {
                        //held state2
                        UIRegions[(int)UIRegion.Archer_Platform].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    else
                    {
                        //held state1
                        UIRegions[(int)UIRegion.Archer_Arrow].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    break;
                case 1:
                    if (hat.isHeld)
                        UIRegions[(int)UIRegion.Jester_ButtonDown].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    else
                        UIRegions[(int)UIRegion.Jester_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);

                    if (hat.hasSecondaryCondition)
                    {
                        //state3 detonate
                        UIRegions[(int)UIRegion.Jester_Detonate].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    else if (hat.isHeldAtLeast)
                    {
                        //state2 throw
                        UIRegions[(int)UIRegion.Jester_Throw].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    else
                    {
                        //state1 deploy bomb
                        UIRegions[(int)UIRegion.Jester_Bomb].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    break;
                default:
                    if (hat.isHeld)
                        UIRegions[(int)UIRegion.Dragon_ButtonDown].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    else
                        UIRegions[(int)UIRegion.Dragon_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);

                    if (hat.hasSecondaryCondition)
                    {
                        //state3
                        UIRegions[(int)UIRegion.Dragon_Glide].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    else if (hat.isHeldAtLeast)
                    {
                        //state2
                        UIRegions[(int)UIRegion.Dragon_Dash].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    else
                    {
                        //state1
                        UIRegions[(int)UIRegion.Dragon_Fireball].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the slot's empty button and, while the player holds that slot's hat input (Hat1,
        /// Hat2 or Hat3 from their layout), lays the inactive overlay on it, so pressing a slot
        /// with no hat still shows a response.
        /// </summary>
        private void drawEmptyButton(Hero hero, Vector2 location, int hatIndex)
        {
            switch (hatIndex)
            {
                case 0:
                    UIRegions[(int)UIRegion.Archer_Empty].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    if (hero.owningPlayer.Input.IsHeld(hero.owningPlayer.Input.Layout.Hat1))
                        UIRegions[(int)UIRegion.Button_Inactive].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
                case 1:
                    UIRegions[(int)UIRegion.Jester_Empty].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    if (hero.owningPlayer.Input.IsHeld(hero.owningPlayer.Input.Layout.Hat2))
                        UIRegions[(int)UIRegion.Button_Inactive].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
                default:
                    UIRegions[(int)UIRegion.Dragon_Empty].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    if (hero.owningPlayer.Input.IsHeld(hero.owningPlayer.Input.Layout.Hat3))
                        UIRegions[(int)UIRegion.Button_Inactive].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
            }
        }

        /// <summary>
        /// Look for an owned but inactive hat: raised button plus the first-state icon; unlike the
        /// empty button it does not react to input.
        /// </summary>
        private void drawAvailableButton(Vector2 location, int hatIndex)
        {
            switch (hatIndex)
            {
                case 0:
                    UIRegions[(int)UIRegion.Archer_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    UIRegions[(int)UIRegion.Archer_Arrow].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
                case 1:
                    UIRegions[(int)UIRegion.Jester_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    UIRegions[(int)UIRegion.Jester_Bomb].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
                default:
                    UIRegions[(int)UIRegion.Dragon_ButtonUp].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    UIRegions[(int)UIRegion.Dragon_Fireball].Draw(parentScene.SceneManager.SpriteBatch, location, UIScale);
                    break;
            }
        }

        /// <summary>
        /// Draws the face at the quadrant corner itself, while the backboard starts 20% of the face
        /// width right and 10% of its height down, so the face sits above and to the left with its
        /// right part over the backboard. Backs and extras such as sweat and shades are untinted;
        /// only the face takes hero.Color.
        /// </summary>
        private void renderExpression(Vector2 location, Hero hero)
        {
            SpriteBatch batch = parentScene.SceneManager.SpriteBatch;

            switch (hero.ExpressionModule.Expression)
            {
                case GoblinExpression.Dead:
                    UIRegions[(int)UIRegion.Dead_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Dead_Face].Draw(batch, location, UIScale, hero.Color);
                    break;
                case GoblinExpression.Excitement:
                    UIRegions[(int)UIRegion.Excitement_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Excitement_Face].Draw(batch, location, UIScale, hero.Color);
                    break;
                case GoblinExpression.Concentration:
                    UIRegions[(int)UIRegion.Concentration_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Concentration_Face].Draw(batch, location, UIScale, hero.Color);
                    break;
                case GoblinExpression.Scared:
                    UIRegions[(int)UIRegion.Scared_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Scared_Face].Draw(batch, location, UIScale, hero.Color);
                    UIRegions[(int)UIRegion.Scared_Sweat].Draw(batch, location, UIScale);
                    break;
                case GoblinExpression.Exhausted:
                    UIRegions[(int)UIRegion.Exhausted_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Exhausted_Face].Draw(batch, location, UIScale, hero.Color);
                    UIRegions[(int)UIRegion.Exhausted_Sweat].Draw(batch, location, UIScale);
                    break;
                case GoblinExpression.Victory:
                    // Victory reuses the idle back, with the shades drawn over the tinted face.
                    UIRegions[(int)UIRegion.Idle_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Victory_Face].Draw(batch, location, UIScale, hero.Color);
                    UIRegions[(int)UIRegion.Victory_Shades].Draw(batch, location, UIScale);
                    break;
                case GoblinExpression.Pain:
                    UIRegions[(int)UIRegion.Pain_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Pain_Face].Draw(batch, location, UIScale, hero.Color);
                    break;
                // Idle and any expression not listed above fall back to the idle back and face.
                default:
                    UIRegions[(int)UIRegion.Idle_Back].Draw(batch, location, UIScale);
                    UIRegions[(int)UIRegion.Idle_Face].Draw(batch, location, UIScale, hero.Color);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds every cached position from region sizes and UIScale; it must run after
        /// generateRegions and again whenever UIScale changes. All values are screen pixels with
        /// the origin at the top left.
        /// </summary>
        private void generateOffsets()
        {
            //backboard size: the rough size required to cover the 'main' 4 ui elements
            //approx. 1.3 healthbars-tall, 2.2 button halves wide

            Rectangle screenRect = new Rectangle(20, 20, Utility.HoHConstants.DisplayConstants.SCREEN_WIDTH - 20, Utility.HoHConstants.DisplayConstants.SCREEN_HEIGHT - 20);

            //Position the quadrant UI locs
            float w = (UIRegions[(int)UIRegion.Backboard].Width + UIRegions[(int)UIRegion.Idle_Face].Width * 0.3f) * UIScale;
            // A quadrant is as wide as the backboard plus 30% of the face and as tall as the face:
            // at 0.65 with a 571-wide backboard and a 255 by 155 face, w is (571 + 76.5) x 0.65 =
            // 420.875 and h is 100.75.
            float h = UIRegions[(int)UIRegion.Idle_Face].Height * UIScale;
            // The order top-left, top-right, bottom-left, bottom-right is what playerIntIndex
            // selects and what the even/odd test in RenderUI relies on; right and bottom corners
            // are pulled in by w and h from the rectangle's edges.
            baseHUDLoc = new Vector2[4] {
                new Vector2(screenRect.Left,screenRect.Top),                      //Top left
                new Vector2((screenRect.Right - w),screenRect.Top),               //Top right
                new Vector2(screenRect.Left,(screenRect.Bottom - h)),             //Bottom left
                new Vector2((screenRect.Right - w),screenRect.Bottom - h)         //Bottom right
            };

            // At scale 0.65 this is about (33.15, 10.08); most offsets below are measured from it.
            offset_BackboardLoc = new Vector2(UIRegions[(int)UIRegion.Idle_Face].Width * 0.2f * UIScale,
                                               UIRegions[(int)UIRegion.Idle_Face].Height * 0.1f * UIScale);

            // Both prompt offsets centre the press-start image on a point at mid-height of the
            // backboard, 60% across for the right column and 40% for the left, by subtracting half
            // the image size from that point.
            offset_PressStartRight = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.6f * UIScale - UIRegions[(int)UIRegion.Press_Start].Width * 0.5f * UIScale,
                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.5f * UIScale - UIRegions[(int)UIRegion.Press_Start].Height * 0.5f * UIScale);
            offset_PressStartLeft = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.4f * UIScale - UIRegions[(int)UIRegion.Press_Start].Width * 0.5f * UIScale,
                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.5f * UIScale - UIRegions[(int)UIRegion.Press_Start].Height * 0.5f * UIScale);
            // Centres a player icon inside the press-start image; it is added on top of the prompt
            // position.
            offset_PIcon = new Vector2(UIRegions[(int)UIRegion.Press_Start].Width * 0.5f * UIScale - UIRegions[(int)UIRegion.P1_Icon].Width * 0.5f * UIScale,
                                        UIRegions[(int)UIRegion.Press_Start].Height * 0.5f * UIScale - UIRegions[(int)UIRegion.P1_Icon].Height * 0.5f * UIScale);

            offset_LifeWordLoc = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.39f * UIScale,
                                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.25f * UIScale);
            offset_LifeHeartLoc = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.33f * UIScale,
                                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.35f * UIScale);
            offset_LifeHeartHeight = UIRegions[(int)UIRegion.Health_HeartEmpty].Height * 1.1f * UIScale;

            // Measured from quadrant 0's corner, this puts the first page near the horizontal
            // middle of the screen and level with the top of the upper backboards.
            offset_CollectableLoc = new Vector2(screenRect.Width * 0.5f - UIRegions[(int)UIRegion.Page_Empty].Width * 0.5f * UIScale,
                                              offset_BackboardLoc.Y);
            offset_CollectableIteration = Vector3.Zero;
            offset_CollectableIteration.X = UIRegions[(int)UIRegion.Page_Empty].Width * 0.6f * UIScale;
            offset_CollectableIteration.Y = -(UIRegions[(int)UIRegion.Page_Empty].Width * 0.2f) * UIScale;
            offset_CollectableIteration.Z = UIRegions[(int)UIRegion.Page_Empty].Height * 0.2f * UIScale;

            offset_HealthLoc = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.395f * UIScale,
                                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.5f * UIScale);
            // Rounded so each segment step is a whole number of pixels; an 11-wide segment at 0.65
            // gives 7.865, which becomes 8.
            offset_Health = (float)Math.Round(UIRegions[(int)UIRegion.Health_Empty].Width * 1.1f * UIScale);

            // The button row starts 62% across the backboard, with its vertical centre at 55% of
            // the backboard height, found by subtracting half a button height.
            offset_HatButtonLoc = new Vector2(offset_BackboardLoc.X + UIRegions[(int)UIRegion.Backboard].Width * 0.62f * UIScale,
                                            offset_BackboardLoc.Y + UIRegions[(int)UIRegion.Backboard].Height * 0.55f * UIScale - UIRegions[(int)UIRegion.Archer_Empty].Height * 0.5f * UIScale);
            offset_HatButton = UIRegions[(int)UIRegion.Archer_Empty].Width * 1.1f * UIScale;

            // A quarter of the 48-pixel button in each direction; RenderActiveHUD subtracts it to
            // move the flair up and left.
            offset_FlairCharge = new Vector2(UIRegions[(int)UIRegion.Archer_ButtonDown].Width * 0.25f * UIScale,
                                            UIRegions[(int)UIRegion.Archer_ButtonDown].Height * 0.25f * UIScale);
        }

        /// <summary>
        /// Fills all 51 slots, one per UIRegion member. The numbers are each region's position and
        /// size in the atlas, so moving art in the image means changing them here; generateOffsets
        /// reads the sizes.
        /// </summary>
        private void generateRegions()
        {
            UIRegions[(int)UIRegion.Backboard] = new TextureRegion(UIAtlas, 0, 70, 571, 118);                 //BackBoard
            UIRegions[(int)UIRegion.Press_Start] = new TextureRegion(UIAtlas, 510, 498, 410, 60);               //"Press Start To Join"(arial 28)

            UIRegions[(int)UIRegion.Button_Inactive] = new TextureRegion(UIAtlas, 727, 70, 48, 48);           //Button Inactive
            UIRegions[(int)UIRegion.Button_Charged] = new TextureRegion(UIAtlas, 0, 0, 70, 70);                 //Button Chargeable
            UIRegions[(int)UIRegion.P1_Icon] = new TextureRegion(UIAtlas, 775, 70, 78, 79);                     //P1 Icon
            UIRegions[(int)UIRegion.P2_Icon] = new TextureRegion(UIAtlas, 853, 70, 78, 79);                     //P2 Icon
            UIRegions[(int)UIRegion.P3_Icon] = new TextureRegion(UIAtlas, 931, 70, 78, 79);                     //P3 Icon
            UIRegions[(int)UIRegion.P4_Icon] = new TextureRegion(UIAtlas, 0, 963, 78, 79);                      //P4 Icon

            UIRegions[(int)UIRegion.Page_Empty] = new TextureRegion(UIAtlas, 571, 70, 78, 72);                  //Collectable Empty Page
            UIRegions[(int)UIRegion.Page_Full] = new TextureRegion(UIAtlas, 649, 70, 78, 72);                   //Collectable Full Page

            //Health
            UIRegions[(int)UIRegion.Health_Empty] = new TextureRegion(UIAtlas, 598, 0, 11, 35);                //Empty Health 1
            UIRegions[(int)UIRegion.Health_Full] = new TextureRegion(UIAtlas, 598, 35, 11, 35);                 //Full Health
            UIRegions[(int)UIRegion.Health_Half] = new TextureRegion(UIAtlas, 609, 0, 11, 35);                  //Empty Health 2
            UIRegions[(int)UIRegion.Health_HeartEmpty] = new TextureRegion(UIAtlas, 620, 0, 28, 25);            //Healthheart Empty
            UIRegions[(int)UIRegion.Health_HeartFull] = new TextureRegion(UIAtlas, 620, 25, 28, 25);            //Healthheart FULL
            UIRegions[(int)UIRegion.Health_Word] = new TextureRegion(UIAtlas, 648, 0, 124, 27);                 //"Lives:"

            //Button UI images
            //Archer Button
            UIRegions[(int)UIRegion.Archer_Arrow] = new TextureRegion(UIAtlas, 70, 0, 48, 48);
            UIRegions[(int)UIRegion.Archer_ButtonDown] = new TextureRegion(UIAtlas, 166, 0, 48, 48);
            UIRegions[(int)UIRegion.Archer_ButtonUp] = new TextureRegion(UIAtlas, 262, 0, 48, 48);
            UIRegions[(int)UIRegion.Archer_Empty] = new TextureRegion(UIAtlas, 214, 0, 48, 48);
            UIRegions[(int)UIRegion.Archer_Platform] = new TextureRegion(UIAtlas, 118, 0, 48, 48);

            //Dragon Button
            UIRegions[(int)UIRegion.Dragon_ButtonDown] = new TextureRegion(UIAtlas, 310, 0, 48, 48);
            UIRegions[(int)UIRegion.Dragon_ButtonUp] = new TextureRegion(UIAtlas, 406, 0, 48, 48);
            UIRegions[(int)UIRegion.Dragon_Empty] = new TextureRegion(UIAtlas, 358, 0, 48, 48);
            UIRegions[(int)UIRegion.Dragon_Fireball] = new TextureRegion(UIAtlas, 502, 0, 48, 48);
            UIRegions[(int)UIRegion.Dragon_Glide] = new TextureRegion(UIAtlas, 550, 0, 48, 48);
            UIRegions[(int)UIRegion.Dragon_Dash] = new TextureRegion(UIAtlas, 454, 0, 48, 48);

            //Jester Button
            UIRegions[(int)UIRegion.Jester_Bomb] = new TextureRegion(UIAtlas, 964, 0, 48, 48);
            UIRegions[(int)UIRegion.Jester_ButtonDown] = new TextureRegion(UIAtlas, 772, 0, 48, 48);
            UIRegions[(int)UIRegion.Jester_ButtonUp] = new TextureRegion(UIAtlas, 868, 0, 48, 48);
            UIRegions[(int)UIRegion.Jester_Detonate] = new TextureRegion(UIAtlas, 916, 0, 48, 48);
            UIRegions[(int)UIRegion.Jester_Empty] = new TextureRegion(UIAtlas, 820, 0, 48, 48);
            UIRegions[(int)UIRegion.Jester_Throw] = new TextureRegion(UIAtlas, 1012, 0, 48, 48);

            //Expression Regions
            //Idle
            UIRegions[(int)UIRegion.Idle_Back] = new TextureRegion(UIAtlas, 0, 188, 255, 155);
            UIRegions[(int)UIRegion.Idle_Face] = new TextureRegion(UIAtlas, 0, 343, 255, 155);

            //Concentration
            UIRegions[(int)UIRegion.Concentration_Back] = new TextureRegion(UIAtlas, 0, 498, 255, 155);
            UIRegions[(int)UIRegion.Concentration_Face] = new TextureRegion(UIAtlas, 0, 653, 255, 155);

            //Dead
            UIRegions[(int)UIRegion.Dead_Back] = new TextureRegion(UIAtlas, 255, 188, 255, 155);
            UIRegions[(int)UIRegion.Dead_Face] = new TextureRegion(UIAtlas, 0, 808, 255, 155);

            //Excitement
            UIRegions[(int)UIRegion.Excitement_Back] = new TextureRegion(UIAtlas, 510, 188, 255, 155);
            UIRegions[(int)UIRegion.Excitement_Face] = new TextureRegion(UIAtlas, 765, 188, 255, 155);

            //Scared
            UIRegions[(int)UIRegion.Scared_Back] = new TextureRegion(UIAtlas, 255, 808, 255, 155);
            UIRegions[(int)UIRegion.Scared_Face] = new TextureRegion(UIAtlas, 510, 558, 255, 155);
            UIRegions[(int)UIRegion.Scared_Sweat] = new TextureRegion(UIAtlas, 765, 558, 255, 155);

            //Exhausted
            UIRegions[(int)UIRegion.Exhausted_Back] = new TextureRegion(UIAtlas, 255, 343, 255, 155);
            UIRegions[(int)UIRegion.Exhausted_Face] = new TextureRegion(UIAtlas, 510, 343, 255, 155);
            UIRegions[(int)UIRegion.Exhausted_Sweat] = new TextureRegion(UIAtlas, 765, 343, 255, 155);

            //Pain
            UIRegions[(int)UIRegion.Pain_Face] = new TextureRegion(UIAtlas, 255, 498, 255, 155);
            UIRegions[(int)UIRegion.Pain_Back] = new TextureRegion(UIAtlas, 255, 653, 255, 155);

            //Victory
            UIRegions[(int)UIRegion.Victory_Face] = new TextureRegion(UIAtlas, 510, 713, 255, 155);
            UIRegions[(int)UIRegion.Victory_Shades] = new TextureRegion(UIAtlas, 510, 868, 255, 155);
        }

        /// <summary>
        /// Static, so it reads and writes the shared GameConstants.UISIZE for every UIManager. The
        /// getter sorts the value into the first band it does not exceed: 0.5 reads as medium, 0.9
        /// as large. The setter stores the exact preset, medium storing 0.65, and any live
        /// UIManager rescales on its next RenderUI. Only the three defined members are valid, since
        /// the value indexes UIsizes.
        /// </summary>
        public static UISize UISizeLevel
        {
            get
            {
                if (GameConstants.UISIZE <= UIsizes[0])
                    return UISize.small;
                else if (GameConstants.UISIZE <= UIsizes[1])
                    return UISize.medium;
                else return UISize.large;
            }
            set
            {
                GameConstants.UISIZE = UIsizes[(int)value];
            }
        }
    }
}
