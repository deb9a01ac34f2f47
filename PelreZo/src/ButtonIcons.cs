namespace PelreZo
{
    /// <summary>
    /// Slots of ScreenManager.buttonIcons, in the order the screen manager loads them.
    /// </summary>
    public enum ButtonIcons
    {
        LeftShoulder,
        RightShoulder,
        A,
        B,
        X,
        Y,
        Back,
        Start,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        DPadLeftRight,
        DPadUpDown,
        DPad,
        LeftStick,
        RightStick,
        LeftTrigger,
        RightTrigger
    }
}
