/*
 * Keeps the game's sound effects and songs in name-keyed dictionaries on one static instance and
 * plays them through static methods. Initialize must run first. It builds that instance, fills the
 * per-name loudness table and adds the component to the game; LoadSound and LoadSong then fill the
 * banks from the content manager. Each effect name owns a single SoundEffectInstance, so the
 * Play…Sound methods rotate through numbered variants of a sound, letting quick repeats overlap on
 * separate instances. Effect loudness is the shared effect volume times an optional per-name
 * level, while music goes through MediaPlayer, which plays one repeating song at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Audio
{   
    /// <summary>
    /// All work happens inside the static calls on the single stored instance; the component
    /// overrides only Dispose, which releases the loaded sound instances.
    /// </summary>
    public class AudioManager : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// One SoundEffectInstance per loaded name, reused for every play of that name, so a name
        /// can only be one voice at a time and several sounds therefore come in numbered variants.
        /// </summary>
        private Dictionary<String, SoundEffectInstance> soundBank;
        /// <summary>
        /// Songs keyed by the name exactly as passed to LoadSong, even though the asset path used
        /// for loading is lowercased.
        /// </summary>
        private Dictionary<String, Song> musicBank;
        /// <summary>
        /// Values multiply GameConstants.SOUND_EFFECT_VOLUME, and a name with no entry plays at the
        /// plain effect volume. The product is clamped to 0–1 only in PlaySound, PlayMenuSound,
        /// PlayExplosionSound and changeSoundEffectsVolume.
        /// </summary>
        private Dictionary<String, float> audioLevels; //this dictionary is going to represent an arbitrary level that should adjust the audio volume some for certain sounds. **It should be used sparingly**

        /// <summary>
        /// Level multipliers grouped by kind of sound; each table entry in Initialize picks one of
        /// these, sometimes scaled further, as with the Dutch kids at 0.65 × 0.5 = 0.325.
        /// </summary>
        public static readonly float AL_MENU_OPTIONS = 1.0f;
        public static readonly float AL_MENU_PAGE = 0.35f;
        /// <summary>
        /// The menu fire level is the smallest in the table: even at full effect volume 1.0 the
        /// fireplace plays at 0.06.
        /// </summary>
        public static readonly float AL_MENU_FIRE = 0.06f;

        /// <summary>
        /// Hero, enemy and environment levels step down 1.0, 0.85, 0.65, so at an effect volume of
        /// 0.8 they give 0.8, 0.68 and 0.52.
        /// </summary>
        public static readonly float AL_HERO = 1.0f;
        public static readonly float AL_ENEMY = 0.85f;
        public static readonly float AL_ENVIRONMENT = 0.65f;

        /// <summary>
        /// A name is found only if it was loaded under exactly this string, and LoadSound also uses
        /// that string as the asset file name appended to its folder path, so the value must match
        /// the asset's name.
        /// </summary>
        public static readonly String APPEAR_ONE = "appear";
        public static readonly String APPEAR_TWO = "appearTwo";
        public static readonly String APPEAR_THREE = "appearThree";
        public static readonly String APPEAR_FOUR = "appearFour";

        public static readonly String ARROW_ONE = "arrowOne";
        public static readonly String ARROW_TWO = "arrowTwo";
        public static readonly String ARROW_THREE = "arrowThree";
        public static readonly String ARROW_FOUR = "arrowFour";

        public static readonly String PLATFORM_ARROW_ONE = "arrowPlatformOne";
        public static readonly String PLATFORM_ARROW_TWO = "arrowPlatformTwo";
        public static readonly String PLATFORM_ARROW_THREE = "arrowPlatformThree";
        public static readonly String PLATFORM_ARROW_FOUR = "arrowPlatformFour";

        public static readonly String BOUNCING_MUSHROOM = "bouncingMushroom";
        public static readonly String BOUNCING_MUSHROOM_TWO = "bouncingMushroomTwo";
        public static readonly String BOUNCING_MUSHROOM_THREE = "bouncingMushroomThree";
        public static readonly String BOUNCING_MUSHROOM_FOUR = "bouncingMushroomFour";

        public static readonly String BOUNCING_PLATFORM_ONE = "bouncingPlatformOne";
        public static readonly String BOUNCING_PLATFORM_TWO = "bouncingPlatformTwo";
        public static readonly String BOUNCING_PLATFORM_THREE = "bouncingPlatformThree";
        public static readonly String BOUNCING_PLATFORM_FOUR = "bouncingPlatformFour";

        public static readonly String BUMBLEBEAR_ENVIRONMENT = "bumbleBearEnvironment";

        public static readonly String CHAIN_WHEEL = "chainWheelNew";
        public static readonly String CHAIN_WHEEL_TWO = "chainWheelNewTwo";

        public static readonly String CHAIN_BALL_HIT = "chainBallHit";
        public static readonly String CHAIN_BALL_HIT_TWO = "chainBallHitTwo";
        public static readonly String CHAIN_BALL_HIT_THREE = "chainBallHitThree";
        public static readonly String CHAIN_BALL_HIT_FOUR = "chainBallHitFour";

        public static readonly String CHECKPOINT = "checkPoint";

        public static readonly String CRASH = "crash";
        public static readonly String CRASH_TWO = "crashTwo";
        public static readonly String CRASH_THREE = "crashThree";

        public static readonly String DOOR = "door";

        public static readonly String DRAGON_BITE = "dragonBite";

        public static readonly String DRAGON_FIRE_ONE = "dragonFire";
        public static readonly String DRAGON_FIRE_BALLS = "dragonFireBalls";
        public static readonly String DRAGON_FIRE_TWO = "dragonFireTwo";
        public static readonly String DRAGON_FIRE_THREE = "dragonFireThree";
        public static readonly String DRAGON_FIRE_FOUR = "dragonFireFour";

        public static readonly String DRAGON_FIRST_ROAR = "dragonFirstRoar";
        public static readonly String DRAGON_STEP = "dragonStep";
        public static readonly String DRAGON_WING = "dragonWing";

        public static readonly String DUTCH_KIDS_ONE = "DutchKidsOne";
        public static readonly String DUTCH_KIDS_TWO = "DutchKidsTwo";
        public static readonly String DUTCH_KIDS_THREE = "DutchKidsThree";
        public static readonly String DUTCH_KIDS_FOUR = "DutchKidsTwo";

        public static readonly String EXPLOSION = "explosion";
        public static readonly String EXPLOSION_TWO = "explosionTwo";
        public static readonly String EXPLOSION_THREE = "explosionThree";
        public static readonly String EXPLOSION_FOUR = "explosionFour";
        public static readonly String EXPLOSION_FIVE = "explosionFive";
        public static readonly String EXPLOSION_SIX = "explosionSix";

        public static readonly String FIREPLACE = "fireplace";
        public static readonly String ITEM_PICK_UP = "ItemPickUp";
        public static readonly String MENU_SELECT = "menuSelect";

        public static readonly String BOOK = "newbook";

        public static readonly String OPEN_CHEST = "openChest";

        public static readonly String SNAIL_SHOOT = "snailShoot";

        public static readonly String SWAP_SELECT = "swapSelect";
        public static readonly String SWAP_SELECT_TWO = "swapSelectTwo";

        public static readonly String SWOOSH = "swoosh";
        public static readonly String SWOOSH_TWO = "swooshTwo";
        public static readonly String SWOOSH_THREE = "swooshThree";
        public static readonly String SWOOSH_FOUR = "swooshFour";

        public static readonly String SPIKES_ONE = "spikesOne";
        public static readonly String SPIKES_TWO = "spikesTwo";
        public static readonly String SPIKES_THREE = "spikesThree";

        public static readonly String TURRET_ONE = "turret";
        public static readonly String TURRET_TWO = "turretTwo";
        public static readonly String TURRET_THREE = "turretThree";
        public static readonly String TURRET_FOUR = "turretFour";

        public static readonly String TAIL_SWIPE = "tailSwipe";

        public static readonly String LOON = "Loon";

        /// <summary>
        /// Song names, looked up in the music bank by the exact string given to LoadSong; PlayMusic
        /// must be passed the same spelling and case.
        /// </summary>
        public static readonly String MENU_MUSIC = "MenuMusic";
        public static readonly String BOSS_LEVEL_MUSIC = "BossLevelMusic";
        public static readonly String FOREST_MUSIC = "ForestMusic";
        public static readonly String SWAMP = "Swamp";
        public static readonly String VICTORY = "victory";

        //We do not want sounds with the same sound to sound on top of each other - so lets keep track of the mods
        private static AudioManager audioManager = null;
        /// <summary>
        /// Rotation counters, one per group of variant sounds. Those set to -1 in Initialize give
        /// (−1 + 1) % N = 0 on the first call, so the first variant plays first, and then run 0, 1,
        /// …, N−1, 0.
        /// </summary>
        private int arrowMod;
        private int platformArrowMod;
        private int turretMod;
        private int fireMod;
        private int mushroomMod;
        private int platformMod;
        private int explosionMod;
        private int chainBallMod;
        private int dutchMod;
        private int swapSelectMod;
        private int swooshMod;
        private int chainWheelMod;
        private int crashMod;
        private int appearMod;
        private int spikeMod;
        //Built-in methods

        public static AudioManager Instance
        {
            // Null until Initialize has run; the methods that touch the sound or music banks
            // dereference this same field and throw a NullReferenceException if called earlier.
            get { return audioManager; }
        }

        /// <summary>
        /// Private, so the only instance is the one Initialize creates and stores in the static
        /// field.
        /// </summary>
        private AudioManager(Game game) : base(game)
        {
           
        }

        //Current song
        private static String currentSong = null;

        /// <summary>
        /// Set by Initialize and used by LoadSound and LoadSong for every asset load; loading
        /// before Initialize fails on the null reference.
        /// </summary>
        private static ContentManager contentManager = null;

        /// <summary>
        /// Builds the single manager and must run before any load or play call. Calling it again
        /// replaces the static instance with empty banks and a fresh level table and adds another
        /// component to game.Components, so every sound and song would have to be loaded again.
        /// </summary>
        public static void Initialize(Game game, ContentManager cm)
        {
            contentManager = cm;

            // Create the AudioManager
            audioManager = new AudioManager(game);

            audioManager.arrowMod = -1; //We'll use this to determine if we shoudl play the next arrow sound - we don;t want arrow sounds sounding on top of each other
            audioManager.platformArrowMod = -1; //We'll use this to determine if we shoudl play the next arrow sound - we don;t want arrow sounds sounding on top of each other
            audioManager.turretMod = -1;//same as above
            audioManager.fireMod = -1;//same as above
            audioManager.mushroomMod = -1;
            audioManager.platformMod = -1;
            audioManager.explosionMod = -1;
            audioManager.chainBallMod = -1;
            audioManager.swapSelectMod = -1;
            audioManager.chainWheelMod = -1;
            audioManager.swooshMod = -1;
            audioManager.crashMod = -1;
            audioManager.appearMod = -1;
            audioManager.spikeMod = -1;

            // Every key set below is a sound-effect name; songs never consult this table.
            audioManager.audioLevels = new Dictionary<string, float>();
            //array of audio levels - some effects are too load and need to be canceled out
            audioManager.audioLevels[AudioManager.ARROW_ONE] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.ARROW_TWO] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.ARROW_THREE] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.ARROW_FOUR] = AudioManager.AL_HERO;
            
            audioManager.audioLevels[AudioManager.PLATFORM_ARROW_ONE] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.PLATFORM_ARROW_TWO] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.PLATFORM_ARROW_THREE] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.PLATFORM_ARROW_FOUR] = AudioManager.AL_HERO;

            audioManager.audioLevels[AudioManager.MENU_SELECT] = AudioManager.AL_MENU_OPTIONS;
            audioManager.audioLevels[AudioManager.SWAP_SELECT] = AudioManager.AL_MENU_OPTIONS;
            audioManager.audioLevels[AudioManager.SWAP_SELECT_TWO] = AudioManager.AL_MENU_OPTIONS;
            audioManager.audioLevels[AudioManager.FIREPLACE] = AudioManager.AL_MENU_FIRE;
            audioManager.audioLevels[AudioManager.BOOK] = AudioManager.AL_MENU_PAGE;

            audioManager.audioLevels[AudioManager.TURRET_ONE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.TURRET_TWO] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.TURRET_THREE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.TURRET_FOUR] = AudioManager.AL_ENEMY;

            //morebalance
            audioManager.audioLevels[AudioManager.OPEN_CHEST] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.DRAGON_FIRE_ONE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_FIRE_TWO] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_FIRE_THREE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_FIRE_FOUR] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_BITE] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.DOOR] = AudioManager.AL_HERO;

            audioManager.audioLevels[AudioManager.BOUNCING_MUSHROOM] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_MUSHROOM_TWO] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_MUSHROOM_THREE] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_MUSHROOM_FOUR] = AudioManager.AL_ENVIRONMENT;

            audioManager.audioLevels[AudioManager.SNAIL_SHOOT] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.BOUNCING_PLATFORM_ONE] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_PLATFORM_TWO] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_PLATFORM_THREE] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.BOUNCING_PLATFORM_FOUR] = AudioManager.AL_ENVIRONMENT;

            audioManager.audioLevels[AudioManager.CHECKPOINT] = AudioManager.AL_ENEMY;

            // 1.25 × the effect volume can exceed 1, e.g. 0.9 × 1.25 = 1.125, which
            // PlayExplosionSound and PlaySound clamp to 1.0 while the stored effect-volume setting
            // stays at 0.9.
            audioManager.audioLevels[AudioManager.EXPLOSION] = AudioManager.AL_HERO + .25f;
            audioManager.audioLevels[AudioManager.EXPLOSION_TWO] = AudioManager.AL_HERO + .25f;
            audioManager.audioLevels[AudioManager.EXPLOSION_THREE] = AudioManager.AL_HERO + .25f;
            audioManager.audioLevels[AudioManager.EXPLOSION_FOUR] = AudioManager.AL_HERO + .25f;
            audioManager.audioLevels[AudioManager.EXPLOSION_FIVE] = AudioManager.AL_HERO + .25f;
            audioManager.audioLevels[AudioManager.EXPLOSION_SIX] = AudioManager.AL_HERO + .25f;

            audioManager.audioLevels[AudioManager.ITEM_PICK_UP] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.BUMBLEBEAR_ENVIRONMENT] = AudioManager.AL_ENVIRONMENT * 0.35f;

            audioManager.audioLevels[AudioManager.CHAIN_WHEEL] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.CHAIN_WHEEL_TWO] = AudioManager.AL_ENVIRONMENT;

            audioManager.audioLevels[AudioManager.CHAIN_BALL_HIT] = AudioManager.AL_HERO;
            audioManager.audioLevels[AudioManager.CHAIN_BALL_HIT_TWO] = AudioManager.AL_HERO ;
            audioManager.audioLevels[AudioManager.CHAIN_BALL_HIT_THREE] = AudioManager.AL_HERO ;
            audioManager.audioLevels[AudioManager.CHAIN_BALL_HIT_FOUR] = AudioManager.AL_HERO;

            // All four Dutch kids names get 0.65 × 0.5 = 0.325.
            audioManager.audioLevels[AudioManager.DUTCH_KIDS_ONE] = AudioManager.AL_ENVIRONMENT * 0.5f;
            audioManager.audioLevels[AudioManager.DUTCH_KIDS_TWO] = AudioManager.AL_ENVIRONMENT * 0.5f;
            audioManager.audioLevels[AudioManager.DUTCH_KIDS_THREE] = AudioManager.AL_ENVIRONMENT * 0.5f;
            audioManager.audioLevels[AudioManager.DUTCH_KIDS_FOUR] = AudioManager.AL_ENVIRONMENT * 0.5f;

            audioManager.audioLevels[AudioManager.SWOOSH] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.SWOOSH_TWO] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.SWOOSH_THREE] = AudioManager.AL_ENVIRONMENT;
            audioManager.audioLevels[AudioManager.SWOOSH_FOUR] = AudioManager.AL_ENVIRONMENT;

            audioManager.audioLevels[AudioManager.DRAGON_FIRE_BALLS] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_FIRST_ROAR] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_STEP] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.DRAGON_WING] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.TAIL_SWIPE] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.CRASH] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.CRASH_TWO] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.CRASH_THREE] = AudioManager.AL_ENEMY;

            audioManager.audioLevels[AudioManager.APPEAR_ONE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.APPEAR_TWO] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.APPEAR_THREE] = AudioManager.AL_ENEMY;
            audioManager.audioLevels[AudioManager.APPEAR_FOUR] = AudioManager.AL_ENEMY;

            // The three spike variants get 0.65 × 0.75 = 0.4875, so at effect volume 0.8 each
            // plays at 0.39.
            audioManager.audioLevels[AudioManager.SPIKES_ONE] = AudioManager.AL_ENVIRONMENT * 0.75f;
            audioManager.audioLevels[AudioManager.SPIKES_TWO] = AudioManager.AL_ENVIRONMENT * 0.75f;
            audioManager.audioLevels[AudioManager.SPIKES_THREE] = AudioManager.AL_ENVIRONMENT * 0.75f;

            // Create the containers    
            audioManager.soundBank = new Dictionary<String, SoundEffectInstance>();
            // Both banks start empty; a sound or song exists only after a LoadSound or LoadSong
            // call, and play calls for unloaded names do nothing.
            audioManager.musicBank = new Dictionary<String, Song>();

            // Cleared so the first PlayMusic call for any loaded song starts it, even if a name
            // was remembered from an earlier Initialize.
            currentSong = null;

            // Add to the Components
            game.Components.Add(audioManager);

            // Applies the stored music volume to MediaPlayer once here; later changes go through
            // changeMusicVolume.
            MediaPlayer.Volume = GameConstants.MUSIC_VOLUME;
        }


        // Load SoundEffect and SoundEffectInstance and add them to the Dictionary 
        // Content = name of Asset 
        // soundAssetLocation = location of Asset 
        // "Audio/Sound/"
        public static void LoadSound(String contentName, String soundAssetLocation)
        {
            // The asset path is the folder prefix and the name joined as-is, so soundAssetLocation
            // needs its trailing slash, as in "Audio/Sound/".
            SoundEffect soundEffect = contentManager.Load<SoundEffect>(soundAssetLocation + contentName);
            // The single instance created here is reused for every later play of this name.
            SoundEffectInstance soundEffectInstance = soundEffect.CreateInstance();
            // Starts at the plain effect volume; the play methods set the volume again before
            // playing, usually from the level table.
            soundEffectInstance.Volume = GameConstants.SOUND_EFFECT_VOLUME;

            // Loading a name twice keeps the first instance: the second asset is still loaded and
            // an instance created, but it is not stored.
            if (!audioManager.soundBank.ContainsKey(contentName))
            {
                audioManager.soundBank.Add(contentName, soundEffectInstance);
            }

        }

        // Load Song and add it to the Dictionary
        // Content = name of Asset 
        // soundAssetLocation = location of Asset 
        // "Audio/Music/"
        public static void LoadSong(String contentName, String soundAssetLocation)
        {
            //Notice how I we need to load it as a Song object on the 360
            Song song = contentManager.Load<Song>(soundAssetLocation.ToLower() + contentName.ToLower());

            // Lowercasing applies only to the load path; the key keeps the caller's case, so
            // PlayMusic("MenuMusic") finds a song loaded as "MenuMusic" but not one loaded as
            // "menumusic". A duplicate name keeps the first song.
            if (!audioManager.musicBank.ContainsKey(contentName))
            {
                audioManager.musicBank.Add(contentName, song);
            }
        }

        //Access to the Dictionary of SoundEffectInstance
        public SoundEffectInstance this[String soundName]
        {
            // An instance indexer that still reads the static instance's bank; it returns null for
            // an unloaded name instead of throwing, so callers must check the result.
            get
            {
                if (audioManager.soundBank.ContainsKey(soundName))
                {
                    return audioManager.soundBank[soundName];
                }
                return null;
            }
        }

        /// <summary>
        /// Cycles through three spike variants: the counter goes 0, 1, 2, 0, so consecutive calls
        /// play SPIKES_ONE, SPIKES_TWO, SPIKES_THREE and then SPIKES_ONE again. If the chosen
        /// variant was never loaded the call does nothing, but the counter still advances.
        /// </summary>
        public static void PlaySpikeSound()
        {
            audioManager.spikeMod = (audioManager.spikeMod + 1) % 3;
            String soundName;
            if (audioManager.spikeMod == 0)
            {
                soundName = AudioManager.SPIKES_ONE;
            }
            else if (audioManager.spikeMod == 1)
            {
                soundName = AudioManager.SPIKES_TWO;
            }
            else
            {
                soundName = AudioManager.SPIKES_THREE;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Stop(true);
                    // Level × effect volume, e.g. 0.4875 × 0.8 = 0.39.
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                // Stopping immediately before Play restarts this variant from its beginning even
                // if it is still sounding from three calls earlier.
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Same three-way rotation as the spike sound, over CRASH, CRASH_TWO and CRASH_THREE at the
        /// enemy level 0.85.
        /// </summary>
        public static void PlayCrashSound()
        {
            audioManager.crashMod = (audioManager.crashMod + 1) % 3;
            String soundName;
            if (audioManager.crashMod == 0)
            {
                soundName = AudioManager.CRASH;
            }
            else if (audioManager.crashMod == 1)
            {
                soundName = AudioManager.CRASH_TWO;
            }
            else
            {
                soundName = AudioManager.CRASH_THREE;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Stop(true);
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Alternates between the two chain-wheel variants at the environment level 0.65; unlike
        /// the other rotation methods it does not call Stop before Play.
        /// </summary>
        public static void PlayChainWheelSound()
        {
            audioManager.chainWheelMod = (audioManager.chainWheelMod + 1) % 2;
            String soundName;
            if (audioManager.chainWheelMod == 0)
            {
                soundName = AudioManager.CHAIN_WHEEL;
            }
            else
            {
                soundName = AudioManager.CHAIN_WHEEL_TWO;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the bouncing-platform variants at the environment level, e.g.
        /// 0.65 × 0.8 = 0.52; the volume is set before the Stop, which is harmless because Stop
        /// does not reset it.
        /// </summary>
        public static void PlayPlatformSound()
        {
            audioManager.platformMod = (audioManager.platformMod + 1) % 4;
            String soundName;
            if (audioManager.platformMod == 0)
            {
                soundName = AudioManager.BOUNCING_PLATFORM_ONE;
            }
            else if (audioManager.platformMod == 1)
            {
                soundName = AudioManager.BOUNCING_PLATFORM_TWO;
            }
            else if (audioManager.platformMod == 2)
            {
                soundName = AudioManager.BOUNCING_PLATFORM_THREE;
            }
            else
            {
                soundName = AudioManager.BOUNCING_PLATFORM_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the appear variants at the enemy level 0.85, restarting the
        /// chosen variant from its beginning.
        /// </summary>
        public static void PlayAppearSound()
        {
            audioManager.appearMod = (audioManager.appearMod + 1) % 4;
            String soundName;
            if (audioManager.appearMod == 0)
            {
                soundName = AudioManager.APPEAR_ONE;
            }
            else if (audioManager.appearMod == 1)
            {
                soundName = AudioManager.APPEAR_TWO;
            }
            else if (audioManager.appearMod == 2)
            {
                soundName = AudioManager.APPEAR_THREE;
            }
            else
            {
                soundName = AudioManager.APPEAR_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Two-way rotation: the counter alternates 0, 1, so calls alternate SWAP_SELECT and
        /// SWAP_SELECT_TWO, both at level 1.0, which is exactly the effect volume.
        /// </summary>
        public static void PlaySwapSelectSound()
        {
            audioManager.swapSelectMod = (audioManager.swapSelectMod + 1) % 2;
            String soundName;
            if (audioManager.swapSelectMod == 0)
            {
                soundName = AudioManager.SWAP_SELECT;
            }
            else
            {
                soundName = AudioManager.SWAP_SELECT_TWO;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the chain-ball hit variants at level 1.0, so each hit plays at
        /// the plain effect volume.
        /// </summary>
        public static void PlayChainBallSound()
        {
            audioManager.chainBallMod = (audioManager.chainBallMod + 1) % 4;
            String soundName;
            if (audioManager.chainBallMod == 0)
            {
                soundName = AudioManager.CHAIN_BALL_HIT;
            }
            else if (audioManager.chainBallMod == 1)
            {
                soundName = AudioManager.CHAIN_BALL_HIT_TWO;
            }
            else if (audioManager.chainBallMod == 2)
            {
                soundName = AudioManager.CHAIN_BALL_HIT_THREE;
            }
            else
            {
                soundName = AudioManager.CHAIN_BALL_HIT_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the swoosh variants at the environment level 0.65.
        /// </summary>
        public static void PlaySwooshSound()
        {
            audioManager.swooshMod = (audioManager.swooshMod + 1) % 4;
            String soundName;
            if (audioManager.swooshMod == 0)
            {
                soundName = AudioManager.SWOOSH;
            }
            else if (audioManager.swooshMod == 1)
            {
                soundName = AudioManager.SWOOSH_TWO;
            }
            else if (audioManager.swooshMod == 2)
            {
                soundName = AudioManager.SWOOSH_THREE;
            }
            else
            {
                soundName = AudioManager.SWOOSH_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }
               
        /// <summary>
        /// Four-way rotation over the bouncing-mushroom variants at the environment level 0.65,
        /// restarting the chosen one each call.
        /// </summary>
        public static void PlayMushroomSound()
        {
            audioManager.mushroomMod = (audioManager.mushroomMod + 1) % 4;
            String soundName;
            if (audioManager.mushroomMod == 0)
            {
                soundName = AudioManager.BOUNCING_MUSHROOM;
            }
            else if (audioManager.mushroomMod == 1)
            {
                soundName = AudioManager.BOUNCING_MUSHROOM_TWO;
            }
            else if (audioManager.mushroomMod == 2)
            {
                soundName = AudioManager.BOUNCING_MUSHROOM_THREE;
            }
            else
            {
                soundName = AudioManager.BOUNCING_MUSHROOM_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Six-way rotation, the largest group, so up to six explosions can sound at once on
        /// separate instances before the oldest variant is restarted.
        /// </summary>
        public static void PlayExplosionSound()
        {
            audioManager.explosionMod = (audioManager.explosionMod + 1) % 6;
            String soundName;
            if (audioManager.explosionMod == 0)
            {
                soundName = AudioManager.EXPLOSION;
            }
            else if (audioManager.explosionMod == 1)
            {
                soundName = AudioManager.EXPLOSION_TWO;
            }
            else if (audioManager.explosionMod == 2)
            {
                soundName = AudioManager.EXPLOSION_THREE;
            }
            else if (audioManager.explosionMod == 3)
            {
                soundName = AudioManager.EXPLOSION_FOUR;
            }
            else if (audioManager.explosionMod == 4)
            {
                soundName = AudioManager.EXPLOSION_FIVE;
            }
            else
            {
                soundName = AudioManager.EXPLOSION_SIX;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    // The only rotation that clamps, since 1.25 is the only level above 1: with
                    // effect volume 0.9, 1.125 becomes 1.0, while at 0.6 the result 0.75 passes
                    // through unchanged.
                    audioManager.soundBank[soundName].Volume = MathHelper.Clamp(audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME, 0.0f, 1.0f);
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }
        
        /// <summary>
        /// Four-way rotation over DRAGON_FIRE_ONE to DRAGON_FIRE_FOUR at the enemy level;
        /// DRAGON_FIRE_BALLS is not part of this rotation.
        /// </summary>
        public static void PlayFireSound()
        {
            audioManager.fireMod = (audioManager.fireMod + 1) % 4;
            String soundName;

            if (audioManager.fireMod == 0)
            {
                soundName = AudioManager.DRAGON_FIRE_ONE;
            }
            else if (audioManager.fireMod == 1)
            {
                soundName = AudioManager.DRAGON_FIRE_TWO;
            }
            else if (audioManager.fireMod == 2)
            {
                soundName = AudioManager.DRAGON_FIRE_THREE;
            }
            else
            {
                soundName = AudioManager.DRAGON_FIRE_FOUR;
            }

            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }

                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the Dutch kids names at 0.65 × 0.5 = 0.325 of the effect volume.
        /// </summary>
        public static void PlayDutchSound()
        {
            audioManager.dutchMod = (audioManager.dutchMod + 1) % 4;
            String soundName;
            if (audioManager.dutchMod == 0)
            {
                soundName = AudioManager.DUTCH_KIDS_ONE;
            }
            else if (audioManager.dutchMod == 1)
            {
                soundName = AudioManager.DUTCH_KIDS_TWO;
            }
            else if (audioManager.dutchMod == 2)
            {
                soundName = AudioManager.DUTCH_KIDS_THREE;
            }
            else
            {
                soundName = AudioManager.DUTCH_KIDS_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the turret variants at the enemy level 0.85, each restarted from
        /// its beginning when chosen.
        /// </summary>
        public static void PlayTurretSound()
        {
            audioManager.turretMod = (audioManager.turretMod + 1) % 4;
            String soundName;
            if (audioManager.turretMod == 0)
            {
                soundName = AudioManager.TURRET_ONE;
            }
            else if (audioManager.turretMod == 1)
            {
                soundName = AudioManager.TURRET_TWO;
            }
            else if(audioManager.turretMod == 2)
            {
                soundName = AudioManager.TURRET_THREE;
            }
            else
            {
                soundName = AudioManager.TURRET_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Four-way rotation over the hero arrow variants at level 1.0; right after Initialize the
        /// counter is -1, so the first call plays ARROW_ONE.
        /// </summary>
        public static void PlayHeroArrowSound()
        {
            audioManager.arrowMod = (audioManager.arrowMod + 1) % 4;
            String soundName;
            if (audioManager.arrowMod == 0)
            {
                soundName = AudioManager.ARROW_ONE;
            }
            else if (audioManager.arrowMod == 1)
            {
                soundName = AudioManager.ARROW_TWO;
            }
            else if(audioManager.arrowMod == 2)
            {
                soundName = AudioManager.ARROW_THREE;
            }
            else
            {
                soundName = AudioManager.ARROW_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Same rotation as the hero arrows but over its own counter and names, so platform arrows
        /// and hero arrows never restart each other's instances.
        /// </summary>
        public static void PlayPlatformArrowSound()
        {
            audioManager.platformArrowMod = (audioManager.platformArrowMod + 1) % 4;
            // The empty initial value is always replaced, because the if/else chain assigns a name
            // for every counter value 0–3.
            String soundName = "";
            if (audioManager.platformArrowMod == 0)
            {
                soundName = AudioManager.PLATFORM_ARROW_ONE;
            }
            else if (audioManager.platformArrowMod == 1)
            {
                soundName = AudioManager.PLATFORM_ARROW_TWO;
            }
            else if (audioManager.platformArrowMod == 2)
            {
                soundName = AudioManager.PLATFORM_ARROW_THREE;
            }
            else
            {
                soundName = AudioManager.PLATFORM_ARROW_FOUR;
            }
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME;
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }
        
        /// <summary>
        /// Plays one ambient name without rotation or Stop; the volume is set only from its
        /// level-table entry, which Initialize creates.
        /// </summary>
        public static void PlayBumbleBearSound()
        {
            if (audioManager.soundBank.ContainsKey(AudioManager.BUMBLEBEAR_ENVIRONMENT))
            {
                if (audioManager.audioLevels.ContainsKey(AudioManager.BUMBLEBEAR_ENVIRONMENT))
                {
                    // This scales the effect setting, so with an effect volume of 0.8 each call
                    // gives 0.8 × 0.2275 = 0.182.
                    audioManager.soundBank[AudioManager.BUMBLEBEAR_ENVIRONMENT].Volume = GameConstants.SOUND_EFFECT_VOLUME * audioManager.audioLevels[AudioManager.BUMBLEBEAR_ENVIRONMENT];
                }
                audioManager.soundBank[AudioManager.BUMBLEBEAR_ENVIRONMENT].Play();
            }
        }

        //Play a sound given its name
        //Once you load up a sound name
        //You can then play the sound like so:
        // AudioManager.PlaySound(AudioManager.MENU_SELECT);
        public static void PlaySound(String soundName)
        {
            // Generic play for any loaded name: sets the clamped level-scaled volume and calls
            // Play without stopping first, unlike PlayMenuSound. The instance keeps any IsLooped
            // value set earlier by the two-argument overload, and unloaded names are ignored.
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = MathHelper.Clamp(audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME, 0.0f, 1.0f);
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Same volume rule as PlaySound, but stops the instance immediately first, so repeated
        /// menu clicks restart the clip from its beginning each time.
        /// </summary>
        public static void PlayMenuSound(String soundName)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = MathHelper.Clamp(audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME, 0.0f, 1.0f);
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Stop(true);
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Sets IsLooped before playing and leaves it set on the shared instance, so later
        /// one-argument PlaySound calls for that name loop too until this overload is called again
        /// with false.
        /// </summary>
        public static void PlaySound(String soundName, bool isLooped)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.soundBank[soundName].IsLooped != isLooped)
                {
                    audioManager.soundBank[soundName].IsLooped = isLooped;
                }
                if (audioManager.audioLevels.ContainsKey(soundName))
                {
                    audioManager.soundBank[soundName].Volume = MathHelper.Clamp(audioManager.audioLevels[soundName] * GameConstants.SOUND_EFFECT_VOLUME, 0.0f, 1.0f);
                }
                else
                {
                    audioManager.soundBank[soundName].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                }
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Distance falloff: volume falls linearly from the full effect volume at distance 0 to
        /// silence at distance equal to range. For example, distance 25, range 100 and effect
        /// volume 0.8 give 0.75 × 0.8 = 0.6. Beyond range the volume is left unchanged and the
        /// per-name level is not applied.
        /// </summary>
        public static void AdjustVolume(float distance, float range, String soundName)
        {
            float volume = GameConstants.SOUND_EFFECT_VOLUME;
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (distance <= range)
                {
                    // A play method that runs later sets the volume again, so this adjustment is
                    // heard only when it follows the play call.
                    audioManager.soundBank[soundName].Volume = (1.0f - (distance / range)) * volume;
                }
            }

        }

        //Stop a sound given its name
        //Once you load up a sound name
        //You can then stop the sound like so:
        // AudioManager.StopSound(AudioManager.MENU_SELECT);
        public static void StopSound(String soundName)
        {
            // Unloaded names are ignored; stopping leaves IsLooped and the volume as they were, so
            // the next play keeps a looping setting.
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                audioManager.soundBank[soundName].Stop();
            }
        }

        //Iterate through the dictionary and stop all sounds that are playing
        //You can do so like so:
        // AudioManager.StopSounds()
        public static void StopSounds()
        {

            // Only instances not already stopped get Stop; music is unaffected because songs play
            // through MediaPlayer.
            foreach (SoundEffectInstance sfi in audioManager.soundBank.Values)
            {
                if (sfi.State != SoundState.Stopped)
                {
                    sfi.Stop();
                }
            }

        }

        /// <summary>
        /// true resumes every paused instance, false pauses every playing one; stopped instances
        /// are left alone and music is not affected.
        /// </summary>
        public static void PauseResumeSounds(bool resumeSounds)
        {
            // Choosing the state to look for up front makes a pause/resume pair touch the same
            // set: pausing turns Playing into Paused, and resuming looks for exactly Paused.
            SoundState stateToCheck = resumeSounds ? SoundState.Paused : SoundState.Playing;

            foreach (SoundEffectInstance sfi in audioManager.soundBank.Values)
            {
                if (sfi.State == stateToCheck)
                {
                    if (resumeSounds)
                    {
                        sfi.Resume();
                    }
                    else
                    {
                        sfi.Pause();
                    }
                }
            }
        }

        //Play a song given its name
        //Once you load up a song name
        //You can then play the song like so:
        // AudioManager.PlayMusic(AudioManager.MENU_MUSIC)
        public static void PlayMusic(String musicSoundName)
        {

            // Check if the Song is different and is in the Dictionary 
            if (currentSong != musicSoundName && audioManager.musicBank.ContainsKey(musicSoundName))
            {

                // If song is playing
                if (MediaPlayer.State != MediaState.Stopped)
                {
                    // Stop it
                    MediaPlayer.Stop();
                }

                // Set the song to repeat
                MediaPlayer.IsRepeating = true;
                // Repeating is switched on for every song started here, so a track loops until
                // StopMusic or another PlayMusic call. A name equal to currentSong, or missing
                // from the bank, never reaches this line, and the current song carries on.
                MediaPlayer.Play(audioManager.musicBank[musicSoundName]);

                // Remembered so a later request for the same track leaves it playing instead of
                // restarting it from the beginning.
                currentSong = musicSoundName;

            }

        }        

        //Stops the song
        //You can do so with:
        // AudioManager.StopMusic()
        public static void StopMusic()
        {

            // currentSong is cleared only when something was playing or paused; the next PlayMusic
            // call then starts its song, even if it is the one just stopped.
            if (MediaPlayer.State != MediaState.Stopped)
            {

                MediaPlayer.Stop();
                currentSong = null;

            }

        }

        /// <summary>
        /// Caps values above 1.0, stores the result in the shared setting and applies it to
        /// MediaPlayer at once, e.g. 1.3 is stored as 1.0.
        /// </summary>
        public static void changeMusicVolume(float vol)
        {
            if (vol > 1.0f)
            {
                vol = 1.0f;
            }
            GameConstants.MUSIC_VOLUME = vol;
            MediaPlayer.Volume = GameConstants.MUSIC_VOLUME;
        }

        /// <summary>
        /// Caps at 1.0 like the music setter, then rewrites the volume of every loaded instance,
        /// including ones now playing, so the change is heard at once. Each gets the clamped level
        /// × new volume, e.g. with 0.5 an explosion gets 0.625 and the menu fire 0.03.
        /// </summary>
        public static void changeSoundEffectsVolume(float vol)
        {
            if (vol > 1.0f)
            {
                vol = 1.0f;
            }
            GameConstants.SOUND_EFFECT_VOLUME = vol;
            // Only instance properties change inside the loop, not the dictionary itself, so
            // enumerating Keys here does not throw.
            foreach (String sound in audioManager.soundBank.Keys)
            {
                if (audioManager.soundBank.ContainsKey(sound))
                {
                    if (audioManager.audioLevels.ContainsKey(sound))
                    {
                        audioManager.soundBank[sound].Volume = MathHelper.Clamp(audioManager.audioLevels[sound] * GameConstants.SOUND_EFFECT_VOLUME, 0.0f, 1.0f);
                    }
                    else
                    {
                        audioManager.soundBank[sound].Volume = GameConstants.SOUND_EFFECT_VOLUME;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes every SoundEffectInstance and drops the sound bank; after this, any play, stop
        /// or effect-volume call throws on the null bank.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // Check if Disposing
                if (disposing)
                {

                    // Dispose all the SoundEffectInstance
                    foreach (KeyValuePair<String, SoundEffectInstance> kvp in soundBank)
                    {
                        kvp.Value.Dispose();
                    }

                    // Clear the Dictionary
                    soundBank.Clear();
                    soundBank = null;
                }

            }
            finally
            {
                // Placed in finally so the base GameComponent cleanup runs even if disposing an
                // instance throws.
                base.Dispose(disposing);
            }
        }
    }
}
