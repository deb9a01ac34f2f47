// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Input.Keyboard, KeyboardState and Keys: a stand-in keyboard that tests set.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The keyboard; no key is down until a test (or Game.Run, from the terminal) sets a state.
    /// </summary>
    public static class Keyboard
    {
        private static KeyboardState state;

        /// <summary>Gets the keyboard state.</summary>
        public static KeyboardState GetState()
        {
            return state;
        }

        /// <summary>Sets the keyboard state (stand-in only).</summary>
        public static void SetState(KeyboardState keyboardState)
        {
            state = keyboardState;
        }
    }

    /// <summary>
    /// The keys that are down.
    /// </summary>
    public struct KeyboardState
    {
        private Keys[] pressedKeys;

        /// <summary>Makes a state with these keys down.</summary>
        public KeyboardState(params Keys[] keys)
        {
            this.pressedKeys = (Keys[])keys.Clone();
        }

        /// <summary>Gets whether the key is down.</summary>
        public bool IsKeyDown(Keys key)
        {
            return this.pressedKeys != null && System.Array.IndexOf(this.pressedKeys, key) >= 0;
        }

        /// <summary>Gets whether the key is up.</summary>
        public bool IsKeyUp(Keys key)
        {
            return !this.IsKeyDown(key);
        }
    }

    /// <summary>
    /// Keyboard keys (the game's and the terminal's).
    /// </summary>
    public enum Keys
    {
        /// <summary>No key.</summary>
        None = 0,
        /// <summary>Tab.</summary>
        Tab = 9,
        /// <summary>Enter.</summary>
        Enter = 13,
        /// <summary>Escape.</summary>
        Escape = 27,
        /// <summary>Space.</summary>
        Space = 32,
        /// <summary>Left arrow.</summary>
        Left = 37,
        /// <summary>Up arrow.</summary>
        Up = 38,
        /// <summary>Right arrow.</summary>
        Right = 39,
        /// <summary>Down arrow.</summary>
        Down = 40,
        /// <summary>A.</summary>
        A = 65,
        /// <summary>C.</summary>
        C = 67,
        /// <summary>D.</summary>
        D = 68,
        /// <summary>E.</summary>
        E = 69,
        /// <summary>Q.</summary>
        Q = 81,
        /// <summary>S.</summary>
        S = 83,
        /// <summary>W.</summary>
        W = 87,
        /// <summary>X.</summary>
        X = 88,
        /// <summary>Y.</summary>
        Y = 89,
        /// <summary>Z.</summary>
        Z = 90,
    }
}
