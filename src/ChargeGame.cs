/*
 * Runs the game loop: it holds the screens, shared content, sound and camera as statics, and sends
 * every Update and Draw to whichever screen is current. Screens switch through StartGame,
 * GotoHiscores or GotoFrontEnd. GotoFrontEnd reruns Initialize, which rebuilds all the screens.
 * Textures and fonts load once into static fields that screens read directly. High scores go
 * through Highscores2 storage, and online sharing starts only when the game is not in trial mode,
 * checked in InitHiscores and again every frame in Update. TheGame must be set before Run, because
 * LoadContent loads through it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;


namespace Charge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ChargeGame : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Float copies of π and its multiples; TWOPI and HALFPI are computed from PI once at type
        /// initialization, so assigning PI later would not change them.
        /// </summary>
        public static float PI = 3.1415926535f;
        public static float TWOPI = PI * 2.0f;
        public static float HALFPI = PI * 0.5f;

        public static float SPEED_TO_MPH = 3.0f;

        /// <summary>
        /// Switches that are all off by default; here FORCE_TRIAL makes the constructor simulate
        /// trial mode, and DEV_SETUP makes button timers run out faster.
        /// </summary>
        public static bool DEV_SETUP = false;
        public static bool FORCE_TRIAL = false;
        public static bool SOUND_OFF = false;
        public static bool CHILD_MODE = false;
        public static bool CANT_DIE = false;
        public static bool SPEED_BUTTON = false;
        public static bool NO_HUD = false;
        public static bool NO_COCKPIT = false;

        public static int SKIP_LOOP = 0;
        private static bool contIdxSet = false;


        /// <summary>
        /// True while online sharing is held back because the game is in trial mode; Update clears
        /// it and starts sharing once the trial ends.
        /// </summary>
        public bool OffDueToTrial = false;
        public bool TrialOver = false;

        public int NumCrashes = 0;

        // Statics
        public static Random GeneralRandom = new Random(789);
        /// <summary>
        /// This and GeneralRandom use fixed seeds, so their sequences repeat identically on every
        /// run.
        /// </summary>
        public static Random TextRandom = new Random(125);
        /// <summary>
        /// Shared services held statically so screens reach them through the static properties
        /// without a game reference; graphics and contentManager are set in the constructor.
        /// </summary>
        protected static GraphicsDeviceManager graphics = null;
        protected static ContentManager contentManager = null;
        protected static SoundManager soundManager = new SoundManager();
        protected static Camera camera = new Camera();

        /// <summary>
        /// The one screen that receives Update and Draw; only Initialize, StartGame and
        /// GotoHiscores assign it.
        /// </summary>
        private static Screen currentScreen;
        private static FlightScreen mainScreen;
        private static FrontEndScreen frontScreen;
        private static PressStartScreen startScreen;
        private static HiscoresScreen hiscoresScreen;

        private static PlayerIndex controllerIdx;

        private static SpriteFont fontMenu;
        private static SpriteFont fontMenuTitle;
        private static SpriteFont fontFail;

        public static Texture2D NoTitleBackground, TrialOverBackground, TitleBackground, PressStartScreen, HiscoresLocalScreen, HiscoresOnlineScreen, HiscoresTopOnlineScreen,
			NoHiscoresGold, NoHiscoresBuy, HiscoresWarning;
        public static Texture2D ChargeGirl1, ChargeGirl2, RetryBackground;
        public static Texture2D ExitUnSel, ExitSel, BuyUnSel, BuySel, RestartUnSel, RestartSel, ContinueUnSel, ContinueSel;
        public static Texture2D BlankBlack, BlankWhite;
        public static Texture2D Cockpit, CockpitText, SpeedLocked;
        public static Texture2D TickImage, CrossImage;

        public static bool RequestExit = false;

        private static Texture2D selectedImage;

        private static ChargeGame theGame;
        private static ChargeXenApp theXen;

        // Create a variable to hold our storage device.
        private static StorageDevice storageDevice;

        /// <summary>
        /// Created once by InitHiscores and null until then; Update touches it only when
        /// OffDueToTrial is set, which happens only after it is created.
        /// </summary>
        private Highscores2.Network nw;

        public static GraphicsDevice Device
        {
            get { return graphics.GraphicsDevice; }
        }

        public static SoundManager SoundManager
        {
            get { return soundManager; }
        }

        public static ContentManager ContentManager
        {
            get { return contentManager; }
        }

        public static Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// The setter also records in contIdxSet that a controller was chosen; the constructor
        /// writes the field directly, so the default PlayerIndex.One does not count.
        /// </summary>
        public static PlayerIndex ControllerIdx
        {
            get { return controllerIdx; }
            set { controllerIdx = value; contIdxSet = true; }
        }

        public static StorageDevice StorageDevice
        {
            get { return storageDevice; }
            set { storageDevice = value; }
        }

        public static SpriteFont FontMenu
        {
            get { return fontMenu; }
        }

        public static FlightScreen MainScreen
        {
            get { return mainScreen; }
        }

        public static Screen CurrentScreen
        {
            get { return currentScreen; }
        }

        public static FrontEndScreen FrontScreen
        {
            get { return frontScreen; }
        }

        public static Texture2D SelectedImage
        {
            get { return selectedImage; }
        }

        public static SpriteFont FontMenuTitle
        {
            get { return fontMenuTitle; }
        }

        public static SpriteFont FontFail
        {
            get { return fontFail; }
        }

        public static ChargeGame TheGame
        {
            get { return theGame; }
            set { theGame = value; }
        }

        public static ChargeXenApp TheXen
        {
            get { return theXen; }
            set { theXen = value; }
        }

        public bool bRunLogo = true;
        public bool bFirstRun = true;

        private bool invertY = false;
        public bool InvertY
        {
            get { return invertY; }
            set { invertY = value; }
        }

        public ChargeGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // Fixed 1280×720 back buffer with 24-bit depth and an 8-bit stencil.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredDepthStencilFormat = Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8;

            // A separate content manager rooted at Content, exposed statically; LoadContent below
            // uses the game's own Content property instead.
            contentManager = new ContentManager(Services);
            contentManager.RootDirectory = "Content";

            theXen = new ChargeXenApp();

            // Inserting at index 0 places the Xen host ahead of every other component in the list,
            // including the gamer services component added next.
            GameComponent serviceComponent = new Xen.GameComponentHost(this, theXen, graphics);

            Components.Insert(0, serviceComponent);
            Components.Add(new GamerServicesComponent(this));


            controllerIdx = PlayerIndex.One;
            bFirstRun = true;
            bRunLogo = true;
            RequestExit = false;
            nw = null;

            OffDueToTrial = false;
            invertY = false;

            // With this on, Guide.IsTrialMode reports true, so InitHiscores sets OffDueToTrial
            // instead of sharing scores.
            if (FORCE_TRIAL)
            {
                Guide.SimulateTrialMode = true;
            }

            TrialOver = false;

            NumCrashes = 0;
        }

        /// <summary>
        /// Hooks the Highscores2 storage and network events and starts loading saved scores; if
        /// StartLoading returns false, ReselectStorage is called. The network part runs only once
        /// because of the nw check, so a second call repeats only the storage steps.
        /// </summary>
        public void InitHiscores()
        {
            Highscores2.Storage stor = Highscores2.Storage.Attach(this, false);
            stor.HighscoresChanged += new EventHandler(HighscoresChanged);
            stor.LoadComplete += new EventHandler(st_LoadComplete);
            stor.NewHighscoreFound += new Highscores2.HighscoreEventHandler(st_NewHighscoreFound);
            stor.SaveComplete += new EventHandler(st_SaveComplete);
            stor.UserRefusedStorage += new EventHandler(st_UserRefusedStorage);

            if (stor.StartLoading() == false)
            {
                stor.ReselectStorage();
            }

            Highscores2.Storage.Autosave = true;

            if (nw == null)
            {
                nw = Highscores2.Network.Attach(this);

                // Only a full game starts sharing here; in trial mode the flag defers it to
                // Update.
                if (!Guide.IsTrialMode)
                {
                    OffDueToTrial = false;
                    nw.ShareSomeHighscores();
                }
                else
                {
                    OffDueToTrial = true;
                }

                nw.SessionDisconnected += new EventHandler(nw_SessionDisconnected);
                nw.SessionEstablished += new Highscores2.SessionEstablishedHandler(nw_SessionEstablished);
                nw.TryingConnection += new EventHandler(nw_TryingConnection);
                nw.GamerJoined += new Highscores2.GamerEventHandler(nw_GamerJoined);
                nw.GamerLeft += new Highscores2.GamerEventHandler(nw_GamerLeft);
            }
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Every call builds all four screens anew, so any earlier flight or menu state is
            // lost. Only the first call shows the start screen and logo; bRunLogo is then cleared,
            // so later calls go straight to the front menu. Background music restarts at the end
            // of each call.
            mainScreen = new FlightScreen(this);
            mainScreen.Init();

            frontScreen = new FrontEndScreen(this);
            frontScreen.Init();

            startScreen = new PressStartScreen(this);
            startScreen.Init();

            hiscoresScreen = new HiscoresScreen(this);
            hiscoresScreen.Init();

            if (bRunLogo)
            {
                startScreen.RunLogo(false);
                bRunLogo = false;
                currentScreen = startScreen;
            }
            else
            {
                currentScreen = frontScreen;
            }

            base.Initialize();
            SoundManager.PlayBackground(1, 3.0f, 0.5f, true);
        }

        protected override void LoadContent()
        {
            // Fonts load through the game's Content manager; the textures below go through
            // TheGame.Content, which is the same manager once Program has set TheGame to this
            // instance.
            fontMenu = Content.Load<SpriteFont>("Content/Fonts/mainFont");
            fontMenuTitle = Content.Load<SpriteFont>("Content/Fonts/titleFont");
            fontFail = Content.Load<SpriteFont>("Content/Fonts/failFont");

            NoTitleBackground = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ChargeBackground");
            TrialOverBackground = TheGame.Content.Load<Texture2D>("Content/Frontmenu/TrialOverBackground");
            TitleBackground = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ChargeBackground");
            RetryBackground = TheGame.Content.Load<Texture2D>("Content/Frontmenu/RetryBackground");
            PressStartScreen = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ChargePressStart");

            ExitUnSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ExitUnSel");
            ExitSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ExitSel");
            RestartUnSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/RestartUnSel");
            RestartSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/RestartSel");
            ContinueUnSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ContinueUnSel");
            ContinueSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ContinueSel");
            BuyUnSel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/BuyUnSel");
            BuySel = TheGame.Content.Load<Texture2D>("Content/Frontmenu/BuySel");
            HiscoresLocalScreen = TheGame.Content.Load<Texture2D>("Content/Frontmenu/HiscoresLocalScreen");
            HiscoresOnlineScreen = TheGame.Content.Load<Texture2D>("Content/Frontmenu/HiscoresOnlineScreen");
            HiscoresTopOnlineScreen = TheGame.Content.Load<Texture2D>("Content/Frontmenu/HiscoresTopOnlineScreen");
            NoHiscoresGold = TheGame.Content.Load<Texture2D>("Content/Frontmenu/NoHiscoresGold");
            NoHiscoresBuy = TheGame.Content.Load<Texture2D>("Content/Frontmenu/NoHiscoresBuy");
            HiscoresWarning = TheGame.Content.Load<Texture2D>("Content/Frontmenu/HiscoresWarning");

            ChargeGirl1 = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ChargeGirl1");
            ChargeGirl2 = TheGame.Content.Load<Texture2D>("Content/Frontmenu/ChargeGirl2");

            BlankBlack = TheGame.Content.Load<Texture2D>("Content/Frontmenu/BlankBlack");
            BlankWhite = TheGame.Content.Load<Texture2D>("Content/Frontmenu/BlankWhite");
            Cockpit = TheGame.Content.Load<Texture2D>("Content/HUD/Cockpit");
            CockpitText = TheGame.Content.Load<Texture2D>("Content/HUD/CockpitText");
            SpeedLocked = TheGame.Content.Load<Texture2D>("Content/HUD/SpeedLocked");

            TickImage = TheGame.Content.Load<Texture2D>("Content/Buttons/tick");
            CrossImage = TheGame.Content.Load<Texture2D>("Content/Buttons/cross");


            soundManager.LoadContent();
            mainScreen.LoadContent();
            frontScreen.LoadContent();
            hiscoresScreen.LoadContent();

            selectedImage = TheGame.Content.Load<Texture2D>("Content/HospitalImages/Light");
        }

        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Returns to the front menu by rerunning Initialize, then sets how the menu background
        /// fades in. The fade must be set after Initialize, because Initialize replaces frontScreen
        /// with a new object.
        /// </summary>
        public void GotoFrontEnd(int backFade)
        {
            TheGame.Initialize();
            frontScreen.backFadeType = backFade;
        }

        /// <summary>
        /// The controller index is captured before GotoFrontEnd, and the screen change happens even
        /// if the purchase is then refused. The marketplace opens only for a signed-in, non-guest
        /// gamer allowed to buy content, and only while the Guide is not already showing; any
        /// exception from ShowMarketplace is swallowed.
        /// </summary>
        public void Purchase(bool bFromFront)
        {
            PlayerIndex buyController = ControllerIdx;
            SignedInGamer sg = Gamer.SignedInGamers[buyController];
            if (bFromFront)
            {
                TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
            }

            if (sg == null) return;
            if (sg.IsGuest) return;
            if (sg.Privileges.AllowPurchaseContent == false) return;
            if (Guide.IsVisible) return;

            try
            {
                Guide.ShowMarketplace(buyController);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches to the flight screen and sets the front menu to fade from black on the next
        /// return. It also sets the flight screen's backgroundDelay to 14, lowers music to 0.3
        /// volume and plays sound effect 2.
        /// </summary>
        public void StartGame()
        {
            currentScreen = mainScreen;
            frontScreen.backFadeType = FrontEndScreen.BACK_FADE_BLACK;
            mainScreen.backgroundDelay = 14.0f;

            SoundManager.ChangeVolume(0.3f);
            SoundManager.PlaySFX(SoundManager.SFX_GO, 1.0f);
        }

        /// <summary>
        /// Integer division truncates toward zero: 12345 becomes "123 MPH", 99 becomes "0 MPH" and
        /// -150 becomes "-1 MPH".
        /// </summary>
        public static string ScoreToString(int score)
        {
            string scoreStr = "";

            int scorem = score / 100;
            scoreStr = scoreStr + scorem.ToString();
            scoreStr = scoreStr + " MPH";

            return scoreStr;
        }

        /// <summary>
        /// Scores are refreshed each time the table is entered, so entries added since the last
        /// visit appear.
        /// </summary>
        public void GotoHiscores()
        {
            currentScreen = hiscoresScreen;
            hiscoresScreen.UpdateScores();
        }

        /// <summary>
        /// Builds an entry stamped with Highscores2's current time and passes the network flag
        /// through to storage. If adding throws, the entry is dropped and the caller is not told.
        /// </summary>
        private void AddLifeHighscore(string name, bool network, int score)
        {
            Highscores2.Highscore k = new Highscores2.Highscore(
                    new System.DateTime(Highscores2.Timing.NowTicks),
                    name, "", score, 1, "");

            try
            {
                Highscores2.Storage.Instance.AddHighscore(k, network);
            }
            catch
            {
                k = null;
            }
        }

        /// <summary>
        /// A null gamer is recorded as Guest; scores added here always have network set to false.
        /// </summary>
        public void AddChargeGameHighscore(SignedInGamer g, int score)
        {
            AddLifeHighscore((g == null) ? "Guest" : g.Gamertag, false, score);
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Xen is shut down before Exit is requested; the rest of this frame's update still
            // runs.
            if (RequestExit == true)
            {
                TheXen.Shutdown();
                Exit();
            }

            // Polls every frame for the trial ending and starts sharing then; clearing the flag
            // makes this happen only once.
            if (OffDueToTrial)
            {
                if (Guide.IsTrialMode == false)
                {
                    OffDueToTrial = false;
                    nw.ShareSomeHighscores();
                }
            }

            // Only the current screen updates; the other screens keep their state until they
            // become current again.
            currentScreen.Update(gameTime, this);
            SoundManager.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The screen draws after base.Draw, so its output lands on top of whatever the
            // components, including the Xen host, drew.
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);

            currentScreen.Draw(gameTime);
        }

        /// <summary>
        /// These storage and network handlers are attached in InitHiscores and do nothing, except
        /// that a lost session restarts score sharing.
        /// </summary>
        void st_UserRefusedStorage(object sender, EventArgs e)
        {
        }

        void nw_GamerLeft(object sender, Highscores2.GamerEventArgs e)
        {
        }

        void nw_GamerJoined(object sender, Highscores2.GamerEventArgs e)
        {
        }

        void nw_TryingConnection(object sender, EventArgs e)
        {
        }

        void nw_SessionEstablished(object sender, Highscores2.SessionEstablishedEventArgs e)
        {
        }

        void nw_SessionDisconnected(object sender, EventArgs e)
        {
            Highscores2.Network.Instance.ShareSomeHighscores();
        }

        void st_SaveComplete(object sender, EventArgs e)
        {
        }

        void st_NewHighscoreFound(object sender, Highscores2.HighscoreEventArgs e)
        {
        }

        void st_LoadComplete(object sender, EventArgs e)
        {
        }

        public void HighscoresChanged(object sender, EventArgs e)
        {
        }
    }
}
