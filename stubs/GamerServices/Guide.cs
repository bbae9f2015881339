// Stands in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (the system sign-in and
// marketplace overlay) and GuideAlreadyVisibleException. No overlay and no store exist here.
using System;
using System.Runtime.CompilerServices;

// Only the test project may change the trial flag (Guide.IsTrialMode's internal setter).
[assembly: InternalsVisibleTo("HeroesOfHat.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Sign-in, trial state and the marketplace. Nothing is shown on screen.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True on every start: nothing here can buy the game. Only a test's own call can set it,
        /// through the setter that is visible to the test assembly alone.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// No overlay is ever drawn, so it is never visible.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs a local, offline, non-guest profile in on the lowest player slot that has none,
        /// raising SignedInGamer.SignedIn before it returns. Does nothing when every slot is taken.
        /// One profile is signed in per call whatever paneCount is (the game always asks for one);
        /// no profile here is on Live, so onlineOnly is not honoured.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer.SignInNext();
        }

        /// <summary>
        /// There is no store: nothing is bought and IsTrialMode stays as it was.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    /// <summary>
    /// Thrown when the guide is asked to open while it is already open.
    /// </summary>
    public class GuideAlreadyVisibleException : Exception
    {
    }
}
