/*
 * Event args that carry the DriverEvent read from the driver to the communicator's event handlers.
 */
using drivers_api;
using System;
using Windows.Security.Cryptography.Core;

namespace ThunderboltControlApp.Models
{
    public class DriverEventArgs : EventArgs
    {
        public DriverEvent EventFromDriver { get; private set; }

        public DriverEventArgs(DriverEvent e)
        {
            EventFromDriver = e;
        }
    }


}
