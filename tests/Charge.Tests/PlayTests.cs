/*
 * Plays the game through its menus, flight, retry and pause popups, high scores, music, trial and
 * exit. Every test shares the one ChargeGame from GameFixture, so xUnit runs them one after
 * another, and each test resets that game through ToPressStart, ToFrontMenu or StartFlight, except
 * the crash-screen test, which starts a separate process. Input goes through the keyboard keymap
 * of controller one, and private fields are read by name through GameFixture.Get. Tests that set
 * shared state that the reset leaves alone (paid mode, exit flags, event handlers) put it back in
 * a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Charge.Tests
{
    /// <summary>
    /// One test for each part of the game, played through the keys that lead to it.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        private GameFixture game;

        public PlayTests(GameFixture game)
        {
            this.game = game;
        }

        private static Ship Ship
        {
            get { return ChargeGame.TheXen.Ship; }
        }

        /// <summary>
        /// Reads the main screen's private popup field by name; it is null while that popup is not
        /// open.
        /// </summary>
        private static RetryPopup Popup(string name)
        {
            return GameFixture.Get<RetryPopup>(ChargeGame.MainScreen, name);
        }

        [Fact]
        public void StartPlaysTheLogoThenThePressStartScreen()
        {
            game.ToPressStart();
            PressStartScreen start = Assert.IsType<PressStartScreen>(ChargeGame.CurrentScreen);
            // Right after the reset the press-start screen is still fully faded; about 150 frames
            // (2.5 seconds) bring fadeLevel to 1 or below, and the same screen object stays
            // current.
            Assert.True(start.fadeLevel > 100.0f);

            game.Seconds(2.5f);

            Assert.Same(start, ChargeGame.CurrentScreen);
            Assert.True(start.fadeLevel <= 1.0f);
        }

        [Fact]
        public void PressStartPicksTheControllerAndOpensTheFrontMenuWithScores()
        {
            game.ToPressStart();
            game.Seconds(2.5f);

            // Enter is Start in controller one's keymap, so the game picks PlayerIndex.One as its
            // controller.
            game.Press(Keys.Enter);

            Assert.Equal(PlayerIndex.One, ChargeGame.ControllerIdx);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen == ChargeGame.FrontScreen, 2));
            Assert.NotNull(Highscores2.Storage.Instance);
            Assert.NotNull(Highscores2.Network.Instance);
        }

        [Fact]
        public void FrontMenuMovesChoosesAndGoesBack()
        {
            game.ToFrontMenu();
            FrontEndScreen front = ChargeGame.FrontScreen;

            // Press holds the key for two frames and releases it for two, so the menu sees exactly
            // one press, moving the selection from 0 to 1.
            game.Press(Keys.Down);
            Assert.Equal(1, GameFixture.Get<int>(front, "currentSelected"));
            game.Seconds(0.3f);
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is HiscoresScreen, 2));

            game.Press(Keys.Escape);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is FrontEndScreen, 2));
            game.Press(Keys.Down);
            game.Seconds(0.3f);
            game.Press(Keys.Down);
            // Read again after going back, so the NotSame check below compares against the menu
            // that is actually on screen.
            front = ChargeGame.FrontScreen;
            Assert.Equal(2, GameFixture.Get<int>(front, "currentSelected"));
            game.Press(Keys.Space);
            // Choosing option 2 replaces the front screen, and with the marketplace always
            // answering unpaid the game stays in trial mode.
            Assert.NotSame(front, ChargeGame.FrontScreen);
            Assert.True(Guide.IsTrialMode);

            // Escape is B; it leads back to the press-start screen with its fade started over.
            game.Press(Keys.Escape);
            PressStartScreen start = Assert.IsType<PressStartScreen>(ChargeGame.CurrentScreen);
            Assert.True(start.fadeLevel > 100.0f);
        }

        [Fact]
        public void FlightSpeedsUpStageByStageAndSteers()
        {
            game.StartFlight();
            // CANT_DIE stays set for the rest of this flight; the next test's ToPressStart clears
            // it.
            ChargeGame.CANT_DIE = true;
            Assert.Equal(100.0f, ChargeGame.TheXen.NextMilestoneSpeed);
            game.Seconds(1.0f);
            float speed = Ship.SpeedMph;
            Assert.True(speed >= 50.0f);
            game.Seconds(1.0f);
            Assert.True(Ship.SpeedMph > speed);

            // Left sets the left stick's X to -1 and Up sets its Y to +1, so half a second of
            // steering moves the ship off zero on both X and Z.
            game.Hold(Keys.Left, Keys.Up);
            game.Seconds(0.5f);
            game.Hold();
            Assert.True(Ship.Position.X != 0.0f && Ship.Position.Z != 0.0f);
            // Backspace is Back; each press toggles InvertY.
            game.Press(Keys.Back);
            Assert.True(game.Game.InvertY);
            game.Press(Keys.Back);
            Assert.False(game.Game.InvertY);

            // Forcing the speed past the first milestone of 100 makes the next milestone 200
            // within two seconds and starts the speed-locked timer.
            Ship.SpeedMph = 110.0f;
            Assert.True(game.Until(() => ChargeGame.TheXen.NextMilestoneSpeed == 200.0f, 2));
            Assert.True(GameFixture.Get<float>(ChargeGame.MainScreen, "speedLockedTime") > 0.0f);
        }

        [Fact]
        public void AMissedHoopCrashesThenTheRetryScreenShowsAndTheScoreIsKept()
        {
            game.StartFlight();
            // CANT_DIE is cleared by the reset, so the flight is left to crash, given up to 60
            // seconds.
            Assert.True(game.Until(() => Ship.CrashingTime > 0, 60));
            Assert.Null(Popup("retryPopup"));
            // The retry popup is still absent 2.9 seconds after the crash begins and present 0.2
            // seconds later, so it opens about three seconds in.
            game.Seconds(2.9f);
            Assert.Null(Popup("retryPopup"));
            game.Seconds(0.2f);

            RetryPopup retry = Popup("retryPopup");
            Assert.NotNull(retry);
            Assert.NotEqual("PAUSED", GameFixture.Get<string>(retry, "failStr"));
            // The kept score is the speed times 100 with the fraction dropped: 123.456 mph gives
            // 12345. The query filters on the signed-in gamertag, which is the user name, and on
            // number 1.
            int score = (int)(Ship.SpeedMph * 100);
            Assert.Contains(Highscores2.Storage.Instance.QueryHighscores(Environment.UserName, null, 1, null, 9999), h => h.Score == score);
        }

        [Fact]
        public void RetryContinuesAtTheStageRestartsFromStageZeroOrExits()
        {
            game.StartFlight();
            ChargeGame.CANT_DIE = true;
            // Reaches the 200 stage, then clears CANT_DIE so the ship can crash there.
            Ship.SpeedMph = 110.0f;
            Assert.True(game.Until(() => ChargeGame.TheXen.NextMilestoneSpeed == 200.0f, 2));
            ChargeGame.CANT_DIE = false;
            game.Crash();

            game.Seconds(1.0f);
            // The first retry option continues at the stage reached, so the milestone is still
            // 200.
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.TheXen.Running, 3));
            Assert.Equal(200.0f, ChargeGame.TheXen.NextMilestoneSpeed);
            game.Crash();

            game.Seconds(1.0f);
            // The second option restarts from stage zero, putting the milestone back to 100.
            game.Press(Keys.Down);
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.TheXen.Running, 3));
            Assert.Equal(100.0f, ChargeGame.TheXen.NextMilestoneSpeed);
            game.Crash();

            game.Seconds(1.0f);
            // Three presses of Down from the first of the four options reach the last one, which
            // goes back to the front menu.
            Assert.Equal(4, Popup("retryPopup").NumSelections);
            for (int i = 0; i < 3; i++)
            {
                game.Press(Keys.Down);
                game.Seconds(0.25f);
            }
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is FrontEndScreen, 2));

            // The world is built once: going back to the menu makes no new lights.
            int lights = 0;
            for (Light light = ChargeGame.TheXen.LightListHead; light != null; light = light.NextLight)
                lights++;
            Assert.Equal(3 + ChargeXenApp.NUM_HOOPS, lights);
        }

        [Fact]
        public void PauseStopsTheShipAndContinueResumesIt()
        {
            game.StartFlight();
            ChargeGame.CANT_DIE = true;

            // Enter is Start and opens the pause popup, a RetryPopup whose failStr is "PAUSED",
            // which is how it differs from the retry popup checked earlier.
            game.Press(Keys.Enter);
            game.Frames(1);
            Assert.NotNull(Popup("pausePopup"));
            Assert.Equal("PAUSED", GameFixture.Get<string>(Popup("pausePopup"), "failStr"));
            // The ship's height holds still for half a second while paused and rises again after
            // Continue.
            float y = Ship.Position.Y;
            game.Seconds(0.5f);
            Assert.Equal(y, Ship.Position.Y);

            game.Press(Keys.Space);
            Assert.Null(Popup("pausePopup"));
            game.Seconds(0.5f);
            Assert.True(Ship.Position.Y > y);
        }

        [Fact]
        public void HiscoresListTheLocalTopTenBestFirstAndCycleViews()
        {
            game.ToFrontMenu();
            // Scores are stored as mph times 100, so 99900 and 99800 show as 999 and 998 MPH, best
            // first, ahead of any lower scores from earlier tests.
            game.Game.AddChargeGameHighscore(Gamer.SignedInGamers[PlayerIndex.One], 99800);
            game.Game.AddChargeGameHighscore(Gamer.SignedInGamers[PlayerIndex.One], 99900);
            game.Press(Keys.Down);
            game.Seconds(0.3f);
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is HiscoresScreen, 2));

            game.Seconds(0.5f);
            HiscoresScreen hiscores = (HiscoresScreen)ChargeGame.CurrentScreen;
            TextPopup names = GameFixture.Get<TextPopup>(hiscores, "text");
            TextPopup scores = GameFixture.Get<TextPopup>(hiscores, "scoreText");
            Assert.Equal("1 : " + Environment.UserName, names.Lines[0].Trim());
            Assert.Equal("999 MPH", scores.Lines[0].Trim());
            Assert.Equal("2 : " + Environment.UserName, names.Lines[1].Trim());
            Assert.Equal("998 MPH", scores.Lines[1].Trim());

            // Space switches bLocal off; in that view the first name line is empty, and a second
            // Space brings the local list back.
            game.Press(Keys.Space);
            Assert.False(GameFixture.Get<bool>(hiscores, "bLocal"));
            Assert.Equal("", names.Lines[0].Trim());
            game.Press(Keys.Space);
            Assert.True(GameFixture.Get<bool>(hiscores, "bLocal"));
            Assert.Equal("999 MPH", scores.Lines[0].Trim());

            game.Press(Keys.Escape);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is FrontEndScreen, 2));

            // Reloading from the file shows that the scores were saved, since ToPressStart turned
            // on Autosave, and the query returns them best first.
            Highscores2.Storage.Instance.StartLoading();
            Assert.Equal(new[] { 99900, 99800 }, Highscores2.Storage.Instance.QueryHighscores(null, null, 1, null, 2).Select(h => h.Score));
        }

        [Fact]
        public void GoingOver450EndsTheTrialAndTheFrontMenuHidesNewGame()
        {
            game.StartFlight();
            ChargeGame.CANT_DIE = true;
            // Sets up milestone 10. Even with CANT_DIE set, the trial must end within ten seconds,
            // crash the ship and return to the front menu without a retry popup.
            ChargeGame.TheXen.SetupMilestone(10);

            Assert.True(game.Until(() => game.Game.TrialOver, 10));
            Assert.True(Ship.CrashingTime > 0);
            Assert.True(game.Until(() => ChargeGame.CurrentScreen is FrontEndScreen, 4));
            Assert.Null(Popup("retryPopup"));
            // With the trial over, option 0 is no longer offered, so after one frame the selection
            // starts on option 1.
            Assert.False(ChargeGame.FrontScreen.ShouldUseOpt(0));
            game.Frames(1);
            Assert.Equal(1, GameFixture.Get<int>(ChargeGame.FrontScreen, "currentSelected"));

            game.Press(Keys.Down);
            game.Seconds(0.3f);
            game.Press(Keys.Space);
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void ExitShutsXenDownAndClosesTheGame()
        {
            game.ToFrontMenu();
            // Three presses of Down reach option 3, which requests the exit.
            for (int i = 0; i < 3; i++)
            {
                game.Press(Keys.Down);
                game.Seconds(0.3f);
            }
            game.Press(Keys.Space);
            try
            {
                Assert.True(game.Until(() => ChargeGame.RequestExit, 2));
                // One frame after RequestExit the game has set its private _shouldExit. Forcing
                // Running back on and playing five frames leaves the ship where it was, because
                // the host no longer updates a shut-down application.
                game.Frames(1);
                Assert.True(GameFixture.Get<bool>(game.Game, "_shouldExit"));
                float y = Ship.Position.Y;
                ChargeGame.TheXen.Running = true;
                game.Frames(5);
                Assert.Equal(y, Ship.Position.Y);
            }
            finally
            {
                // Undoes the exit so the shared game keeps running for later tests. The shutdown
                // field sits on Xen's Application, and GameFixture.Field finds it by walking up
                // the base types.
                ChargeGame.RequestExit = false;
                GameFixture.Set(game.Game, "_shouldExit", false);
                GameFixture.Set(ChargeGame.TheXen, "shutdown", false);
            }
        }

        [Fact]
        public void AnExceptionOutOfTheGameShowsTheCrashScreen()
        {
            // Copies the whole build output to a fresh temporary folder and deletes Cockpit.xnb
            // there, so loading that asset throws in a separate run of Charge.dll and the shared
            // game is left alone.
            string dir = Path.Combine(Path.GetTempPath(), "charge-crash-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.Delete(Path.Combine(dir, "Content", "HUD", "Cockpit.xnb"));

            ProcessStartInfo info = new ProcessStartInfo("dotnet", "Charge.dll") { WorkingDirectory = dir, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string error = "";
                // Error lines arrive on another thread, so each append is done under a lock.
                process.ErrorDataReceived += (sender, e) => { lock (info) error += e.Data + "\n"; };
                process.BeginErrorReadLine();
                try
                {
                    // Waits up to 300 × 100 ms, or 30 seconds, for the missing file to show in the
                    // error output, then two seconds more, so that HasExited shows whether the
                    // crash screen stayed open.
                    for (int i = 0; i < 300 && !error.Contains("Cockpit.xnb"); i++)
                        System.Threading.Thread.Sleep(100);
                    System.Threading.Thread.Sleep(2000);
                    Assert.Contains("ContentLoadException", error);
                    Assert.Contains("Content/HUD/Cockpit.xnb", error);
                    Assert.False(process.HasExited);
                }
                finally
                {
                    // Kills the process before deleting its folder, whether or not the assertions
                    // passed.
                    process.Kill();
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void MusicChangesFromFrontMenuToFlightAndQuietensOnPause()
        {
            game.ToFrontMenu();
            SoundManager sound = ChargeGame.SoundManager;
            game.Seconds(2.5f);
            // After 2.5 seconds on the front menu, background track 1 is playing; starting a
            // flight switches it to track 2 within 20 seconds.
            Assert.Equal(1, GameFixture.Get<int>(sound, "playingBackIdx"));
            Assert.Equal(SoundState.Playing, sound.PlayingBackground.State);

            game.Press(Keys.Space);
            ChargeGame.CANT_DIE = true;
            Assert.True(game.Until(() => GameFixture.Get<int>(sound, "playingBackIdx") == 2, 20));
            game.Seconds(1.0f);
            float volume = sound.PlayingBackground.Volume;

            // Pausing turns the background music down within a second.
            game.Press(Keys.Enter);
            game.Seconds(1.0f);
            Assert.True(sound.PlayingBackground.Volume < volume);
        }

        [Fact]
        public void ScoreSharingStartsWhenTheTrialEndsAndAgainWhenASessionIsLost()
        {
            game.ToFrontMenu();
            Highscores2.Network network = Highscores2.Network.Instance;
            int tries = 0;
            EventHandler count = (sender, e) => tries++;
            network.TryingConnection += count;
            try
            {
                // While the game is unpaid, OffDueToTrial brings no connection attempt. Once it is
                // paid, the next frames make exactly one attempt and clear OffDueToTrial.
                game.Game.OffDueToTrial = true;
                game.Frames(2);
                Assert.Equal(0, tries);

                GameFixture.SetPaid(true);
                game.Frames(2);
                Assert.Equal(1, tries);
                Assert.False(game.Game.OffDueToTrial);

                // The event's backing field is read by its name and invoked directly, as a lost
                // session would be, and it starts a second attempt at once.
                GameFixture.Get<EventHandler>(network, "SessionDisconnected")(network, EventArgs.Empty);
                Assert.Equal(2, tries);
            }
            finally
            {
                // Removes the counting handler and makes the game unpaid again, so later tests see
                // neither.
                network.TryingConnection -= count;
                GameFixture.SetPaid(false);
            }
        }
    }
}
