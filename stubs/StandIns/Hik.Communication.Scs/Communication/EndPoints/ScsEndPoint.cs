// Stands in for the SCS library's Hik.Communication.Scs.Communication.EndPoints.ScsEndPoint.
namespace Hik.Communication.Scs.Communication.EndPoints
{
    /// <summary>
    /// Where a server listens or a client connects.
    /// </summary>
    public abstract class ScsEndPoint
    {
    }
}
