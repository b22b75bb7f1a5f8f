/*
 * Popups form a singly linked chain through NextPopup, and rendering, updates, button presses and
 * thumbstick input are handed down that chain. Each popup also owns a singly linked list of
 * buttons threaded through Button.Next, which it draws and matches against input types. TextPopup
 * fills a fixed array of lines sized by SetNumberOfLines, which must run before AddText or
 * AddTextFrom. It wraps words to the popup width and turns button tokens into image buttons.
 * SelectionPopup draws those lines as a list whose highlighted row is moved by the left stick.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content; 

namespace Charge
{
    /// <summary>
    /// Holds a screen rectangle, a chain link and a button list; the base draws nothing of its own
    /// and only forwards to the next popup.
    /// </summary>
    public class Popup : Messenger
    {      
        /// <summary>
        /// Screen-space bounds; derived popups lay out text from its X and Y with a 20 pixel inset.
        /// </summary>
        protected Rectangle rectangle;

        /// <summary>
        /// Next popup in the chain; it draws after this one and gets any press this popup's buttons
        /// do not match.
        /// </summary>
        protected Popup nextPopup;

        protected Popup previousPopup;

        /// <summary>
        /// Head of the button list; null means no buttons.
        /// </summary>
        protected Button buttonList;

        public Popup NextPopup
        {
            get { return nextPopup; }
            set { nextPopup = value; }
        }

        public Popup PreviousPopup
        {
            get { return previousPopup; }
            set { previousPopup = value; }
        }

        public Button ButtonList
        {
            get { return buttonList; }
            set { buttonList = value; }
        }

        public Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

        /// <summary>
        /// The rectangle keeps its default of all zeros until SetCentreAndMargin, the Rectangle
        /// property or the Set methods size it.
        /// </summary>
        public Popup()
        {
            nextPopup = null;

            previousPopup = null;

            buttonList = null;
        }

        /// <summary>
        /// These setters change one value of the Rectangle struct in place, which works because
        /// rectangle is a field rather than a property copy.
        /// </summary>
        public void SetHeight( int h )
        {
            rectangle.Height = h;
        }

        public void SetX( int x )
        {
            rectangle.X = x;
        }

        public void SetY(int y)
        {
            rectangle.Y = y;
        }
        public void SetWidth( int w )
        {
            rectangle.Width = w;
        }

        /// <summary>
        /// Unlinks one button and clears its Next, so it can join another list without bringing its
        /// old successors. If the button is absent the list is unchanged; the walk expects
        /// buttonList to be non-null when the head does not match.
        /// </summary>
        public void RemoveButton( Button but )
        {
            if( buttonList == but )
            {
                // Removing the head just advances the head to its successor.
                buttonList = but.Next;
                but.Next = null;
                return;
            }

            // Looks one step ahead so the predecessor is at hand to splice around the removed
            // button.
            for( Button currentButton = buttonList;  currentButton.Next != null; currentButton = currentButton.Next )
            {
                if( currentButton.Next == but )
                {
                    currentButton.Next = but.Next;
                    but.Next = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps only image buttons, such as those AddTextFrom creates for button tokens.
        /// </summary>
        public void RemoveNonImageButtons()
        {
            Button currentButton = buttonList;
            Button next;

            while( currentButton != null )
            {
               
                // Next is read before removal because RemoveButton clears the removed button's
                // Next, which would end the walk early.
                next = currentButton.Next;
                if( currentButton.Type != Button.ButtonType_Image )
                {
                    RemoveButton( currentButton );
                }
                currentButton = next;
            }
        }

        /// <summary>
        /// Unlinks buttons one at a time so each one's Next is cleared, rather than just dropping
        /// the head.
        /// </summary>
        public void RemoveAllButtons()
        {
            Button currentButton = buttonList;
            Button next;

            while( currentButton != null )
            {

                next = currentButton.Next;

                RemoveButton( currentButton );

                currentButton = next;
            }
        }

        /// <summary>
        /// Appends at the tail, so buttons keep insertion order for drawing and for first-match
        /// input. The new button's own Next is not cleared, so anything already linked after it
        /// joins the list too.
        /// </summary>
        public void AddButton( Button but )
        {
            if( buttonList == null )
            {
                buttonList = but;
                return;
            }

            Button button ;

            // The empty loop only finds the last button.
            for( button = buttonList; button.Next != null; button = button.Next )
                {
                }

            button.Next = but;
        }

        /// <summary>
        /// Centres the popup on a 1280 by 720 screen with equal opposite margins; for example
        /// margins 100 and 50 give X 100, Y 50, width 1080 and height 620.
        /// </summary>
        public virtual void SetCentreAndMargin( int xmargin, int ymargin )
        {
            rectangle = new Rectangle( xmargin, ymargin, 1280 - ( 2 * xmargin ), 720 - ( 2 * ymargin ) );
        }

        /// <summary>
        /// Draws buttons in list order, passing this popup as their owner.
        /// </summary>
        public void RenderButtons( SpriteBatch spriteBatch, GameTime gameTime )
        {
            Button currentButton = buttonList;

            while( currentButton != null )
            {
                currentButton.Render( spriteBatch, this, gameTime );
                currentButton = currentButton.Next;
            }
        }

        public void DrawBorder( SpriteBatch spriteBatch, int width, Rectangle rectangle )
        {
            Rectangle topBorder = new Rectangle( rectangle.X ,
                rectangle.Y ,
                rectangle.Width ,
                width );
        }

        /// <summary>
        /// Returns false when the press was consumed and true when nothing in this popup or the
        /// rest of the chain handled it. Only the first button whose Type equals the pressed value
        /// is clicked, and a match here keeps the press from NextPopup. For a chain A then B with
        /// the match in B, B returns false and A passes that false back.
        /// </summary>
        public virtual bool PassButtonPress( int button, GameTime gameTime )
        {
            Button currentButton = buttonList;

            while( currentButton != null )
            {
                if( currentButton.Type == button)
                {
                    currentButton.Clicked();
                    return false; 
                }

                currentButton = currentButton.Next;
            }

            if( nextPopup != null )
            {
                return nextPopup.PassButtonPress( button, gameTime );
            }

            return true; 
        }

        /// <summary>
        /// Counts a stick as pressed only when its deflection exceeds 0.4; for example X 0.3 and Y
        /// 0.3 give about 0.42 and fire, while 0.2 and 0.2 give about 0.28 and do not. The first
        /// button typed for that stick is clicked and the input consumed; otherwise the chain
        /// decides.
        /// </summary>
        public virtual bool PassThumbStick( float X, float Y, bool bRight, GameTime gameTime )
        {
            float length = (float)Math.Sqrt( ( X * X ) + ( Y * Y ) );

            if( length > 0.4f )
            {
                // Each stick maps to its own button type, so a stick button in the list behaves
                // like a pressed button.
                int button = Button.ButtonType_LeftStick;

                if( bRight )
                    button = Button.ButtonType_RightStick;



                Button currentButton = buttonList;

                while( currentButton != null )
                {
                    if( currentButton.Type == button )
                    {
                        currentButton.Clicked();
                        return false;
                    }

                    currentButton = currentButton.Next;
                }
            }

            // Also reached when the stick is under the threshold, so chained popups still see
            // small deflections.
            if( nextPopup != null )
            {
                if( !nextPopup.PassThumbStick( X, Y, bRight, gameTime ) )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base has nothing of its own to draw, so it only forwards; derived popups draw
        /// themselves first and the next popup then draws over them.
        /// </summary>
        public virtual void Render( SpriteBatch spriteBatch, GameTime gameTime )
        {
            if( nextPopup != null )
            {
                nextPopup.Render( spriteBatch, gameTime );
            }
        }

        /// <summary>
        /// Forwards the per-frame update down the chain; SelectionPopup runs its move timer in
        /// PassThumbStick instead.
        /// </summary>
        public virtual void Update()
        {
            if( nextPopup != null )
            {
                nextPopup.Update();
            }
        }
        
    }
    /// <summary>
    /// Draws lines of text from the top left of the rectangle, each line carrying flags that choose
    /// title or menu font and spacing.
    /// </summary>
    public class TextPopup : Popup
    {
        /// <summary>
        /// Per-line bit in LineFlags; set it on an element of LineFlags before adding text, so
        /// wrapping measures with the title font and layout uses title spacing.
        /// </summary>
        public static int TextLineFlag_Title = 0x01;

        /// <summary>
        /// Of these popup-wide bits, this class reads SelectionSpacing, which adds 15 pixels after
        /// title lines and 5 after others.
        /// </summary>
        public static int TextPopupFlags_NoBackGround = 0x01;
        public static int TextPopupFlags_NoBorder = 0x02;
        public static int TextPopupFlags_SelectionSpacing = 0x04;

        /// <summary>
        /// Wrapped text, one entry per screen line; a null entry is drawn as empty space of that
        /// line's height.
        /// </summary>
        protected string[] lines;

        /// <summary>
        /// Flag bits per line, indexed like lines.
        /// </summary>
        protected int[] lineFlags;

        /// <summary>
        /// Length of both arrays; zero until SetNumberOfLines, and TextPopup.Render draws nothing
        /// while it is zero.
        /// </summary>
        protected int numLines;

        protected int textPopupFlags;

        /// <summary>
        /// Extra pixels taken off the wrap width, so text stops short of the right edge.
        /// </summary>
        protected int gapAtEnd;

        private Color textColor;

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }
      
        public string[] Lines
        {
            get { return lines; }
        }

        public int[] LineFlags
        {
            get { return lineFlags; }
        }

        public int NumLines
        {
            get { return numLines; }
        }

        public int TextPopupFlags
        {
            get { return textPopupFlags; }
            set { textPopupFlags = value; }
        }

        public int GapAtEnd
        {
            get { return gapAtEnd; }
            set { gapAtEnd = value; }
        }


        public TextPopup()
        {
            numLines = 0;

            gapAtEnd = 0; 

            textColor = Color.Black; 
        }

        /// <summary>
        /// Allocates fresh arrays, discarding earlier text and flags, so flags must be set after
        /// this call and before adding text.
        /// </summary>
        public void SetNumberOfLines( int no)
        {
            lines = new string[no];
            lineFlags = new int[ no ];
            numLines = no;
        }

        /// <summary>
        /// Word-wraps one string from startLine onward; the caller can see where it ended only by
        /// inspecting Lines. The limit is the rectangle width minus 40 and minus gapAtEnd, so a 500
        /// pixel wide popup with no gap wraps at 460.
        /// </summary>
        public void AddText( string l, int startLine )
        {
            int currentLength = rectangle.Width - 40;

            int j = startLine;
            lines[j] = string.Empty;

            SpriteFont font;

            // The font is chosen once from the start line's flags and used for every continuation
            // line.
            font = ChargeGame.FontMenu;

            if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
            {
                font = ChargeGame.FontMenuTitle;
            }

            // Splits only on single spaces, so repeated spaces give empty words that still add a
            // trailing space.
            string[] words = l.Split( ' ' );
            foreach( String word in words )
            {
                // Compares the length of the measured size vector, which combines width and
                // height, against the limit.
                if( ( font.MeasureString( lines[j] + word ).Length() > ( currentLength - gapAtEnd ) ) )
                {
                    
                    j ++;

                    // Words past the last line are dropped.
                    if( j >= numLines )
                    {
                        break;
                    }

                    lines[j] = string.Empty;
                }

                // Each word keeps a trailing space, so lines end with a space.
                lines[j] = lines[j] + word + " ";
            }

        }

        /// <summary>
        /// Fills lines from a text file after reading past skipLines file lines, each file line
        /// starting a new screen line. With bWrap, long lines wrap onto following lines and the
        /// tokens (A), (B), (X), (Y) and (START) become image buttons over a gap in the text.
        /// Without it, words that do not fit are left out.
        /// </summary>
        public void AddTextFrom( string fileName, int startLine, int skipLines, bool bWrap )
        {
            int lineNumber;
            int currentLength = rectangle.Width - 40;

            int j = startLine;
            string line;

            using( System.IO.StreamReader myFile =
               new System.IO.StreamReader( fileName ) )
            {
                for( lineNumber = 0; lineNumber < skipLines; lineNumber++ )
                {
                    line = myFile.ReadLine();
                }

                // VerticalOffset tracks the screen y of the line being filled so image buttons can
                // be placed on it.
                int VerticalOffset = rectangle.Y + 18;

                // Adds up the heights of all lines above startLine with the same title and normal
                // spacing Render uses, so the first filled line gets its y.
                for( lineNumber = 0; lineNumber < startLine; lineNumber++ )
                {
                    if( ( lineFlags[lineNumber] & TextLineFlag_Title ) != 0 )
                    {
                        VerticalOffset += ChargeGame.FontMenuTitle.LineSpacing + ( 5 );

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            VerticalOffset += 15; 
                        }
                    }
                    else
                    {
                        VerticalOffset += ChargeGame.FontMenu.LineSpacing;

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            VerticalOffset += 5; 
                        }
                    }
                }

                // Stops at end of file or when the array is full; remaining file lines are not
                // read.
                while( !myFile.EndOfStream && j < numLines )
                {
                    line = myFile.ReadLine();

                    lines[j] = string.Empty;

                    SpriteFont font;

                    // The font follows the flags of the line where this file line starts, also for
                    // its wrapped continuations.
                    font = ChargeGame.FontMenu;

                    if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                    {
                        font = ChargeGame.FontMenuTitle;
                    }

                    string[] words = line.Split( ' ' );

                    if( bWrap )
                    {

                        foreach( String word in words )
                        {

                            Vector2 size = font.MeasureString( lines[j] + word );

                            // On overflow the offset first advances by the height of the finished
                            // line, keeping VerticalOffset on the line that receives the next
                            // word.
                            if( ( size.Length() > ( currentLength - gapAtEnd ) ) )
                            {

                                if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                                {
                                    VerticalOffset += ChargeGame.FontMenuTitle.LineSpacing + ( 5 );

                                    if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                                    {
                                        VerticalOffset += 15; 
                                    }
                                }
                                else
                                {
                                    VerticalOffset += ChargeGame.FontMenu.LineSpacing;

                                    if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                                    {
                                        VerticalOffset += 5; 
                                    }
                                }
                                j++;

                                if( j >= numLines )
                                {
                                    // Returns once the array is full, leaving the rest of the file
                                    // unread.
                                    return;
                                }

                                lines[j] = string.Empty;
                            }

                            // A button token is not written as text: an image button is placed 13
                            // pixels in from the rectangle edge plus the measured width of the
                            // line so far, and four spaces hold its place.
                            if( word == "(A)" || word == "(B)" || word == "(X)" || word == "(Y)" || word == "(START)" )
                            {
                                float XOffset = rectangle.X + 13 + font.MeasureString( lines[j] ).Length();
                                Button button = new Button( this );
                                button.Type = Button.ButtonType_Image;
                                // The new button joins this popup's list, so RemoveNonImageButtons
                                // keeps it and RenderButtons draws it.
                                AddButton( button );
                                button.Position = new Vector2( XOffset, VerticalOffset);

                                lines[j] = lines[j] + "    ";
                            }
                            else
                            {
                                lines[j] = lines[j] + word + " ";
                            }
                        }
                    }
                    else
                    {
                        // Each word is tested alone, so a long word is skipped while later shorter
                        // words may still be appended to the same line.
                        foreach( String word in words )
                        {
                            if(  ( font.MeasureString( lines[j] + word ).Length() <
                                 ( currentLength - gapAtEnd ) ) )
                            {
                                lines[j] = lines[j] + word + " ";
                            }                       
                        }
                    }
                   
                    // Advances the offset by the height of the last line written for this file
                    // line, so the next file line starts below it.
                    if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                    {
                        VerticalOffset += ChargeGame.FontMenuTitle.LineSpacing + ( 5 );

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            VerticalOffset += 15; 
                        }
                    }
                    else
                    {
                        VerticalOffset += ChargeGame.FontMenu.LineSpacing;

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            VerticalOffset += 5; 
                        }
                    }

                    j++;
                }
            }
        }
        
        public override void Render( SpriteBatch spriteBatch, GameTime gameTime )
        {
            if( numLines == 0 )
            {
                return;
            }

            int j;

            Vector2 origin = new Vector2( 0, 0 );

            int lineNumber = rectangle.Y + 20;

            for( j = 0; j < numLines; j++ )
            {
                // An unset line still takes its height, so the other lines keep their positions.
                if( lines[j] == null )
                {
                    if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                    {
                        lineNumber += ChargeGame.FontMenuTitle.LineSpacing + ( 5 );

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            lineNumber += 15; 
                        }
                    }
                    else
                    {
                        lineNumber += ChargeGame.FontMenu.LineSpacing;

                        if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                        {
                            lineNumber += 5; 
                        }
                    }

                    continue;
                }
                Vector2 position = new Vector2( rectangle.X + 20, lineNumber );

                if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                {
                    spriteBatch.DrawString( ChargeGame.FontMenuTitle, lines[j], position, textColor, 0.0f, origin, 1.0f,
                       SpriteEffects.None, 0.5f );

                    // Title lines take the title font spacing plus 5, with 15 more under
                    // SelectionSpacing; for a title spacing of 40 that is 45, or 60.
                    lineNumber += ChargeGame.FontMenuTitle.LineSpacing + ( 5 );

                    if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                    {
                        lineNumber += 15; 
                    }
                }
                else
                {
                    spriteBatch.DrawString( ChargeGame.FontMenu, lines[j], position, textColor, 0.0f, origin, 1.0f,
                        SpriteEffects.None, 0.5f );

                    // Normal lines take the menu font spacing, plus 5 under SelectionSpacing.
                    lineNumber += ChargeGame.FontMenu.LineSpacing;

                    if( ( textPopupFlags & TextPopupFlags_SelectionSpacing ) != 0 )
                    {
                        lineNumber += 5; 
                    }
                }
            }

            // Buttons draw after the text so image buttons cover the gaps AddTextFrom left for
            // them.
            RenderButtons( spriteBatch, gameTime );

            base.Render( spriteBatch, gameTime );
        }
    }
    /// <summary>
    /// Shows a title and a list of lines whose highlighted row moves with the left stick's vertical
    /// axis; it draws in black and does not use TextColor.
    /// </summary>
    public class SelectionPopup : TextPopup
    {
        protected string title;

        /// <summary>
        /// Index into lines of the highlighted row; selections are numbered the same as lines.
        /// </summary>
        protected int currentSelected;
        /// <summary>
        /// Seconds left before the stick may move the selection again.
        /// </summary>
        protected float moveTimer;


        /// <summary>
        /// Count used for wrap-around, set separately from NumLines.
        /// </summary>
        protected int numSelections;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public int CurrentSelected
        {
            get { return currentSelected; }
            set { currentSelected = value; }
        }

        public int NumSelections
        {
            get { return numSelections; }
            set { numSelections = value; }
        }

        public SelectionPopup()
        {
            currentSelected = 0;

            moveTimer = 0.0f; 

            numSelections = 0;
        }

        /// <summary>
        /// Only the left stick moves the selection, and this override clicks no stick buttons,
        /// unlike the base. After a move the selection holds for 0.2 seconds; the timer only runs
        /// down on later left-stick calls, one frame's elapsed time per call.
        /// </summary>
        public override bool PassThumbStick( float X, float Y, bool bRight, GameTime gameTime )
        {
            if( !bRight )
            {
                if( moveTimer > 0.0f )
                {
                    float timeDifference = ( float )gameTime.ElapsedGameTime.TotalSeconds;

                    moveTimer -= timeDifference;
                }
                else
                {
                    float absY = Math.Abs( Y );
                    
                    // Deflection under 0.5 on Y is ignored, and X plays no part.
                    if( absY > 0.5f )
                    {
                        // Up, a positive Y, moves towards index 0 and wraps from the first row to
                        // the last; with 5 selections, going up from 0 gives 4.
                        if( Y > 0.0f )
                        {
                            currentSelected = currentSelected - 1;
                            moveTimer = 0.2f;
                            if( currentSelected < 0 )
                            {
                                currentSelected = numSelections - 1;
                            }
                        }
                        else
                        {
                            // Down moves forward and wraps past the last row back to 0.
                            currentSelected = currentSelected + 1;
                            moveTimer = 0.2f;
                            if( currentSelected >= numSelections )
                            {
                                currentSelected = 0;
                            }
                        }
                    }
                }
            }

            // The chain still sees every stick input; the result is true unless a chained popup
            // consumed it.
            if( nextPopup != null )
            {
                if( !nextPopup.PassThumbStick( X, Y, bRight, gameTime ) )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces TextPopup's drawing: the title sits at the top, the list starts one title line
        /// plus 20 pixels lower, and each drawn row advances by the menu font spacing plus 5.
        /// </summary>
        public override void Render( SpriteBatch spriteBatch, GameTime gameTime )
        {
            int j;

            Vector2 origin = new Vector2( 0, 0 );

            int lineNumber = Rectangle.Y + 20;

            Vector2 position = new Vector2( Rectangle.X + 20, lineNumber );

            if( title != null )
            {
                spriteBatch.DrawString( ChargeGame.FontMenuTitle, title, position, Color.Black, 0.0f, origin, 1.0f,
                    SpriteEffects.None, 0.5f );
            }

            lineNumber += ChargeGame.FontMenuTitle.LineSpacing+ 20;

            for( j = 0; j < NumLines; j++ )
            {
                // An unset line leaves a gap of one menu line, without the extra 5 given to drawn
                // rows.
                if( lines[j] == null )
                {

                    lineNumber += ChargeGame.FontMenu.LineSpacing;
                    continue;
                }

                // Title-flagged rows get 10 extra pixels above them.
                if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                {
                    lineNumber += 10;  
                }

                position = new Vector2( Rectangle.X + 20, lineNumber );

                if( ( lineFlags[j] & TextLineFlag_Title ) != 0 )
                {
                    spriteBatch.DrawString( ChargeGame.FontMenuTitle, lines[j], position, Color.Black, 0.0f, origin, 1.0f,
                       SpriteEffects.None, 0.5f );
                }
                else
                {
                    spriteBatch.DrawString( ChargeGame.FontMenu, lines[j], position, Color.Black, 0.0f, origin, 1.0f,
                        SpriteEffects.None, 0.5f );
                }

                // The highlight is a half-transparent red band one menu line tall, inset 20 pixels
                // on each side, drawn over the row's text.
                if( currentSelected == j )
                {
                    Rectangle rect = new Rectangle( Rectangle.X + 20, 
                        lineNumber , 
                        Rectangle.Width - 40, 
                        ChargeGame.FontMenu.LineSpacing );

                    spriteBatch.Draw( ChargeGame.SelectedImage, rect, new Color( 255, 0, 0, 128 ) );
                }

                lineNumber += ChargeGame.FontMenu.LineSpacing + ( 5 );
            }

            // Buttons and then the chain draw after the list; base.Render is not called, which
            // keeps TextPopup from drawing the lines a second time.
            RenderButtons( spriteBatch, gameTime );

            if( nextPopup != null )
            {
                nextPopup.Render( spriteBatch, gameTime );
            }
        }
    }
}
