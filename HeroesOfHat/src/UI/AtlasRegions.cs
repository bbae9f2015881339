/*
 * Defines indices for atlas regions of the shared menus, the first forest level and hero prompts,
 * plus goblin face expressions. Each enum numbers its values from zero in the listed order.
 */
namespace HeroesOfHat.UI
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public enum CommonRegion
    {
        PauseBackboard,
        AreYouSure,
        YesSelect,
        Yes,
        NoSelect,
        No,
        ResumeP1,
        ResumeP2,
        ResumeP3,
        ResumeP4,
        OptionsOutline,
        OptionsGoblin,
        ExitOutline,
        ExitGoblin,
        Collectable_Full,
        Collectable_Empty,
        P1_Icon,
        P2_Icon,
        P3_Icon,
        P4_Icon,
        Check,
        /// <summary>
        /// Blank is the last common region, so inserting a region earlier shifts every later value.
        /// </summary>
        Blank
    }

    public enum ForestOneRegion
    {
        CheckPoint,
        Collectable,
        Death,
        GoBack,
        GrabVine,
        HeroRecall,
        Hidden,
        JumpVine,
        Platform,
        PlatformJump,
        PlatformWall,
        Switch,
        SwitchRecall,
        SwitchOverlay,
        Welcome,
        JumpHigh,
        ShootArrows,
        /// <summary>
        /// None is the last value, after all the real forest regions.
        /// </summary>
        None
    }

    public enum GoblinExpression
    {
        Idle,
        Exhausted,
        Scared,
        Concentration,
        Pain,
        Excitement,
        Dead,
        Victory,
    }

    /// <summary>
    ///     Enum that represents the HeroAtlas's Indices
    /// </summary>
    public enum HeroAtlasRegion
    {
        Tap_A,
        Charge_Tick,
        Charge_Tock,
        /// <summary>
        /// Chest shows Unlock_Archer, Unlock_Jester or Unlock_Dragon when a hero gains that hat.
        /// </summary>
        Unlock_Archer,
        Unlock_Dragon,
        Unlock_Jester,
        Check,
        Arrow_Left,
        Arrow_Right,
        Tap_Y_Again,
        Release_A,
        Release_X,
        Release_Y,
        Release_B,
        KeepHolding_A,
        KeepHolding_X,
        KeepHolding_Y,
        KeepHolding_B,
        Hold_A,
        Hold_X,
        Hold_Y,
        Hold_B,
        Tap_X,
        Tap_Y,
        Tap_B,
        Tap_LB,
        P1_Icon,
        P2_Icon,
        P3_Icon,
        P4_Icon,
        /// <summary>
        /// None follows all the real hero regions as the last value.
        /// </summary>
        None
    }
}
