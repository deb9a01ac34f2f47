/*
 * Shows a full-screen upsell page while the game runs in trial mode, with buttons to buy, leave
 * the game or, when allowed, continue. Constructing the screen registers it as the static
 * Instance, and UnloadContent clears that reference again. Each Update closes the screen once
 * trial mode has ended. HandleInput sends a buy request to the marketplace for the signed-in
 * profile of the pressing player, or asks for a sign-in first. All elements are laid out for a
 * 1280x720 image and shifted left and up on viewports 800 pixels wide or less.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Haiku.Engine;
using PelreZo.HUD;

namespace PelreZo
{
    /// <summary>
    /// Instance is set by the constructor and cleared in UnloadContent, so it is null before
    /// construction and after unload.
    /// </summary>
    class UpsellScreen : GameScreen
    {
        public static readonly float TIME_TO_SHOW = 450.0f;

        // the singleton instance of this screen
        static UpsellScreen instance = null;

        Texture2D upsellImage;
        Texture2D continueImage;
        Texture2D continueMessageImage;
        Texture2D unlockImage;
        Texture2D exitImage;
        
        Rectangle upsellRect;
        Rectangle continueButtonRect;
        Rectangle continueMessageRect;
        Rectangle unlockButtonRect;
        Rectangle exitButtonRect;

        ContentManager content;

        bool allowContinue;
        /// <summary>
        /// Decides both whether the continue prompt is drawn and whether the A button closes the
        /// screen.
        /// </summary>
        public bool AllowContinue
        {
            get { return allowContinue; }
            set { allowContinue = value; }
        }

        public static UpsellScreen Instance
        {
            get { return instance; }
        }

        public UpsellScreen()
        {
            allowContinue = false;
            // A newer screen replaces the instance reference of an older one.
            instance = this;

            // The transitions drive TransitionAlpha, which Draw uses to fade every element
            // together.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content.
        /// </summary>
        public override void LoadContent()
        {
            content = new ContentManager(ScreenManager.Game.Services, PelreZo.ContentRootDirectory);

            // These icons belong to the ScreenManager, so UnloadContent only drops the references
            // and does not dispose them.
            continueImage = ScreenManager.buttonIcons[2];
            unlockImage = ScreenManager.buttonIcons[4];
            exitImage = ScreenManager.buttonIcons[3];

            // Loaded through this screen's own content manager so it can be freed in
            // UnloadContent.
            upsellImage = content.Load<Texture2D>("Textures/Frontend/Upsell");

            continueMessageImage = content.Load<Texture2D>("Textures/Frontend/UpsellContinueMessage");

            // rectangle for the background image
            upsellRect = new Rectangle(0, 0, 1280, 720);

            // rectangles for the upsell icons and text
            continueButtonRect = new Rectangle(308, 576, 48, 48);
            // The X of 318 + 38 = 356 equals 308 + 48, so the message starts at the right edge of
            // the continue button.
            continueMessageRect = new Rectangle(318 + 38, 576, continueMessageImage.Width, continueMessageImage.Height);
            unlockButtonRect = new Rectangle(490, 576, 48, 48);
            exitButtonRect = new Rectangle(680, 576, 48, 48);

            // update the image positions if the viewport width is too small
            if (ScreenManager.GraphicsDevice.Viewport.Width <= 800)
            {
                // update all of the rects
                upsellRect.X -= 240;
                upsellRect.Y -= 60;

                // Every rectangle moves by the same amount; 240 and 60 are half of 1280 − 800 and
                // 720 − 600.
                continueButtonRect.X -= 240;
                continueButtonRect.Y -= 60;
                continueMessageRect.X -= 240;
                continueMessageRect.Y -= 60;
                unlockButtonRect.X -= 240;
                unlockButtonRect.Y -= 60;
                exitButtonRect.X -= 240;
                exitButtonRect.Y -= 60;
            }
        }


        /// <summary>
        /// Unload graphics content.
        /// </summary>
        public override void UnloadContent()
        {
            // dispose of any images currently being used
            upsellImage.Dispose();

            // unload the content
            content.Unload();
            // Content cannot be loaded through this screen again until LoadContent creates a new
            // manager.
            content = null;

            // the singleton instance no longer exists
            instance = null;

            // free up memory
            continueMessageImage = null;
            // Only references are cleared here because these textures are shared icons.
            continueImage = null;
            unlockImage = null;
            exitImage = null;
            // Forces a garbage collection right after the screen's content is released.
            System.GC.Collect();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (IsExiting)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                return;
            }

            // Buying the game makes trial mode false, which closes this screen on the next update.
            if (!Guide.IsTrialMode)
            {
                //The full game has been purchased, so get out of this screen
                ExitScreen();

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                return;
            }

            // The base update runs on every path so the transition state keeps advancing.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Respond to user input
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            PlayerIndex playerIndex;
            if (IsExiting)
            {
                return;
            }
             
            // After a purchase any input is ignored while Update closes the screen.
            if (!Guide.IsTrialMode)
            {
                return;
            }

            // A player is trying to upgrade
            if (input.IsExtendedAction(null, out playerIndex))
            {
                SignedInGamer gamer = null;
                // The extended action may come from any controller, so the matching signed-in
                // profile is looked up by player index.
                for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == playerIndex)
                    {
                        gamer = Gamer.SignedInGamers[i];
                        break;
                    }
                }

                // With no profile on that controller, the sign-in guide opens with four panes and
                // only online profiles allowed.
                if (gamer == null)
                {
                    // Need to sign in first
                    Guide.ShowSignIn(4, true);
                }
                else
                {
                    // A purchase is offered only if the profile is on LIVE and may buy content;
                    // otherwise a message box explains why.
                    if (gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                    {
                        // Player is signed in, show upsell screen
                        try
                        {
                            // Exceptions from the marketplace call are caught and ignored so the
                            // screen stays open.
                            Guide.ShowMarketplace(gamer.PlayerIndex);
                        }
                        catch (Exception) { }
                    }
                    else
                    {      
                        // Unable to buy content
                        MessageBoxScreen noLive = new MessageBoxScreen("The profile you are signed in with cannot purchase LIVE content");                        
                        ScreenManager.AddScreen(noLive, gamer.PlayerIndex);
                    }
                }
            }
            
            else if (allowContinue && InputManager.Instance.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                // Continue is checked only for the controlling player and only when AllowContinue
                // is true.
                this.ExitScreen();
            }
            // A player is trying to leave
            else if (input.IsMenuCancel(null, out playerIndex))
            {
                // Cancel closes the whole game, not just this screen.
                ScreenManager.Game.Exit();
            }
        }

        /// <summary>
        /// Draw the background and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            // common draw
            spriteBatch.Draw(upsellImage, upsellRect, new Color(Color.White, TransitionAlpha)); 
            // The continue prompt appears only when input would act on it.
            if (allowContinue)
            {
                spriteBatch.Draw(continueImage, continueButtonRect, new Color(Color.White, TransitionAlpha));
                spriteBatch.Draw(continueMessageImage, continueMessageRect, new Color(Color.White, TransitionAlpha)); 
            }
            // The unlock and exit buttons are always drawn, faded by the same TransitionAlpha as
            // the background.
            spriteBatch.Draw(unlockImage, unlockButtonRect, new Color(Color.White, TransitionAlpha));
            spriteBatch.Draw(exitImage, exitButtonRect, new Color(Color.White, TransitionAlpha));

            spriteBatch.End();
        }
    }
}
