/*
 * Extends the billboard trigger with a per-player tutorial step machine for hat and teleport
 * controls. Setting TutorialType picks the step routine in tutorial and the step value totalSteps
 * that ends it, and for Teleport_Hero also spawns the chip entity. While any hero is inside,
 * TriggerUpdateBehavior calls that routine each frame for every hero whose tutorialRunning flag is
 * set. The routine reads hat and input state, writes stepsComplete for that player and picks the
 * hero's InfoBillboard prompt. OnHeroEnter and OnHeroExit start and reset a player's run, and e
 * holds one enemy for the routines that wait on a kill.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Levels;
using HeroesOfHat.UI;
using HeroesOfHat.Utility;
using HeroesOfHat.VisualEffects;

namespace HeroesOfHat.Entity.Triggers
{
    sealed class TutorialTrigger : BillboardTrigger
    {
        /// <summary>
        /// Created only when TutorialType is set to Teleport_Hero, and moved by teleport; other
        /// types leave it null.
        /// </summary>
        public BareWorldEntity chip;

        TriggerTutorialType tutorialType;
        /// <summary>
        /// Assigning has side effects: it swaps the routine and its end step, and each assignment
        /// of Teleport_Hero builds and adds a new chip entity.
        /// </summary>
        public TriggerTutorialType TutorialType
        {
            get { return tutorialType; }
            set
            {
                tutorialType = value;
                // totalSteps is the stepsComplete value at which TriggerUpdateBehavior ends a
                // player's run, e.g. Jester_Throw ends when jesterThrow writes 4.
                switch (value)
                {
                    case TriggerTutorialType.Archer_ShootPlatform:
                        tutorial = archerShootPlatform;
                        totalSteps = 3;
                        break;
                    case TriggerTutorialType.Archer_ShootArrow:
                        tutorial = archerShootArrow;
                        totalSteps = 2;
                        break;
                    case TriggerTutorialType.Jester_Jump:
                        tutorial = jesterJump;
                        totalSteps = 3;
                        break;
                    case TriggerTutorialType.Jester_Throw:
                        tutorial = jesterThrow;
                        totalSteps = 4;
                        break;
                    case TriggerTutorialType.Dragon_Hat:
                        tutorial = dragonGlide;
                        totalSteps = 4;
                        break;
                    case TriggerTutorialType.Teleport_Hero:
                        // The chip gets a fixed position, scale and the Free physics group, and is
                        // added to the world now so teleport can later move it beside the hero.
                        chip = new BareWorldEntity(WorldManager.level.Content.Load<Model>("Models/ChipGoblin"), WorldManager);
                        chip.Position = new Vector3(-162.0f, 28.0f, 0.0f);
                        chip.Scale = new Vector3(0.25f, 0.26f, 0.05f);
                        chip.physicsGroup = PhysicsGroup.Free;
                        chip.Rotation = Quaternion.Identity;
                        WorldManager.AddEntity(chip);
                        tutorial = teleport;
                        totalSteps = 2;
                        break;
                    // None and unlisted types clear the routine, so TriggerUpdateBehavior calls
                    // nothing for them.
                    default: 
                        tutorial = null;
                        totalSteps = -1;
                        break;
                }
            }
            
        }

        public TutorialTrigger(Vector3 triggerPosition, Vector3 triggerScale, WorldManager manager)
            : base(triggerPosition, triggerScale, manager)
        {
            // Both per-player arrays are sized MAX_USERS and indexed by
            // owningPlayer.playerIntIndex, so that index has to stay below MAX_USERS.
            tutorialRunning = new bool[HoHConstants.GameConstants.MAX_USERS];
            for (int i = 0; i < HoHConstants.GameConstants.MAX_USERS; ++i)
            {
                tutorialRunning[i] = false;
            }
            // Set through the property so the reset in its default case runs; no routine runs
            // until a real type is assigned.
            TutorialType = TriggerTutorialType.None;
        }

        delegate void TutorialBehavior(Hero hero);
        TutorialBehavior tutorial;

        bool[] tutorialRunning;
        int totalSteps;
        /// <summary>
        /// Each player's progress in the current routine; jesterThrow also uses -1 as an extra
        /// waiting state.
        /// </summary>
        int[] stepsComplete = new int[HoHConstants.GameConstants.MAX_USERS];
        /// <summary>
        /// The first enemy to enter the volume; jesterThrow and archerShootArrow do nothing while
        /// it is null.
        /// </summary>
        Enemy e;

        protected override void TriggerUpdateBehavior(GameTime gameTime)
        {
            // Walks every hero in the level, but the routine only runs for heroes whose flag
            // OnHeroEnter set.
            foreach (Hero hero in WorldManager.level.Heroes)
            {
                int playerIndex = hero.owningPlayer.playerIntIndex;

                if (tutorialRunning[playerIndex])
                {
                    // A hero with IsDead set stops its run; one whose State is Dead keeps its run
                    // but has an active prompt hidden, and the routine isn't called for it that
                    // frame.
                    if (hero.IsDead)
                    {
                        tutorialRunning[playerIndex] = false;
                    }
                    else if (hero.State == CharacterExclusiveState.Dead && hero.InfoBillboard.IsActive)
                    {
                        hero.InfoBillboard.IsActive = false;
                    }
                    else if (tutorial != null)
                    {
                        tutorial(hero);
                        // Checked right after the routine: when it writes totalSteps, e.g.
                        // archerShootArrow's 2 on a kill, the run stops and progress resets,
                        // leaving the last prompt in place.
                        if (stepsComplete[playerIndex] == totalSteps)
                        {
                            tutorialRunning[playerIndex] = false;
                            stepsComplete[playerIndex] = 0;
                        }
                    }
                }
            }

            // Cleared only after the routines have run this frame, so they get one look at a dead
            // enemy and can record the kill before e becomes null.
            if (e != null)
            {
                if (e.Health <= 0 || e.IsDead || e.State == CharacterExclusiveState.Dead)
                {
                    e = null;
                }
            }

            base.TriggerUpdateBehavior(gameTime);
        }

        protected override void OnHeroEnter(Hero hero)
        {
            int playerId = hero.owningPlayer.playerIntIndex;
            // Every entry restarts the run from step 0, even if this player finished it before.
            tutorialRunning[playerId] = true;
            stepsComplete[playerId] = 0;

            base.OnHeroEnter(hero);
        }

        protected override void OnHeroExit(Hero hero)
        {
            int playerId = hero.owningPlayer.playerIntIndex;
            // Leaving stops and resets the run so a re-entry starts fresh, and hides any prompt
            // still on the hero.
            if (tutorialRunning[playerId])
            {
                tutorialRunning[playerId] = false;
            }
            stepsComplete[playerId] = 0;

            if (hero.InfoBillboard.CurrentType != HeroAtlasRegion.None)
            {
                hero.InfoBillboard.IsActive = false;
            }

            base.OnHeroExit(hero);
        }

        protected override void OnEnemyEnter(Enemy enemy)
        {
            // Only the first enemy is tracked; later ones are ignored while it is set.
            if (e == null)
            {
                e = enemy;
            }
        }

        protected override void OnEnemyExit(Enemy enemy)
        {
            // Any enemy leaving clears the tracked one, even a different enemy; the next enemy to
            // enter is tracked instead.
            e = null;
        }

        #region Teleportation

        void teleport(Hero hero)
        {
            int playerId = hero.owningPlayer.playerIntIndex;

            // On LB at step 0 it puffs smoke at the chip, moves the chip 2 units above the hero
            // and records step 1 with a check mark.
            if ((stepsComplete[playerId] == 0) && hero.owningPlayer.Input.IsPressed(Buttons.LeftShoulder))
            {
                WorldManager.level.visualEffectModule.AddEffect(VisualEffectType.SmokeEffect, chip.Position);
                WorldManager.moveEntity(chip, new Vector3(hero.Position.X, hero.Position.Y + 2.0f, hero.Position.Z));
                stepsComplete[playerId] = 1;

                // The prompt is only switched on when SetBillboard returns true.
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Check, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }

            // Runs after the press check, so on the frame of the press the Tap_LB prompt isn't set
            // again.
            if (stepsComplete[playerId] == 0)
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_LB, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
        }

        #endregion

        #region Dragon Management

        void dragonGlide(Hero hero)
        {
            if (hero.activeHat == null) return;
            
            // Nothing runs while the Unlock_Dragon billboard has not yet faded to zero alpha.
            if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Unlock_Dragon
                && hero.InfoBillboard.Alpha != 0.0f)
            {
                return;
            }

            // Without a dragon hat in the collection, progress is held at 0.
            DragonHat dragonHat = hero.hatCollection[(int)HatType.Dragon] as DragonHat;
            if (dragonHat == null)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;
                return;
            }

            // A rank of -1 is read as no Glide effect, giving Hold_B; once gliding it switches to
            // KeepHolding_B. This routine writes stepsComplete only to reset it.
            if (hero.StatusEffects.GetRank(StatusEffectType.Glide) == -1)
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Hold_B, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
            else
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.KeepHolding_B, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
        }
        #endregion

        #region Jester Management

        void jesterJump(Hero hero)
        {
            if (hero.activeHat == null) return;

            if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Unlock_Jester
                && hero.InfoBillboard.Alpha != 0.0f)
            {
                return;
            }

            JesterHat jesterHat = hero.hatCollection[(int)HatType.Jester] as JesterHat;
            if (jesterHat == null)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;
                return;
            }

            // Steps follow the hat's setBomb: no bomb gives 1 and Tap_Y, a placed bomb gives 2 and
            // Tap_Y_Again, and the bomb clearing while at 2 gives 3, matching totalSteps. The
            // step-2 test comes first, so a cleared bomb counts as completion instead of dropping
            // back to 1.
            if ((jesterHat.setBomb == null) && (stepsComplete[hero.owningPlayer.playerIntIndex] == 2))
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 3;
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Check, 1.0))
                    hero.InfoBillboard.IsActive = true;
            }
            else if (jesterHat.setBomb != null)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 2;
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_Y_Again, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
            else if (jesterHat.setBomb == null)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 1;
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_Y, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
        }

        void jesterThrow(Hero hero)
        {
            // Waits for an active hat and a tracked enemy; when that enemy's health is at or below
            // zero the run completes at 4.
            if (hero.activeHat == null || e == null)
                return;

            if (e.Health <= 0)
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Check, 1.0))
                    hero.InfoBillboard.IsActive = true;
                stepsComplete[hero.owningPlayer.playerIntIndex] = 4;
                return;
            }

            // Any other hat resets to 0 and asks the player to hold Y.
            if (hero.activeHat != hero.hatCollection[(int)HatType.Jester])
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Hold_Y, 0.5))
                    hero.InfoBillboard.IsActive = true;
                return;
            }

            // -1 is a wait state entered from step 3: while a bomb is still set it returns, and
            // once none is set it drops to 0 and falls through to re-read the hat this same frame.
            if (stepsComplete[hero.owningPlayer.playerIntIndex] == -1)
            {
                JesterHat tmp = hero.hatCollection[(int)HatType.Jester] as JesterHat;
                if (tmp.setBomb == null)
                {
                    stepsComplete[hero.owningPlayer.playerIntIndex] = 0;
                }
                else
                {
                    return;
                }
            }

            // At step 3 a thrown bomb is pending: once setBomb is cleared progress moves to -1,
            // otherwise Tap_Y_Again is shown, and shown again after it fades to zero alpha.
            if (stepsComplete[hero.owningPlayer.playerIntIndex] == 3)
            {
                JesterHat tmp = hero.hatCollection[(int)HatType.Jester] as JesterHat;

                if (tmp != null)
                {
                    if (tmp.setBomb == null)
                    {
                        stepsComplete[hero.owningPlayer.playerIntIndex] = -1;
                    }
                    else if (hero.InfoBillboard.CurrentType != HeroAtlasRegion.Tap_Y_Again)
                    {
                        if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_Y_Again, 0.5))
                            hero.InfoBillboard.IsActive = true;
                    }
                    else if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_Y_Again
                        && hero.InfoBillboard.Alpha == 0.0f)
                    {
                        if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_Y_Again, 0.5))
                            hero.InfoBillboard.IsActive = true;
                    }
                }
            }
            else if (hero.activeHat.isReleased && (stepsComplete[hero.owningPlayer.playerIntIndex] == 2))
            {
                // A release only counts after the charged step 2, so releasing an uncharged hat
                // doesn't advance to 3.
                stepsComplete[hero.owningPlayer.playerIntIndex] = 3;
            }
            else if (hero.activeHat.isCharged)
            {
                // isCharged is tested before isHeld, so a hat reporting both shows Release_Y.
                stepsComplete[hero.owningPlayer.playerIntIndex] = 2;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Release_Y, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
            else if (hero.activeHat.isHeld)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 1;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.KeepHolding_Y, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
            else
            {
                // No hat input: back to 0 with the Hold_Y prompt.
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Hold_Y, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
        }
        #endregion

        #region Archer Management

        void archerShootArrow(Hero hero)
        {
            // Same enemy gate as jesterThrow; a kill writes 2, matching totalSteps, and sets the
            // Check billboard without changing IsActive.
            if (hero.activeHat == null || e == null)
                return;

            if (e.Health <= 0)
            {
                hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Check, 1.0);
                stepsComplete[hero.owningPlayer.playerIntIndex] = 2;
                return;
            }
            
            // Once the Tap_X prompt has faded to zero alpha, progress drops back to 0 and the
            // checks below start over.
            if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Tap_X && hero.InfoBillboard.Alpha == 0.0f)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;
            }
            
            if (hero.activeHat != hero.hatCollection[(int)HatType.Archer])
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_X, 0.5))
                    hero.InfoBillboard.IsActive = true;

                return;
            }

            // A release at step 0 hides the prompt and records step 1; the run only ends through
            // the kill check above.
            if (hero.activeHat.isReleased && stepsComplete[hero.owningPlayer.playerIntIndex] == 0)
            {
                hero.InfoBillboard.IsActive = false;
                stepsComplete[hero.owningPlayer.playerIntIndex] = 1;
                return;
            }

            // No release yet: keep showing Tap_X at step 0.
            if (!hero.activeHat.isReleased && stepsComplete[hero.owningPlayer.playerIntIndex] == 0)
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Tap_X, 1.0))
                    hero.InfoBillboard.IsActive = true;
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;
                return;
            }
        }

        void archerShootPlatform(Hero hero)
        {
            if (hero.activeHat == null) return;

            // Nothing runs while the Unlock_Archer billboard has not yet faded to zero alpha.
            if (hero.InfoBillboard.CurrentType == HeroAtlasRegion.Unlock_Archer
                && hero.InfoBillboard.Alpha != 0.0f)
            {
                return;
            }
            
            // Any other hat resets to 0 with the Hold_X prompt.
            if (hero.activeHat != hero.hatCollection[(int)HatType.Archer])
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Hold_X, 0.5))
                    hero.InfoBillboard.IsActive = true;
                return;
            }

            ArcherHat archerHat = hero.activeHat as ArcherHat;

            // Completes at 3, matching totalSteps, when the hat is released after the charged step
            // 2, or at once if the hat already has a live platform.
            if ((hero.activeHat.isReleased && stepsComplete[hero.owningPlayer.playerIntIndex] == 2)
                || (archerHat.activePlatform != null && !archerHat.activePlatform.IsDead))
            {
                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Check, 1.0))
                    hero.InfoBillboard.IsActive = true;
                stepsComplete[hero.owningPlayer.playerIntIndex] = 3;
                return;
            }

            // Charge is tested before hold, so a charged hat moves to 2 and prompts Release_X.
            if (hero.activeHat.isCharged)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 2;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Release_X, 0.5))
                    hero.InfoBillboard.IsActive = true;
                return;
            }

            // Held but not charged gives step 1 with KeepHolding_X; otherwise it goes back to 0
            // with Hold_X.
            if (hero.activeHat.isHeld)
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 1;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.KeepHolding_X, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
            else
            {
                stepsComplete[hero.owningPlayer.playerIntIndex] = 0;

                if (hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Hold_X, 0.5))
                    hero.InfoBillboard.IsActive = true;
            }
        }

        #endregion
    }
}
