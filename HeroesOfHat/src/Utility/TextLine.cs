using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Utility
{
    /// <summary>
    /// Stores textual lines.  Useful for American MacGee like or tear off calendar
    /// popovers as text is displayed
    /// </summary>
    internal class TextLine
    {
        public Vector2 Position;
        public string Text;

        public TextLine(Vector2 thePosition, string theText)
        {
            Position = thePosition;
            Text = theText;
        }
    }

    /// <summary>
    /// Word-wraps a string into lines that fit the width of a display area, starting at a given
    /// height.
    /// </summary>
    internal class TextBlock
    {
        private Rectangle mDisplayArea;
        private SpriteFont mFont;
        private List<TextLine> mTextLines;
        private float textPos;

        /// <summary>
        /// Prepares the defined text to display in a particular area
        /// </summary>
        /// <param name="theArea">Target area for display</param>
        /// <param name="textPos">The height of the display area at which to start </param>
        /// <param name="theFont">The font of the message</param>
        /// <param name="theText">Message</param>
        public TextBlock(Rectangle theArea, float textPos, SpriteFont theFont, string theText)
        {
            mDisplayArea = theArea;
            mFont = theFont;
            this.textPos = textPos;
            
            // create text lines
            CalculateTextDisplay(theText);
        }

        /// <summary>
        /// Calculates the line breaks and positions for each line of the message
        /// </summary>
        /// <param name="theText">Message</param>
        private void CalculateTextDisplay(string theText)
        {
            mTextLines = new List<TextLine>();
            string text = string.Empty;
            string word = string.Empty;
            // Lines start at textPos, not at the top of the area, and each following line is one
            // font line spacing below.
            float y = textPos;

            foreach (char c in theText.ToCharArray())
            {
                // Measures the committed text plus the partial word plus the new character. On
                // overflow only the committed words go to the line, so the partial word moves down
                // whole.
                if (mFont.MeasureString(text + word + c).Length() > mDisplayArea.Width)
                {
                    mTextLines.Add(new TextLine(new Vector2(mDisplayArea.X, y), text));
                    y += mFont.LineSpacing;
                    // A single word wider than the area still forces a break on every character
                    // and can end up on one overlong line.
                    text = string.Empty;
                }
                word += c;

                if (c == ' ')
                {
                    // A word is committed only once its trailing space arrives, so the space stays
                    // at the end of that word.
                    text += word;
                    word = string.Empty;
                }
            }
            // Whatever is left after the loop becomes the final line, even if it is empty.
            mTextLines.Add(new TextLine(new Vector2(mDisplayArea.X, y), text + word));
        }

        /// <summary>
        /// Loops through all the text lines and draws those within bounds
        /// </summary>
        /// <param name="theBatch">SpriteBatch drawer</param>
        public void Draw(SpriteBatch theBatch)
        {
            foreach (TextLine line in mTextLines)
            {
                // Check if the message is at least inside at same height as the window
                if (line.Position.Y + mFont.LineSpacing <= mDisplayArea.Y + mDisplayArea.Height && line.Position.Y > mDisplayArea.Y)
                {
                    theBatch.DrawString(mFont, line.Text, line.Position, DisplayConstants.WOOD_BROWN, 0, Vector2.Zero, 0.95f, SpriteEffects.None, 0);
                }
            }
        }

        public List<TextLine> TextLines
        {
            get { return mTextLines; }
            set { mTextLines = value; }
        }

    }
}
