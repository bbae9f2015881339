/*
 * Wraps XNA GamePad polling and rumble for GameConstants.MAX_USERS player slots. Static arrays
 * indexed by player hold the shared state, and static Update must run once per frame. Update moves
 * each pad's current state into the previous slot, reads a fresh state, then steps each pad's
 * vibration ramp toward its target and sends it to the pad, scaled by VibrationScale. Each
 * UserInput instance is bound to one player index. It reads those arrays for edge-detected button
 * queries, a movement vector chosen from its control layout, and button hold timing. Its vibration
 * methods only set targets, rates and modes; the next Update applies them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Users.Input
{
    public class UserInput
    {
        /// <summary>
        /// Seconds for a full 0-to-1 ramp: the rate is 1 / 0.25 = 4 intensity units per second.
        /// </summary>
        private static readonly float DEFAULT_TRANSITION_TIME = 0.25f;

        public enum VibrationLevel
        {
            off     = 0,
            low     = 1,
            medium  = 2,
            high    = 3
        }

        /// <summary>
        /// Delegate for a function returning movement axis of a GamePad.
        /// </summary>
        public delegate Vector2 MovementDelegate();

        /// <summary>
        /// One slot per player; Update casts the slot index to PlayerIndex when polling.
        /// </summary>
        private static readonly GamePadState[] currentGamePadStates = new GamePadState[GameConstants.MAX_USERS];
        private static readonly GamePadState[] previousGamePadStates = new GamePadState[GameConstants.MAX_USERS];

        // Controller Vibration Variables
        private static bool[] cvPulse = new bool[GameConstants.MAX_USERS];                // Pulse Flag. Set to false when pulse is complete.
        /// <summary>
        /// Target intensity per player: X is the left motor and Y is the right motor, matching the
        /// argument order of GamePad.SetVibration in Update.
        /// </summary>
        private static Vector2[] cvTargetIntensity = new Vector2[] 
                                                                    { 
                                                                        Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero 
                                                                    };
        /// <summary>
        /// Unscaled intensity Update last sent for each motor; it moves toward cvTargetIntensity by
        /// rate times elapsed seconds each frame.
        /// </summary>
        private static Vector2[] cvIntensity = new Vector2[] 
                                                                    { 
                                                                        Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero 
                                                                    };
        /// <summary>
        /// Intensity units per second, always set as 1 / transitionTime by the vibration methods.
        /// </summary>
        private static float[] cvTransitionRate = new float[GameConstants.MAX_USERS];
        /// <summary>
        /// X and Y step independently. Update skips a player only when both are 0, so a finished
        /// ramp stops sending to the pad.
        /// </summary>
        private static Vector2[] cvMode = new Vector2[] 
                                                                    { 
                                                                        Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero 
                                                                    };                // -1 Decrease intensity, 0 Static, 1 Increase Intensity
        /// <summary>
        /// Multiplies both motors just before sending, so it changes strength without changing the
        /// ramp timing.
        /// </summary>
        public static float[] VibrationScale =                      // Vibration Scale per Player. Global.
            new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        /// <summary>
        /// Indexed by (int)VibrationLevel: off 0, low 0.25, medium 0.5, high 1.0.
        /// </summary>
        private static readonly float[] VibrationLevels = new float[] {
            0.0f, 0.25f, 0.5f, 1.0f
        };

        // Keep track of GamePad connectivity
        private static readonly bool[] gamePadWasConnected = new bool[GameConstants.MAX_USERS];


        /// <summary>
        /// Copies the current and previous states of all connected GamePads, then updates
        /// the currentGamePadState data up to date information.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // One pass per player slot handles both input state and vibration.
            for (int i = 0; i < currentGamePadStates.Length; i++)
            {
                // The copy must come before the new read; otherwise current and previous would
                // match and pressed and released checks could never fire.
                previousGamePadStates[i] = currentGamePadStates[i];
                currentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Update GamePad connectivity
                if (currentGamePadStates[i].IsConnected)
                {
                    gamePadWasConnected[i] = true;
                }

                // Controller Vibrations.
                if (cvMode[i] != Vector2.Zero)
                {
                    // Kept so that if the pad rejects SetVibration, the modes are restored and the
                    // ramp keeps running next frame.
                    Vector2 oldMode = cvMode[i];
                    // Rising step, e.g. rate 4 with a 0.016 s frame adds 0.064. On reaching the
                    // target the value clamps; a pulse then retargets 0 and falls at the same
                    // rate, so the default PlayPulse is 0.25 s up and 0.25 s down.
                    if (cvMode[i].X == 1)
                    {
                        cvIntensity[i].X += (float)gameTime.ElapsedGameTime.TotalSeconds * cvTransitionRate[i];
                        if (cvIntensity[i].X >= cvTargetIntensity[i].X)
                        {
                            cvIntensity[i].X = cvTargetIntensity[i].X;
                            if (!cvPulse[i])
                            {
                                cvMode[i].X = 0;
                            }
                            else
                            {
                                cvTargetIntensity[i].X = 0;
                                cvMode[i].X = -1;
                            }
                        }
                    }
                    else if (cvMode[i].X == -1)
                    {
                        // Falling step clamps at the target and stops the axis.
                        cvIntensity[i].X -= (float)gameTime.ElapsedGameTime.TotalSeconds * cvTransitionRate[i];
                        if (cvIntensity[i].X <= cvTargetIntensity[i].X)
                        {
                            cvIntensity[i].X = cvTargetIntensity[i].X;
                            cvMode[i].X = 0;
                        }
                    }

                    // The right motor (Y) follows the same rules as X.
                    if (cvMode[i].Y == 1)
                    {
                        cvIntensity[i].Y += (float)gameTime.ElapsedGameTime.TotalSeconds * cvTransitionRate[i];
                        if (cvIntensity[i].Y >= cvTargetIntensity[i].Y)
                        {
                            cvIntensity[i].Y = cvTargetIntensity[i].Y;
                            if (!cvPulse[i])
                            {
                                cvMode[i].Y = 0;
                            }
                            else
                            {
                                cvTargetIntensity[i].Y = 0;
                                cvMode[i].Y = -1;
                            }
                        }
                    }
                    else if (cvMode[i].Y == -1)
                    {
                        cvIntensity[i].Y -= (float)gameTime.ElapsedGameTime.TotalSeconds * cvTransitionRate[i];
                        if (cvIntensity[i].Y <= cvTargetIntensity[i].Y)
                        {
                            cvIntensity[i].Y = cvTargetIntensity[i].Y;
                            cvMode[i].Y = 0;
                        }
                    }
                    // Scaling happens only here; e.g. intensity 0.8 at the medium scale 0.5 sends
                    // 0.4.
                    bool test = GamePad.SetVibration((PlayerIndex)i, cvIntensity[i].X * VibrationScale[i], cvIntensity[i].Y * VibrationScale[i]);
                    if (!test)
                    {
                        cvMode[i] = oldMode;
                    }
                }
            }
        }

        public static void DisableAllControllerVibration()
        {
            // Every player ramps down to zero at rate 1 from their current intensity, so a full
            // motor takes one second to stop rather than cutting off.
            for (int i = 0; i < GameConstants.MAX_USERS; i++)
            {
                cvPulse[i] = false;

                cvTransitionRate[i] = 1.0f;
                cvTargetIntensity[i] = Vector2.Zero;
                cvMode[i] = -Vector2.One;
            }
        }

        /// <summary>
        /// Does a simple check for the availability of the 
        /// button and if its first press.
        /// </summary>
        public static bool IsPressed(Buttons button, int playerIndex)
        {
            // True only on the single frame the button goes from up to down.
            return (currentGamePadStates[playerIndex].IsButtonDown(button) && previousGamePadStates[playerIndex].IsButtonUp(button));
        }

        public static bool IsHeld(Buttons button, int playerIndex)
        {
            // Needs the button down in both frames, so it is false on the frame the press happens.
            return (currentGamePadStates[playerIndex].IsButtonDown(button) && previousGamePadStates[playerIndex].IsButtonDown(button));
        }

        /// <summary>
        /// True only on the frame the button goes from down to up.
        /// </summary>
        public static bool IsReleased(Buttons button, int playerIndex)
        {
            return (currentGamePadStates[playerIndex].IsButtonUp(button) && previousGamePadStates[playerIndex].IsButtonDown(button));
        }

        protected static bool WasGamePadConnected(int playerIndex)
        {
            return gamePadWasConnected[playerIndex];
        }

        protected static GamePadState GetCurrentGamePadState(int playerIndex)
        {
            return currentGamePadStates[playerIndex];
        }

        protected static GamePadState GetPreviousGamePadState(int playerIndex)
        {
            return previousGamePadStates[playerIndex];
        }

        /// <summary>
        /// Set by setMovement from the layout and evaluated on each call, so it always reads the
        /// latest polled state.
        /// </summary>
        public MovementDelegate MovementVector;
        private GamepadControls layout;
        private int playerIndex;

        // Tracks the individual user's button hold times.
        private System.Collections.Generic.Dictionary<int, float> holdTimes;
        /// <summary>
        /// Hold duration recorded when a button is released; GetLastHoldTime reads it and clears
        /// it.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, float> lastEndingHoldTimes;

        /// <summary>
        /// setMovement reads Layout.Movement, so it has to run after the layout is assigned.
        /// </summary>
        public UserInput(PlayerIndex playerIndex)
        {
            this.playerIndex = (int)playerIndex;
            this.layout = new GamepadControls(ControlScheme.Default);
            this.setMovement();

            this.holdTimes = new System.Collections.Generic.Dictionary<int, float>();
            this.lastEndingHoldTimes = new System.Collections.Generic.Dictionary<int, float>();
        }


        #region Movement Methods
        /// <summary>
        /// Uses IsHeld, so a D-pad direction counts only from its second frame down. Opposite
        /// directions cancel, and diagonals are not normalized: Up plus Right gives (1, 1), length
        /// about 1.41.
        /// </summary>
        private Vector2 movementVector_Buttons()
        {
            Vector2 tmp = Vector2.Zero;

            if (this.IsHeld(Buttons.DPadUp))
                tmp.Y += 1.0f;
            if (this.IsHeld(Buttons.DPadDown))
                tmp.Y -= 1.0f;

            if (this.IsHeld(Buttons.DPadLeft))
                tmp.X -= 1.0f;
            if (this.IsHeld(Buttons.DPadRight))
                tmp.X += 1.0f;

            return tmp;
        }

        /// <summary>
        /// Each stick axis lies in [-1, 1], so a corner can exceed length 1; clamping keeps the
        /// result inside the unit circle.
        /// </summary>
        private Vector2 movementVector_LeftStick()
        {
            Vector2 tmp = GetCurrentGamePadState(playerIndex).ThumbSticks.Left;
            if (tmp.Length() > 1)
                tmp.Normalize();

            return tmp;
        }

        private Vector2 movementVector_RightStick()
        {
            Vector2 tmp = GetCurrentGamePadState(playerIndex).ThumbSticks.Right;
            if (tmp.Length() > 1)
                tmp.Normalize();


            return tmp;
        }

        /// <summary>
        /// Sums D-pad and both sticks, then clamps. E.g. DPadRight (1, 0) plus left stick (0.5, 0)
        /// is (1.5, 0), which normalizes to (1, 0); opposing inputs cancel.
        /// </summary>
        private Vector2 movementVector_All()
        {
            Vector2 tmp = 
                this.movementVector_Buttons()      +
                this.movementVector_RightStick()   +
                this.movementVector_LeftStick();

            if (tmp.Length() > 1)
                tmp.Normalize();

            return tmp;
        }
        #endregion

        #region Input Events
        /// <summary>
        /// Checks to see if the button is available.
        /// </summary>
        public bool IsActive(Buttons layoutButton)
        {
            // True if the button is down now or was down last frame, so it stays true for one
            // frame after release.
            GamePadState state = GetCurrentGamePadState(playerIndex);

            if (state.IsButtonDown(layoutButton) || (GetPreviousGamePadState(playerIndex).IsButtonDown(layoutButton)))
                return true;

            return false;
        }

        /// <summary>
        /// Checks to see if a button, from this particular layout, was pressed.
        /// Should be called within Update loops. 
        /// This is similar to holding the button, but it works to see if its the first input press only.
        /// </summary>
        public bool IsPressed(Buttons layoutButton)
        {
            GamePadState state = GetCurrentGamePadState(playerIndex);

            if (state.IsButtonDown(layoutButton) && GetPreviousGamePadState(playerIndex).IsButtonUp(layoutButton))
                return true;

            return false;
        }


        /// <summary>
        /// Checks to see if a particular button, for this layout down.
        /// </summary>
        public bool IsHeld(Buttons layoutButton)
        {
            GamePadState state = GetCurrentGamePadState(playerIndex);

            if (state.IsButtonDown(layoutButton) && GetPreviousGamePadState(playerIndex).IsButtonDown(layoutButton))
                return true;

            return false;
        }

        /// <summary>
        /// Checks to see if a button, from this particular layout, was released.
        /// Should be called within Update loops. 
        /// </summary>
        public bool IsReleased(Buttons layoutButton)
        {
            GamePadState state = GetCurrentGamePadState(playerIndex);

            if (state.IsButtonUp(layoutButton) && GetPreviousGamePadState(playerIndex).IsButtonDown(layoutButton))
                return true;

            return false;
        }

        /// <summary>
        /// Returns true if holding at least the value of 'holdTime.'
        /// Calls without a hold time specified use the constant minimum hold time.
        /// </summary>
        public bool IsHeldAtLeast(Buttons button, float deltaTime)
        {
            // Uses InputConstants.MINIMUM_HOLD_TIME as the threshold.
            return IsHeldAtLeast(button, deltaTime, InputConstants.MINIMUM_HOLD_TIME);
        }

        public bool IsHeldAtLeast(Buttons button, float deltaTime, float holdTime)
        {
            // It adds deltaTime on every call, so it must be called once per frame per button. The
            // first call only registers the key and returns false. E.g. deltaTime 0.25 and
            // holdTime 0.5: the press frame resets to 0, then held frames reach 0.25, 0.5 and
            // 0.75, so the comparison is strict and it returns true on the third.
            int key = (int)button;
            // This is an intentional reassignment so starting calls work properly.
            if (!holdTimes.ContainsKey(key))
            {
                holdTimes[key] = 0f;
                lastEndingHoldTimes[key] = 0.0f;

                return false;
            }

            holdTimes[key] += deltaTime;
            if (!IsHeld(button))
            {
                // On the release frame the stored total includes this frame's deltaTime before the
                // counter is reset.
                if (IsReleased(button))
                    lastEndingHoldTimes[key] = holdTimes[key];
                holdTimes[key] = 0.0f;
                return false;
            }
            else
            {
                return holdTimes[key] > holdTime;
            }
        }
        #endregion

        #region Getters and Setters
        /// <summary>
        /// Changes the slot every query and vibration call on this instance uses; there is no
        /// getter.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            set { playerIndex = (int)value; }
        }

        public GamepadControls Layout
        {
            get { return layout; }
        }

        /// <summary>
        /// Rebuilds the layout and re-picks the movement source so the two stay consistent.
        /// </summary>
        public void SetLayout(ControlScheme layout)
        {
            this.layout = new GamepadControls(layout);
            this.setMovement();
        }

        /// <summary>
        /// Checks all the properties and sets the 
        /// proper movement vector for the user.
        /// </summary>
        private void setMovement()
        {
            // LeftStick or RightStick picks that stick alone, DPadUp picks the D-pad alone, and
            // any other value combines all three.
            switch(Layout.Movement)
            {
                case Buttons.LeftStick:
                {
                    this.MovementVector = new MovementDelegate(this.movementVector_LeftStick);
                    break;
                }

                case Buttons.RightStick:
                {
                    this.MovementVector = new MovementDelegate(this.movementVector_RightStick);
                    break;
                }
                case Buttons.DPadUp:
                {
                    this.MovementVector = this.MovementVector = new MovementDelegate(this.movementVector_Buttons);
                    break;
                }

                default:
                {
                    this.MovementVector = new MovementDelegate(this.movementVector_All);
                    break;
                }   
            }
        }

        /// <summary>
        /// Reflects the latest polled state, while WasConnected stays latched once a pad has been
        /// seen.
        /// </summary>
        public bool IsConnected
        {
            get { return GetCurrentGamePadState(playerIndex).IsConnected; }
        }

        public bool WasConnected
        {
            get { return WasGamePadConnected(playerIndex); }
        }
        #endregion

        /// <summary>
        /// The full-strength pulse is scaled by the new value when sent, so choosing low peaks at
        /// 0.25.
        /// </summary>
        public void UpdateVibrationScale(UserInput.VibrationLevel level)
        {
            UserInput.VibrationScale[playerIndex] = UserInput.VibrationLevels[(int)level];
            PlayPulse(1.0f, 1.0f);
            // Play Pulse
        }

        public void UpdateVibrationScaleSilent(UserInput.VibrationLevel level)
        {
            UserInput.VibrationScale[playerIndex] = UserInput.VibrationLevels[(int)level];
        }

        /// <summary>
        /// Same as one slot of DisableAllControllerVibration: ramps to zero over one second from
        /// full intensity.
        /// </summary>
        public void DisableVibration()
        {
            cvPulse[playerIndex] = false;
            cvTransitionRate[playerIndex] = 1.0f;
            cvTargetIntensity[playerIndex] = Vector2.Zero;
            cvMode[playerIndex] = -Vector2.One;
        }

        /// <summary>
        /// A 0-to-1 change takes transitionTime seconds. A transitionTime of 0 gives an infinite
        /// float rate, so the target is reached on the next Update. Direction comes from the old
        /// target, not from the current intensity. An unchanged target gets -1 here because the
        /// comparison is strict.
        /// </summary>
        public void SetVibration(float leftTargetIntensity, float rightTargetIntensity, float transitionTime)
        {
            cvPulse[playerIndex] = false;
            cvTransitionRate[playerIndex] = 1.0f / transitionTime;

            Vector2 old = cvTargetIntensity[playerIndex];
            cvTargetIntensity[playerIndex].X = leftTargetIntensity;
            cvTargetIntensity[playerIndex].Y = rightTargetIntensity;
            cvMode[playerIndex].X = old.X < leftTargetIntensity ? 1 : -1;
            cvMode[playerIndex].Y = old.Y < rightTargetIntensity ? 1 : -1;
        }

        /// <summary>
        /// Uses the 0.25 s default, and an unchanged target gets +1 here because the comparison is
        /// &lt;=.
        /// </summary>
        public void SetVibration(float leftTargetIntensity, float rightTargetIntensity)
        {
            cvPulse[playerIndex] = false;
            cvTransitionRate[playerIndex] = 1 / DEFAULT_TRANSITION_TIME;

            Vector2 old = cvTargetIntensity[playerIndex];
            cvTargetIntensity[playerIndex].X = leftTargetIntensity;
            cvTargetIntensity[playerIndex].Y = rightTargetIntensity;
            cvMode[playerIndex].X = old.X <= leftTargetIntensity ? 1 : -1;
            cvMode[playerIndex].Y = old.Y <= rightTargetIntensity ? 1 : -1;
        }

        /// <summary>
        /// Restarts from zero with both motors rising, and the pulse flag makes Update fall back to
        /// zero after the peak.
        /// </summary>
        public void PlayPulse(float leftTargetIntensity, float rightTargetIntensity)
        {
            cvPulse[playerIndex] = true;
            cvTransitionRate[playerIndex] = 1 / DEFAULT_TRANSITION_TIME;
            Vector2 old = cvTargetIntensity[playerIndex];
            cvTargetIntensity[playerIndex].X = leftTargetIntensity;
            cvTargetIntensity[playerIndex].Y = rightTargetIntensity;
            cvIntensity[playerIndex] = Vector2.Zero;
            cvMode[playerIndex] = Vector2.One;
        }

        public void PlayPulse(float leftTargetIntensity, float rightTargetIntensity, float transitionTime)
        {
            cvPulse[playerIndex] = true;
            cvTransitionRate[playerIndex] = 1 / transitionTime;
            Vector2 old = cvTargetIntensity[playerIndex];
            cvTargetIntensity[playerIndex].X = leftTargetIntensity;
            cvTargetIntensity[playerIndex].Y = rightTargetIntensity;
            cvIntensity[playerIndex] = Vector2.Zero;
            cvMode[playerIndex] = Vector2.One;
        }

        /// <summary>
        /// Ramps both motors from their current intensity to zero, taking 0.25 s from full.
        /// </summary>
        public void EndVibration()
        {
            cvPulse[playerIndex] = false;
            cvTransitionRate[playerIndex] = 1 / DEFAULT_TRANSITION_TIME;
            cvTargetIntensity[playerIndex] = Vector2.Zero;
            cvMode[playerIndex] = -Vector2.One;
        }

        public void EndVibration(float transitionTime)
        {
            cvPulse[playerIndex] = false;
            cvTransitionRate[playerIndex] = 1 / transitionTime;
            cvTargetIntensity[playerIndex] = Vector2.Zero;
            cvMode[playerIndex] = -Vector2.One;
        }

        /// <summary>
        /// Writing through the indexer also creates the key, so a later IsHeldAtLeast call skips
        /// its first-call path.
        /// </summary>
        public void ResetHeldTime(Buttons button)
        {
            holdTimes[(int)button] = 0.0f;
        }

        /// <summary>
        /// Throws KeyNotFoundException if IsHeldAtLeast has never run for this button; the value is
        /// cleared so each release is reported once.
        /// </summary>
        public float GetLastHoldTime(Buttons button)
        {
            int key = (int)button;
            float last = lastEndingHoldTimes[key];
            lastEndingHoldTimes[key] = 0.0f;
            return last;
        }
    }
}
