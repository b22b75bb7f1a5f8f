/*
 * Runs the title menu: it loads a normal and a highlighted texture for each of the four entries,
 * can first play a logo image sequence, lets the player move a highlight with the stick or d-pad,
 * and runs the chosen entry once a fade-out ends. fadeLevel drives the fade-in, and any value
 * above 100 means the logo sequence owns Update and Draw. fadeOutLevel rests at 1000 while the
 * menu takes input. Pressing A sets it to 1, after which Update counts it down and calls
 * DoSelection at zero. LoadContent must run before Draw shows anything, and RunLogo creates the
 * image player that the logo phase needs.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Charge
{
	public class FrontEndScreen : Screen
	{
		/// <summary>
		/// Two arrays indexed by menu slot 0 to 3 and filled by LoadContent; Draw uses the selected
		/// texture only for currentSelected.
		/// </summary>
		Texture2D[] unselectedTextures = new Texture2D[NUM_SELECTIONS];
		Texture2D[] selectedTextures = new Texture2D[NUM_SELECTIONS];

		ImagePlayer imagePlayer;


		/// <summary>
		/// Seconds left before the highlight may move again; each move sets it to 0.25, so holding
		/// the stick steps about four times a second.
		/// </summary>
		float swapTimer;
		int currentSelected;

		/// <summary>
		/// fadeLevel counts up from 0 to 1 second for the fade-in, and 10000 marks the logo phase.
		/// For fadeOutLevel, 1000 means idle, values between 0 and 10 count down, and 0 or less
		/// triggers the selection.
		/// </summary>
		public float fadeLevel,fadeOutLevel;

		/// <summary>
		/// Picks which full-screen layer Draw fades over the menu: the title image, black or white.
		/// </summary>
		public int backFadeType;

		public bool bLoaded;
		public bool bFromStart;
		public const int NUM_SELECTIONS = 4;

		public static int BACK_FADE_TITLE = 0;
		public static int BACK_FADE_BLACK = 1;
		public static int BACK_FADE_WHITE = 2;

		public FrontEndScreen(Game game) : base(game)
		{
			currentSelected = 0;

			swapTimer = 0f;

			bLoaded = false;

			fadeLevel = 0f;
			// 1000 lies outside the countdown band of 0 to 10, so Update goes straight to reading
			// input.
			fadeOutLevel = 1000f;
			backFadeType = BACK_FADE_BLACK;

			bFromStart = false;
		}

		public void LoadContent()
		{
			unselectedTextures[0] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/NewGameUnSel");
			selectedTextures[0] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/NewGameSel");

			unselectedTextures[1] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/HiscoresUnSel");
			selectedTextures[1] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/HiscoresSel");

			unselectedTextures[2] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/BuyUnSel");
			selectedTextures[2] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/BuySel");

			unselectedTextures[3] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/ExitUnSel");
			selectedTextures[3] = ChargeGame.ContentManager.Load<Texture2D>("Frontmenu/ExitSel");

			bLoaded = true;
		}

		/// <summary>
		/// Runs from Update once fadeOutLevel has reached zero, using whatever slot is highlighted
		/// at that moment.
		/// </summary>
		private void DoSelection()
		{
			switch (currentSelected)
			{
				case 0:
					ChargeGame.TheGame.StartGame();
					break;
				case 1:
					ChargeGame.TheGame.GotoHiscores();
					break;
				case 2:
					ChargeGame.TheGame.Purchase(true);
					break;
				case 3:
					ChargeGame.RequestExit = true;
					break;
			}
		}

		/// <summary>
		/// Slot 0 is hidden once a trial has ended. Slot 2 shows only in trial mode and when
		/// ShowBuy is true. Any other index, including 4 and -1, returns true, which is what stops
		/// the skip loops in UpdateUserInput.
		/// </summary>
		public bool ShouldUseOpt(int i)
		{
			if (i == 0 && Guide.IsTrialMode && ChargeGame.TheGame.TrialOver)
				return false;

			if (i == 2 && !Guide.IsTrialMode)
				return false;

			if (!PlayerIndexExtensions.ShowBuy() && i == 2)
				return false;

			return true;
		}

		private void UpdateUserInput(GameTime gameTime, Game game)
		{
			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].IsConnected())
			{
				// A on slot 2 calls Purchase at once with no fade. Any other slot starts the
				// fade-out instead.
				if (XInputHelper.GamePads[ChargeGame.ControllerIdx].APressed)
				{
					if (currentSelected == 2)
					{
						ChargeGame.TheGame.Purchase(true);
					}
					else
					{
						// From 1, at 3 per second in Update, the countdown reaches 0 after about a
						// third of a second, and then DoSelection runs.
						fadeOutLevel = 1f;
						bFromStart = false;

						switch (currentSelected)
						{
							case 0:
								backFadeType = BACK_FADE_BLACK;
								break;
							case 1:
								backFadeType = BACK_FADE_WHITE;
								break;
							case 2:
								backFadeType = BACK_FADE_TITLE;
								break;
							case 3:
								backFadeType = BACK_FADE_BLACK;
								break;
							default:
								break;
						}
					}
				}

				// B sets bRunLogo on the game and goes back to the front end with the title-image
				// fade.
				if (XInputHelper.GamePads[ChargeGame.ControllerIdx].BPressed)
				{
					ChargeGame.TheGame.bRunLogo = true;
					bFromStart = false;
					ChargeGame.TheGame.GotoFrontEnd(BACK_FADE_TITLE);
				}

				float thumb = XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickLeftY;
				if (swapTimer <= 0f)
				{
					// Example moving down from 1 with slot 2 hidden: 2 is rejected and 3 is
					// accepted. From 3, index 4 passes ShouldUseOpt and wraps to 0, or to 1 if
					// slot 0 is hidden.
					if (thumb < -0.5f || XInputHelper.GamePads[ChargeGame.ControllerIdx].DownPressed)
					{
						currentSelected += 1;
						while (!ShouldUseOpt(currentSelected))
							currentSelected += 1;

						if (currentSelected >= NUM_SELECTIONS)
							currentSelected = 0;
						while (!ShouldUseOpt(currentSelected))
							currentSelected += 1;

						swapTimer = 0.25f;
					}
					else if (thumb > 0.5f || XInputHelper.GamePads[ChargeGame.ControllerIdx].UpPressed)
					{
						currentSelected -= 1;
						while (!ShouldUseOpt(currentSelected))
							currentSelected -= 1;

						// Example moving up from 1 with slot 0 hidden: 0 is rejected and -1
						// passes, then wraps to 3. Slot 3 is never hidden, so the second loop
						// stops there.
						if (currentSelected < 0)
							currentSelected = NUM_SELECTIONS - 1;
						while (!ShouldUseOpt(currentSelected))
							currentSelected -= 1;

						swapTimer = 0.25f;
					}
				}
				else
				{
					float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
					swapTimer -= delta;
				}
			}
		}

		public override void ButtonClicked(int button, Messenger clicker)
		{
			switch (button)
			{
				// Resetting fadeLevel to 0 leaves the logo phase, since it is no longer above 100,
				// and starts the menu fade-in.
				case Button.ButtonType_ImageTimer:
					fadeLevel = 0f;
					break;
			}
		}

		public void RunLogo()
		{
			// With DEV_SETUP no image player is made, and the menu begins its fade-in at once.
			if (ChargeGame.DEV_SETUP)
			{
				fadeLevel = 0f;
				return;
			}
			imagePlayer = new ImagePlayer("Frontmenu/LogoPics", this, 0);
			fadeLevel = 10000f;//don't start the title screen animation until after the image player finishes
		}

		public override void Init()
		{
			base.Init();
		}

		public override bool Update(GameTime gameTime, Game game)
		{
			// While the logo plays, nothing else updates; imagePlayer must exist, which RunLogo
			// ensures.
			if (fadeLevel > 100f)
			{
				imagePlayer.Update();
				return false;
			}

			float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (fadeLevel < 1f)
				fadeLevel += delta;

			// Input is read only when fadeOutLevel is 10 or more, that is at rest, so the menu
			// ignores the pad during a fade-out. Every path returns false.
			if (fadeOutLevel <= 0f)
			{
				DoSelection();
				return false;
			}
			else if (fadeOutLevel < 10f && fadeOutLevel > 0f)
			{
				fadeOutLevel -= delta*3;
			}
			else
			{
				XInputHelper.Update(game);
				UpdateUserInput(gameTime, game);
			}

			return false;
		}

		public override void Draw(GameTime gameTime)
		{
			if (!bLoaded)
				return ;

			// Overlay alpha. During fade-in, fadeLevel 0.25 gives (1 - 0.25) * 255 = 191, nearly
			// opaque. During fade-out the value is replaced, so fadeOutLevel 0.25 also gives 191.
			// Once both fades are done it stays 0 and the overlay is invisible.
			int fadelevelB = 0;
			if (fadeLevel < 1f)
				fadelevelB = (byte)((1f - fadeLevel) / 1f * 255f);
			if (fadeOutLevel < 1f)
				fadelevelB = (byte)((1f - MathHelper.Max(fadeOutLevel, 0f)) / 1f * 255f);

			// The batch begins before the logo branch so the image player draws inside it.
			batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

			if (fadeLevel > 100f)
			{
				imagePlayer.Render(batch, gameTime);
				batch.End();
				return;
			}

			int i;

			Rectangle titlerectangle = new Rectangle(0,0,1280,720);

			if (Guide.IsTrialMode && ChargeGame.TheGame.TrialOver)
				batch.Draw(ChargeGame.TrialOverBackground, titlerectangle, Color.White);
			else
				batch.Draw(ChargeGame.TitleBackground, titlerectangle, Color.White);


			int height = 50;
			int width = 800;
			int x = 240;
			int gap = 240;
			// The list starts at y 460, or 445 in trial mode, where its rows are also packed
			// tighter.
			int y = gap + 220;
			if (Guide.IsTrialMode)
				y -= 15;


			Rectangle selectionRectangle = new Rectangle(x, y, width, height);


			for (i = 0; i < NUM_SELECTIONS; i++)
			{
				bool show = ShouldUseOpt(i);
				// A hidden slot 0 still takes up one row so the other entries keep their places.
				// Other hidden slots take no space.
				if (!show && i == 0)
					selectionRectangle.Y += height;

				if (show)
				{
					if (currentSelected == i)
						batch.Draw(selectedTextures[i], selectionRectangle, Color.White);
					else
						batch.Draw(unselectedTextures[i], selectionRectangle, Color.White);

					// Rows are 55 pixels apart, or 50 in trial mode.
					selectionRectangle.Y += (height + 5);

					if(Guide.IsTrialMode)
						selectionRectangle.Y -= 5;
				}
				else
				{
					//shouldn't select this one
					if (currentSelected == i)
						currentSelected++;
				}
			}

			// The character art goes over the menu, and the fade layer is drawn last so it covers
			// everything.
			batch.Draw(ChargeGame.ChargeGirl1, titlerectangle, Color.White);

			if (backFadeType == BACK_FADE_TITLE)
				batch.Draw(ChargeGame.TitleBackground, titlerectangle, new Color(255, 255, 255, fadelevelB));
			else if(backFadeType == BACK_FADE_BLACK)
				batch.Draw(ChargeGame.BlankBlack, titlerectangle, new Color(255, 255, 255, fadelevelB));
			else if(backFadeType == BACK_FADE_WHITE)
				batch.Draw(ChargeGame.BlankWhite, titlerectangle, new Color(255, 255, 255, fadelevelB));

			batch.End();
		}
	}
}
