/*
 * The game that Program.Main runs when ChargeGame throws: it writes the exception to the error
 * output and shows its type, message and stack trace, with those of its inner exceptions, until
 * the window is closed or Escape (or Back) is pressed.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Charge
{
    public class CrashDebugGame : Game
    {
        private Exception exception;
        private SpriteBatch batch;
        private SpriteFont font;

        public CrashDebugGame( Exception exception )
        {
            this.exception = exception;
            Console.Error.WriteLine( exception );
            GraphicsDeviceManager graphics = new GraphicsDeviceManager( this );
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // MonoGame deletes the crashed game's GL context at this game's first Present, after
            // that game's window and display are gone, which crashes: drop that pending deletion.
            FieldInfo pending = typeof( GraphicsDevice ).GetField( "_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static );
            ( (IList)pending.GetValue( null ) ).Clear();
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch( GraphicsDevice );
            font = Content.Load<SpriteFont>( "Content/Fonts/mainFont" );
        }

        protected override void Update( GameTime gameTime )
        {
            if ( Keyboard.GetState().IsKeyDown( Keys.Escape ) || GamePad.GetState( PlayerIndex.One ).Buttons.Back == ButtonState.Pressed )
                Exit();

            base.Update( gameTime );
        }

        protected override void Draw( GameTime gameTime )
        {
            GraphicsDevice.Clear( Color.Black );

            batch.Begin();
            batch.DrawString( font, "**** CRASH ****", new Vector2( 40, 20 ), Color.Red );
            batch.DrawString( font, exception.ToString(), new Vector2( 40, 70 ), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0 );
            batch.End();

            base.Draw( gameTime );
        }
    }
}
