/*
 * Keeps a single shared GamePads instance and forwards Update to it, so all callers read the same
 * pad state.
 */
using Microsoft.Xna.Framework;

namespace Charge
{
    public static class XInputHelper
    {
        private static GamePads gamePads = new GamePads();
        
        public static GamePads GamePads
        {
            get { return XInputHelper.gamePads; }
        }


        public static void Update(Game game)
        {
            XInputHelper.gamePads.Update(game);
        }
    }
}
