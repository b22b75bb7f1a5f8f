using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Charge
{
    /// <summary>
    /// This is the main gameplay class. 
    /// It, and the Ship and 
    /// ChargeXenApp, mostly handle the flying part.
    /// </summary>
    public class FlightScreen : Screen
    {
        // Time before the countdown to start
        static public float NEW_GAME_FADE = 1.0f;
        // A timer that counts up from the start of the flight
        float goTimer;
        bool bTrialKilled;
        float goStartTime;
        // The speed locked time is a quick white fade when you reach a new
        // Speed lock
        static public float SPEED_LOCKED_PEAK = 0.5f;
        float speedLockedTime;

        float newGameTimer;

        Texture2D retryDied;
        Texture2D retrySurvived;
        RetryPopup retryPopup;
        RetryPopup pausePopup;

        public float backgroundDelay;
        bool backRunning;

        public FlightScreen( Game game )
            : base(game)
        {
            newGameTimer = NEW_GAME_FADE;
            retryPopup = null;
            pausePopup = null;
            backgroundDelay = 14.0f;

        }

        /// <summary>
        /// Load in the status menu textures
        /// </summary>
        public void LoadContent()
        {
            retryDied = ChargeGame.TheGame.Content.Load<Texture2D>("Content/HospitalImages/RetryDiedTop");
            retrySurvived = ChargeGame.TheGame.Content.Load<Texture2D>("Content/HospitalImages/RetrySurvivedTop");
        }

        /// <summary>
        /// Called when you reach a new speed mark
        /// </summary>
        public void SpeedLocked()
        {
            // Fades in, holds, then fades out
            speedLockedTime = 3.0f * SPEED_LOCKED_PEAK;
            ChargeGame.SoundManager.PlaySFX(SoundManager.SFX_LOCKED, 0.5f);
        }

        public void StartGameTimer()
        {
            newGameTimer = NEW_GAME_FADE;
        }

        /// <summary>
        /// Called at the end of the start fade
        /// Begins gameplay
        /// </summary>
        /// <param name="gameTime"></param>
        public void NewGame(GameTime gameTime)
        {
            goTimer = 0;
            goStartTime = (float)gameTime.TotalRealTime.TotalSeconds;

            if (backgroundDelay < 0)
            {
                if( ChargeGame.CHILD_MODE )
                {
                    ChargeGame.SoundManager.PlayBackground(1, 1.0f, 1.0f, true);
                }
                else
                {
                    ChargeGame.SoundManager.PlayBackground(2, 1.0f, 1.0f, true);
                }
            }

            newGameTimer = -100.0f;
            speedLockedTime = -1.0f;
            retryPopup = null;
            pausePopup = null;

            // Start flying!
            ChargeGame.TheXen.Running = true;
            bTrialKilled = false;

            // No highscore saving during flight
            Highscores2.Storage.Autosave = false;
        }

        /// <summary>
        /// Called when the user pauses the game
        /// </summary>
        public void Pause()
        {
            if (pausePopup != null || retryPopup != null)
            {
                return;
            }

            backRunning = ChargeGame.TheXen.Running;
            ChargeGame.TheXen.Running = false;

            // Create the pause popup
            pausePopup = new RetryPopup(true);
            ChargeGame.SoundManager.ChangeVolume(0.2f);

        }

        public void UnPause()
        {
            if (pausePopup == null)
            {
                return;
            }

            ChargeGame.TheXen.Running = backRunning;
            pausePopup = null;
            ChargeGame.SoundManager.ChangeVolume(1.0f);
        }

        public void Dead()
        {
            // Create the retry popup
            if (bTrialKilled)
            {
                retryPopup = new RetryPopup(false);
            }
            else
            {
                retryPopup = new RetryPopup(false);
            }

            if (!Highscores2.Storage.Instance.StartLoading())
            {
                Highscores2.Storage.Instance.ReselectStorage();
            }
            ChargeGame.TheGame.AddChargeGameHighscore(Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[ChargeGame.ControllerIdx], (int)(ChargeGame.TheXen.Ship.SpeedMph * 100));
            // Start saving the highscores
            // This runs asynchronously, so it's ok to call now, even though the
            // user hasn't finished selecting yet
            try
            {
                Highscores2.Storage.Instance.StartSaving();
            }
            catch
            {
                // Saving failures are ignored
            }

            ChargeGame.SoundManager.ChangeVolume(0.2f);

            // Autosave is fine now
            Highscores2.Storage.Autosave = true;
            ChargeGame.SoundManager.PlaySFX(SoundManager.SFX_CRASH, 0.3f);
        }
        
        public void UpdatePopup(RetryPopup pop, GameTime gameTime)
        {
            pop.Update();
            pop.PassThumbStick(XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickLeftX, XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickLeftY, false, gameTime);
            pop.PassThumbStick(XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickRightX, XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickRightY, true, gameTime);

            if (XInputHelper.GamePads[ChargeGame.ControllerIdx].DownPressed)
            {
                pop.PassThumbStick(0, -1.0f, false, gameTime);   
            }

            if (XInputHelper.GamePads[ChargeGame.ControllerIdx].UpPressed)
            {
                pop.PassThumbStick(0, 1.0f, false, gameTime);
            }

            if (XInputHelper.GamePads[ChargeGame.ControllerIdx].APressed)
            {
                pop.PassButtonPress((int)GamePadButton.FaceDown, gameTime);
            }
        }

        public override bool Update(GameTime gameTime, Game game)
        {
            if (pausePopup == null && XInputHelper.GamePads[ChargeGame.ControllerIdx].StartPressed)
            {
                Pause();
            }

            float timeMult = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if( newGameTimer > -10.0f )
            {
                newGameTimer -= timeMult;

                // The game begins!
                if (newGameTimer <= 0)
                {
                    NewGame(gameTime);
                }

                return false;
            }

            if (backgroundDelay > 0)
            {
                backgroundDelay -= timeMult;
                if (backgroundDelay < 0)
                {
                    if( ChargeGame.CHILD_MODE )
                    {
                        ChargeGame.SoundManager.PlayBackground(1, 1.0f, 1.0f, true);
                    }
                    else
                    {
                        ChargeGame.SoundManager.PlayBackground(2, 1.0f, 1.0f, true);
                    }
                }
            }

            if (speedLockedTime > 0)
            {
                speedLockedTime -= timeMult;
            }

            // Read the controller
            XInputHelper.Update(game);

            // Paused?
            if (pausePopup != null)
            {
                UpdatePopup(pausePopup, gameTime);
                return false;
            }

            // Died?
            if (retryPopup != null)
            {
                UpdatePopup(retryPopup, gameTime);
                return false;
            }

            // Update timer
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                goTimer = (float)gameTime.TotalRealTime.TotalSeconds - goStartTime;
            }
            
            return false;
        }

        /// <summary>
        /// Draws the HUD for the flight level - speed, lock speed
        /// </summary>
        /// <param name="batch"></param>
        public void DrawHud( SpriteBatch batch )
        {
            Rectangle fullRectangle = new Rectangle(0,0,1280,720);

            // First, cockpit, with glow
            Ship ship = ChargeGame.TheXen.Ship;

            // Approximation of the effect of other lights on the color of the glass

            // Ambient light level is 40
            float newR = 40;
            float newG = 40;
            float newB = 40;

            for (Light light = ChargeGame.TheXen.LightListHead; light != null; light = light.NextLight)
            {
                // Treat light as a sphere, get the dist to sphere surf
                float dist = (light.Position - ship.Position).Length();

                if (dist < 80)
                {
                    if (dist < 8)
                    {
                        dist = 8;
                    }

                    float ratio = 8 / dist;
                    if (dist > 50)
                    {
                        ratio = 0.16f;
                        ratio = ratio * (80 - dist) / 30;
                    }

                    // The ratio, all over the light color, added to the brightness
                    newR += 0.7f * ratio * light.LightColor.R;
                    newG += 0.7f * ratio * light.LightColor.G;
                    newB += 0.7f * ratio * light.LightColor.B;
                }
            }

            if (newR > 255)
            {
                newR = 255;
            }
            if (newG > 255)
            {
                newG = 255;
            }
            if (newB > 255)
            {
                newB = 255;
            }

            Color glow = new Color((byte)newR, (byte)newG, (byte)newB, (byte)255);
            batch.Draw(ChargeGame.Cockpit, fullRectangle, glow);

            // Reads 255 at the new speedlocked amt, and fades from there
            int speedLockedAmt = 0;
            if (speedLockedTime > 0)
            {
                if (speedLockedTime > SPEED_LOCKED_PEAK * 2)
                {
                    speedLockedAmt = (byte)(255 * (SPEED_LOCKED_PEAK * 3 - speedLockedTime) / SPEED_LOCKED_PEAK);
                }
                else if (speedLockedTime > SPEED_LOCKED_PEAK)
                {
                    speedLockedAmt = 255;
                }
                else
                {
                    speedLockedAmt = (byte)(255 * speedLockedTime / SPEED_LOCKED_PEAK);
                }
            }

            Color noGlow = new Color( 255, 255, 255, 255);
            batch.Draw(ChargeGame.CockpitText, fullRectangle, noGlow);

            // Speed
            float mph = ship.SpeedMph;
            int imph = (int)(mph);
            Vector2 pos = new Vector2(550, 490);

            Vector2 origin = new Vector2(0, 0);

            String sval = "" + imph + " mph";
            batch.DrawString(ChargeGame.FontMenuTitle, sval, pos, Color.Red, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);

            pos.Y += 60;

            imph = (int)(ChargeGame.TheXen.NextMilestoneSpeed);
            pos.X -= 90;

            sval = "Lock:  " + imph + " mph";
            batch.DrawString(ChargeGame.FontMenuTitle, sval, pos, new Color(100, 150, 255, 255), 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);


            // Draw the speedlocked text
            if (speedLockedTime > 0)
            {
                Color lockColor = new Color(255, 255, 255, speedLockedAmt);
                batch.Draw(ChargeGame.SpeedLocked, fullRectangle, lockColor);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Rectangle fullRectangle = new Rectangle(0, 0, 1280, 720);

            ChargeGame.TheXen.DrawOn = true;

            // batch is a member of Screen
            batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // Start of game: fade out the black overlay
            if (newGameTimer > -10.0f)
            {
                byte alpha = 255;
                if (newGameTimer > 0)
                {
                    // Fade from opaque to transparent as the timer runs down
                    float alphaMult = newGameTimer / NEW_GAME_FADE;

                    alpha = (byte)(alphaMult * 255);
                }

                // Draw the hud
                DrawHud(batch);


                // Draw the black overlay

                batch.Draw( ChargeGame.BlankBlack, fullRectangle, new Color( (byte)255, (byte)255, (byte)255, alpha ) );
                batch.End();
                return;
            }

            if (!ChargeGame.NO_HUD)
            {
                // Normal gameplay or pause or retry - draw the hud

                DrawHud(batch);
            }

            if (retryPopup != null)
            {
                retryPopup.Render(batch, gameTime);
            }

            if (pausePopup != null)
            {
                pausePopup.Render(batch, gameTime);
            }

			// End the spritebatch drawing
			batch.End();
        }
    }
}
