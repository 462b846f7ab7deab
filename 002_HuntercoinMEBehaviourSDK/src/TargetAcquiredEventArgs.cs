using System;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Passes a TargetAcquired value to event handlers. The constructor does not check it for null.
    /// </summary>
    public class TargetAcquiredEventArgs : EventArgs
    {
        public TargetAcquired AcquiredTarget { get; set; }

        public TargetAcquiredEventArgs(TargetAcquired acquiredTarget)
        {
            this.AcquiredTarget = acquiredTarget;
        }
    }
}
