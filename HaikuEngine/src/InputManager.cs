#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// Reads the four gamepads and the keyboard once a frame and answers the menu and game
    /// queries. Every query is edge-triggered: an input counts only on the frame it goes down.
    /// A null controlling player accepts any pad, and the out parameter says which pad fired.
    /// The keyboard counts as pad One.
    /// </summary>
    public class InputManager
    {
        #region Fields

        /// <summary>
        /// The number of pads read.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// How far a thumbstick must lean to count as a press.
        /// </summary>
        const float StickThreshold = 0.5f;

        static readonly InputManager instance = new InputManager();

        static readonly Keys[] noKeys = new Keys[0];
        static readonly Keys[] selectKeys = new Keys[] { Keys.Space, Keys.Enter };
        static readonly Keys[] cancelKeys = new Keys[] { Keys.Escape };
        static readonly Keys[] upKeys = new Keys[] { Keys.Up };
        static readonly Keys[] downKeys = new Keys[] { Keys.Down };
        static readonly Keys[] leftKeys = new Keys[] { Keys.Left };
        static readonly Keys[] rightKeys = new Keys[] { Keys.Right };

        /// <summary>
        /// The pad states read by the last Update, indexed by (int)PlayerIndex.
        /// </summary>
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// True once the pad has been connected, so unplugging it can pause the game.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        readonly GamePadState[] lastGamePadStates = new GamePadState[MaxInputs];

        KeyboardState currentKeyboardState;
        KeyboardState lastKeyboardState;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the one input manager.
        /// </summary>
        public static InputManager Instance
        {
            get { return instance; }
        }

        #endregion

        #region Initialization

        private InputManager()
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// Keeps the previous frame's states and reads the pads and the keyboard again.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                this.lastGamePadStates[i] = this.CurrentGamePadStates[i];
                this.CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (this.CurrentGamePadStates[i].IsConnected)
                    this.GamePadWasConnected[i] = true;
            }

            this.lastKeyboardState = this.currentKeyboardState;
            this.currentKeyboardState = Keyboard.GetState();
        }

        #endregion

        #region Queries

        /// <summary>
        /// A menu entry is selected: A or Start (Space or Enter).
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.A | Buttons.Start, Vector2.Zero, selectKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A menu is cancelled: B or Back (Escape).
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.B | Buttons.Back, Vector2.Zero, cancelKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Menu up: D-pad up, left stick up or the up arrow.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(Buttons.DPadUp, new Vector2(0, 1), upKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Menu down: D-pad down, left stick down or the down arrow.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(Buttons.DPadDown, new Vector2(0, -1), downKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A value changes left: D-pad left, left stick left or the left arrow.
        /// </summary>
        public bool IsChangeLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.DPadLeft, new Vector2(-1, 0), leftKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A value changes right: D-pad right, left stick right or the right arrow.
        /// </summary>
        public bool IsChangeRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.DPadRight, new Vector2(1, 0), rightKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// "Press Start": Start or A (Space or Enter).
        /// </summary>
        public bool IsStartPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.Start | Buttons.A, Vector2.Zero, selectKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The extra menu action: X.
        /// </summary>
        public bool IsExtendedAction(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Buttons.X, Vector2.Zero, noKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Pause: Start only (Back toggles the HUD during play).
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(Buttons.Start, Vector2.Zero, noKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A new press of any of the given buttons.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(button, Vector2.Zero, noKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A new press of any of the given buttons on one pad.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(button, Vector2.Zero, noKeys, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A new key press; the keyboard counts as pad One.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(0, Vector2.Zero, new Keys[] { key }, controllingPlayer, out playerIndex);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// True if, on the controlling pad (or any pad when null), one of the buttons, the left
        /// stick leaning towards stickDirection, or (pad One only) one of the keys is down now
        /// and was up last frame. A zero stickDirection never counts.
        /// </summary>
        bool IsNewPress(Buttons buttons, Vector2 stickDirection, Keys[] keys, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            int first = controllingPlayer.HasValue ? (int)controllingPlayer.Value : 0;
            int last = controllingPlayer.HasValue ? first : MaxInputs - 1;

            for (int i = first; i <= last; i++)
            {
                GamePadState previous = this.lastGamePadStates[i];
                GamePadState current = this.CurrentGamePadStates[i];
                bool pressed = false;

                for (int bit = 1; bit <= (int)buttons; bit <<= 1)
                {
                    Buttons button = (Buttons)bit;
                    if ((buttons & button) != 0 && previous.IsButtonUp(button) && current.IsButtonDown(button))
                        pressed = true;
                }

                if (Vector2.Dot(previous.ThumbSticks.Left, stickDirection) < StickThreshold &&
                    Vector2.Dot(current.ThumbSticks.Left, stickDirection) >= StickThreshold)
                    pressed = true;

                if (i == (int)PlayerIndex.One)
                {
                    foreach (Keys key in keys)
                    {
                        if (this.lastKeyboardState.IsKeyUp(key) && this.currentKeyboardState.IsKeyDown(key))
                            pressed = true;
                    }
                }

                if (pressed)
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = (PlayerIndex)first;
            return false;
        }

        #endregion
    }
}
