using System;

namespace Charge
{
#if WINDOWS || XBOX

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                using (ChargeGame game = new ChargeGame())
                {
                    ChargeGame.TheGame = game;
                    game.Run();
                }
            }
            catch(Exception e)
            {
                //If we crash show the crash debug game.
                using (CrashDebugGame game = new CrashDebugGame(e)){
                    game.Run();
                }
            }
        }
    }
#endif
}
