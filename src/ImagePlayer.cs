/*
 * Plays a timed slideshow of full-screen images inside a popup. LoadData reads the image list and
 * durations, Render draws the current image with fades and counts its timer down, and NextStage
 * moves on or, after the last image, sends ButtonType_ImageTimer to the messenger. stage, timer
 * and fadeTime are the state the three share.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.Globalization;

namespace Charge
{
    public class ImagePlayer : Popup
    {
        protected Messenger messageTo;
        protected String imageDirectory;
        private int stage;
        protected Texture2D[] images;
        protected bool[] fadeOverTop;
        protected float[] imagesTimes;
        public float timer;
        public float MaxFadeTime;
        private int numImages;
        private float fadeTime;

        public ImagePlayer( String directory, Messenger to, int imageIdx )
        {
            messageTo = to;
            imageDirectory = directory;
            stage = 0;
            numImages = 0;
            timer = -1;
            fadeTime = 1;
            MaxFadeTime = 2;
            LoadData(directory, imageIdx);
        }

        /// <summary>
        /// Later images fade for a quarter of their time, capped at MaxFadeTime, so a 4-second
        /// image fades for 1 second. Render returns early once stage reaches numImages, so the
        /// finish message goes out once.
        /// </summary>
        public void NextStage()
        {
            stage++;
            if (stage >= numImages)
            {
                messageTo.ButtonClicked(Button.ButtonType_ImageTimer, this);
            }
            else
            {
                timer = imagesTimes[stage];

                fadeTime = timer / 4;
                if (fadeTime > MaxFadeTime)
                {
                    fadeTime = MaxFadeTime;
                }
            }
        }

        public override void Render( SpriteBatch spriteBatch, GameTime gameTime )
        {
            base.Render(spriteBatch, gameTime);

            if (stage >= numImages)
            {
                return;
            }

            Rectangle fullRectangle = new Rectangle(0, 0, 1280, 720);
            bool bFadeOverPrev = false;

            // Fade in
            float alpha = 1;

            // timer counts down, so the first branch is the fade-out near zero and the second the
            // fade-in at the start. When the next image fades over this one, it skips its fade-out
            // and stays opaque.
            bool bFadingOver = stage < numImages - 1 && fadeOverTop[stage + 1];

            float fTime = fadeTime;
            if (bFadingOver)
            {
                fTime *= 2;
            }

            if (timer < fadeTime && !bFadingOver)
            {
                alpha = (timer) / fadeTime;
                if (alpha < 0)
                {
                    alpha = 0;
                }
            }
            else if (timer > imagesTimes[stage] - fTime)
            {
                // With an 8-second image and fadeTime 2, timer 7.5 gives alpha 0.25.
                alpha = (imagesTimes[stage] - timer) / fadeTime;
                if (alpha < 0)
                {
                    alpha = 0;
                }
                if (alpha > 1)
                {
                    alpha = 1;
                }
                
                // An image flagged to fade over draws the previous one opaque beneath it during
                // its fade-in; stage > 0 keeps index stage - 1 in range.
                if (stage > 0 && fadeOverTop[stage])
                {
                    bFadeOverPrev = true;
                }
            }

            if (bFadeOverPrev)
            {
                Color prevCenter = new Color(255, 255, 255, 255);
                spriteBatch.Draw(images[stage - 1], fullRectangle, prevCenter);
            }

            byte colorComponentAlpha = (byte)(alpha * 255);
            Color center = new Color((byte)(255), (byte)(255), (byte)(255), colorComponentAlpha);
            spriteBatch.Draw(images[stage], fullRectangle, center);

            // Clock
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Advancing after drawing means the next image first shows on the following call.
            timer -= dt;
            if (timer < 0)
            {
                NextStage();
            }

            RenderButtons(spriteBatch, gameTime);
        }

        public void LoadData(String directory, int imageIdx)
        {
            // The info file holds the number of images, then a name and a time for each

            String infoFile = "Content/" + directory + "/picinfo.txt";
            using (StreamReader reader = new StreamReader(infoFile))
            {
                String val = reader.ReadLine();

                // No messy parsing
                numImages = System.Convert.ToInt32(val);

                // Present buffers
                images = new Texture2D[numImages];
                imagesTimes = new float[numImages];
                fadeOverTop = new bool[numImages];

                for (int i = 0; i < numImages; i++)
                {
                    // Read the filename
                    val = reader.ReadLine();

                    String filename = directory + "/" + val;

                    // The marker stays in the asset name; with '^' the imageIdx is appended, so
                    // "^pic" with imageIdx 2 loads directory + "/^pic2".
                    if (val[0] == '^')
                    {
                        // Fades over the previous image, with the image index appended
                        fadeOverTop[i] = true;
                        filename += imageIdx;
                    }
                    else if (val[0] == '_')
                    {
                        // Fades over the previous image
                        fadeOverTop[i] = true;
                    }
                    else
                    {
                        fadeOverTop[i] = false;
                    }

                    // Load it in
                    images[i] = ChargeGame.ContentManager.Load<Texture2D>(filename);

                    // Read its time
                    val = reader.ReadLine();
                    // Invariant culture reads "2.5" as 2.5 seconds whatever the system locale.
                    imagesTimes[i] = (float)System.Convert.ToDouble(val, CultureInfo.InvariantCulture);

                }
            }

            stage = 0;
            // The first image fades for a third of its time, capped at 2, so a 9-second image gets
            // 2. A count of 0 leaves imagesTimes empty and this index throws.
            timer = imagesTimes[0];
            fadeTime = timer / 3;
            if (fadeTime > 2)
            {
                fadeTime = 2;
            }

        }

    }
}
