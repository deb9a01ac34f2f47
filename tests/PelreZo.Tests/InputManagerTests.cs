/*
 * Tests InputManager's edge-triggered menu queries by setting pad and keyboard states and calling
 * InputManager.Instance.Update once per simulated frame. InputManager is a shared singleton, so
 * the constructor and Dispose both release everything. Two updates follow each release, so that
 * the current and the previous state are both empty and no press carries over between tests.
 */
using System;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// InputManager's edge-triggered queries and its any-pad rule.
    /// </summary>
    public class InputManagerTests : IDisposable
    {
        public InputManagerTests()
        {
            ReleaseAll();
        }

        public void Dispose()
        {
            ReleaseAll();
        }

        static void ReleaseAll()
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
            GamePad.SetState(PlayerIndex.Two, new GamePadState());
            Keyboard.SetState(new KeyboardState());
            // One update would leave the last test's buttons in the previous state; the second
            // clears both.
            InputManager.Instance.Update();
            InputManager.Instance.Update();
        }

        static void Press(PlayerIndex pad, params Buttons[] buttons)
        {
            GamePad.SetState(pad, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            InputManager.Instance.Update();
        }

        [Fact]
        public void AButtonCountsOnlyOnTheFrameItGoesDown()
        {
            PlayerIndex pad;
            Press(PlayerIndex.One, Buttons.A);
            Assert.True(InputManager.Instance.IsMenuSelect(PlayerIndex.One, out pad));

            // The state is unchanged, so A is now down in both the previous and the current frame
            // and is no longer a new press.
            InputManager.Instance.Update();
            Assert.False(InputManager.Instance.IsMenuSelect(PlayerIndex.One, out pad));

            // Releasing for one frame makes the next press count again.
            Press(PlayerIndex.One);
            Press(PlayerIndex.One, Buttons.A);
            Assert.True(InputManager.Instance.IsMenuSelect(PlayerIndex.One, out pad));
        }

        [Fact]
        public void NoControllingPlayerAcceptsAnyPadAndSaysWhichOne()
        {
            PlayerIndex pad;
            Press(PlayerIndex.Two, Buttons.B);

            Assert.False(InputManager.Instance.IsMenuCancel(PlayerIndex.One, out pad));
            // A null controlling player accepts any pad, and the out argument reports the pad that
            // pressed, here Two; naming pad One ignores pad Two.
            Assert.True(InputManager.Instance.IsMenuCancel(null, out pad));
            Assert.Equal(PlayerIndex.Two, pad);
        }

        [Fact]
        public void StartPausesButBackDoesNot()
        {
            Press(PlayerIndex.One, Buttons.Back);
            Assert.False(InputManager.Instance.IsPauseGame(PlayerIndex.One));

            // Back alone does not pause; once Start goes down with it the game pauses, and null
            // accepts the press from any pad.
            Press(PlayerIndex.One, Buttons.Back, Buttons.Start);
            Assert.True(InputManager.Instance.IsPauseGame(null));
        }
    }
}
