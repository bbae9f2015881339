/*
 * Holds the game-wide tuning values and settings used across scenes. They are grouped into nested
 * structs used only as static holders: display and palette, hat, game rules, dragon, input, scene
 * timing, camera and climbing. Most are static readonly because Color, Vector3 and TimeSpan values
 * cannot be const. A few game fields are plain statics that other code can change at runtime.
 */
using System;

using Microsoft.Xna.Framework;

namespace HeroesOfHat.Utility
{
    sealed class HoHConstants
    {
        //Display Configurations
        internal struct DisplayConstants {
            /// <summary>
            /// The level-select stats are placed with these fixed sizes rather than the live
            /// viewport, so they line up only at this resolution.
            /// </summary>
            internal static readonly int SCREEN_WIDTH = 1280;
            internal static readonly int SCREEN_HEIGHT = 720;

            //Enumerations of program colors
            internal static readonly Color RED_DARK = new Color(82, 6, 0);
            internal static readonly Color RED_DEEP = new Color(153, 0, 0);
            internal static readonly Color RED = new Color(202, 0, 0);
            internal static readonly Color RED_LIGHT = new Color(253, 88, 79);
            internal static readonly Color RED_PALE = new Color(253, 161, 156);

            internal static readonly Color GREEN_DARK = new Color(12, 53, 0);
            internal static readonly Color GREEN_DEEP = new Color(12, 130, 0);
            internal static readonly Color GREEN = new Color(73, 163, 68);
            internal static readonly Color GREEN_PALE = new Color(117, 232, 125);

            internal static readonly Color PURPLE = new Color(192, 4, 226);

            internal static readonly Color BLUE_DARK = new Color(8, 0, 80);
            internal static readonly Color BLUE_DEEP = new Color(0, 0, 152);
            internal static readonly Color BLUE = new Color(38, 38, 230);
            internal static readonly Color BLUE_LIGHT = new Color(46, 118, 226);
            internal static readonly Color BLUE_PALE = new Color(114, 159, 226);

            internal static readonly Color YELLOW_DARK = new Color(127, 114, 0);
            internal static readonly Color YELLOW_DEEP = new Color(202, 152, 0);
            internal static readonly Color YELLOW = new Color(232, 174, 0);
            internal static readonly Color YELLOW_LIGHT = new Color(255, 212, 81);
            internal static readonly Color YELLOW_PALE = new Color(255, 230, 155);

            /// <summary>
            /// Menu titles, entries and level stats are drawn in this dark paper brown; each
            /// Color(r, g, b) here is fully opaque.
            /// </summary>
            internal static readonly Color PAPER_BROWN_DARK = new Color(88, 85, 63);
            internal static readonly Color PAPER_BROWN = new Color(191, 179, 138);
            internal static readonly Color PAPER_BROWN_DEEP = new Color(132, 126, 95);

            internal static readonly Color WOOD_BROWN_DARK = new Color(19, 16, 5);
            internal static readonly Color WOOD_BROWN = new Color(82, 61, 20);
            internal static readonly Color WOOD_BROWN_DEEP = new Color(48, 34, 12);
        }

        //Hat
        internal struct HatConstants {
            /// <summary>
            /// The hat's effect area measured along each axis; the melee area is offset by 0.2 and
            /// lasts 0.05.
            /// </summary>
            internal static readonly float AREA_OF_EFFECT_X = 1.6f;
            internal static readonly float AREA_OF_EFFECT_Y = 1f;
            internal static readonly float AREA_OF_EFFECT_Z = 2f;
            internal static readonly float MELEE_AREA_OF_EFFECT_OFFSET = .2f;
            internal static readonly float MELEE_DURATION = .05f;
        }

        //Game
        internal struct GameConstants
        {
            /// <summary>
            /// Bounds the pad-polling loops in the menus, so slots 0 to 3 are checked.
            /// </summary>
            internal static readonly int MAX_USERS = 4;
            internal static readonly float HERO_GROUNDSPEED = 8.0f;
            internal static readonly int HERO_CHECKPOINT_LIVES = 2;
            internal static readonly float HERO_SCALE = 1.0f;
            internal static readonly float HERO_JUMPSPEED = 16.0f;
            internal static readonly float GRAVITY = 27f;
            internal static readonly float DRAG = .3f;
            /// <summary>
            /// The hero colours and model names each hold four entries, one per player slot up to
            /// MAX_USERS.
            /// </summary>
            internal static readonly Color[] HERO_COLORS = {Color.PaleGreen, Color.Turquoise, Color.Goldenrod, Color.SlateBlue};
            internal static readonly String[] HERO_MODEL_NAMES = {"Models/GreenGoblin", "Models/BlueGoblin", "Models/YellowGoblin", "Models/PurpleGoblin"};
            
