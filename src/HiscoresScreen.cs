/*
 * Shows three hiscore tables in turn on A: local, online around the signed-in gamer, and the
 * online top list. B fades back to the front end. UpdateScores queries the Highscores2 storage and
 * writes ten lines into two TextPopups, one for rank and gamertag and one for the formatted score.
 * DrawScores then draws these as two columns over a background image that Draw picks from the
 * current view and the gamer's state. The fades work as on the front end, except that the fade-out
 * counts down at 1 per second and ends by calling GotoFrontEnd with the white fade.
 * PlayerIndexExtensions holds static checks on the gamer at ControllerIdx.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.GamerServices;
namespace Charge
{
	public class HiscoresScreen : Screen
	{
		/// <summary>
		/// Both popups are filled in step, so line i of text and line i of scoreText describe the
		/// same entry.
		/// </summary>
		TextPopup text;
		TextPopup scoreText;

		public float fadeLevel, fadeOutLevel;
		public float backgroundfadeLevel;

		/// <summary>
		/// bLocal true is the local view. With bLocal false, bAroundUser picks the around-the-gamer
		/// view when true and the top-list view when false. bShowWarning is set by UpdateScores.
		/// </summary>
		protected bool bLocal;
		protected bool bAroundUser;
		protected bool bShowWarning;

		public HiscoresScreen(Game game) : base(game)
		{
			fadeLevel = 0f;
			fadeOutLevel = 1000f;
			backgroundfadeLevel = 0f;
			bAroundUser = true;
			bLocal = true;
			bShowWarning = false;
		}

		/// <summary>
		/// create the text popups for the hiscore screen
		/// </summary>
		public void LoadContent()
		{
			text = new TextPopup();
			text.SetNumberOfLines(20);

			scoreText = new TextPopup();
			scoreText.SetNumberOfLines(20);

			text.SetWidth(1000);
			text.SetHeight(600);
			scoreText.SetWidth(1000);
			scoreText.SetHeight(600);
			bLocal = true;
		}

		private void UpdateUserInput(GameTime gameTime, Game game)
		{
			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].BPressed)
			{
				fadeOutLevel = 1f;
				backgroundfadeLevel = 1f;
			}

			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].APressed)
			{
				// A steps through local, then online around the gamer, then online top, then back
				// to local.
				if (bLocal)
				{
					bLocal = false;
					bAroundUser = true;
				}
				else if (bAroundUser)
				{
					bAroundUser = false;
				}
				else
				{
					bLocal = true;
				}

				bool valid = true;
				if (!bLocal)
				{
					bool show = false;

					SignedInGamer gamer = Gamer.SignedInGamers[ChargeGame.ControllerIdx];
					if (gamer != null && gamer.Privileges.AllowOnlineSessions)
						show = true;

					// The online views need full mode and a signed-in gamer with online
					// privileges. Without them the lines are blanked and no query runs. Clearing
					// bAroundUser means the next A returns to local.
					if (Guide.IsTrialMode || !show)
					{
						bAroundUser = false;
						valid = false;

						for (int i = 0; i < 10; i++)
						{
							text.AddText("", i);
							scoreText.AddText("", i);
						}
					}
				}

				if (valid)
				{
					// Any exception from the query blanks the ten lines instead of reaching the
					// caller.
					try
					{
						UpdateScores();
					}
					catch
					{
						for (int i = 0; i < 10; i++)
						{
							text.AddText("", i);
							scoreText.AddText("", i);
						}
					}
				}
			}
		}


		public override void Init()
		{
			base.Init();
		}

		public void UpdateScores()
		{
			int extra = 0;
			Highscores2.Highscore[] highscores = null;
			bShowWarning = false;

			SignedInGamer gamer = Gamer.SignedInGamers[ChargeGame.ControllerIdx];

			if (bLocal)
			{
				highscores = Highscores2.Storage.Instance.QueryHighscores(null, null, 1, null, 10);
			}
			else
			{
				if (bAroundUser)
				{
					highscores = Highscores2.Storage.Instance.QueryHighscores(null, null, null, null, 9999);
					for (int i = 0; i < highscores.Length; i++)
					{
						var score = highscores[i];
						if (gamer != null && score.Gamertag == gamer.Gamertag)
						{
							if (i > 5)
							{
								extra = i - 5;
								break;
							}
						}
					}

					if (extra == 0)
					{
						bAroundUser = false;
					}
				}
				else
				{
					highscores = Highscores2.Storage.Instance.QueryHighscores(null, null, null, null, 10);
				}

				// Fewer than five online results makes Draw add the warning image.
				if (highscores.Length < 5)
					bShowWarning = true;
			}

			for (int i = 0; i < 10; i++)
			{
				// Ranks are 1-based and include the shift, for example i 0 with extra 7 shows rank
				// 8. Lines past the end of the results are blanked.
				if (i + extra < highscores.Length)
				{
					var score = highscores[i + extra];

					string top = (i + extra + 1).ToString() + " : " + score.Gamertag;
					text.AddText(top, i);
					top = ChargeGame.ScoreToString(score.Score);
					scoreText.AddText(top, i);
				}
				else
				{
					text.AddText("", i);
					scoreText.AddText("", i);
				}
			}
		}
		/// <summary>
		/// update the current hiscore screen
		/// </summary>
		public override bool Update(GameTime gameTime, Game game)
		{
			// The fade-out counts down at 1 per second, so it lasts about one second after B.
			// Input is read only while fadeOutLevel is at its resting value of 1000.
			float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (fadeLevel < 1f)
				fadeLevel += delta;

			if (fadeOutLevel <= 0f)
			{
				ChargeGame.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_WHITE);
				ChargeGame.FrontScreen.bFromStart = true;
				return false;
			}
			else if (fadeOutLevel < 10f && fadeOutLevel > 0f)
			{
				fadeOutLevel -= delta;
			}
			else
			{
				XInputHelper.Update(game);
				UpdateUserInput(gameTime, game);
			}

			return false;
		}

		/// <summary>
		/// Names go at x 300 and scores at x 800, starting at y 150. Only non-null name lines are
		/// drawn and advance by the font's line spacing, so null lines leave no gap.
		/// </summary>
		public void DrawScores(SpriteBatch batch)
		{
			Vector2 origin = new Vector2(0, 0);
			int i;
			int height = 150;

			for (i = 0; i < text.NumLines; i++)
			{
				if (text.Lines[i] != null)
				{
					Vector2 pos = new Vector2(300, height);
					batch.DrawString(ChargeGame.FontMenu, text.Lines[i], pos,
													Color.Black, 0, origin, 1f, SpriteEffects.None, 0.5f);

					pos = new Vector2(800, height);

					if (scoreText.Lines[i] != null)
						batch.DrawString(ChargeGame.FontMenu, scoreText.Lines[i], pos,
														Color.Black, 0, origin, 1f, SpriteEffects.None, 0.5f);

					height += ChargeGame.FontMenu.LineSpacing;
				}
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Alpha rises 0 to 255 over the first second. Once B has started the fade-out it
			// follows fadeOutLevel instead, for example 0.4 gives 102.
			int fadeLevelB = 255;
			if (fadeLevel < 1f)
				fadeLevelB = (byte)(fadeLevel / 1f * 255f);
			if (fadeOutLevel < 10f)
				fadeLevelB = (byte)(MathHelper.Max(fadeOutLevel, 0f) / 1f * 255f);

			ChargeGame.Device.Clear(Color.White);
			batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

			if (backgroundfadeLevel > 0)
			{
				int backfadelevelB = (byte)(backgroundfadeLevel * 255f);
				Rectangle rect = new Rectangle(0, 0, 1280, 720);

				batch.Draw(ChargeGame.BlankWhite, rect, new Color(255, 255, 255, backfadelevelB));
			}

			Rectangle screenRectangle = new Rectangle(0, 0, 1280, 720);

			if (bLocal)
			{
				batch.Draw(ChargeGame.HiscoresLocalScreen, screenRectangle, new Color(255, 255, 255, fadeLevelB));
			}
			else
			{	
				bool show = false;

				SignedInGamer gamer = Gamer.SignedInGamers[ChargeGame.ControllerIdx];
				if (gamer != null && gamer.Privileges.AllowOnlineSessions)
					show = true;

				// Trial mode takes priority over missing online privileges, which takes priority
				// over the actual view image.
				if (Guide.IsTrialMode)
					batch.Draw(ChargeGame.NoHiscoresBuy, screenRectangle, new Color(255, 255, 255, fadeLevelB));
				else if (!show)
				{
					batch.Draw(ChargeGame.NoHiscoresGold, screenRectangle, new Color(255, 255, 255, fadeLevelB));
				}
				else
				{
					if (bAroundUser)
						batch.Draw(ChargeGame.HiscoresOnlineScreen, screenRectangle, new Color(255, 255, 255, fadeLevelB));
					else
						batch.Draw(ChargeGame.HiscoresTopOnlineScreen, screenRectangle, new Color(255, 255, 255, fadeLevelB));

					if(bShowWarning)
						batch.Draw(ChargeGame.HiscoresWarning, screenRectangle, new Color(255, 255, 255, fadeLevelB));
				}
			}

			DrawScores(batch);

			// A one-pixel marker shows network state: red at x 800 when init failed, otherwise
			// blue at x 802 when the network failed.
			if (Highscores2.Network.bNetworkFailInit)
			{
				Rectangle recti = new Rectangle(800, 600, 1, 1);

				batch.Draw(ChargeGame.BlankWhite, recti, new Color(255, 0, 0, fadeLevelB));
			}
			else if (Highscores2.Network.bNetworkFail)
			{
				Rectangle recti = new Rectangle(802, 600, 1, 1);

				batch.Draw(ChargeGame.BlankWhite, recti, new Color(0, 0, 255, fadeLevelB));
			}

			batch.End();
		}
	}

	public static class PlayerIndexExtensions
	{
		/// <summary>
		/// FrontEndScreen.ShouldUseOpt uses this to hide the buy entry. It is true only for a
		/// non-guest gamer signed in to Live while the guide is closed.
		/// </summary>
		public static bool ShowBuy()
		{
			PlayerIndex idx = ChargeGame.ControllerIdx;

			// If the guide is visible, no buy button.
			if (Guide.IsVisible)
				return false;

			SignedInGamer gamer = SignedInGamer.SignedInGamers[idx];

			// If we don't have a gamer, no buy button.
			if (gamer == null)
				return false;

			if (gamer.IsGuest)
				return false;

			//if we're offline, no buy button.
			if (!gamer.IsSignedInToLive)
				return false;

			return true;
		}
		/// <summary>
		/// Unlike ShowBuy, this does not require Live, but it does need a connected storage device.
		/// </summary>
		public static bool CanSaveOrLoadGame()
		{
			PlayerIndex idx = ChargeGame.ControllerIdx;

			if (ChargeGame.StorageDevice == null ||
				!ChargeGame.StorageDevice.IsConnected)
				return false;

			if (Guide.IsVisible)
				return false;

			SignedInGamer gamer = SignedInGamer.SignedInGamers[idx];

			if (gamer == null)
				return false;

			if (gamer.IsGuest)
				return false;

			return true;
		}
	}
}
