using System.Collections.Generic;
using System.Linq;
using Haiku.Engine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.HUD
{
    /// <summary>
    /// This HUD item when told to show a value will fade in, hold, fade out, and move up to indicate that a
    /// certain value was added (as is typically the case with score). Its alpha will at any time be [0,1] and
    /// will never own any alpha itself (since its a composite item)
    /// </summary>
    class HUDValueAdded : HUDBase
    {
        // no relations and not clickable
        // this element has no usage for the sticker boundries
        // no input required
        // renders a value in a popup fashion over over HUD items (that handle the HUD correctly)
        // z index does nothing
        // base area not used
        // requires updating
        // handles alpha change
        // handles position changes and visible changes

        private const int X_OFFSET = 10;
        /// <summary>
        /// The text is placed X_OFFSET to the right of the base position, or to the left for
        /// right-aligned text, and Y_OFFSET below it.
        /// </summary>
        private const int Y_OFFSET = 33;

        private const float FADE_IN_TIME = 0.25f;
        private const float SHOW_DURATION = 0.25f;
        private const float FADE_OUT_TIME = 1.25f;

        private const float MOVE_UP_SPEED = 120.0f;

        /// <summary>
        /// One popup lasts 1.75 s: 0.25 s fading in, 0.25 s held, then 1.25 s fading out while it
        /// rises.
        /// </summary>
        public const float TOTAL_DISPLAY_TIME = FADE_IN_TIME + SHOW_DURATION + FADE_OUT_TIME;

        /// <summary>
        /// The queue of incoming values to add
        /// </summary>
        Queue<int> valuesAddedQueue = new Queue<int>(4); 

        // the number of seconds before we hide the next value (at FADE_OUT_TIME seconds before this time, begin fading out)
        private float displayTimer;
        // the amount that we have currently added to the bar
        private int valueAdded;

        // display of text
        private HUDGiantTextBig valueDisplay;

        // pre-constructed string
        const string plusSign = "+";

        // text alignment
        HAlignment textAlign;
        Color textColour;

        // start position of this panel
        int startX;
        int startY;

        // whether or not we are currently showing a value
        bool showingValue;

        /// <summary>
        /// <param name="startX">The 'base position' of the icon and the average edge of where the bar will be displayed</param>
        /// <param name="startY">The 'base position' of the icon and the vertical center that a bar will be displayed</param>
        /// <param name="align">The alignment of this display relative to its base position</param>
        /// </summary>
        public HUDValueAdded(int startX, int startY, HAlignment align, Color textColour)
        {
            this.textColour = textColour;
            this.textAlign = align;

            SetStartPosition(startX, startY);
        }


        /// <summary>
        /// Moves this element around the specified area
        /// </summary>
        public void SetStartPosition(int startX, int startY)
        {
            // Both offsets are applied to the raw arguments, so calling this again never adds them
            // twice.
            this.startX = startX + X_OFFSET;
            if (textAlign == HAlignment.Right)
                this.startX = startX - X_OFFSET;
            this.startY = startY + Y_OFFSET;

            // reset the values
            Initialize();
        }

        private void Initialize()
        {
            // we are not showing yet
            showingValue = false;
            Visible = false;

            // create the text object
            valueDisplay = new HUDGiantTextBig(plusSign + "0");
            valueDisplay.HAlign = textAlign;
            valueDisplay.SetArea(new Rectangle(startX, startY, 50, 50));

            // The text's absolute rect is used to size this element, then the text is re-placed at
            // (0,0) relative to its new parent.
            SetArea(valueDisplay.Rect);
            valueDisplay.Parent = this;
            valueDisplay.SetArea(new Rectangle(0, 0, 50, 50));
            valueDisplay.Color = textColour;
        }

        /// <summary>
        /// Signals to begin showing a value, it will begin showing as soon as possible
        /// </summary>
        /// <param name="newValueAdded"></param>
        public void Show(int newValueAdded)
        {
            // Only one value is shown at a time. Values that arrive while one is shown are queued
            // in order and each gets its own full popup.
            if (showingValue)
            {
                valuesAddedQueue.Enqueue(newValueAdded);
                return;
            }

            // note this value for when we begin updating the startbar
            this.valueAdded = newValueAdded;

            // set the position to static so that it does not begin updating yet
            this.StaticPosition = true;

            // set alpha to no (we will fade in in the next update)
            this.Alpha = 0;

            // note that we are now showing another value
            this.showingValue = true;

            // show it so that it begins fading in the fade in function
            this.Visible = true;

            // note that we now have a valid display pop up
            displayTimer = TOTAL_DISPLAY_TIME;

            // show the text
            this.valueDisplay.StaticPosition = true;
            this.valueDisplay.Text = plusSign;
            // IntStrings is indexed by the value, so the value must not be negative and must be
            // within that table's range.
            this.valueDisplay.TextBuilder.Append(StringManager.Instance.IntStrings[newValueAdded]);
            this.valueDisplay.CalculateSize();
            // This element is sized to the measured text, so each popup starts back at the start
            // position no matter how far the last one rose.
            this.SetArea(new Rectangle(startX, startY, valueDisplay.Rect.Width, valueDisplay.Rect.Height));
            this.valueDisplay.SetArea(new Rectangle(0, 0, 50, 50));
            this.valueDisplay.Color = textColour;
        }

        /// <summary>
        /// Signals that now the startbar should be hidden (empties the queue as well)
        /// </summary>
        public void Clear()
        {
            Visible = false;
            showingValue = false;

            // empty the queue
            valuesAddedQueue.Clear();
        }

        /// <summary>
        /// Fades the value in, holds it, then fades it out while moving it up
        /// </summary>
        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // This HUD item is not currently visible
            if (!Visible)
            {
                // The next queued value only starts on an update where this element is hidden, so
                // there is at least one frame between two popups.
                ServiceQueue();
                return;
            }

            // decrement our amount left to show
            displayTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // check if it has completed
            if (displayTimer <= 0)
            {
                // we are done showing this value
                showingValue = false;
                Visible = false;
                return;
            }

            // this will be either fade in or fade out (default solid)
            float newAlpha = 1.0f;

            // the state of the fade in or fade out
            float state;

            // a 'temporary' position
            Rectangle temp;

            // we are just beginning our showing, so we must be fading in
            if (displayTimer >= TOTAL_DISPLAY_TIME - FADE_IN_TIME)
            {
                // determine our alpha state
                state = displayTimer - (TOTAL_DISPLAY_TIME - FADE_IN_TIME);
                // displayTimer goes from 1.75 down to 1.5 during the fade-in, so the alpha goes
                // from 0 to 1; at 1.625 s left the alpha is 0.5.
                newAlpha = 1.0f - state / FADE_IN_TIME;
            }
            // or we should be fading out
            else if (displayTimer <= FADE_OUT_TIME)
            {
                // make sure it's not static anymore
                this.StaticPosition = false;
                // StaticPosition is cleared only once the fade-out starts, so the popup stays
                // still while it fades in and while it is held.
                this.valueDisplay.StaticPosition = false;

                // determine our alpha state
                newAlpha = displayTimer / FADE_OUT_TIME;

                // move up
                temp = Rect;
                // Rising at 120 px/s, it moves 2 px at 60 fps. Truncating to int means very short
                // frames move it by 0 px.
                temp.Y -= (int)((float)gameTime.ElapsedGameTime.TotalSeconds * MOVE_UP_SPEED);
                SetArea(temp);
            }

            // update the overall alpha of this control (should not over ride any sub controls)
            Alpha = MathHelper.Clamp(newAlpha, 0, 1);
        }

        /// <summary>
        /// if we are not showing currently, show the next value in the queue
        /// </summary>
        void ServiceQueue()
        {
            if (!showingValue && valuesAddedQueue.Count > 0)
            {
                Show(valuesAddedQueue.Dequeue());
            }
        }

        /// <summary>
        /// Use this function when this object is visible to draw the value
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
                return;

            // draw the value text
            valueDisplay.Draw(gameTime);
        } 
    }
}
