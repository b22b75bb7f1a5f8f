/*
 * Runs several game-side helpers that all reach shared state through ChargeGame statics.
 * RetryPopup is a fail or pause menu: it picks a weighted random caption, draws the speed and a
 * button list, blocks input until its fade-in timer has run down, and acts on a choice after a
 * black fade-out. DrawableObject keeps a world matrix and feeds its two nearest lights from the
 * global light list into its material lights. SoundManager cross-fades background tracks, ramps
 * volume and spaces out queued voices. Tunnel builds four tiled Walls and a set of lights, then
 * moves tiles and recycles lights each update as the tunnel's start point moves along Y.
 */
using System;
using Xen;
using Xen.Ex;
using Xen.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen.Ex.Material;

namespace Charge
{
    /// <summary>
    /// Popup shown on failure or pause, built on the SelectionPopup base class, whose
    /// currentSelected, lines and nextPopup fields it reads and sets.
    /// </summary>
    public class RetryPopup : SelectionPopup
    {

        // STATICS
        public static float   FADE_OUT_LENGTH = 0.5f;
        /// <summary>
        /// Must match the number of captions the constructor fills in; there are 19, and the index
        /// would run past the arrays if more were added.
        /// </summary>
        public static int     NUM_TEXTS       = 19;


        /// <summary>
        /// Only drawn or updated when set, and it is the only thing drawn while drawTimer is
        /// positive.
        /// </summary>
        private ImagePlayer imagePlayer;

        /// <summary>
        /// Caption strings, filled in order in the constructor.
        /// </summary>
        private string[] texts = new string[NUM_TEXTS];
        /// <summary>
        /// Relative weights for the caption at the same index; they need not sum to 1.
        /// </summary>
        private float[] textChance = new float[NUM_TEXTS];
        /// <summary>
        /// While positive, Render draws only imagePlayer and skips the menu; it starts at -1.
        /// </summary>
        private float drawTimer;
        /// <summary>
        /// Counts down in Render; while above 0.8 it drives the fade-in alpha, above 0.5 it blocks
        /// buttons, and above 0 it blocks thumbsticks.
        /// </summary>
        private float inputTimer;
        /// <summary>
        /// Positive only during the fade-out after a choice; Render counts it down and runs
        /// DoSelection when it reaches zero, then sets it to -1.
        /// </summary>
        private float fadeTimer;
        /// <summary>
        /// Copied from currentSelected when a choice starts fading out; DoSelection reads
        /// currentSelected, not this.
        /// </summary>
        private int selected;
        /// <summary>
        /// Caption drawn above the speed; Render replaces it with "PAUSED" for a pause popup.
        /// </summary>
        private string failStr;
        /// <summary>
        /// Index of the Exit line, 3 when the Buy line is shown and 2 otherwise, so DoSelection and
        /// Render find Exit wherever it sits.
        /// </summary>
        private int exitIdx;
        /// <summary>
        /// Turns on unpause handling for Start and Continue and replaces the caption in Render.
        /// </summary>
        private bool pausePopup;


        /// <summary>
        /// Sets up the menu lines and timers, then picks a caption with a weighted random draw.
        /// </summary>
        public RetryPopup( bool pause )
        {
            title = "";
            UpdateSelections();
            SetCentreAndMargin( 350, 210 );
            drawTimer       = -1;
            // A retry popup waits 1.0 s before taking full input and fades in over the first 0.2 s
            // of that.
            inputTimer      = 1.0f;
            // A pause popup starts at 0.4, which is below the 0.8 fade-in and 0.5 button
            // thresholds, so it shows fully at once and accepts buttons at once.
            if( pause ) inputTimer = 0.4f;
            currentSelected = 0;
            selected        = 0;
            fadeTimer       = -1;
            pausePopup      = pause;

            int idx = 0;


            texts[ idx ] = "FAIL!";
            textChance[ idx ] = 4.0f; ++idx;
            texts[ idx ] = "EPIC FAIL!";
            textChance[ idx ] = 2.0f; ++idx;
            texts[ idx ] = "BOOM";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "SLICK";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "SO CLOSE!";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "GOOD TRY";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "TRY AGAIN";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "FAST";
            textChance[ idx ] = 0.2f; ++idx;
            texts[ idx ] = "WHAT!!?!";
            textChance[ idx ] = 0.2f; ++idx;
            texts[ idx ] = "WTF";
            textChance[ idx ] = 0.2f; ++idx;
            texts[ idx ] = "OH WELL";
            textChance[ idx ] = 0.3f; ++idx;
            texts[ idx ] = "HMMMMM";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "SEXY!";
            textChance[ idx ] = 0.5f; ++idx;
            texts[ idx ] = "NICE!";
            textChance[ idx ] = 1.0f; ++idx;
            texts[ idx ] = "IN THE ZONE";
            textChance[ idx ] = 0.3f; ++idx;
            texts[ idx ] = "PROMISING";
            textChance[ idx ] = 0.5f; ++idx;
            texts[ idx ] = "LIKE IT";
            textChance[ idx ] = 0.5f; ++idx;
            texts[ idx ] = "BIT QUICK";
            textChance[ idx ] = 0.3f; ++idx;
            texts[ idx ] = "GO AGAIN!";
            textChance[ idx ] = 1.5f; ++idx;

            failStr = "FAIL";
            // The weights sum to 17.5, so "FAIL!" comes up about 4 / 17.5, roughly 23% of the
            // time.
            float totalChance = 0;
            int   i;
            for( i = 0; i < NUM_TEXTS; ++i ) totalChance += textChance[ i ];
            // Scales a uniform value in [0,1) up to the weight total, giving a point on a line
            // where each caption owns a stretch as long as its weight.
            float rndChance   = totalChance * (float)( ChargeGame.TextRandom.NextDouble() );
            // Subtracts weights in order until the point goes negative. For example 0.3 * 17.5 =
            // 5.25; minus 4 leaves 1.25, minus 2 leaves -0.75, so "EPIC FAIL!" is chosen.
            for( i = 0; i < NUM_TEXTS; ++i )
            {
                rndChance -= textChance[ i ];
                // If rounding keeps the point from ever going negative, failStr keeps its default
                // "FAIL".
                if( rndChance < 0 )
                {
                    failStr = texts[ i ];
                    break;
                }
            }
        }



