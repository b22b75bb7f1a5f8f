/*
 * Checks the game's play rules against the shared GameFixture: stage speeds, hoop layout and
 * recycling, passing or missing a hoop, crashes in trial mode, score text, front-menu and
 * high-score navigation, selection wrapping, button lists and key maps. Most tests first drive the
 * game into a state through fixture helpers such as ToPressStart, ToFrontMenu or StartFlight, then
 * read or set private fields by name through GameFixture.Get and Set before asserting. Tests that
 * turn the paid state on turn it off again in finally, because the "Game" collection shares one
 * fixture, so a leftover paid state would change later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Charge.Tests
{
    /// <summary>
    /// The rules and branches that play rests on.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        /// <summary>
        /// Fixture supplied by xUnit and shared by every test in the "Game" collection.
        /// </summary>
        private GameFixture game;

        public RuleTests(GameFixture game)
        {
            this.game = game;
        }

        private static Hoop[] Hoops
        {
            // Reads the app's private "hoops" field on each access, so tests see positions as they
            // are after any reset or update.
            get { return GameFixture.Get<Hoop[]>(ChargeGame.TheXen, "hoops"); }
        }

        [Fact]
        public void StagesFollowTheTableThenFiveMphStepsPastStage19()
        {
            game.ToPressStart();
            ChargeXenApp xen = ChargeGame.TheXen;
            // Stage, next lock speed, acceleration.
            float[,] stages = { { 0, 100, 3 }, { 1, 200, 5 }, { 19, 570, 0.5f }, { 20, 575, 0.25f }, { 22, 585, 0.25f } };
            // For each row, SetupMilestone(stage) must give the listed lock speed and
            // acceleration; stages 20 and 22 show 5 mph per stage past 19 (575, 585) at a fixed
            // 0.25 acceleration.
            for (int i = 0; i < stages.GetLength(0); i++)
            {
                xen.SetupMilestone((int)stages[i, 0]);
                Assert.Equal(stages[i, 1], xen.NextMilestoneSpeed);
                Assert.Equal(stages[i, 2], xen.Ship.SpeedIncreasePerSec, 0.001f);
            }

            // Two resets in a row must give identical hoop positions, so the opening layout does
            // not vary between runs.
            xen.Reset(false);
            Vector3[] layout = Hoops.Select(h => h.Position).ToArray();
            xen.Reset(false);
            Assert.Equal(layout, Hoops.Select(h => h.Position).ToArray());
        }

        [Fact]
        public void HoopsAreSpacedPlacedAndColouredInTurnAndRecycledAheadOfTheShip()
        {
            game.ToPressStart();
            ChargeXenApp xen = ChargeGame.TheXen;
            Vector3[] colours = GameFixture.Get<Vector3[]>(xen, "hoopColors");
            // Sorted by Y so that the checks below follow track order rather than array order.
            Hoop[] ordered = Hoops.OrderBy(h => h.Position.Y).ToArray();

            // The first hoop sits 120 to 130 along Y, each later gap is in the same range, X and Z
            // stay within 5.5 of the axis, colours follow track order, and each light sits on its
            // hoop.
            Assert.InRange(ordered[0].Position.Y, 120.0f, 130.0f);
            for (int i = 0; i < ordered.Length; i++)
            {
                if (i > 0)
                    Assert.InRange(ordered[i].Position.Y - ordered[i - 1].Position.Y, 120.0f, 130.0f);
                Assert.InRange(ordered[i].Position.X, -5.5f, 5.5f);
                Assert.InRange(ordered[i].Position.Z, -5.5f, 5.5f);
                Assert.Equal(colours[i], ordered[i].material.EmissiveColour);
                Assert.Equal(ordered[i].Position, ordered[i].HoopLight.Position);
            }

            // Kept to prove that only the passed hoop moves.
            float second = ordered[1].Position.Y;
            // Puts the ship 60.5 past the first hoop, which must be enough for UpdateHoops to
            // recycle it.
            xen.Ship.Position = new Vector3(0, ordered[0].Position.Y + 60.5f, 0);
            xen.UpdateHoops();

            // The recycled hoop moves to about 125 beyond ordered[5] (within 5), keeps its colour
            // and has bPast cleared.
            Assert.Equal(ordered[5].Position.Y + 125.0f, ordered[0].Position.Y, 5.0f);
            Assert.Equal(colours[0], ordered[0].material.EmissiveColour);
            Assert.False(ordered[0].bPast);
            Assert.Equal(second, ordered[1].Position.Y);
        }

        [Fact]
        public void AHoopIsPassedInsideItsRadiusMissedOutsideItAndCountedOnce()
        {
            game.ToPressStart();
            Hoop hoop = Hoops[0];
            hoop.Position = new Vector3(1, 100, 1);
            hoop.bPast = false;

            // Below the hoop's Y, even a point far off the axis gives false and leaves bPast
            // unset.
            Assert.False(hoop.CheckCollisions(new Vector3(9, 99, 9)));
            // Crossing at an offset of (3, 3) counts as a pass: false returned, bPast set.
            Assert.False(hoop.CheckCollisions(new Vector3(4, 101, 4)));
            Assert.True(hoop.bPast);
            // Once passed, a later point outside the radius still gives false, so a hoop is judged
            // once.
            Assert.False(hoop.CheckCollisions(new Vector3(9, 102, 9)));

            hoop.bPast = false;
            // After clearing bPast, crossing 5.1 off the centre returns true, so a true result is
            // a miss.
            Assert.True(hoop.CheckCollisions(new Vector3(6.1f, 101, 1)));

            hoop.Position = new Vector3(1, 0, 1);
            // With the hoop at Y 0, crossing outside its radius still returns false.
            Assert.False(hoop.CheckCollisions(new Vector3(9, 1, 9)));
        }

        [Fact]
        public void TheFourthCrashInTrialEndsTheTrialButNotTheThird()
        {
            game.StartFlight();
            // Starting at two crashes, one more makes three and leaves the trial running with the
            // retry popup up.
            game.Game.NumCrashes = 2;
            game.Crash();
            Assert.Equal(3, game.Game.NumCrashes);
            Assert.False(game.Game.TrialOver);
            Assert.NotNull(GameFixture.Get<RetryPopup>(ChargeGame.MainScreen, "retryPopup"));

            // After a one-second wait, Space must restart flight within the limit of 3; the fourth
            // crash then ends the trial and returns to the front end.
            game.Seconds(1.0f);
            game.Press(Keys.Space);
            Assert.True(game.Until(() => ChargeGame.TheXen.Running, 3));
            game.Crash();
            Assert.True(game.Game.TrialOver);
            Assert.IsType<FrontEndScreen>(ChargeGame.CurrentScreen);
        }

        [Fact]
        public void ScoresShowAsWholeMphTruncatedTowardZero()
        {
            // Scores are hundredths of a mph: 12345 gives 123, 99 gives 0, and -150 gives -1, not
            // -2.
            Assert.Equal("123 MPH", ChargeGame.ScoreToString(12345));
            Assert.Equal("0 MPH", ChargeGame.ScoreToString(99));
            Assert.Equal("-1 MPH", ChargeGame.ScoreToString(-150));
        }

        [Fact]
        public void TheFrontMenuSkipsHiddenOptionsBothWays()
        {
            game.ToFrontMenu();
            // With the trial over, Up from option 1 lands on 3 and Down goes back to 1, skipping
            // hidden options in both directions.
            game.Game.TrialOver = true;
            FrontEndScreen front = ChargeGame.FrontScreen;
            GameFixture.Set(front, "currentSelected", 1);
            game.Press(Keys.Up);
            Assert.Equal(3, GameFixture.Get<int>(front, "currentSelected"));
            game.Seconds(0.3f);
            game.Press(Keys.Down);
            Assert.Equal(1, GameFixture.Get<int>(front, "currentSelected"));

            game.Game.TrialOver = false;
            // In the paid game option 2 is hidden, so Down from 1 lands on 3 and Up returns to 1.
            GameFixture.SetPaid(true);
            try
            {
                Assert.False(front.ShouldUseOpt(2));
                game.Seconds(0.3f);
                game.Press(Keys.Down);
                Assert.Equal(3, GameFixture.Get<int>(front, "currentSelected"));
                game.Seconds(0.3f);
                game.Press(Keys.Up);
                Assert.Equal(1, GameFixture.Get<int>(front, "currentSelected"));
            }
            finally
            {
                GameFixture.SetPaid(false);
            }
        }

        [Fact]
        public void ThePaidGameCyclesLocalOnlineAroundYouAndOnlineTop()
        {
            game.ToFrontMenu();
            // Eight local scores for player one, 1000 to 1007, give the online views rows to show.
            for (int i = 0; i < 8; i++)
                game.Game.AddChargeGameHighscore(Gamer.SignedInGamers[PlayerIndex.One], 1000 + i);
            GameFixture.SetPaid(true);
            try
            {
                game.Game.GotoHiscores();
                HiscoresScreen hiscores = (HiscoresScreen)ChargeGame.CurrentScreen;
                game.Seconds(0.5f);

                // Space steps from local to online around you, where the top line is rank 2, then
                // to online top at rank 1, then back to local.
                game.Press(Keys.Space);
                Assert.False(GameFixture.Get<bool>(hiscores, "bLocal"));
                Assert.True(GameFixture.Get<bool>(hiscores, "bAroundUser"));
                Assert.StartsWith("2 : ", GameFixture.Get<TextPopup>(hiscores, "text").Lines[0]);

                game.Press(Keys.Space);
                Assert.False(GameFixture.Get<bool>(hiscores, "bAroundUser"));
                Assert.StartsWith("1 : ", GameFixture.Get<TextPopup>(hiscores, "text").Lines[0]);

                game.Press(Keys.Space);
                Assert.True(GameFixture.Get<bool>(hiscores, "bLocal"));
            }
            finally
            {
                GameFixture.SetPaid(false);
            }
        }

        [Fact]
        public void ASelectionWrapsAroundBothWays()
        {
            SelectionPopup popup = new SelectionPopup();
            popup.NumSelections = 3;
            // Each call passes one second of elapsed time.
            GameTime second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));

            // With three choices, pushing up from 0 wraps to 2; the first push down leaves it at
            // 2, and the second wraps down to 0.
            popup.PassThumbStick(0, 1.0f, false, second);
            Assert.Equal(2, popup.CurrentSelected);
            popup.PassThumbStick(0, -1.0f, false, second);
            Assert.Equal(2, popup.CurrentSelected);
            popup.PassThumbStick(0, -1.0f, false, second);
            Assert.Equal(0, popup.CurrentSelected);
        }

        [Fact]
        public void ButtonsAreRemovedFromTheHeadMiddleAndByType()
        {
            Popup popup = new Popup();
            Button[] buttons = new Button[4];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new Button(popup);
                // Types alternate Image, A, Image, A.
                buttons[i].Type = i % 2 == 0 ? Button.ButtonType_Image : Button.ButtonType_A;
                popup.AddButton(buttons[i]);
            }

            // Removing the middle button relinks its neighbours and clears its own Next;
            // RemoveNonImageButtons then leaves only button 0, and removing the head empties the
            // list.
            popup.RemoveButton(buttons[2]);
            Assert.Same(buttons[3], buttons[1].Next);
            Assert.Null(buttons[2].Next);
            popup.RemoveNonImageButtons();
            Assert.Same(buttons[0], popup.ButtonList);
            Assert.Null(buttons[0].Next);
            popup.RemoveButton(buttons[0]);
            Assert.Null(popup.ButtonList);
        }

        [Fact]
        public void AKeymapKeepsTheLatestKeyAndThrowsForOneNeverAdded()
        {
            Keymap keymap = new Keymap();
            keymap.Add(GamePadKeys.A, Keys.Space);
            // A second Add for the same pad key replaces the first, and Get throws
            // KeyNotFoundException for a key that was never added.
            keymap.Add(GamePadKeys.A, Keys.Enter);

            Assert.Equal(Keys.Enter, keymap.Get(GamePadKeys.A));
            Assert.Throws<KeyNotFoundException>(() => keymap.Get(GamePadKeys.B));
        }
    }
}
