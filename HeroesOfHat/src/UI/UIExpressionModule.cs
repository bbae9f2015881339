using Microsoft.Xna.Framework;
using HeroesOfHat.Entity.Characters;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.UI
{
    /// <summary>
    /// Tracks the portrait expression as a rank plus a countdown; a request only replaces the
    /// current expression when its rank is not lower.
    /// </summary>
    public sealed class UIExpressionModule
    {
        #region States

        //The Enums are ordered by priority - the higher the value the higher the priority
        public GoblinExpression Expression { get; private set; } //What the Goblin's Current Expression is
        private struct ExpressionData
        {
            //If Rank is greater than the situation, we Cancel the expression otherwise carry it out.
            public int Rank; //1 is lowest priority, higher means it supersceeds its priorities.
            public double Duration; //If the expression time is cut short, we want to return to the preexpression.
        }
        #endregion

        #region Default Values

        //Movement Based Variables
        private static readonly int IDLE_RANK_DEFAULT = 0;
        /// <summary>
        /// double.MaxValue makes the countdown effectively never reach zero, so the expression
        /// holds until replaced.
        /// </summary>
        private static readonly double IDLE_TIME_DEFAULT = double.MaxValue; //Infinite Duration
        /// <summary>
        /// Rank 0 lets any expression, including Idle, replace it.
        /// </summary>
        private static readonly int EXHAUSTED_RANK_DEFAULT = 0; //Lowest Rank
        private static readonly double EXHAUSTED_TIME_DEFAULT = double.MaxValue;
        private static readonly int SCARED_RANK_DEFAULT = 0; //Lowest Rank
        private static readonly double SCARED_TIME_DEFAULT = .25;

        //Immediately afte/While performing an attack, concentration expressions display
        private static readonly int CONCENTRATION_RANK_DEFAULT = 1;
        private static readonly double CONCENTRATION_TIME_DEFAULT = double.MaxValue; //Depends entirely on the situation - forever barring a switch
        /// <summary>
        /// Public so callers can pass it as a short duration when ending an attack expression.
        /// </summary>
        public static readonly double CONCENTRATION_ROLLOFF_TIME = .25; //This is to allow us to turn back after attacking

        //Calls back if an attack didn't do anything - only positive outcome is an enemy dies.
        private static readonly int EXCITEMENT_RANK_DEFAULT = 2;
        private static readonly double EXCITEMENT_TIME_DEFAULT = 1.0;
        //Pain Will override the prior expression - we have to remember that.
        private static readonly int PAIN_RANK_DEFAULT = 3;
        private static readonly double PAIN_TIME_DEFAULT = .25;

        private static readonly int VICTORY_RANK_DEFAULT = 4;
        private static readonly double VICTORY_TIME_DEFAULT = double.MaxValue;

        //Death overrides all!
        private static readonly int DEAD_RANK_DEFAULT = 5;
        private static readonly double DEAD_TIME_DEFAULT = double.MaxValue;
        #endregion

        #region Member Variables
        private ExpressionData expressionData; //Current Expression Priority + Duration

        /// <summary>
        /// Remembered so Pain can hand back to Excitement or Concentration once it expires.
        /// </summary>
        private GoblinExpression previousExpression; //Return to our previous expression
        private ExpressionData previousExpressionData;

        /// <summary>
        /// Set while the hero is dead and cleared on the first frame it is not.
        /// </summary>
        private bool deadExpressionFlag;
        #endregion

        #region Update & Core Functions
        public UIExpressionModule(GoblinExpression expression)
        {
            // Sets rank and duration directly, bypassing the rank check, since there is no prior
            // state yet.
            ResetExpression(expression);
            previousExpression = GoblinExpression.Idle;
            previousExpressionData = getExpressionData(GoblinExpression.Idle);
        }
        public void UpdateExpression(Hero hero, GameTime gameTime)
        {
            // Both timers tick every frame, so the remembered expression also ages while Pain
            // shows.
            expressionData.Duration -= gameTime.ElapsedGameTime.TotalSeconds;
            previousExpressionData.Duration -= gameTime.ElapsedGameTime.TotalSeconds;
            // Dead has the highest rank, so this always wins and skips the rest of the update.
            if( hero.State == CharacterExclusiveState.Dead)
            {
                SetExpression(GoblinExpression.Dead);
                deadExpressionFlag = true;
                return;
            }
            else if (deadExpressionFlag)
            {
                deadExpressionFlag = false;               
            }
            // After revival, Dead would otherwise last forever; clamp to 0.24s so it expires
            // within a few frames.
            if( Expression == GoblinExpression.Dead && hero.State != CharacterExclusiveState.Dead
                && expressionData.Duration > .25)
            {
                expressionData.Duration = (float)(.25-.01);//We want this to linger close to expiration for a smooth transition
                //Otherwise, we let the time swap to occur next frame so we get a smoother transition back - 1 frame is about .016 seconds
            }
            if (expressionData.Duration <= 0) //We're Done Expressing ourselves, rollback to an idle expression
            {
                // Pain only restores the prior expression if that one still had at least 0.25s
                // left.
                if (Expression == GoblinExpression.Pain && previousExpressionData.Duration >= .25)
                {
                    if (previousExpression == GoblinExpression.Excitement || previousExpression == GoblinExpression.Concentration)
                    {
                        Expression = previousExpression; //We've taken too much damage, revert and comment.
                        expressionData = previousExpressionData;
                    }
                    else
                    {
                        ResetExpression(GoblinExpression.Idle);
                    }                    
                }
                else
                {
                    ResetExpression(GoblinExpression.Idle);
                }
                // The saved expression is used at most once, then reset to Idle.
                previousExpression = GoblinExpression.Idle;
                previousExpressionData = getExpressionData(GoblinExpression.Idle);
            }
            else
            {
                // Falling faster than one gravity step per frame shows Scared; low health is only
                // checked when not falling.
                if( hero.velocity.Y < -GameConstants.GRAVITY)//Falling
                {
                    SetExpression(GoblinExpression.Scared);
                }
                else if( hero.Health <= 25)
                {
                    SetExpression(GoblinExpression.Exhausted);
                }
            }
            return;
        }
        /// <summary>
        /// Unconditional replacement, ignoring rank; used for rollback to Idle.
        /// </summary>
        public void ResetExpression(GoblinExpression expression)
        {
            expressionData = getExpressionData(expression);
            Expression = expression;
        }
        #endregion

        #region Modifiers
        /// <summary>
        /// Ties pass: an equal rank replaces the current expression and restarts its timer.
        /// </summary>
        public void SetExpression(GoblinExpression expression) //This allows us to directly modify our current expression with higher priority
        {
            ExpressionData controller = getExpressionData(expression);
            if (expressionData.Rank > controller.Rank) //Dictates how expressions will be cancelled and why
            {
                return; //Failed to pass priority - Ignore Command
            }
            if (expression == GoblinExpression.Pain && Expression != GoblinExpression.Pain)
            {
                previousExpression = Expression;
                previousExpressionData = expressionData;
            }
            expressionData = controller;
            Expression = expression;
        }
        /// <summary>
        /// Uses the default rank but overrides the duration, e.g. Concentration with a 0.25s
        /// rolloff instead of forever.
        /// </summary>
        public void SetExpression(GoblinExpression expression,double duration) //We need to be able to modify our duration to prevent infinite lengths spent on expressions
        {
            ExpressionData controller = getExpressionData(expression);
            if (expressionData.Rank > controller.Rank) //Dictates how expressions will be cancelled and why
            {
                return; //Failed to pass priority - Ignore Command
            }
            expressionData = controller;
            expressionData.Duration = duration;
            Expression = expression;
        }
        /// <summary>
        /// The caller's rank replaces the default, so the new expression is guarded by that rank.
        /// </summary>
        public void SetExpression(GoblinExpression expression, int inputRank) { //This should allow us to Set higher Ranked expressions in place of lower ranked expressions
            if (expressionData.Rank > inputRank) //Dictates how expressions will be cancelled and why
            {
                return; //Failed to pass priority - Ignore Command
            }
            expressionData = getExpressionData(expression);
            expressionData.Rank = inputRank;
            Expression = expression;
        }
        /// <summary>
        /// Keeps the current duration and rank fields apart from those given; the expression's own
        /// defaults are never loaded.
        /// </summary>
        public void SetExpression(GoblinExpression expression, double duration, int inputRank)
        {
            if (expressionData.Rank > inputRank) //Dictates how expressions will be cancelled and why
            {
                return; //Failed to pass priority - Ignore Command
            }
            expressionData.Rank = inputRank;
            expressionData.Duration = duration;
            Expression = expression;
        }
        /// <summary>
        /// Returns a fresh default rank and duration; unknown values get the Idle defaults.
        /// </summary>
        private ExpressionData getExpressionData(GoblinExpression expression)
        {
            ExpressionData expressionController;
            expressionController = new ExpressionData();
            switch (expression)
            {
                case GoblinExpression.Dead:
                    expressionController.Rank = DEAD_RANK_DEFAULT;
                    expressionController.Duration = DEAD_TIME_DEFAULT;
                    break;
                case GoblinExpression.Victory:
                    expressionController.Rank = VICTORY_RANK_DEFAULT;
                    expressionController.Duration = VICTORY_TIME_DEFAULT;
                    break;
                case GoblinExpression.Pain:
                    expressionController.Rank = PAIN_RANK_DEFAULT;
                    expressionController.Duration = PAIN_TIME_DEFAULT;
                    break;
                case GoblinExpression.Excitement:
                    expressionController.Rank = EXCITEMENT_RANK_DEFAULT;
                    expressionController.Duration = EXCITEMENT_TIME_DEFAULT;
                    break;
                case GoblinExpression.Concentration:
                    expressionController.Rank = CONCENTRATION_RANK_DEFAULT;
                    expressionController.Duration = CONCENTRATION_TIME_DEFAULT;
                    break;
                case GoblinExpression.Exhausted:
                    expressionController.Rank = EXHAUSTED_RANK_DEFAULT;
                    expressionController.Duration = EXHAUSTED_TIME_DEFAULT;
                    break;
                case GoblinExpression.Scared:
                    expressionController.Rank = SCARED_RANK_DEFAULT;
                    expressionController.Duration = SCARED_TIME_DEFAULT;
                    break;
                default: //Idle
                    expressionController.Rank = IDLE_RANK_DEFAULT;
                    expressionController.Duration = IDLE_TIME_DEFAULT;
                    break;
            }
            return expressionController;
        }
        #endregion
    }
}
