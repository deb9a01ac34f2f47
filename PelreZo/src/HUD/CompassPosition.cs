namespace PelreZo.HUD
{
    /// <summary>
    /// The compass target slots of HUDUpdateInfo and HUDCompass (MAX_TARGETS of them).
    /// </summary>
    public enum CompassPosition
    {
        Left,
        Right
    }
}
