/*
 * Runs a game reset over about 1.25 seconds while a "Loading" overlay is shown. At 0.25 s it
 * empties sound garbage, resets the challenge and world, clears particles and lets the highscore
 * component create garbage. At 1.0 s it turns that off again and forces a collection. At 1.25 s it
 * resumes the sound cues and exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;

namespace PelreZo
{
    class ResetScreen : GameScreen
    {
        /// <summary>
        /// Each countdown runs in seconds and fires its stage once, when it reaches zero or below.
        /// After that its guard in Update stays false.
        /// </summary>
        float timeToAllowGarbageCreation = 0.25f;
        float timeToGarbageCollect = 1.0f;
        float timeToFadeOut = 1.25f;

        public ResetScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
        }

        /// <summary>
        /// Must be called before each showing. The countdowns only go down, so without this a
        /// reused screen would skip every stage. It also pauses the cues that the final stage
        /// resumes.
        /// </summary>
        public void PrepareToShow()
        {
            timeToAllowGarbageCreation = 0.25f;
            timeToGarbageCollect = 1.0f;
            timeToFadeOut = 1.25f;
            Haiku.Engine.SoundManager.Instance.PauseAllCues();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Once ExitScreen has run, this stops the stages from running again while the screen
            // transitions off.
            if (IsExiting)
                return;

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The three stages are checked in order within one frame, so a long frame can fire
            // several at once. For example, a 1.3 s first frame resets, collects and exits in a
            // single Update.
            if (timeToAllowGarbageCreation > 0.0f)
            {
                timeToAllowGarbageCreation -= elapsed;
                if (timeToAllowGarbageCreation <= 0.0f)
                {
                    // Remove junk
                    Haiku.Engine.SoundManager.Instance.EmptyGarbage();

                    // Resetty stuff
                    Gameplay.ChallengeManager.Instance.CurrentChallenge.Reset();
                    Gameplay.WorldManager.Instance.World.Reset();
                    Haiku.Engine.RenderManager.Instance.RemoveAllParticles();

                    // Allow garbage
                    Haiku.Engine.HighscoreComponent.Instance.AllowGarbageCreation = true;
                }
            }

            if (timeToGarbageCollect > 0.0f)
            {
                timeToGarbageCollect -= elapsed;
                if (timeToGarbageCollect <= 0.0f)
                {
                    Haiku.Engine.HighscoreComponent.Instance.AllowGarbageCreation = false;
                    GC.Collect();
                }
            }

            if (timeToFadeOut > 0.0f)
            {
                timeToFadeOut -= elapsed;
                if (timeToFadeOut <= 0.0f)
                {
                    Haiku.Engine.SoundManager.Instance.ResumeAllCues();
                    ExitScreen();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch batch = ScreenManager.SpriteBatch;
            SpriteFont titleFont = ScreenManager.TitleFont;
            SpriteFont smallFont = ScreenManager.BodyLargeFont;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Both colours take the transition alpha, so the text fades in and out with the
            // screen.
            Color textColour = new Color(255, 255, 255, TransitionAlpha);
            Color titleColour = new Color(255, 222, 0, TransitionAlpha);

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha);

            batch.Begin();

            string outputString = "Loading";
            Vector2 sizeString = titleFont.MeasureString(outputString);
            // Centres the title in the viewport and then raises it 35 pixels. The smaller line
            // stays exactly centred below it.
            Vector2 position1 = (viewportSize - sizeString) / 2.0f;
            position1.Y -= 35.0f;
            batch.DrawString(titleFont, outputString, position1, titleColour);

            outputString = "Please Wait...";
            sizeString = smallFont.MeasureString(outputString);
            position1 = (viewportSize - sizeString) / 2.0f;
            batch.DrawString(smallFont, outputString, position1, textColour);
            batch.End();
        }
    }
}
