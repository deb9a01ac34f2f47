/*
 * Tests drive a game host whose every Tick refreshes input and then updates the screen manager.
 * ProbeScreen counts its Update and HandleInput calls, and it can remove another screen from
 * inside its own Update. Each test adds two probes, ticks, and then checks those counts, each
 * screen's ScreenState and the manager's screen list.
 */
using System.Collections.Generic;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// The screen stack: which screens get input, which are covered, and removal during Update.
    /// </summary>
    public class ScreenManagerTests
    {
        /// <summary>
        /// A game that only runs a screen manager, as PelreZo does each frame.
        /// </summary>
        class ScreenHost : Game
        {
            public ScreenManager Screens;

            public ScreenHost()
            {
                // The device manager attaches itself to the game in its constructor, so the
                // instance need not be kept in a field.
                new GraphicsDeviceManager(this);
                Screens = new ScreenManager(this);
            }

            protected override void LoadContent()
            {
                Screens.LoadContent();
            }

            protected override void Update(GameTime gameTime)
            {
                // Input is refreshed before the screens update, so HandleInput sees this frame's
                // state.
                InputManager.Instance.Update();
                Screens.Update(gameTime);
                base.Update(gameTime);
            }
        }

        class ProbeScreen : GameScreen
        {
            public int Updates;
            public int Inputs;
            public GameScreen RemoveOnUpdate;

            public ProbeScreen(bool popup)
            {
                IsPopup = popup;
            }

            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                Updates++;
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                if (RemoveOnUpdate != null)
                {
                    // This removes a screen while the manager is still in its update pass; the
                    // third test checks that the removed screen is skipped.
                    ScreenManager.RemoveScreen(RemoveOnUpdate);
                }
            }

            public override void HandleInput(InputManager input)
            {
                Inputs++;
            }
        }

        [Fact]
        public void OnlyTheTopmostActiveScreenGetsInputAndCoversTheOnesBelow()
        {
            ScreenHost host = new ScreenHost();
            ProbeScreen lower = new ProbeScreen(false);
            ProbeScreen upper = new ProbeScreen(false);
            // One tick before any screen is added, so the counts asserted below cover only the two
            // ticks that follow.
            host.Tick();
            host.Screens.AddScreen(lower, null);
            host.Screens.AddScreen(upper, null);

            host.Tick();
            host.Tick();

            // Both ticks gave input to the top screen. The lower screen was still updated each
            // time, but as covered, which leaves it Hidden.
            Assert.Equal(2, upper.Inputs);
            Assert.Equal(0, lower.Inputs);
            Assert.Equal(2, lower.Updates);
            Assert.Equal(ScreenState.Hidden, lower.ScreenState);
        }

        [Fact]
        public void APopupTakesInputWithoutCoveringTheScreenBelow()
        {
            ScreenHost host = new ScreenHost();
            ProbeScreen lower = new ProbeScreen(false);
            ProbeScreen popup = new ProbeScreen(true);
            host.Tick();
            host.Screens.AddScreen(lower, null);
            host.Screens.AddScreen(popup, null);

            host.Tick();

            Assert.Equal(1, popup.Inputs);
            Assert.Equal(0, lower.Inputs);
            // A popup does not cover the screen below, so that screen stays Active even though it
            // got no input.
            Assert.Equal(ScreenState.Active, lower.ScreenState);
        }

        [Fact]
        public void AScreenRemovedDuringUpdateIsNotUpdatedThatFrame()
        {
            ScreenHost host = new ScreenHost();
            ProbeScreen lower = new ProbeScreen(false);
            ProbeScreen upper = new ProbeScreen(false);
            upper.RemoveOnUpdate = lower;
            host.Tick();
            host.Screens.AddScreen(lower, null);
            host.Screens.AddScreen(upper, null);

            host.Tick();

            // The top screen is updated first and removes the lower one before its turn, so the
            // lower screen gets no update and only the top screen is left.
            Assert.Equal(0, lower.Updates);
            Assert.Equal(new GameScreen[] { upper }, host.Screens.GetScreens());
        }
    }
}
