/*
 * Declares the server manager's operations: search, lookup by UDN, removal and observer
 * registration.
 */
using System.Collections.Generic;

namespace DMCStack.MediaServer
{
    public interface IServerManager
    {
        ICollection<IServerManagerCallback> Observers { get; }
        void FindServers();
        Server FindByUDN(string uniqueDeviceName);
        void ServerRemove(string uniqueDeviceName);
        void ReportRemoval(Server server);
    }
}
