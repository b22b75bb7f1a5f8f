/*
 * Stand-in for XNA 3.1's Gamer Services (Xbox LIVE sign-in and the marketplace), which MonoGame
 * lacks. One profile is signed in, on controller one only: signed in to LIVE, not a guest, with
 * every privilege, named after the user who runs the game. The marketplace answers unpaid: the
 * game is always in trial mode, ShowMarketplace buys nothing and the Guide is never visible.
 * SimulateTrialMode is only stored.
 */
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool SimulateTrialMode { get; set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace stand-in: nothing is sold here, the game stays in trial mode.");
        }
    }

    public class Gamer
    {
        private static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamerCollection
    {
        private SignedInGamer playerOne = new SignedInGamer();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? playerOne : null; }
        }
    }

    public class SignedInGamer : Gamer
    {
        private GamerPrivileges privileges = new GamerPrivileges();

        public string Gamertag
        {
            get { return Environment.UserName; }
        }

        public bool IsGuest
        {
            get { return false; }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }

        public bool AllowOnlineSessions
        {
            get { return true; }
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