        /// <summary>
        /// Rebuilds the button labels and exitIdx from the current trial and buy state. Update
        /// calls it every frame, so the menu follows changes in that state.
        /// </summary>
        private void UpdateSelections()
        {
            // The Buy line is only shown when the game is in trial mode and ShowBuy allows it;
            // Render and PassButtonPress use the same test, so their indices match.
            if( Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy() )
            {
                SetNumberOfLines( 4 );
                numSelections                   = 4;
                lines[0]                        = "Continue";
                lines[1]                        = "Restart";
                lines[2]                        = "Buy";
                lines[3]                        = "Exit";
                exitIdx                         = 3;
            }
            else
            {
                SetNumberOfLines( 3 );
                numSelections                   = 3;
                lines[0]                        = "Continue";
                lines[1]                        = "Restart";
                lines[2]                        = "Exit";
                exitIdx                         = 2;
            }
        }



        /// <summary>
        /// Blocks stick navigation for the whole input delay and during the fade-out, so the
        /// selection cannot move after a choice has been made.
        /// </summary>
        public override bool PassThumbStick( float X, float Y, bool bRight, GameTime gameTime )
        {
            // dont' pass through if not responsive
            if ( inputTimer > 0 || fadeTimer > 0 ) return false;

            return base.PassThumbStick( X, Y, bRight, gameTime );
        }

        /// <summary>
        /// Runs after the fade-out. Continue resets with true and Restart resets with false, and
        /// both restart the game timer; Exit resets and returns to the front end with a black
        /// back-fade. Any other index, such as Buy, does nothing here.
        /// </summary>
        public void DoSelection()
        {
            // Index 0 is always Continue and index 1 always Restart in both layouts
            // UpdateSelections builds.
            if( currentSelected == 0 )
            {
                ChargeGame.TheXen.Reset(true);
                ChargeGame.MainScreen.StartGameTimer();
            }
            if( currentSelected == 1 )
            {
                ChargeGame.TheXen.Reset(false);
                ChargeGame.MainScreen.StartGameTimer();
            }
            // Checked against exitIdx rather than a fixed number because Exit moves to 3 when Buy
            // is shown.
            if( currentSelected == exitIdx )
            {
                ChargeGame.TheXen.Reset(false);
                ChargeGame.TheGame.GotoFrontEnd( FrontEndScreen.BACK_FADE_BLACK );
            }
        }

        /// <summary>
        /// Handles a button press in order: the input delay and fade-out, the image-only mode, a
        /// child popup, Start to unpause, and then the confirm button. Returning false stops the
        /// base class from handling the press.
        /// </summary>
        public override bool PassButtonPress( int button, GameTime gameTime )
        {
            // This threshold is 0.5 rather than 0, so a retry popup accepts buttons for its last
            // half second of inputTimer even though thumbsticks are still blocked.
            if( inputTimer > 0.5f || fadeTimer > 0 ) 
                return false;
            if( drawTimer > 0 )  
                return false; 

            // While a child popup is open, every press goes to the base class without any of the
            // checks below.
            if( nextPopup != null ) return base.PassButtonPress(button,gameTime);

            // On a pause popup Start closes the pause at once, with no fade.
            if( pausePopup && button == (int)GamePadButton.Start )
            {
                ChargeGame.MainScreen.UnPause();
                return false;
            }

            // FaceDown confirms the highlighted line.
            if( numSelections > 0 && button == (int)GamePadButton.FaceDown )
            {
                // Continue on a pause popup unpauses straight away instead of fading out and
                // resetting the game.
                if( pausePopup && currentSelected == 0 )
                {
                    ChargeGame.MainScreen.UnPause();
                    return false;
                }
                // Buy opens the purchase flow and leaves the popup up, with no fade and no
                // DoSelection.
                if( Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy() )
                {
                    if( currentSelected == 2 )
                    {
                        ChargeGame.TheGame.Purchase( false );
                        return false;
                    }
                }
                // Starts the fade-out; Render calls DoSelection once the timer runs out, so a
                // choice only takes effect while Render keeps being called.
                selected  = currentSelected;
                fadeTimer = FADE_OUT_LENGTH;
            }

            return base.PassButtonPress(button,gameTime);
        }

        

        /// <summary>
        /// Refreshes the menu lines, ticks the image player and then runs the base update.
        /// </summary>
        public override void Update()
        {
            UpdateSelections();
            if( imagePlayer != null ) { imagePlayer.Update(); }
            // Pulls one value from the shared caption generator every frame and throws it away, so
            // the caption the next popup picks depends on how many frames went by.
            ChargeGame.TextRandom.NextDouble();
            base.Update();
        }


