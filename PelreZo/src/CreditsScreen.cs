/*
 * Shows the credits as labels that scroll up through a band of the screen, restarting when the
 * last one leaves the top. LoadStaticContent builds one shared label list from the credits data,
 * and LoadContent then works out the band and places every label through ResetCredits. Update
 * first fades in whatever fits in the band during a start delay, then scrolls all labels and fades
 * them near the band's edges. UnloadStaticContent sets a flag that makes Update and Draw return
 * early, so LoadStaticContent must run again before the screen is used.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Haiku.Engine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion // Using Statements

namespace PelreZo
{
    class CreditsScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Fixed positions of the three leading labels in creditLabels; section labels start at
        /// FIRST_SECTION_INDEX.
        /// </summary>
        const int TITLE_INDEX = 0;
        const int TITLE_LOGO_INDEX = 1;
        const int DEVELOPER_INDEX = 2;
        const int FIRST_SECTION_INDEX = 3;

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Height in pixels of the fade band at the top and bottom edges of the viewing area.
        /// </summary>
        int fadeBuffer = 50;

        /// <summary>
        /// Shared by every CreditsScreen instance; stays null until LoadStaticContent runs.
        /// </summary>
        static Credits credits;

        static SpriteFont titleFont;
        static SpriteFont developerFont;
        static SpriteFont sectionTitleFont;
        static SpriteFont creditFont;
        static Texture2D titleLogo;

        /// <summary>
        /// Order is title, title logo, connecting text, then for each section its title, an
        /// optional logo and its names; ResetCredits walks this same order by index.
        /// </summary>
        static List<Label> creditLabels;

        /// <summary>
        /// Screen-space Y values in pixels, set in LoadContent.
        /// </summary>
        float viewingHeight;
        float topOfViewingArea;
        float bottomOfViewingArea;
        float startHeight;
        /// <summary>
        /// Seconds left before scrolling starts; counts down in Update.
        /// </summary>
        float initialDelay;

        /// <summary>
        /// Highest label index shown during the start delay; labels up to it skip the bottom fade
        /// once scrolling begins.
        /// </summary>
        int creditLabelsVisibleAtStart;

        static bool staticContentDisposed = false;

        #endregion // Fields

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreen()
            : base ("Credits")
        {
            // Credits take no menu navigation and close quickly.
            canNavigate = false;

            TransitionOffTime = TimeSpan.FromSeconds(0.1f);
        }

        public static void LoadStaticContent(ContentManager content)
        {
            credits = Credits.LoadCredits(content.RootDirectory + "/Text/Credits.xml");

            titleFont = content.Load<SpriteFont>(credits.TitleFont);
            developerFont = content.Load<SpriteFont>(credits.ConnectingTextFont);
            sectionTitleFont = content.Load<SpriteFont>(credits.SectionTitleFont);
            creditFont = content.Load<SpriteFont>(credits.CreditFont);
            titleLogo = content.Load<Texture2D>(credits.TitleLogoFileName);

            // The list is rebuilt on every load, so the label indices always match the current
            // credits data.
            creditLabels = new List<Label>();
            creditLabels.Add(new Label(credits.Title, null, Vector2.Zero, titleFont, credits.TitleColour));
            creditLabels.Add(new Label(null, titleLogo, Vector2.Zero, titleFont, credits.TitleColour));
            creditLabels.Add(new Label(credits.ConnectingText,  null, Vector2.Zero, developerFont, credits.CreditColour));
            foreach (CreditSection section in credits.CreditSections)
            {
                creditLabels.Add(new Label(section.SectionTitle, null, Vector2.Zero, sectionTitleFont, credits.SectionTitleColour));
                // Must stay the same test as in ResetCredits, or the indices used there shift
                // against this list.
                if (section.SectionLogoFileName != null && section.SectionLogoFileName.Length > 0)
                {
                    Texture2D sectionLogo = content.Load<Texture2D>(section.SectionLogoFileName);
                    creditLabels.Add(new Label(null, sectionLogo, Vector2.Zero, sectionTitleFont, credits.SectionTitleColour));
                }
                foreach (String name in section.Names)
                {
                    creditLabels.Add(new Label(name, null, Vector2.Zero, creditFont, credits.CreditColour));
                }
            }
            // Positions are set later; centred alignment lets every label share the screen's
            // middle X.
            foreach (Label label in creditLabels)
                label.Align = Label.Alignment.Centered;

            staticContentDisposed = false;
        }

        public static void UnloadStaticContent()
        {
            credits = null;
            titleFont = null;
            developerFont = null;
            sectionTitleFont = null;
            creditFont = null;
            // Only the title logo is disposed here.
            titleLogo.Dispose();
            titleLogo = null;
            creditLabels.Clear();
            creditLabels = null;
            staticContentDisposed = true;
        }

        public override void LoadContent()
        {
            // Top and bottom margins are equal: with an offset of 120 and a 720-pixel viewport,
            // top is 150, bottom 570 and viewingHeight 420.
            topOfViewingArea = menuVerticalOffset + 30;
            bottomOfViewingArea = ScreenManager.GraphicsDevice.Viewport.Height - topOfViewingArea;
            viewingHeight = bottomOfViewingArea - topOfViewingArea;

            // StartOffset is a fraction of the band, so 0.5 starts the first label at 150 + 210 =
            // 360.
            startHeight = topOfViewingArea + viewingHeight * credits.StartOffset;

            ResetCredits();

            base.LoadContent();
        }

        private void ResetCredits()
        {
            initialDelay = credits.StartDelay;

            // X is the viewport centre, which suits the centred labels.
            Vector2 creditPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, startHeight);

            creditLabels[TITLE_INDEX].Position = creditPosition;
            // Each step adds the label's height plus a gap given as a fraction of viewingHeight,
            // so the layout scales with the viewport.
            creditPosition.Y += creditLabels[TITLE_INDEX].Size.Y + viewingHeight * credits.TitleSpacing;
            creditLabels[TITLE_LOGO_INDEX].Position = creditPosition;
            creditPosition.Y += creditLabels[TITLE_LOGO_INDEX].Size.Y + viewingHeight * credits.TitleLogoSpacing;
            creditLabels[DEVELOPER_INDEX].Position = creditPosition;
            creditPosition.Y += creditLabels[DEVELOPER_INDEX].Size.Y + viewingHeight * credits.ConnectingTextSpacing;

            int nextIndex = FIRST_SECTION_INDEX;
            foreach (CreditSection section in credits.CreditSections)
            {
                creditLabels[nextIndex].Position = creditPosition;
                creditPosition.Y += creditLabels[nextIndex].Size.Y + credits.SectionTitleSpacing * viewingHeight;
                nextIndex++;
                // Skips an index only when LoadStaticContent also added a logo label for this
                // section.
                if (section.SectionLogoFileName != null && section.SectionLogoFileName.Length > 0)
                {
                    creditLabels[nextIndex].Position = creditPosition;
                    creditPosition.Y += creditLabels[nextIndex].Size.Y + credits.SectionTitleSpacing * viewingHeight;
                    nextIndex++;
                }
                foreach (String name in section.Names)
                {
                    creditLabels[nextIndex].Position = creditPosition;
                    creditPosition.Y += creditLabels[nextIndex].Size.Y + credits.CreditSpacing * viewingHeight;
                    nextIndex++;
                }
                // Extra gap after each section's last name.
                creditPosition.Y += credits.SectionSpacing * viewingHeight;
            }

            // Labels stay hidden until Update finds them inside the band.
            foreach (Label label in creditLabels)
                label.Visible = false;
        }

        #endregion // Initialization

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            //We need to check here to make sure we do not call engine code after we are dead
            if (staticContentDisposed)
                return;

            // Once the last label has gone above the band, every label is laid out again and the
            // start delay restarts.
            if (creditLabels[creditLabels.Count - 1].Position.Y < topOfViewingArea)
                ResetCredits();

            if (initialDelay > 0)
            {
                // Seconds spent in the delay so far.
                float delay = credits.StartDelay - initialDelay;

                // During the fade-in alpha ramps from 0; with StartFadeInTime 2 and 1 second gone
                // it is 127 with no transition, and it is scaled down as the screen transitions
                // off.
                int alpha = (int)(255 * (1.0f - TransitionPosition));
                if (delay < credits.StartFadeInTime)
                    alpha = (int)((delay / credits.StartFadeInTime) * 255 * (1.0f - TransitionPosition));

                for (int i = 0; i < creditLabels.Count; i++)
                {
                    creditLabels[i].Alpha = (byte)alpha;
                    // Only labels wholly inside the band are shown during the delay; the rest stay
                    // hidden until they scroll in.
                    if (creditLabels[i].Position.Y > topOfViewingArea && creditLabels[i].Position.Y + creditLabels[i].Size.Y < bottomOfViewingArea)
                    {
                        creditLabels[i].Visible = true;
                        creditLabelsVisibleAtStart = Math.Max(creditLabelsVisibleAtStart, i);
                    }
                }

                // Clamped at zero so the scroll branch runs from the next Update.
                initialDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (initialDelay < 0)
                    initialDelay = 0;
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                return;
            }

            for (int i = 0; i < creditLabels.Count; i++)
            {
                Vector2 position = creditLabels[i].Position;
                // ScrollRate is a fraction of the band per second: at 0.1 with a 420-pixel band,
                // labels rise 42 pixels a second.
                position.Y -= credits.ScrollRate * (float)gameTime.ElapsedGameTime.TotalSeconds * viewingHeight;
                creditLabels[i].Position = position;

                // Labels are shown only while their whole height is inside the band.
                if (creditLabels[i].Position.Y > topOfViewingArea && creditLabels[i].Position.Y < bottomOfViewingArea - creditLabels[i].Size.Y)
                {
                    float fade = 0;
                    // fade counts pixels into the top buffer: a label at top + 30 gives fade 20.
                    if (creditLabels[i].Position.Y < topOfViewingArea + fadeBuffer)
                        fade = topOfViewingArea + fadeBuffer - creditLabels[i].Position.Y;
                    else
                    {
                        // Labels already shown at start skip the bottom fade so they do not dim as
                        // scrolling begins.
                        if (creditLabels[i].Position.Y > bottomOfViewingArea - (fadeBuffer + creditLabels[i].Size.Y) && i > creditLabelsVisibleAtStart)
                            fade = creditLabels[i].Position.Y - (bottomOfViewingArea - (fadeBuffer + creditLabels[i].Size.Y));
                    }

                    creditLabels[i].Visible = true;
                    // 255 / fadeBuffer is integer division, 5 with a buffer of 50, so a label
                    // clear of both buffers gets 250 and one with fade 20 gets 150, before the
                    // transition factor.
                    creditLabels[i].Alpha = (byte)((255 / fadeBuffer) * (fadeBuffer - fade) * (1.0f - TransitionPosition));
                }
                else
                    creditLabels[i].Visible = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // After UnloadStaticContent the labels are gone, so nothing is drawn.
            if (staticContentDisposed)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            foreach (Label label in creditLabels)
            {
                label.Draw(spriteBatch, gameTime);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion // Update and Draw
    }
}
