/*
 * Keeps a static table of local players, one per controller index, in step with gamer sign-in and
 * sign-out. SetUpPlayerObjects fills the first four slots and attaches gamers who are already
 * signed in. After SetEventHandlers_SignedInGamer, sign-in and sign-out events attach or detach
 * the gamer on the matching slot, then call the static Activate or Deactivate delegate if one is
 * set. Each Player owns a UserInput bound to its index and a GameState.
 */
namespace HeroesOfHat.Users
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Storage;
    using HeroesOfHat.Users.Input;
    using HeroesOfHat.StateManagement;

    using static HeroesOfHat.Utility.HoHConstants;
    
    public sealed class Player
    {
        public static ActivateDelegate Activate;
        public static DeactivateDelegate Deactivate;

        public UserInput Input;
        public PlayerIndex playerIndex;
        public int playerIntIndex;

        public SignedInGamer gamer;
        public StorageDevice StorageDevice;

        public GameState settings;

        /// <summary>
        /// Indexed by the cast PlayerIndex; slots stay null until SetUpPlayerObjects runs.
        /// </summary>
        public static Player[] playerCollection = new Player[GameConstants.MAX_USERS];

        #region Event Handling Methods

        /// <summary>
        /// Sets up the Signed In Gamer Events
        /// </summary>
        public static void SetEventHandlers_SignedInGamer()
        {
            SignedInGamer.SignedIn += signedIn;
            SignedInGamer.SignedOut += signedOut;
        }

        /// <summary>
        /// Sets up Players for Gamers who are already signed in
        /// </summary>
        public static void SetUpPlayerObjects()
        {
            // Writes four slots, so MAX_USERS has to be at least four; every slot gets a Player
            // whether or not a gamer is signed in.
            playerCollection[0] = new Player(PlayerIndex.One);
            playerCollection[1] = new Player(PlayerIndex.Two);
            playerCollection[2] = new Player(PlayerIndex.Three);
            playerCollection[3] = new Player(PlayerIndex.Four);

            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                playerCollection[(int) gamer.PlayerIndex].setGamer(gamer);
            }
        }

        private static void signedIn(object sender, SignedInEventArgs eventArgs)
        {
            Player player;

            SignedInGamer gamer = eventArgs.Gamer;
            player = playerCollection[(int)gamer.PlayerIndex];

            // A null slot means SetUpPlayerObjects has not run yet, so the event is ignored and no
            // delegate is called.
            if (player != null)
            {
                player.setGamer(gamer);
                if (Activate != null)
                {
                    Activate(player);
                }
            }
        }

        private static void signedOut(object sender, SignedOutEventArgs eventArgs)
        {
            Player player;
            SignedInGamer gamer = eventArgs.Gamer;

            player = playerCollection[(int)gamer.PlayerIndex];
            if (player != null)
            {
                // The Player object stays in its slot and only its gamer is dropped, so IsSignedIn
                // turns false while its UserInput stays bound to the same index.
                player.clearGamer(gamer);
                if (Deactivate != null)
                {
                    Deactivate(player);
                }
            }
        }

        #endregion Event Handling Methods

        public static Player GetPlayer(PlayerIndex playerIndex)
        {
            return playerCollection[(int)playerIndex];
        }

        /// <summary>
        /// No range check: an index outside the array throws IndexOutOfRangeException, and a slot
        /// not yet set returns null.
        /// </summary>
        public static Player GetPlayer(int playerIndex)
        {
            return playerCollection[playerIndex];
        }

        public Player(SignedInGamer gamer)
        {
            this.gamer = gamer;
            playerIndex = gamer.PlayerIndex;
            // playerIntIndex is set only by the constructors; setGamer and clearGamer update
            // playerIndex and the input's index but not this field.
            playerIntIndex = (int)gamer.PlayerIndex;

            Input = new UserInput(playerIndex);
            StorageDevice = null;
            settings = new GameState(this);
        }

        public Player(PlayerIndex playerIndex)
        {
            this.gamer = null;
            this.playerIndex = playerIndex;
            playerIntIndex = (int)playerIndex;

            Input = new UserInput(this.playerIndex);
            settings = new GameState(this);
        }

        #region Player Setting / Clearing Methods

        private void setGamer(SignedInGamer gamer)
        {
            this.gamer = gamer;
            this.playerIndex = gamer.PlayerIndex;
            Input.PlayerIndex = this.playerIndex;
        }

        private void clearGamer(SignedInGamer gamer)
        {
            this.gamer = null;
            this.playerIndex = gamer.PlayerIndex;
            Input.PlayerIndex = this.playerIndex;
        }

        #endregion Player Setting / Clearing Methods

        public bool IsSignedIn
        {
            get { return (gamer != null); }
        }

        public delegate void ActivateDelegate(Player player);
        public delegate void DeactivateDelegate(Player player);
    }
}
