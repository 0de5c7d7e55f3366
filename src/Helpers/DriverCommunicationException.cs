/*
 * Exception type carrying only a message string, no inner exception.
 */
using System;
namespace ThunderboltControlApp.Helpers
{
    internal sealed class DriverCommunicationException : Exception
    {
        internal DriverCommunicationException(string msg) : base(msg){}
    }
}
