using Microsoft.Xna.Framework;
using HeroesOfHat.Entity;
namespace HeroesOfHat.StatusEffects
{
    //This class houses the current "entity's" status effects and immunities. These are stored in a array.
    //Each index corresponds with a particular status effect type, so each status effect
    //can be looked up, replaced or terminated through its type.
    public sealed class StatusEffectModule
    {
        private LogicalStatusEffect[] statusEffectCollection;
        private float[] immunityCollection;
        WorldEntity parentEntity;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="StatusEffectModule" /> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusEffectModule" /> class.
        /// </summary>
        /// <param name="entity">The entity owning the status effects.</param>
        public StatusEffectModule(WorldEntity entity)
        {
            parentEntity = entity;           
            // There is one slot per effect type, indexed by the type's enum value, so both arrays
            // must have TYPE_COUNT entries.
            this.statusEffectCollection = new LogicalStatusEffect[LogicalStatusEffect.TYPE_COUNT];
            this.immunityCollection = new float[LogicalStatusEffect.TYPE_COUNT];
            //Set all the status effects to empty.
            for (int i = 0; i < statusEffectCollection.Length; ++i)
            {
                this.statusEffectCollection[i] = LogicalStatusEffect.EmptyEffect((StatusEffectType)i);
                // -1 marks "no immunity"; any other value is the immunity time left in seconds.
                this.immunityCollection[i] = -1.0f;
            }
            IsEnabled = false;
        }

        /// <summary>
        /// Adds the effect.
        /// </summary>
        /// <param name="effect">The effect.</param>
        public void AddEffect(ref LogicalStatusEffect effect)
        {
            int index = (int)effect.Type;

            // If we are immune to the effect, we just return here.
            if(immunityCollection[index] != -1.0f)
            {
                return;
            }

            if (statusEffectCollection[index].State != StatusEffectState.Terminate)
            {
                // A stronger effect replaces the current one and an equal one refreshes it; a
                // weaker effect is ignored while one is running.
                if(statusEffectCollection[index].Rank < effect.Rank)
                {
                    statusEffectCollection[index] = effect;
                }
                else if(statusEffectCollection[index].Rank == effect.Rank)
                {
                    statusEffectCollection[index].RefreshEffect();
                }
            }
            //If its terminated or doesnt exist its safe to immediately overwrite it.
            else
            {
                statusEffectCollection[index] = effect;
            }
        }

        //Used to remove any status effect from an entity
        /// <summary>
        /// Removes the effect.
        /// </summary>
        /// <param name="effect">Type of the effect.</param>
        public void RemoveEffect(StatusEffectType effect)
        {
            statusEffectCollection[(int)effect].State = StatusEffectState.Terminate;
        }

        /// <summary>
        /// Gets the rank.
        /// </summary>
        /// <param name="effectType">Type of the effect.</param>
        /// <returns></returns>
        public int GetRank(StatusEffectType effectType)
        {
            var index = (int)effectType;
            // A terminated effect reads as rank -1, so checks like "rank < 1" pass when no effect
            // is active.
            if (statusEffectCollection[index].State == StatusEffectState.Terminate)
                return -1;
            return statusEffectCollection[index].Rank;
        }

        /// <summary>
        /// Refreshes the effect.
        /// </summary>
        /// <param name="effect">The effect.</param>
        public void RefreshEffect(StatusEffectType effect, float duration)
        {
            statusEffectCollection[(int)effect].RefreshEffect(duration);
        }

        /// <summary>
        /// Removes the status effect when it has a certain rank.
        /// </summary>
        /// <param name="effect">The effect.</param>
        /// <param name="rank">The rank.</param>
        public void RemoveEffect(StatusEffectType effect, StatusEffectRank rank)
        {
            int index = (int)effect;
            // The effect is only removed when its current rank matches, so a stronger effect added
            // later survives.
            if (statusEffectCollection[index].Rank == (int)rank)
            {
                statusEffectCollection[index].State = StatusEffectState.Terminate;
            }
        }

		/// <summary>
		/// Clears all status effects.
		/// </summary>
        public void ClearAllStatusEffects(bool clearImmunities)
        {
            for (int i = 0; i < immunityCollection.Length; ++i)
            {
                statusEffectCollection[i].State = StatusEffectState.Terminate;
                // Immunities are kept unless the caller asks for them to be cleared too.
                if (clearImmunities) 
                {
                    this.immunityCollection[i] = -1.0f;
                }
            }
        }

        /// <summary>
        /// Adds the immunity to a given status effect.
        /// </summary>
        /// <param name="effectType">The Status Effect type.</param>
        /// <param name="duration">The duration.</param>
        public void AddImmunity(StatusEffectType effectType, float duration)
        {
            // While the module is disabled, requests to add or remove immunities are ignored.
            if(IsEnabled)
            {
                this.immunityCollection[(int)effectType] = duration;
            }
        }

        /// <summary>
        /// Immunes to all.
        /// </summary>
        public void ImmuneToAll()
        {
            if(IsEnabled)
            {
                for (int i = 0; i < LogicalStatusEffect.TYPE_COUNT; i++)
                {
                    // MaxValue keeps the immunity in place; it would take about that many seconds
                    // to count down.
                    this.immunityCollection[i] = float.MaxValue;
                }
            }
        }

        /// <summary>
        /// Removes the immunity.
        /// </summary>
        /// <param name="effectType">Type of the effect.</param>
        public void RemoveImmunity(StatusEffectType effectType)
        {
            var index = (int)effectType;
            if(IsEnabled)
            {
                immunityCollection[index] = -1;
            }
        }

        /// <summary>
        /// Applies all active effects.
        /// </summary>
        /// <param name="gameTime">The GameTime.</param>
        public void ApplyActiveEffects(GameTime gameTime)
        {
            if(IsEnabled)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                for(int i = 0; i < statusEffectCollection.Length; ++i)
                {
                    // An effect whose type has an immunity running is terminated every frame, so
                    // the immunity also cancels effects that were already active when it began.
                    if (immunityCollection[i] != -1.0f)
                    {
                        immunityCollection[i] -= elapsed;
                        if (immunityCollection[i] < 0)
                        {
                            // When the time left passes below zero it is reset to the exact -1
                            // marker that AddEffect and HasImmunity check for.
                            immunityCollection[i] = -1;
                        }
                        statusEffectCollection[i].State = StatusEffectState.Terminate;
                    }

                    if(statusEffectCollection[i].State != StatusEffectState.Terminate)
                    {
                        statusEffectCollection[i].Update(parentEntity, gameTime);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Check to see if the immunity is within our collection.
        /// </summary>
        /// <param name="statustype">The status effect type.</param>
        /// <returns>
        ///   <c>true</c> if the specified statustype has immunity to the effect; otherwise, <c>false</c>.
        /// </returns>
        public bool HasImmunity(StatusEffectType statustype)
        {
            return immunityCollection[(int)statustype] != -1;
        }
    }
}
