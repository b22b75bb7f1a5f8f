/*
 * Reads one controller each Update and tells which buttons went down since the last Update.
 * Controller one is also played from the keyboard, through a Keymap of GamePadKeys: Enter = Start,
 * Space = A, Escape = B, Backspace = Back, Up / Down = d-pad and left stick Y, Left / Right = left
 * stick X.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Charge
{
    /// <summary>
    /// Call Update once per frame before reading the properties: each Pressed property compares
    /// this Update's state with the previous one, so it is true on one Update only.
    /// </summary>
    public class GamePadHelper
    {
        private PlayerIndex player;
        /// <summary>
        /// Null for every player but One, and each keyboard read checks for that, so controllers
        /// two to four answer from the pad alone.
        /// </summary>
        private Keymap keymap;
        private GamePadState state, lastState;
        private KeyboardState keys, lastKeys;

        public GamePadHelper( PlayerIndex player )
        {
            this.player = player;
            if ( player != PlayerIndex.One ) return;

            keymap = new Keymap();
            keymap.Add( GamePadKeys.Start, Keys.Enter );
            keymap.Add( GamePadKeys.A, Keys.Space );
            keymap.Add( GamePadKeys.B, Keys.Escape );
            keymap.Add( GamePadKeys.Back, Keys.Back );
            keymap.Add( GamePadKeys.Up, Keys.Up );
            keymap.Add( GamePadKeys.Down, Keys.Down );
            // Up and Down are each bound twice, so holding Up counts as a d-pad press and also
            // pushes the left stick to the top of its range.
            keymap.Add( GamePadKeys.ThumbstickLeftYMax, Keys.Up );
            keymap.Add( GamePadKeys.ThumbstickLeftYMin, Keys.Down );
            keymap.Add( GamePadKeys.ThumbstickLeftXMin, Keys.Left );
            keymap.Add( GamePadKeys.ThumbstickLeftXMax, Keys.Right );
        }

        public void Update( Game game )
        {
            // The current state moves into the last state before the new one is read; reversing
            // these two steps would compare a state with itself and no press would ever register.
            lastState = state;
            state     = GamePad.GetState( player );
            lastKeys  = keys;
            // Without a keymap the keyboard is never read and keys keeps its default state, in
            // which every key is up.
            if ( keymap != null ) keys = Keyboard.GetState();
        }

        public bool IsConnected()
        {
            // Controller one always counts as connected, because the keyboard can stand in for it.
            return state.IsConnected || keymap != null;
        }

        private bool KeyDown( KeyboardState ks, GamePadKeys gk )
        {
            return keymap != null && ks.IsKeyDown( keymap.Get( gk ) );
        }

        private bool Pressed( Buttons button, GamePadKeys gk )
        {
            // A press counts when either the pad button or its key changed from up to down since
            // the last Update; a key held for three Updates gives true, false, false.
            return ( state.IsButtonDown( button ) && lastState.IsButtonUp( button ) ) ||
                   ( KeyDown( keys, gk ) && !KeyDown( lastKeys, gk ) );
        }

        private float Stick( float value, GamePadKeys min, GamePadKeys max )
        {
            // A held key replaces the real stick value entirely, and min is tested first, so
            // holding Left and Right together gives -1.
            if ( KeyDown( keys, min ) ) return -1.0f;
            if ( KeyDown( keys, max ) ) return 1.0f;
            return value;
        }

        public bool StartPressed { get { return Pressed( Buttons.Start, GamePadKeys.Start ); } }
        public bool APressed { get { return Pressed( Buttons.A, GamePadKeys.A ); } }
        public bool BPressed { get { return Pressed( Buttons.B, GamePadKeys.B ); } }
        public bool BackPressed { get { return Pressed( Buttons.Back, GamePadKeys.Back ); } }
        public bool UpPressed { get { return Pressed( Buttons.DPadUp, GamePadKeys.Up ); } }
        public bool DownPressed { get { return Pressed( Buttons.DPadDown, GamePadKeys.Down ); } }

        public float ThumbStickLeftX { get { return Stick( state.ThumbSticks.Left.X, GamePadKeys.ThumbstickLeftXMin, GamePadKeys.ThumbstickLeftXMax ); } }
        public float ThumbStickLeftY { get { return Stick( state.ThumbSticks.Left.Y, GamePadKeys.ThumbstickLeftYMin, GamePadKeys.ThumbstickLeftYMax ); } }
        // No key is bound to the right stick.
        public float ThumbStickRightX { get { return state.ThumbSticks.Right.X; } }
        public float ThumbStickRightY { get { return state.ThumbSticks.Right.Y; } }
    }
}
