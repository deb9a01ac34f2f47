// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Input.GamePad and GamePadState: four stand-in pads that tests set.

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The four pads. Pad One starts connected and idle, the others disconnected; tests (and
    /// Game.Run, from the terminal) set them with SetState.
    /// </summary>
    public static class GamePad
    {
        private static GamePadState[] states = new GamePadState[]
        {
            new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f),
            new GamePadState(),
            new GamePadState(),
            new GamePadState(),
        };

        /// <summary>Gets the state of a pad.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return states[(int)playerIndex];
        }

        /// <summary>Sets the state of a pad (stand-in only).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
        }
    }

    /// <summary>
    /// A pad's state; the default value is a disconnected pad.
    /// </summary>
    public struct GamePadState
    {
        private bool isConnected;
        private Buttons buttonMask;
        private GamePadThumbSticks thumbSticks;
        private GamePadTriggers triggers;

        /// <summary>Makes the state of a connected pad with these sticks, triggers and buttons down.</summary>
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            this.isConnected = true;
            this.buttonMask = 0;
            for (int i = 0; i < buttons.Length; i++)
            {
                this.buttonMask |= buttons[i];
            }
            this.thumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            this.triggers = new GamePadTriggers(leftTrigger, rightTrigger);
        }

        /// <summary>Gets whether the pad is connected.</summary>
        public bool IsConnected
        {
            get { return this.isConnected; }
        }

        /// <summary>Gets the buttons.</summary>
        public GamePadButtons Buttons
        {
            get { return new GamePadButtons(this.buttonMask); }
        }

        /// <summary>Gets the thumbsticks.</summary>
        public GamePadThumbSticks ThumbSticks
        {
            get { return this.thumbSticks; }
        }

        /// <summary>Gets the triggers.</summary>
        public GamePadTriggers Triggers
        {
            get { return this.triggers; }
        }

        /// <summary>Gets whether all the given buttons are down.</summary>
        public bool IsButtonDown(Buttons button)
        {
            return (this.buttonMask & button) == button;
        }

        /// <summary>Gets whether the given buttons are not all down.</summary>
        public bool IsButtonUp(Buttons button)
        {
            return !this.IsButtonDown(button);
        }
    }

    /// <summary>
    /// The buttons of a pad.
    /// </summary>
    public struct GamePadButtons
    {
        private Buttons buttonMask;

        internal GamePadButtons(Buttons buttonMask)
        {
            this.buttonMask = buttonMask;
        }

        /// <summary>Gets the left bumper.</summary>
        public ButtonState LeftShoulder
        {
            get { return (this.buttonMask & Buttons.LeftShoulder) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        }
    }

    /// <summary>
    /// The thumbsticks of a pad, each from -1 to 1 (up is +Y).
    /// </summary>
    public struct GamePadThumbSticks
    {
        private Vector2 left;
        private Vector2 right;

        internal GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>Gets the left stick.</summary>
        public Vector2 Left
        {
            get { return this.left; }
        }

        /// <summary>Gets the right stick.</summary>
        public Vector2 Right
        {
            get { return this.right; }
        }
    }

    /// <summary>
    /// The triggers of a pad, each from 0 to 1.
    /// </summary>
    public struct GamePadTriggers
    {
        private float left;
        private float right;

        internal GamePadTriggers(float left, float right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>Gets the left trigger.</summary>
        public float Left
        {
            get { return this.left; }
        }

        /// <summary>Gets the right trigger.</summary>
        public float Right
        {
            get { return this.right; }
        }
    }
}