            /// <summary>
            /// These are not readonly. TRIAL_MODE is read by the level-select menu both to limit
            /// the list and to lock entries, so changing it at runtime changes what that menu
            /// allows.
            /// </summary>
            internal static PlayerIndex CONTROLLING_PLAYER;
            internal static bool HardcoreMode = false;//removed/unused, not removed to override save files
            internal static bool TRIAL_MODE;

            internal static readonly float HERO_STARTING_HEALTH = 100;
            internal static readonly float GLOBAL_COOLDOWN_HATSWITCH = 0.8f;

            /// <summary>
            /// UI scale and the two volume levels are also plain statics, so they can be changed
            /// while the game runs.
            /// </summary>
            internal static float UISIZE = .85f;
            internal static float SOUND_EFFECT_VOLUME = .5f;
            internal static float MUSIC_VOLUME = .3f;

            internal static bool H4X0RZ;

            /// <summary>
            /// Names for texture slots in a fixed order, from Splash_Background through
            /// SwordHandle.
            /// </summary>
            internal enum Textures { Splash_Background, SwordHolder, SwordBlade, SwordHandle }
        }

        //Dragon
        internal struct DragonConstants
        {
            /// <summary>
            /// The dragon's attack cooldowns are all zero. Ignite ticks for 5 damage every 1 unit
            /// of time, after 10 direct damage from a fireball.
            /// </summary>
            internal static readonly float START_HEALTH = 100000;
            internal static readonly double BITE_CD = 0;
            internal static readonly double TAIL_SWIPE_CD = 0;
            internal static readonly double FIRE_BLOW_STAND_CD = 0;
            internal static readonly double TRIPLE_FIREBALL_CD = 0;
            internal static readonly double FRONT_SLAM_CD = 0;
            internal static readonly double WING_BAT_CD = 0;
            internal static readonly double FIRE_BLAST_DOWN_CD = 0;
            internal static readonly double IGNITE_DOT_DAMAGE = 5;
            internal static readonly double TIME_BETWEEN_TICKS = 1;
            internal static readonly double FIREBALL_DIRECT_DAMAGE = 10;
            //initial damage when hit by fireball, before dot begins
           
        }
        
        internal struct InputConstants
        {
            /// <summary>
            /// A hold must last at least 0.35 to count.
            /// </summary>
            internal static readonly float MINIMUM_HOLD_TIME = .35f;
        }

        internal struct SceneConstants
        {
            /// <summary>
            /// Scene transitions default to half a second; gameplay scenes fade in over 1.5
            /// seconds.
            /// </summary>
            internal static readonly TimeSpan DEFAULT_TRANSITION_TIME = TimeSpan.FromSeconds(0.5);
            internal static readonly TimeSpan POPUP_TRANSITION_TIME = TimeSpan.FromSeconds(0.5);
            internal static readonly TimeSpan GAMEPLAY_TRANSITION_UP_TIME = TimeSpan.FromSeconds(1.5);
            internal static readonly float MENUENTRY_FADE_RATE = 4.0f;
        }

        internal struct CameraConstants
        {
            internal static readonly float LINEAR_HEIGHT_OFFSET = 8.358983f;
            internal static readonly float LINEAR_DEPTH_OFFSET = 20f;
            /// <summary>
            /// LevelSelectScene.HandleInput compares the camera to this vector with exact equality,
            /// so the menu camera must stop precisely here before menu input is read.
            /// </summary>
            internal static readonly Vector3 LEVEL_SELECT_CAMERA_POS = new Vector3(6.5f, 8, 2);
        }

        internal struct ClimbingConstants
        {
            internal static readonly float LADDER_CLIMBING_SPEED = 4.0f;
        }
    }
}
