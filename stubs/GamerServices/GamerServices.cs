// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (sign-in, trial mode and the
// Marketplace), which MonoGame does not have. It is not the real service: one local profile is
// signed in on PlayerIndex.One, the game is always in trial (unpaid) unless a test's own call
// sets Guide.SimulateTrialMode to false, and the Marketplace opens no store and buys nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A plain GameComponent; the stand-in has no service to pump.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True (unpaid) unless a test sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// No guide overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Opens no store and buys nothing: trial mode stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public abstract class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer> { new SignedInGamer(PlayerIndex.One) };

        public static IEnumerable<SignedInGamer> SignedInGamers
        {
            get { return signedIn; }
        }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }

    /// <summary>
    /// The local profile may buy content.
    /// </summary>
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
