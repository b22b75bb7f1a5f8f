/*
 * A Screen owns a SpriteBatch built from the game's graphics device and offers virtual Init,
 * Update and Draw steps, plus a helper drawing one popup chain in its own batch. PressStartScreen
 * runs on fadeLevel and fadeOutLevel: RunLogo starts a logo image sequence, an ImageTimer click
 * starts a one second fade-in, a Start press starts a one second fade-out, and its end switches to
 * the front end.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Charge
{
    public abstract class Screen : Messenger
    {
        protected Game game;

        protected SpriteBatch batch;

        public SpriteBatch Batch
        {
            get { return batch; }
        }

        /// <summary>
        /// With a null game no batch is made, so Draw and RenderOnePopup cannot run on such a
        /// screen.
        /// </summary>
        public Screen( Game game )
        {
            this.game = game;

            if( game != null )
            {
                IGraphicsDeviceService graphicsDeviceService = (IGraphicsDeviceService)game.Services.GetService( typeof( IGraphicsDeviceService ) );

                batch = new SpriteBatch( graphicsDeviceService.GraphicsDevice );
            }
        }

        public virtual void Init()
        {
            
        }

        public virtual void LoadRelativityContent()
        {
            
        }

        /// <summary>
        /// Wraps the whole popup chain in one Begin and End with immediate sorting, so popups
        /// appear in draw order; the batch must not already be begun.
        /// </summary>
        public void RenderOnePopup( Popup pop, GameTime time )
        {
            batch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            pop.Render( batch, time );
            batch.End();
        }

        public virtual void Draw( GameTime gameTime )
        {
            
        }

        public virtual bool Update( GameTime gameTime, Game game )
        {
            return false;
        }
    }

    public class PressStartScreen : Screen
    {
        ImagePlayer imagePlayer;

        /// <summary>
        /// Above 100 the logo sequence is playing; below 1 it is the fade-in progress in seconds.
        /// </summary>
        public float fadeLevel;
        /// <summary>
        /// 1000 means waiting for Start; a press sets it to 1 and it counts down to 0.
        /// </summary>
        public float fadeOutLevel;
        public float backgroundfadeLevel;

        public PressStartScreen( Game game ) : base( game )
        {
            fadeLevel = 0.0f;
            fadeOutLevel = 1000.0f;
            backgroundfadeLevel = 0.0f;

        }

        public void LoadContent()
        {
           
        }

        private void UpdateUserInput( GameTime gameTime, Game game )
        {
            PlayerIndex i;
            // Checks pads One to Three; if several press Start in one frame, the last checked
            // becomes the controller.
            for( i = 0; i <= PlayerIndex.Three; i++ )
            {
                if( XInputHelper.GamePads[i].IsConnected() )
                {
                    if( XInputHelper.GamePads[i].StartPressed )
                    {
                        ChargeGame.ControllerIdx = i;

                        fadeOutLevel = 1.0f;
                        backgroundfadeLevel = 1.0f; 
                    }
                }
            }
        }

        public override void ButtonClicked(int button, Messenger clicker)
        {
            switch (button)
            {
                // This click drops fadeLevel below 1, which begins the fade-in.
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0;
                    break;
            }
        }

        /// <summary>
        /// Setting fadeLevel to 10000 holds Update and Draw in the logo phase until the ImageTimer
        /// click resets it; DEV_SETUP skips the logo and starts the fade-in at once.
        /// </summary>
        public void RunLogo( bool showCom )
        {
            if( ChargeGame.DEV_SETUP )
            {
                fadeLevel = 0.0f;
                return;
            }

            if( showCom )
            {
                imagePlayer = new ImagePlayer( "Frontmenu/CompletePics", this, 0 );

                ChargeGame.SoundManager.ChangeVolume( 0.2f ); 
                ChargeGame.SoundManager.PlayIntro( 36 ); 
            }
            else
            {
                imagePlayer = new ImagePlayer( "Frontmenu/LogoPics", this, 0 );
            }
           
            fadeLevel = 10000.0f;
        }

        public override void Init()
        {
            base.Init();
        }

        public override bool Update( GameTime gameTime, Game game )
        {
            if( fadeLevel > 100.0f )
            {
                imagePlayer.Update();
                return false;
            }

            float timeDifference = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if( fadeLevel < 1.0f )
            {
                fadeLevel += timeDifference;
            }

            if( fadeOutLevel <= 0.0f )
            {
                ChargeGame.TheGame.GotoFrontEnd( FrontEndScreen.BACK_FADE_TITLE );
                ChargeGame.FrontScreen.bFromStart = true;

                // bFirstRun is cleared whether InitHiscores succeeds or throws, so it is tried
                // once.
                if( ChargeGame.TheGame.bFirstRun )
                {
                    try
                    {
                        ChargeGame.TheGame.InitHiscores();
                    }
                    catch
                    {
                        ChargeGame.TheGame.bFirstRun = false;
                    }
                    ChargeGame.TheGame.bFirstRun = false;
                }

                return false;
            }

            // Input is ignored during the fade-out, which lasts about 60 frames at 60 per second;
            // the waiting value 1000 fails this test, so pads are polled instead.
            if( fadeOutLevel < 10.0f && fadeOutLevel > 0.0f )
            {
                fadeOutLevel -= timeDifference;
            }
            else
            {
                XInputHelper.Update( game );
                UpdateUserInput( gameTime, game );
            }

            return false; 
        }

        public override void Draw( GameTime gameTime )
        {
            byte alpha = 255;

            if( fadeLevel < 1.0f )
            {
                // For example a fadeLevel of 0.5 gives alpha 127.
                alpha = (byte)( ( fadeLevel / 1.0f ) * 255.0f );
            }
            // The fade-out overrides the fade-in; 0.25 gives alpha 63, while the waiting value
            // 1000 leaves alpha unchanged.
            if( fadeOutLevel < 10.0f )
            {
                alpha = (byte)( ( MathHelper.Max( fadeOutLevel, 0.0f ) / 1.0f ) * 255 );
            }

            batch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState );

            // The opaque background is drawn first, so with immediate sorting it shows through the
            // fading image.
            if( backgroundfadeLevel > 0.0f )
            {
                Rectangle rect = new Rectangle( 0, 0, 1280, 720 );

                batch.Draw( ChargeGame.TitleBackground, rect, new Color( 255, 255, 255, 255 ) );
            }  
            // The logo phase ends the batch early and skips the press-start image.
            if( fadeLevel > 100.0f )
            {
                imagePlayer.Render( batch, gameTime );
                batch.End();
                return;
            }

            Rectangle r = new Rectangle( 0, 0, 1280, 720 );

            batch.Draw( ChargeGame.PressStartScreen, r, new Color( (byte)255, (byte)255, (byte)255, alpha ) );

            batch.End();
        }
    }
   
}
