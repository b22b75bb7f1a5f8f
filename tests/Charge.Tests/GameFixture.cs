/*
 * The one game window that the tests share: a real ChargeGame, set as ChargeGame.TheGame and
 * started as Program.Main starts it, then stepped frame by frame through its own Update and Draw,
 * with the keyboard set as if keys were held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Charge.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    public class GameFixture : IDisposable
    {
        public const float Frame = 1.0f / 60.0f;
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly MethodInfo update = typeof(ChargeGame).GetMethod("Update", Any);
        private static readonly MethodInfo draw = typeof(ChargeGame).GetMethod("Draw", Any);
        private static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", Any);
        private TimeSpan total;
        private int frame;

        public ChargeGame Game { get; private set; }

        public GameFixture()
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Highscores.txt"));
            Game = new ChargeGame();
            ChargeGame.TheGame = Game;
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        private static FieldInfo Field(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            while (type.GetField(name, Any) == null)
                type = type.BaseType;
            return type.GetField(name, Any);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)Field(owner, field).GetValue(owner is Type ? null : owner);
        }

        public static void Set(object owner, string field, object value)
        {
            Field(owner, field).SetValue(owner is Type ? null : owner, value);
        }

        /// <summary>
        /// The marketplace stand-in answers unpaid; only the tests make the game paid.
        /// </summary>
        public static void SetPaid(bool paid)
        {
            Set(typeof(Guide), "isTrialMode", !paid);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                total += TimeSpan.FromSeconds(Frame);
                GameTime time = new GameTime(total, TimeSpan.FromSeconds(Frame));
                update.Invoke(Game, new object[] { time });
                draw.Invoke(Game, new object[] { time });
                // Presenting keeps the driver's queue short; every frame would only slow the
                // tests down.
                if (++frame % 30 == 0)
                    Game.GraphicsDevice.Present();
            }
        }

        public void Seconds(float seconds)
        {
            Frames((int)Math.Ceiling(seconds / Frame));
        }

        public bool Until(Func<bool> condition, float seconds)
        {
            for (int i = 0; i < seconds / Frame && !condition(); i++)
                Frames(1);
            return condition();
        }

        public void Hold(params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
        }

        public void Press(Keys key)
        {
            Hold(key);
            Frames(2);
            Hold();
            Frames(2);
        }

        /// <summary>
        /// A fresh start: the world reset, the trial and the switches as the game begins, and the
        /// logo playing before the press-start screen, as B on the front menu leaves it. Scores
        /// save themselves again, as the first press of Start left them before a flight.
        /// </summary>
        public void ToPressStart()
        {
            Hold();
            SetPaid(false);
            Highscores2.Storage.Autosave = true;
            ChargeGame.CANT_DIE = false;
            Game.TrialOver = false;
            Game.NumCrashes = 0;
            ChargeGame.TheXen.Reset(false);
            Game.bRunLogo = true;
            Game.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
        }

        public void ToFrontMenu()
        {
            ToPressStart();
            Seconds(2.5f);
            Press(Keys.Enter);
            Assert.True(Until(() => ChargeGame.CurrentScreen == ChargeGame.FrontScreen, 2));
        }

        public void StartFlight()
        {
            ToFrontMenu();
            Press(Keys.Space);
            Assert.True(Until(() => ChargeGame.TheXen.Running, 3));
        }

        public void Crash()
        {
            Assert.True(Until(() => ChargeGame.TheXen.Ship.CrashingTime > 0, 60));
            Assert.True(Until(() => !ChargeGame.TheXen.Running, 4));
        }
    }
}