        /// <summary>
        /// Draws the popup and also counts down inputTimer, drawTimer and fadeTimer, so the popup's
        /// timing depends on this being called each frame.
        /// </summary>
        public override void Render( SpriteBatch spriteBatch, GameTime gameTime )
        {
            // The layout is fixed to a 1280x720 screen.
            Rectangle scrn         = new Rectangle( 0, 0, 1280, 720 );
            float elapsedSeconds   = (float)gameTime.ElapsedRealTime.TotalSeconds;

            int alpha = 255;
            // Alpha is worked out from inputTimer before the timer is reduced this frame.
            if( inputTimer > 0 )
            {
                // Fades in over 1.0 down to 0.8. At inputTimer 0.9, 255 * 0.1 / 0.2 = 127.5, which
                // the byte cast cuts to 127.
                if( inputTimer > 0.8f )
                    alpha = (byte)( 255 * ( 1.0f - inputTimer ) / 0.2f );
                // Uses real elapsed time, so the delay keeps running even when game time does not
                // advance.
                inputTimer -= elapsedSeconds;
            }

            // In image-only mode only the image player is drawn and the menu is skipped.
            if( drawTimer > 0 )
            {
                drawTimer = drawTimer - elapsedSeconds;
                if( imagePlayer != null ) { imagePlayer.Render( spriteBatch, gameTime ); }
                return;
            }

            // Every menu layer uses the same alpha, so the whole menu fades in together.
            spriteBatch.Draw( ChargeGame.RetryBackground, scrn, new Color( 255, 255, 255, alpha ) );


            Ship ship                  = ChargeGame.TheXen.Ship;
            float velocity             = ship.SpeedMph;
            Vector2 origin             = new Vector2( 0, 0 );

            // The speed is cut to a whole number of mph, so 87.9 shows as "87 mph".
            int  mph                   = (int)( velocity );

            Vector2 mphPos             = new Vector2( 500, 200 );

            // Replaces the random caption each frame on a pause popup.
            if( pausePopup )
                failStr = "PAUSED";
            spriteBatch.DrawString( ChargeGame.FontFail, failStr, mphPos, Color.Black, 0, origin, 1.0f, SpriteEffects.None, 0.5f );

            mphPos = new Vector2( 500, 270 );
            string textStr = mph + " mph";
            spriteBatch.DrawString( ChargeGame.FontMenuTitle, textStr, mphPos, Color.Red, 0, origin, 1.0f, SpriteEffects.None, 0.5f );


            int heightOfButton = 50;
            int widthOfButton  = 800;
            int drawStartX     = 250;
            int drawStartY     = 460 ;

            // In trial mode the buttons start at y 445 instead of 460, making room for the extra
            // Buy button.
            if( Guide.IsTrialMode ) drawStartY -= 15;
            mphPos = new Vector2( drawStartX, drawStartY );

            Rectangle select = new Rectangle( drawStartX, drawStartY, widthOfButton, heightOfButton );
            if( currentSelected == 0 )
                spriteBatch.Draw( ChargeGame.ContinueSel, select, new Color( 255, 255, 255, alpha ) );
            else
                spriteBatch.Draw( ChargeGame.ContinueUnSel, select, new Color( 255, 255, 255, alpha ) );

            // Moves down one button height plus a 5 pixel gap, from 460 to 515 outside trial mode.
            select.Y += ( heightOfButton + 5 );

            // In trial mode the gap is removed, so buttons sit right against each other.
            if( Guide.IsTrialMode ) select.Y -= 5;

            if( currentSelected == 1 )
                spriteBatch.Draw( ChargeGame.RestartSel, select, new Color( 255, 255, 255, alpha ) );
            else
                spriteBatch.Draw( ChargeGame.RestartUnSel, select, new Color( 255, 255, 255, alpha ) );

            // This step leads to either the Buy slot or the Exit slot.
            select.Y += ( heightOfButton + 5 );

            if( Guide.IsTrialMode ) select.Y -= 5;
            // Buy is drawn at index 2 only when shown; after it the next slot is one height lower
            // with no gap.
            if( Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy() )
            {
                if( currentSelected == 2 )
                    spriteBatch.Draw( ChargeGame.BuySel, select, new Color( 255, 255, 255, alpha ) );
                else
                    spriteBatch.Draw( ChargeGame.BuyUnSel, select, new Color( 255, 255, 255, alpha ) );
                // With Buy shown in trial mode, Exit lands at y 445 + 3 * 50 = 595.
                select.Y += heightOfButton;
            }

            // Compared with exitIdx so the highlight follows Exit to index 2 or 3.
            if( currentSelected == exitIdx )
                spriteBatch.Draw( ChargeGame.ExitSel, select, new Color( 255, 255, 255, alpha ) );
            else
                spriteBatch.Draw( ChargeGame.ExitUnSel, select, new Color( 255, 255, 255, alpha ) );

            // A full-screen overlay drawn over the buttons, using the same fade-in alpha.
            spriteBatch.Draw( ChargeGame.ChargeGirl2, scrn, new Color( 255, 255, 255, alpha ) );

            // The base class draws its button hints after the menu graphics.
            RenderButtons( spriteBatch, gameTime );

            if( nextPopup != null ) nextPopup.Render( spriteBatch, gameTime );

            if( imagePlayer != null ) { imagePlayer.Render( spriteBatch, gameTime ); }

            // if we're fading out, draw a noce black full screen quad
            if( fadeTimer > 0 )
            {
                // The black overlay thickens as the timer runs down. With 0.5 s and 0.25 s left,
                // 255 * 0.25 / 0.5 gives alpha 127.
                int a = (byte)( 255 * ( FADE_OUT_LENGTH - fadeTimer ) / FADE_OUT_LENGTH );
                spriteBatch.Draw( ChargeGame.BlankBlack, scrn, new Color( 255, 255, 255, a ) );
                // Counted with real time, like inputTimer.
                fadeTimer -= elapsedSeconds;
                // The selection is applied only once, on the frame the timer crosses zero; setting
                // it to -1 stops it from running again.
                if( fadeTimer <= 0 )
                {
                    DoSelection();
                    fadeTimer = -1;
                }
            }
        }
    }


    /// <summary>
    /// Holds one GamePadHelper for each of the four player slots and updates them together.
    /// </summary>
    public class GamePads
    {
        /// <summary>
        /// The array order matches PlayerIndex One to Four, so the enum's numeric value can index
        /// it directly.
        /// </summary>
        private GamePadHelper[] gamePads = { new GamePadHelper( PlayerIndex.One ),
                                             new GamePadHelper( PlayerIndex.Two ),   
                                             new GamePadHelper( PlayerIndex.Three ),   
                                             new GamePadHelper( PlayerIndex.Four ) };


        /// <summary>
        /// Returns the helper for a player by casting PlayerIndex to its array index, 0 to 3.
        /// </summary>
        public GamePadHelper this[ PlayerIndex player ]
        {
            get { return gamePads[ (int)player ]; }
        }


        /// <summary>
        /// Updates all four helpers each time, whether or not a pad is connected.
        /// </summary>
        public void Update( Game game )
        {
            foreach( GamePadHelper gp in gamePads )
                gp.Update( game );
        }
    }


    /// <summary>
    /// Base class for objects drawn with a material shader; it keeps a rotation and position,
    /// builds a world matrix from them, and feeds the two nearest lights into the material.
    /// </summary>
    public class DrawableObject
    {
        /// <summary>
        /// Geometry for subclasses to set up and draw.
        /// </summary>
        protected IVertices             vertices            ;
        public MaterialShader           material            ;
        /// <summary>
        /// Must be set before UpdateLights is called, since that method writes to it straight away.
        /// </summary>
        protected MaterialLightCollection lights            ;
        /// <summary>
        /// Read with Position by UpdateMatrix; changing either has no effect on the world matrix
        /// until UpdateMatrix runs.
        /// </summary>
        protected Quaternion            rotation            ;
        protected Vector3               position            ;
        /// <summary>
        /// Rebuilt only by UpdateMatrix.
        /// </summary>
        protected Matrix                worldmatrix         ;

