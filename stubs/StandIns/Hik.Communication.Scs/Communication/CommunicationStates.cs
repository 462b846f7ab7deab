// Stands in for the SCS library's Hik.Communication.Scs.Communication.CommunicationStates.
namespace Hik.Communication.Scs.Communication
{
    public enum CommunicationStates
    {
        Connected,
        Disconnected
    }
}
