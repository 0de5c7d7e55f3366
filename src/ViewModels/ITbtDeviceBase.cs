namespace ThunderboltControlApp.ViewModels
{
    /// <summary>
    /// A device placed on a port by its route string.
    /// </summary>
    public interface ITbtDeviceBase
    {
        byte[] RouteString { get; }
    }

    /// <summary>
    /// A device as the attached devices page shows it.
    /// </summary>
    public interface ITopologyDeviceInfo : ITbtDeviceBase
    {
        string DeviceName { get; }
        bool IsInterdomain { get; }
        string TbtLogo { get; }
        string ConnectionStatus { get; }
        string PowerMode { get; }
    }
}
