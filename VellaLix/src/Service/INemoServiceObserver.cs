using VellaLix.Module.WebSocket;

namespace VellaLix.Service
{
    /// <summary>
    /// What the access server pushes to the client (connection state, notifications, meeting control), handed to
    /// the observer given to NemoServiceFactory.createNemoService; the members are IAccessMgrCallbacks'.
    /// </summary>
    public interface INemoServiceObserver : IAccessMgrCallbacks
    {
    }
}
