// Stand-in for EasyStorage's SaveDeviceEventResponse.
namespace EasyStorage
{
    /// <summary>
    /// What a save device does after its selector was cancelled or its device disconnected.
    /// </summary>
    public enum SaveDeviceEventResponse
    {
        /// <summary>Make the player choose a device again.</summary>
        Force,
        /// <summary>Carry on without a device.</summary>
        Nothing,
    }
}