        /// <summary>
        /// Nearest and second-nearest lights from the last UpdateLights call; either can be null if
        /// fewer lights were found.
        /// </summary>
        protected Light[]               closestLights = new Light[2];
        /// <summary>
        /// Distances that go with closestLights, used during the search for the two nearest.
        /// </summary>
        protected float[]               closestDist   = new float[2];

        public Vector3 Position { get { return position; } set { position = value; } }
        public Quaternion Rotation { get { return rotation; } set { rotation = value; } }

        /// <summary>
        /// Starts with no chosen lights; the distances get their values in UpdateLights.
        /// </summary>
        public DrawableObject()
        {
            closestLights[0] = null;
            closestLights[1] = null;
        }

        /// <summary>
        /// Builds a rotation matrix and then writes the position into its translation row, so the
        /// object is rotated about its own origin and then moved, and the position itself is not
        /// rotated.
        /// </summary>
        public void UpdateMatrix()
        {
            Matrix.CreateFromQuaternion( ref rotation, out worldmatrix );
            worldmatrix.Translation = position;
        }

        /// <summary>
        /// Finds the two lights nearest to Position in the global linked list and replaces the
        /// material's lights with point lights built from them, plus a fixed ambient colour.
        /// </summary>
        public void UpdateLights()
        {
            // Sets a fixed ambient colour each time, whatever the nearby lights are.
            lights.AmbientLightColour = new Color( 40, 40, 80 ).ToVector3();
            closestLights[0]          = null;
            closestLights[1]          = null;
            // Large starting distances so that the first light found always becomes the nearest.
            closestDist[0]            = 1000000000.0f;
            closestDist[1]            = 1000000000.0f;

            // Walks the list through NextLight until it reaches null, so every light added to the
            // game's list is checked.
            for( Light light = ChargeGame.TheXen.LightListHead; light != null; light = light.NextLight )
            {
                float dist = ( light.Position - Position ).Length();
                // Keeps a sorted pair: a new nearest pushes the old nearest into second place. For
                // distances 10, 5 and 7 the pair goes [10,-], then [5,10], then [5,7]. A tie with
                // the nearest goes to the second-place check.
                if( dist < closestDist[ 0 ] )
                {
                    closestDist[ 1 ]   = closestDist[ 0 ];
                    closestLights[ 1 ] = closestLights[ 0 ];
                    closestDist[ 0 ]   = dist;
                    closestLights[ 0 ] = light;
                }
                else if( dist < closestDist[ 1 ] )
                {
                    closestDist[ 1 ]   = dist;
                    closestLights[ 1 ] = light;
                }
            }

            // Clears the previous frame's lights so only the current two nearest are applied.
            lights.RemoveAllLights();
            
            // Adds one point light for each slot that was filled, so zero, one or two lights.
            for( int i = 0; i < 2; ++i )
            {
                if( closestLights[ i ] != null )
                {
                    float                           lightFalloff    = closestLights[ i ].LightHalfFalloffDistance;
                    Color                           lightCol        = closestLights[ i ].LightColor;
                    Color                           lightSpecular   = closestLights[ i ].LightSpecularColour;
                    // With i only 0 or 1 this is always true, so both lights take part in
                    // specular.
                    bool                            useForSpecular  = i < 2;
                    IMaterialPointLight             light           = null;
                    light = lights.AddPointLight(   useForSpecular,
                            closestLights[ i ].Position, lightFalloff, lightCol, lightSpecular );
                    // Each added light gets a constant attenuation term of 0.25.
                    light.ConstantAttenuation = 0.25f;
                }
            }
        }
    }


    /// <summary>
    /// Plays sound effects, runs background music with cross-fades and volume ramps, and plays
    /// queued voice lines one at a time; Update has to be called each frame to drive the fades and
    /// voice timing.
    /// </summary>
    public class SoundManager
    {
        // STATICS

        public const int NUM_SFX          = 4;
        /// <summary>
        /// Index into sfxs for the crash sound; the next constants are the other slots.
        /// </summary>
        public const int SFX_CRASH        = 0;
        public const int SFX_LOCKED       = 1;
        public const int SFX_GO           = 2;
        public const int SFX_TRIAL        = 3;

        /// <summary>
        /// Size of the voices, voiceDelays and voiceTimers arrays.
        /// </summary>
        public const int NUM_VOICES       = 1;

        /// <summary>
        /// Most voice requests that can wait at once; RequestVoice drops further ones.
        /// </summary>
        public const int VOICE_QUEUE_LENGTH = 3;

        // DATA

        private SoundEffect[]           background      = new SoundEffect[ 2 ];
        /// <summary>
        /// Loaded by LoadContent at the SFX_ indices; Sfxs exposes the array so callers can replace
        /// it.
        /// </summary>
        private SoundEffect[]           sfxs            = new SoundEffect[ NUM_SFX ];
        private SoundEffect[]           voices          = new SoundEffect[ NUM_VOICES ];
        /// <summary>
        /// The current music instance; null until the first PlayBackground and again after
        /// ClearBackGround.
        /// </summary>
        private SoundEffectInstance     playingBackground;
        private SoundEffectInstance     playingVoice;
        /// <summary>
        /// 1-based index of the track now playing, so background[playingBackIdx - 1] is the loaded
        /// sound.
        /// </summary>
        private int                     playingBackIdx  ;
        /// <summary>
        /// Track asked for; when it differs from playingBackIdx, CheckBackgroundFade fades the
        /// current one out and switches.
        /// </summary>
        private int                     requestedBackIdx;
        /// <summary>
        /// Time left in the current fade-out or fade-in.
        /// </summary>
        private float                   currFadetime    ;
        private float                   totalFadeTime   ;
        /// <summary>
        /// Volume to use for the requested track once it starts.
        /// </summary>
        private float                   requestedVolume;
        private float                   playingVolume;
        /// <summary>
        /// Target volume for a gradual ramp, or -1 when none is pending.
        /// </summary>
        private float                   changeVolume;
        /// <summary>
        /// Minimum gap for each voice before it can be queued again; it defaults to zero.
        /// </summary>
        private float[]                 voiceDelays     = new float[ NUM_VOICES ];
        /// <summary>
        /// Counts down in Update; a voice can only be queued while its timer is negative.
        /// </summary>
        private float[]                 voiceTimers     = new float[ NUM_VOICES ];
        private int                     voiceQueueLength;
        /// <summary>
        /// Waiting voice indices in FIFO order; voiceQueueLength gives how many entries are valid.
        /// </summary>
        private int[]                   voiceQueue      = new int[ VOICE_QUEUE_LENGTH ];
        /// <summary>
        /// Seconds until the next queued voice may start.
        /// </summary>
        private float                   voiceCountdown;


