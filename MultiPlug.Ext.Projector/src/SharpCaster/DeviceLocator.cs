namespace SharpCaster
{
    /// <summary>
    /// Finds Chromecasts on the network. The extension only constructs it: its discovery results
    /// reach it through the hub.
    /// </summary>
    public class DeviceLocator
    {
    }
}
