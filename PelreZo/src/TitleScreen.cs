/*
 * Runs the press-start screen. The first Start press records which player pressed it and starts a
 * logo timer that Draw advances, fading the logo and sliding it up and away. Once the timer passes
 * the animation duration, Update asks that player for a storage device, once. The screen moves on
 * when a valid device exists or the prompt was rejected. Moving on creates the gamer instance for
 * that player, adds the main menu and exits this screen.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Haiku.Engine;


namespace PelreZo
{
    class TitleScreen : MenuScreen
    {
        private bool startPressed = false;
        private bool continueToMainMenu = false;
        private const float GAME_LOGO_ANIMATION_SPEED = 240.0f;
        private const float GAME_LOGO_ANIMATION_DURATION = 1.5f;
        private const float GAME_LOGO_GLIDE_UP_RATE = 0.5f;

        ContentManager content;
        Texture2D image;
        /// <summary>
        /// A negative value means Start has not been pressed. Draw animates only once the value
        /// reaches zero or more.
        /// </summary>
        float animationTimer = -1.0f;
        /// <summary>
        /// The Y component decreases over time, so the logo's path curves upward.
        /// </summary>
        Vector2 animDirection = new Vector2(-1f, 0.5f);
        PlayerIndex playerThatPressedStart;
        bool promptedForDevice = false;

        public TitleScreen() : base("PelreZo")
        {
            // disable these prompts...only the title entry is shown
            canNavigate = false;
            // Together with the empty OnCancel override, this makes cancel input do nothing here
            // and dims its prompt.
            canCancel = false;

            MenuEntry titleEntry = new MenuEntry("Press Start", true, true, false);
            // This only dims the Select prompt, because HandleInput below replaces the base input
            // handling.
            titleEntry.CanSelect = false;
            MenuEntries.Add(titleEntry);

            // disable this, cause it would just have us return to...the title screen    
            canCancel = false;
            FindFirstAvailableEntry();
        }

        public override void LoadContent()
        {
            

            // Keeps an existing content manager when content is loaded again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, PelreZo.ContentRootDirectory);
            image = content.Load<Texture2D>("Textures/Frontend/TitleImage");
           
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }


        protected override void OnCancel(PlayerIndex playerIndex)
        {
            
        }
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            if (IsExiting) return;
            PlayerIndex pIndex = 0;
            // Passing null accepts Start from any player, and pIndex reports which player pressed
            // it.
            bool start = input.IsStartPress(null, out pIndex);
            // Only the first press records the player and plays the sound. Later presses change
            // nothing.
            if (start && !startPressed)
            {
                playerThatPressedStart = pIndex;
                SoundManager.Instance.PlayCue("MenuSelect");
            }
            if (startPressed || start)
            {
                // Starts the timer once; startPressed stays true from then on.
                if (animationTimer < 0)
                    animationTimer = 0;

                startPressed = true;
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (animationTimer > GAME_LOGO_ANIMATION_DURATION)
            {
                // animation has expired
                // let the user pick a storage device if everything's loaded
                if ((promptedForDevice && StorageManager.Instance.DeviceRejected) ||
                    StorageManager.Instance.HasValidStorageDevice)
                {
                    continueToMainMenu = true;
                }
                else if (!promptedForDevice)
                {
                    StorageManager.Instance.PromptForDevice(playerThatPressedStart);
                    // The flag keeps the prompt from reopening on every frame while it is pending.
                    promptedForDevice = true;
                }
            }

            // Checking IsExiting stops the main menu from being added again on each frame while
            // this screen transitions off.
            if (continueToMainMenu && !IsExiting)
            {
                GamerManager.CreateInstance(playerThatPressedStart);
                ScreenManager.AddScreen(new MainMenuScreen(), playerThatPressedStart);
                ExitScreen();
            }


            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Vector2 position = Vector2.Zero;
            Vector2 origin = Vector2.Zero;

            Color drawColor = Color.White;
            drawColor.A = TransitionAlpha;


            position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2f;
            position.Y = ScreenManager.GraphicsDevice.Viewport.Height / 2f;
            position.Y -= ScreenManager.GraphicsDevice.Viewport.Height / 10f;

            origin.X = image.Width / 2;
            origin.Y = image.Height / 2;


            if (animationTimer >= 0)
            {
                // The fade is linear over 1.5 seconds. At 0.75 s the value is 127.5, which rounds
                // to 128, and past 1.5 s it goes negative and is clamped to 0.
                float currentAlpha = (float)Math.Round((1.0f - animationTimer/GAME_LOGO_ANIMATION_DURATION) * 255.0f);

                currentAlpha = MathHelper.Clamp(currentAlpha, 0, 255);
                drawColor.A = (byte)currentAlpha;

                
                animDirection.Y -= (float)gameTime.ElapsedGameTime.TotalSeconds * GAME_LOGO_GLIDE_UP_RATE;
                // The timer advances here in Draw, not in Update, so the animation progresses only
                // on frames that are drawn.
                animationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The offset grows with the total elapsed time. At 0.5 s, the X offset is -1 × 240
                // × 0.5 = -120 pixels.
                position += animDirection * GAME_LOGO_ANIMATION_SPEED * animationTimer;
            }

            // Texture primitive drawing    
            spriteBatch.Begin();
            spriteBatch.Draw(image, position, null, drawColor, 0, origin, 1.0f, SpriteEffects.None, 0);
            spriteBatch.End();

            


        }
    }
}