        public SoundEffect[] Sfxs 
        { 
            get { return sfxs; }
            set { sfxs = value; }
        }

        public SoundEffectInstance PlayingBackground
        {
            get { return playingBackground; }
        }

        /// <summary>
        /// Starts with no track, no fade or ramp pending, and volume 0.6.
        /// </summary>
        public SoundManager()
        {
            voiceQueueLength = 0;
            voiceCountdown   = 0;
            playingBackIdx   = 0;
            requestedBackIdx = 0;
            // -1 in the fade fields means no fade is running.
            currFadetime     = -1;
            totalFadeTime    = -1;
            playingVolume    = 0.6f;
            requestedVolume  = 0.6f;
            changeVolume     = -1;
        }

        /// <summary>
        /// Loads the two background tracks and the four effects from the game's content manager;
        /// this must run before anything is played.
        /// </summary>
        public void LoadContent()
        {
            background[0]       = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/ChargeFrontEnd" );
            background[1]       = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/TheCharge" );
            sfxs[SFX_CRASH]     = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/planetexp" );
            sfxs[SFX_LOCKED]    = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/locked" );
            sfxs[SFX_GO]        = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/go" );
            sfxs[SFX_TRIAL]     = ChargeGame.TheGame.Content.Load<SoundEffect>( "Content/Sounds/trialend" );
        }

        /// <summary>
        /// Queues a gradual ramp to vol, which CheckBackgroundFade carries out; if vol equals the
        /// current volume, nothing is queued.
        /// </summary>
        public void ChangeVolume( float vol )
        {
            float ChargeVolume = 1.0f;
            vol *= ChargeVolume;
            if ( playingVolume != vol )
                changeVolume = vol;
        }

        /// <summary>
        /// Plays a one-shot effect at the given volume, with pitch and pan at zero; nothing plays
        /// when sound is switched off.
        /// </summary>
        public void PlaySFX( int effect, float vol )
        {
            if ( ChargeGame.SOUND_OFF ) return;
            
            float ChargeVolume = 1.0f;
            vol *= ChargeVolume;

            // effect must be a valid SFX_ index and its sound must have been loaded.
            Sfxs[ effect ].Play( vol, 0, 0 );
        }

        /// <summary>
        /// Starts, switches or changes the volume of the background track; idx counts from 1, with
        /// 1 for the front-end track and 2 for the in-game track.
        /// </summary>
        public void PlayBackground( int idx, float fadetime, float vol, bool loop )
        {
            float ChargeVolume = 1.0f;
            vol *= ChargeVolume;
            if ( ChargeGame.SOUND_OFF ) return;

            // Once a track exists, this call never restarts it directly; it either ramps the
            // volume or records a switch for CheckBackgroundFade.
            if ( playingBackground != null )
            {
                // Asking for the track already playing only queues a volume ramp and clears
                // totalFadeTime.
                if ( idx == playingBackIdx )
                {
                    if ( playingVolume != vol )
                        changeVolume = vol;
                    totalFadeTime = -1.0f;
                    return;
                }

                // A different track is recorded as a request; CheckBackgroundFade fades out the
                // current one over fadetime and then swaps.
                totalFadeTime    = fadetime;
                currFadetime     = fadetime;
                requestedVolume  = vol;
                requestedBackIdx = idx;
                return;
            }

            // The first track starts at once at full vol with no fade, and only this start path
            // uses the loop flag.
            playingBackground             = background[ idx - 1 ].CreateInstance();
            playingBackground.IsLooped    = loop;
            playingBackground.Volume      = vol;
            playingBackground.Play();
            requestedBackIdx              = idx;
            playingBackIdx                = idx;
            playingVolume                 = vol;
            // No fade-in is pending after a direct start.
            totalFadeTime                 = -1.0f;
        }

        public void PlayIntro( int idx )
        {
            return;
        }

        /// <summary>
        /// Plays at most one queued voice every 5 seconds; it has to be called each frame to count
        /// down.
        /// </summary>
        public void CheckVoiceQueue( GameTime gameTime )
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // While the gap runs, nothing else happens, including checks on the queue.
            if ( voiceCountdown > 0 )
            {
                voiceCountdown -= elapsedSeconds;
                return;
            }
            // An empty queue leaves the countdown at or below zero, so the next request plays on
            // the next call.
            if ( voiceQueueLength == 0 ) return;
            if ( playingVoice != null )
                playingVoice.Stop();
            float ChargeVolume = 1.0f;
            // The voice at the head of the queue is played, cutting off any voice that is still
            // playing.
            playingVoice             = voices[ voiceQueue[ 0 ] ].CreateInstance();
            playingVoice.Volume      = 0.6f * ChargeVolume;
            playingVoice.Play();
            // Removes the head: shrinks the count and then shifts the rest forward. A queue
            // [a,b,c] plays a and becomes [b,c].
            --voiceQueueLength;
            // Fixed 5 second gap before the next queued voice.
            voiceCountdown           = 5.0f;
            // i + 1 stays below the old length, which is at most VOICE_QUEUE_LENGTH, so the shift
            // stays inside the array.
            for ( int i = 0; i < voiceQueueLength; ++i )
            {
                voiceQueue[ i ] = voiceQueue[ i + 1 ];
            }
        }

