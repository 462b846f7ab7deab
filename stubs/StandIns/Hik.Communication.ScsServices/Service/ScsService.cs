// Stands in for the SCS library's Hik.Communication.ScsServices.Service.ScsService.
using System;

namespace Hik.Communication.ScsServices.Service
{
    /// <summary>
    /// Base class of the service objects an application hosts.
    /// </summary>
    public abstract class ScsService
    {
        [ThreadStatic]
        internal static IScsServiceClient Caller;

        /// <summary>
        /// The client whose call is being served on this thread.
        /// </summary>
        protected IScsServiceClient CurrentClient
        {
            get { return Caller; }
        }
    }
}
