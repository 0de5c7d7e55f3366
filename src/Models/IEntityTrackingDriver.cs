using System.Threading.Tasks;

namespace ThunderboltControlApp.Models
{
    /// <summary>
    /// What a DriverTracker calls back as drivers come and go.
    /// </summary>
    public interface IEntityTrackingDriver
    {
        Task OnDriverAddedAsync(IDriverCommunicator drv);
        Task OnDriverRemovedAsync(IDriverCommunicator drv);
        void AddDriverEventListeners(IDriverCommunicator drv);
        void RemoveDriverEventListeners(IDriverCommunicator drv);
    }
}