        /// <summary>
        /// Carries out one frame of background audio work, and at most one of three steps: fading
        /// out before a switch, fading in after a switch, or ramping toward changeVolume.
        /// </summary>
        public void CheckBackgroundFade( GameTime gameTime )
        {
            if( ChargeGame.SOUND_OFF ) return;

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // fading out
            if ( requestedBackIdx != playingBackIdx )
            {
                // Fade-out step, which runs while a different track is requested.
                currFadetime    -= elapsedSeconds;
                // When the fade-out is over, the new track is started almost silent, always
                // looped, and then faded in.
                if ( currFadetime < 0 )
                {
                    playingBackground.Stop();
                    // requestedBackIdx counts from 1 like playingBackIdx, so 1 means
                    // background[0].
                    playingBackground             = background[ requestedBackIdx - 1 ].CreateInstance();
                    playingBackground.IsLooped    = true;
                    // Starts barely audible rather than at zero, and the fade-in branch then
                    // raises the volume.
                    playingBackground.Volume      = 0.00001f;
                    playingBackground.Play();
                    playingBackIdx                = requestedBackIdx;
                    playingVolume                 = requestedVolume;
                    totalFadeTime                 = -1.0f;
                    changeVolume                  = -1.0f;
                    // The fade-in time depends on the track: 2.0 s for track 1 and 0.5 s for any
                    // other.
                    if( requestedBackIdx == 1 ) totalFadeTime = 2.0f;
                    else totalFadeTime = 0.5f;
                    currFadetime                  = totalFadeTime;
                    return;
                }

                // Linear fade-out from the current volume. At volume 0.6, with 0.5 s left of 1.0
                // s, the volume is 0.3. The result is clamped to the 0 to 1 range the instance
                // accepts.
                float scale                   = playingVolume * currFadetime / totalFadeTime;
                if ( scale > 1.0f ) scale = 1.0f;
                if ( scale < 0.0f ) scale = 0.0f;
                playingBackground.Volume      = scale;
                return;
            }

            // Fade-in step after a switch, which runs while totalFadeTime is positive.
            if ( totalFadeTime > 0 )
            {
                currFadetime -= elapsedSeconds;
                if ( currFadetime < 0 )
                {
                    // At the end of the fade-in the target volume is set exactly, so the fade
                    // leaves no rounding error, and any pending ramp is dropped.
                    float endScale = playingVolume;
                    if ( endScale > 1.0f ) endScale = 1.0f;
                    if ( endScale < 0.0f ) endScale = 0.0f;
                    playingBackground.Volume      = endScale;
                    changeVolume                  = -1.0f;
                    totalFadeTime                 = -1.0f;
                    return;
                }

                // Linear fade-in to playingVolume. For track 2 with total 0.5 and 0.25 s left, 0.6
                // * 0.25 / 0.5 gives 0.3.
                float scale = playingVolume * ( totalFadeTime - currFadetime ) / totalFadeTime;
                if ( scale > 1.0f ) scale = 1.0f;
                if ( scale < 0.0f ) scale = 0.0f;
                playingBackground.Volume      = scale;
                return;

            }

            // Ramp step: moves the volume toward changeVolume at 0.4 per second.
            if ( changeVolume >= 0 )
            {
                float diff  = changeVolume - playingVolume;
                // The most the volume can move this frame; at 60 fps that is about 0.0067, so
                // going from 0.6 to 0.2 takes one second.
                float bit   = 0.4f * elapsedSeconds;
                // Within one step of the target, the volume snaps to it and the ramp ends.
                if ( diff < bit && diff > -bit )
                {
                    playingVolume   = changeVolume;
                    changeVolume    = -1;
                }
                else
                {
                    // Otherwise it moves by exactly one step toward the target.
                    if ( diff < 0 ) diff = -bit;
                    else diff = bit;
                    playingVolume += diff;
                }
                float scale = playingVolume;
                if ( scale > 1.0f ) scale = 1.0f;
                if ( scale < 0.0f ) scale = 0.0f;
                playingBackground.Volume      = scale;
            }
        }

        /// <summary>
        /// Stops and drops the current track, so the next PlayBackground starts a new one at once
        /// instead of cross-fading.
        /// </summary>
        public void ClearBackGround()
        {
            if ( playingBackground != null )
            {
                playingBackground.Stop();
                playingBackground = null;
            }
        }


        /// <summary>
        /// Per-frame driver for voice timing, background fades and voice cooldowns.
        /// </summary>
        public void Update( GameTime gameTime )
        {
            CheckVoiceQueue( gameTime );
            // Any exception from the fade step is thrown away, so the voice timers below still
            // tick that frame.
            try
            {
                CheckBackgroundFade( gameTime );
            }
            catch
            {
                // don't care if this fails
            }

            // Clock down voice timers
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Timers only count down from zero or above, so a timer at its default of 0 turns
            // negative after one update and the voice can then be queued.
            for ( int i = 0; i < NUM_VOICES; ++i )
                if ( voiceTimers[ i ] >= 0 )
                    voiceTimers[ i ] -= elapsedSeconds;
        }

