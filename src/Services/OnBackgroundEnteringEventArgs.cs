/*
 * Carries a suspension state and a target type for a background-entering event; handlers can
 * replace the state, but the target is fixed when the event is created.
 */
using System;

namespace ThunderboltControlApp.Services
{
    public sealed class OnBackgroundEnteringEventArgs : EventArgs
    {
        public SuspensionState SuspensionState { get; set; }

        public Type Target { get; private set; }

        public OnBackgroundEnteringEventArgs(SuspensionState suspensionState, Type target)
        {
            SuspensionState = suspensionState;
            Target = target;
        }
    }
}
