// Stands in for XNA's Microsoft.Xna.Framework.GamerServices Gamer, SignedInGamer and their
// sign-in event arguments: the profiles signed in on this machine, kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player profile.
    /// </summary>
    public abstract class Gamer
    {
        /// <summary>
        /// Signed-in gamers in PlayerIndex order; at most one per slot.
        /// </summary>
        internal static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        /// <summary>
        /// Everyone signed in, in PlayerIndex order.
        /// </summary>
        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get; } =
            new ReadOnlyCollection<SignedInGamer>(signedIn);
    }

    /// <summary>
    /// A profile signed in on one controller slot. Every profile here is local and offline.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>
        /// Nothing here signs a profile out, so this is never raised and handlers are not kept.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; }

        public bool IsGuest
        {
            get { return false; }
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        /// <summary>
        /// Signs a profile in on the lowest free slot and raises SignedIn for it. Does nothing
        /// when all four slots are taken.
        /// </summary>
        internal static void SignInNext()
        {
            // The list is sorted by slot, so the first position not holding the slot of its own
            // number is the lowest free slot.
            int slot = 0;
            while (slot < signedIn.Count && signedIn[slot].PlayerIndex == (PlayerIndex)slot)
            {
                slot++;
            }
            if (slot > (int)PlayerIndex.Four)
            {
                return;
            }

            var gamer = new SignedInGamer((PlayerIndex)slot);
            signedIn.Insert(slot, gamer);
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }
}