        /// <summary>
        /// Queues voice idx unless it is cooling down or the queue is full; a dropped request is
        /// not kept.
        /// </summary>
        public void RequestVoice( int idx )
        {
            // Starts the voice's cooldown as soon as it is queued, not when it plays.
            if ( voiceTimers[ idx ] < 0 && voiceQueueLength < VOICE_QUEUE_LENGTH )
            {
                voiceQueue[ voiceQueueLength ] = idx;
                ++voiceQueueLength;
                voiceTimers[ idx ] = voiceDelays[ idx ];
            }
        }
    }


    /// <summary>
    /// A square tunnel of four tiled walls along the Y axis, with lights placed inside it and
    /// recycled to the far end as the tunnel's start point moves forward.
    /// </summary>
    class Tunnel
    {
        /// <summary>
        /// With the minimum and maximum both zero, every light's Speed comes out as 0, so lights
        /// move only when NewLight places them again.
        /// </summary>
        private const float                     MAX_LIGHT_SPEED     = 0; 
        private const float                     MIN_LIGHT_SPEED     = 0;
        /// <summary>
        /// How far behind yStart a light may fall before it is placed again.
        /// </summary>
        private const float                     LIGHT_REMAIN_BEHIND = 140;

        /// <summary>
        /// One wall for each side, built in the constructor.
        /// </summary>
        private Wall[]                          wall                = new Wall[ 4 ];
        /// <summary>
        /// The fixed seed makes each new Tunnel produce the same sequence of light positions and
        /// colours.
        /// </summary>
        private Random                          lightRandom         = new Random( 123 );
        private Light[]                         lights;
        private int                             numLights;
        private float                           lightRange;
        private float                           lightSpreadRadius;
        

        /// <summary>
        /// accr is the number of tiles across each wall, lng the number along it, size the tile
        /// edge and numL the number of lights. Each light is added to the game's global light list.
        /// </summary>
        public Tunnel( int accr, int lng, float size, int numL )
        {
            wall[ 0 ]                = new Wall( Wall.Wall_PosZ, accr, lng, size );
            wall[ 1 ]                = new Wall( Wall.Wall_NegZ, accr, lng, size );
            wall[ 2 ]                = new Wall( Wall.Wall_PosX, accr, lng, size );
            wall[ 3 ]                = new Wall( Wall.Wall_NegX, accr, lng, size );
            numLights                = numL;
            lights                   = new Light[ numLights ];
            // Lights are spread along the full tunnel length. For 20 tiles of size 10 that is 200
            // units.
            lightRange               = lng * size;
            // Keeps lights inside the walls. With 4 tiles of size 10 the walls sit at ±20 and
            // lights at most ±18 from the centre.
            lightSpreadRadius        = 0.45f * accr * size;
            for ( int i = 0; i < numLights; ++i )
            {
                lights[ i ]          = new Light();
                ChargeGame.TheXen.AddToLightList( lights[ i ] );
                // A yStart below -10 scatters the light anywhere along the length instead of
                // placing it at the far end.
                NewLight( i, -100 );
            }
        }

        /// <summary>
        /// Scatters every light along the tunnel again, as at construction; the random sequence
        /// carries on rather than starting over.
        /// </summary>
        public void Reset()
        {
            for ( int i = 0; i < numLights; ++i )
            {
                NewLight( i, -100 );
            }
        }

        /// <summary>
        /// Gives light i a new position and colours: random X and Z across the spread radius, and Y
        /// either random along the length or at the far end.
        /// </summary>
        public void NewLight( int i, float yStart )
        {
            float minTurnaroundSpeed = 5.0f;
            lights[ i ].Speed              = MIN_LIGHT_SPEED + ( MAX_LIGHT_SPEED * (float)lightRandom.NextDouble() );

            // Uniform over [-radius, radius).
            float x                        = -lightSpreadRadius + (float)lightRandom.NextDouble() * 2 * lightSpreadRadius;
            float y                        = yStart + lightRange;
            if ( lights[ i ].Speed < minTurnaroundSpeed )                              // is a turnaround
                y  = yStart + lightRange;
            // For -100 as passed by the constructor and Reset, Y is random in [0, lightRange);
            // otherwise both earlier branches put Y at yStart + lightRange, at the far end of the
            // tunnel.
            if ( yStart < -10 )
                y  = (float)lightRandom.NextDouble() * lightRange;
            float z                        = -lightSpreadRadius + (float)lightRandom.NextDouble() * 2 *lightSpreadRadius;

            lights[ i ].Position           = new Vector3( x, y, z );
            // Next's upper bound is exclusive, so each diffuse channel is 50 to 199 and each
            // specular channel 150 to 254.
            lights[ i ].LightColor         = new Color(  lightRandom.Next( 50, 200 ), lightRandom.Next( 50, 200 ), lightRandom.Next( 50, 200 ) );
            lights[ i ].LightSpecularColour= new Color( lightRandom.Next(150, 255 ), lightRandom.Next(150, 255 ), lightRandom.Next(150, 255 ) );
            // Speed is drawn a second time here, which uses up one more value from lightRandom and
            // so shifts the sequence for later lights.
            lights[ i ].Speed              = MIN_LIGHT_SPEED + ( MAX_LIGHT_SPEED * (float)lightRandom.NextDouble() );
        }

        /// <summary>
        /// Moves the wall tiles to follow yStart, then moves each light along Y and places it again
        /// once it leaves the window from yStart - 140 to yStart + lightRange.
        /// </summary>
        public void Update( UpdateState state, float yStart )
        {
            // update the tiles
            for ( int i = 0; i < 4; ++i )
                wall[ i ].Update( state, yStart  );

            // Lights use game-state time, while the popup's timers use real time.
            float elapsedSeconds = state.DeltaTimeSeconds;

            for ( int i = 0; i < numLights; ++i )
            {
                // Vector3 is a value type, so the whole position has to be assigned again to
                // change Y.
                lights[ i ].Position    = new Vector3( lights[ i ].Position.X,
                                                       lights[ i ].Position.Y + elapsedSeconds * lights[ i ].Speed,
                                                       lights[ i ].Position.Z );
                // With yStart 500 and range 400, a light at Y 350 is below 360 and is moved to
                // 900; 900 is not above 900, so it stays there.
                if ( lights[ i ].Position.Y < yStart - LIGHT_REMAIN_BEHIND ||
                     lights[ i ].Position.Y > yStart + lightRange )
                    NewLight( i, yStart );
            }

            
        }
    }


    /// <summary>
    /// A point light that can be linked into the game's singly linked light list through NextLight.
    /// </summary>
    public class Light
    {
        /// <summary>
        /// Next light in the global list; null marks the end, which is where UpdateLights stops.
        /// </summary>
        private Light       nextLight               ;
        private Vector3     position                ;
        private float       speed                   ;
        private Color       lightColor              ;
        private Color       lightSpecularColour     ;
        private float       lightHalfFalloffDistance;

        public Light NextLight
        {
            get { return nextLight; }
            set { nextLight = value; }
        }

        public Color LightColor
        {
            get { return lightColor; }
            set { lightColor = value; }
        }

        public Color LightSpecularColour
        {
            get { return lightSpecularColour; }
            set { lightSpecularColour = value; }

        }

        public float LightHalfFalloffDistance
        {
            get { return lightHalfFalloffDistance; }
            set { lightHalfFalloffDistance = value; }
        }

        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Defaults: light yellow diffuse, white-smoke specular, a falloff distance of 35, not
        /// linked and not moving.
        /// </summary>
        public Light()
        {
            lightColor               = Color.LightYellow;
            lightSpecularColour      = Color.WhiteSmoke;
            lightHalfFalloffDistance = 35.0f;
            nextLight                = null;
            speed                    = 0;
        }
    }


    /// <summary>
    /// One side of the tunnel: a grid of WallPart tiles placed and turned to face inward, then
    /// moved along Y to follow the tunnel's start point.
    /// </summary>
    class Wall
    {
        // statics for wall types
        public const int                Wall_PosX       = 0;
        public const int                Wall_NegX       = 1;
        public const int                Wall_PosZ       = 2;
        public const int                Wall_NegZ       = 3;

        /// <summary>
        /// Tiles stored row by row: index = tilesAcross * y + x, with y counting along the tunnel.
        /// </summary>
        private WallPart[]              m_WallParts;

        private int                     type;
        private float                   tileSize;
        private float                   tileHalfSize;
        private float                   totalHalfSize;
        private Vector3                 normal;
        private Vector3                 posOffset;
        private int                     totalTiles;
        private int                     tilesAcross;
        private int                     tilesLong;

        /// <summary>
        /// Works out tile size and half-width, creates tilesAcross * tilesLong parts, places and
        /// turns each one for its side, and adds it to the screen's draw target.
        /// </summary>
        public Wall( int typ, int accr, int lng, float size )
        {
            // The default pair covers Wall_PosX, which is the type not handled below.
            normal      = new Vector3( -1, 0, 0 );
            posOffset   = new Vector3( 1, 0, 0 );
            if ( typ == Wall_NegX )
            {
                normal      = new Vector3( 1, 0, 0 );
                posOffset   = new Vector3( -1, 0, 0 );
            }
            else if ( typ == Wall_PosZ )
            {
                normal         = new Vector3( 0, 0, -1 );
                posOffset      = new Vector3( 0, 0, 1 );
            }
            else if ( typ == Wall_NegZ )
            {
                normal         = new Vector3( 0, 0, 1 );
                posOffset      = new Vector3( 0, 0, -1 );
            }
            type               = typ;
            // With 4 tiles across of size 10, tileHalfSize is 5 and totalHalfSize is 20, so the
            // wall spans -20 to 20.
            tileHalfSize       = size * 0.5f;
            tileSize           = size;
            tilesAcross        = accr;
            tilesLong          = lng;
            totalTiles         = tilesAcross * tilesLong;
            totalHalfSize      = tilesAcross * tileHalfSize;
            m_WallParts        = new WallPart[ totalTiles ];
         
            // Across is the inner loop, so tiles are created in the same row-major order used for
            // indexing.
            for ( int y = 0; y < tilesLong; ++y ) for ( int x = 0; x < tilesAcross; ++x )
            {
                // Every tile is built with the same half size and loaded through the game's
                // content manager.
                m_WallParts[ tilesAcross * y + x ]    = new WallPart( ChargeGame.TheXen.Content, tileHalfSize );
                float posx                 = 0;
                float posy                 = 0;
                float posz                 = 0;
                switch ( type )
                {
                case Wall_PosZ:
                    // Tile centres are offset by half a tile. With the numbers above, x = 0 sits
                    // at -15 and x = 3 at 15.
                    posx = -totalHalfSize + x * tileSize + tileHalfSize;
                    posy = y * tileSize;
                    posz = -totalHalfSize;
                    m_WallParts[ tilesAcross * y + x ].Rotation   = new Quaternion( 0, 0, 0, 1 ); 
                    break;
                case Wall_NegZ:
                    posx = -totalHalfSize + x * tileSize + tileHalfSize;
                    posy = y * tileSize;
                    posz = totalHalfSize;
                    m_WallParts[ tilesAcross * y + x ].Rotation   = Quaternion.CreateFromAxisAngle( new Vector3( 0, 1, 0), (float)Math.PI ); 
                    break;
                case Wall_PosX:
                    posx = -totalHalfSize;
                    posy = y * tileSize;
                    posz = -totalHalfSize + x * tileSize + tileHalfSize;
                    m_WallParts[ tilesAcross * y + x ].Rotation   = Quaternion.CreateFromAxisAngle( new Vector3( 0, 1, 0), (float)Math.PI / 2 ); 
                    break;
                case Wall_NegX:
                    posx = totalHalfSize;
                    posy = y * tileSize;
                    posz = -totalHalfSize + x * tileSize + tileHalfSize;
                    m_WallParts[ tilesAcross * y + x ].Rotation   = Quaternion.CreateFromAxisAngle( new Vector3( 0, 1, 0), -(float)Math.PI / 2 ); 
                    break;
                }
                
                // Each tile is added to the draw target only once, here; later updates only move
                // it.
                m_WallParts[ tilesAcross * y + x ].Position       = new Vector3( posx, 
                                                                                 posy, posz );
                (ChargeGame.TheXen.DrawToScreen as DrawTarget).Add( m_WallParts[ tilesAcross * y + x ] );
            }
        }


        /// <summary>
        /// Puts each row of tiles at a multiple of tileSize counted from the rounded start, keeping
        /// X and Z as they are.
        /// </summary>
        public void UpdateTilePositions( float yStart )
        {
            // y becomes yStart rounded to nearest tilesize, which will prevent gaps whilst tunnel moves down
            float ydash     = yStart;
            // Rounds yStart to the nearest multiple of tileSize. yStart 23 with size 10 gives 2.3,
            // then 2, then 20, so the rows sit at 20, 30 and so on.
            ydash           /= tileSize;
            // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            ydash           = (float)( Math.Round( ydash, 0 ) );
            ydash           *= tileSize;

            // Tiles jump a whole tile at a time instead of sliding, so neighbouring rows always
            // stay exactly one tile apart.
            for ( int y = 0; y < tilesLong; ++y ) for ( int x = 0; x < tilesAcross; ++x )
            {
                m_WallParts[ tilesAcross * y + x ].Position      = new Vector3( m_WallParts[ tilesAcross * y + x ].Position.X,
                                                                                 ydash + y * tileSize, m_WallParts[ tilesAcross * y + x ].Position.Z );
            }
        }

        /// <summary>
        /// Only passes yStart on to the tile placement; state is not read here.
        /// </summary>
        public void Update( UpdateState state, float yStart  )
        {
            UpdateTilePositions( yStart );
        }
    }
}
