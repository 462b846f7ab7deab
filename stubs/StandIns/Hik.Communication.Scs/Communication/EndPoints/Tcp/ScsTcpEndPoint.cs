// Stands in for the SCS library's Hik.Communication.Scs.Communication.EndPoints.Tcp.ScsTcpEndPoint.
namespace Hik.Communication.Scs.Communication.EndPoints.Tcp
{
    /// <summary>
    /// A TCP end point: an address (IP or host name) and a port. Without an address a server
    /// listens on 127.0.0.1 only.
    /// </summary>
    public class ScsTcpEndPoint : ScsEndPoint
    {
        public string IpAddress { get; private set; }

        public int TcpPort { get; private set; }

        public ScsTcpEndPoint(int tcpPort)
        {
            this.TcpPort = tcpPort;
        }

        public ScsTcpEndPoint(string ipAddress, int port)
        {
            this.IpAddress = ipAddress;
            this.TcpPort = port;
        }
    }
}
