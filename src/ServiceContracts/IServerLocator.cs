/*
 * WCF service contract for querying server port numbers and the versions of installed servers.
 */
using System;
using System.ServiceModel;

namespace Huxley.ServerLocator.Model.ServiceContracts
{
    [ServiceContract]
    public interface IServerLocator
    {
        /// <summary>
        /// Each explicit Name sets the operation's name on the wire, separate from the C# method
        /// name.
        /// </summary>
        [OperationContract(Name = "GetServerPortNumber(System.String)")]
        int? GetServerPortNumber(string productVersion);

        [OperationContract(Name = "GetLibraryServerPortNumber()")]
        int? GetLibraryServerPortNumber();

        [OperationContract(Name = "GetInstalledServersVersion()")]
        Version[] GetInstalledServersVersion();
    }
}
