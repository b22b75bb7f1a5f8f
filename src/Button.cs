/*
 * A menu button that reports clicks to a Messenger and can draw itself as an image. The owner
 * given to the constructor is passed along with each click, so the receiver set in MessageTo can
 * tell which menu sent it. While Timer is positive the button is inactive: Clicked does nothing,
 * and Render only counts the timer down instead of drawing. Next links buttons into a chain.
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
    public class Button
    {
        public const int ButtonType_A = 0;
        public const int ButtonType_LeftStick = 1;
        public const int ButtonType_RightStick = 2;
        public const int ButtonType_B = 3;
        public const int ButtonType_Start = 4;
        public const int ButtonType_Y = 8;
        public const int ButtonType_ImageTimer = 5;
        public const int ButtonType_Image = 6;
        public const int ButtonType_X = 7;

        private int type;
        public int Type
        {
            get { return type; }
            set { this.type = value; }
        }

        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        private Texture2D image;
        public Texture2D Image
        {
            get { return image; }
            set { this.image = value; }
        }
        private Button next;
        public Button Next
        {
            get { return next; }
            set { this.next = value; }
        }

        private Messenger messageTo;
        public Messenger MessageTo
        {
            get { return messageTo; }
            set { messageTo = value; }
        }

        private Messenger owner;
        public Messenger Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        private float timer;
        public float Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        public Button(Messenger own)
        {
            type = ButtonType_A;
            timer = 0.0f;
            position = new Vector2(100, 100);
            next = null;
            owner = own;
        }

        public void Clicked()
        {
            // A pending timer blocks the click completely; the receiver gets only the type and
            // owner, so two buttons of the same type and owner look identical to it.
            if (timer > 0.0f) return;

            if (MessageTo != null)
            {
                MessageTo.ButtonClicked(type, owner);
            }
        }

        public void Render(SpriteBatch spriteBatch, Messenger ClickFrom, GameTime gameTime)
        {
            // The countdown uses real elapsed time rather than the game-time step.
            float dt = (float)gameTime.ElapsedRealTime.TotalSeconds;

            if (timer > 0)
            {
                timer = timer - dt;
                // In dev setup the timer drains eleven times faster: 1.0 s of real time removes
                // 11.0 s.
                if (ChargeGame.DEV_SETUP == true)
                {
                    timer = timer - 10.0f * dt;
                }
                return;
            }

            switch (type)
            {
                case ButtonType_Image:
                    {
                        // Only image buttons draw anything, tinted grey at partial alpha (180,
                        // 180, 180, 200); other types draw nothing here.
                        spriteBatch.Draw(image, position, new Color(180, 180, 180, 200));
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
