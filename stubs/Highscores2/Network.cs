/*
 * Stand-in for the Highscores2 library's LIVE score sharing, a game's server that is not to be had:
 * it tries to connect and, with no LIVE session to be found here, does nothing more.
 */
using System;
using Microsoft.Xna.Framework;

namespace Highscores2
{
    public delegate void SessionEstablishedHandler(object sender, SessionEstablishedEventArgs e);

    public delegate void GamerEventHandler(object sender, GamerEventArgs e);

    public class SessionEstablishedEventArgs : EventArgs
    {
    }

    public class GamerEventArgs : EventArgs
    {
    }

    public class Network
    {
        private static Network instance;

        public static bool bNetworkFail = false;
        public static bool bNetworkFailInit = false;

        public event EventHandler SessionDisconnected;
        public event EventHandler TryingConnection;
        public event SessionEstablishedHandler SessionEstablished;
        public event GamerEventHandler GamerJoined;
        public event GamerEventHandler GamerLeft;

        public static Network Instance
        {
            get { return instance; }
        }

        public static Network Attach(Game game)
        {
            if (instance == null)
                instance = new Network();
            return instance;
        }

        public void ShareSomeHighscores()
        {
            if (TryingConnection != null)
                TryingConnection(this, EventArgs.Empty);
        }
    }
}
