// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Input.Buttons and ButtonState.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Gamepad buttons (flags).
    /// </summary>
    [Flags]
    public enum Buttons
    {
        /// <summary>D-pad up.</summary>
        DPadUp = 1,
        /// <summary>D-pad down.</summary>
        DPadDown = 2,
        /// <summary>D-pad left.</summary>
        DPadLeft = 4,
        /// <summary>D-pad right.</summary>
        DPadRight = 8,
        /// <summary>Start.</summary>
        Start = 16,
        /// <summary>Back.</summary>
        Back = 32,
        /// <summary>Left stick click.</summary>
        LeftStick = 64,
        /// <summary>Right stick click.</summary>
        RightStick = 128,
        /// <summary>Left bumper.</summary>
        LeftShoulder = 256,
        /// <summary>Right bumper.</summary>
        RightShoulder = 512,
        /// <summary>A.</summary>
        A = 1024,
        /// <summary>B.</summary>
        B = 2048,
        /// <summary>X.</summary>
        X = 4096,
        /// <summary>Y.</summary>
        Y = 8192,
    }

    /// <summary>
    /// Whether a button is down.
    /// </summary>
    public enum ButtonState
    {
        /// <summary>Up.</summary>
        Released = 0,
        /// <summary>Down.</summary>
        Pressed = 1,
    }
}
