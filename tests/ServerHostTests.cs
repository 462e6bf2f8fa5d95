/*
 * Drives the shared host rules through a one-operation echo contract. EchoHost builds a single
 * EchoServiceHost through ServiceHostFactory and files it in ServiceHosts under its service type.
 * Each test first writes the ServerLocator port into the test registry, and the assertions expect
 * the endpoint address to be built from that port. The three tests cover opening and closing the
 * endpoint, the failure when the port is missing, and the counted restarts after faults.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using Huxley.ServerLocator.Model.Host;
using Huxley.ServerLocator.Model.ServiceHosts;
using Xunit;

namespace Huxley.ServerLocator.Model.Tests
{
    /// <summary>
    /// Mono cannot describe IServerLocator, so the host rules are driven through a contract with
    /// plain operation names.
    /// </summary>
    public class ServerHostTests
    {
        [ServiceContract]
        public interface IEcho
        {
            [OperationContract]
            string Echo(string text);
        }

        public class EchoService : IEcho
        {
            public string Echo(string text) { return text; }
        }

        public class EchoServiceHost : HuxleyServiceHostBase<IEcho, EchoService>
        {
            public void RaiseFault() { Fault(); }
        }

        public class EchoHost : ServerHostBase
        {
            protected override void CreateServiceHosts()
            {
                var host = ServiceHostFactory.CreateServiceHost<EchoServiceHost>();
                ServiceHosts.TryAdd(host.Description.ServiceType, host);
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port. The listener is stopped again
        /// so the host can bind the same port, which is then stored as the ServerLocator port.
        /// </summary>
        private static int SetFreeServerLocatorPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            TestRegistry.SetPort("ServerLocator", port);
            return port;
        }

        [Fact]
        public void StartServicesOpensTheEndpointAndStopServicesClosesIt()
        {
            string address = "http://localhost:" + SetFreeServerLocatorPort() + "/IEcho";
            var host = new EchoHost();
            host.StartServices();
            // The dictionary key is the service implementation type, matching the TryAdd in
            // EchoHost.
            var serviceHost = host.ServiceHosts[typeof(EchoService)];

            Assert.Equal(CommunicationState.Opened, serviceHost.State);
            Assert.Equal(new Uri(address), serviceHost.Description.Endpoints.Single().Address.Uri);
            var factory = new ChannelFactory<IEcho>(new BasicHttpBinding(), address);
            // A real round-trip call shows that the endpoint answers, not only that it reports
            // Opened.
            Assert.Equal("hello", factory.CreateChannel().Echo("hello"));
            factory.Close();

            host.StopServices();
            Assert.Equal(CommunicationState.Closed, serviceHost.State);
            // StopServices is expected both to close each host and to empty the dictionary.
            Assert.Empty(host.ServiceHosts);
        }

        [Fact]
        public void NoServerLocatorPortThrowsAndReachesTheEventLog()
        {
            // Null deletes the PortNumber value but leaves the key in place.
            TestRegistry.SetPort("ServerLocator", null);

            // The host's own message arrives wrapped in TargetInvocationException, so it is read
            // from InnerException. Every file in Mono's local event log is then scanned for the
            // same text.
            var error = Assert.Throws<TargetInvocationException>(() => new EchoHost().StartServices());
            Assert.Equal(Constants.HuxleyServiceHostBase_CannotFindServerLocatorPortNumber, error.InnerException.Message);
            Assert.Contains(Directory.GetFiles(TestRegistry.EventLogFolder, "*", SearchOption.AllDirectories),
                file => File.ReadAllText(file).Contains(Constants.HuxleyServiceHostBase_CannotFindServerLocatorPortNumber));
        }

        [Fact]
        public void EachFaultRestartsTheHostUntilMaxFaultRetries()
        {
            SetFreeServerLocatorPort();
            using (var host = new EchoHost())
            {
                host.StartServices();
                // Four faults in a row. Each of the first three replaces the entry with a new
                // opened host whose FaultedCount equals the faults so far. The fourth leaves the
                // faulted instance in place, so the limit seen here is three restarts.
                for (int fault = 1; fault <= 4; fault++)
                {
                    // The entry is fetched again on each round because a restart swaps in a new
                    // instance.
                    var faulted = (EchoServiceHost)host.ServiceHosts[typeof(EchoService)];
                    // Mono raises Faulted, then throws from its own check on OnFaulted.
                    Assert.Throws<InvalidOperationException>(() => faulted.RaiseFault());
                    var current = host.ServiceHosts[typeof(EchoService)];

                    if (fault <= 3)
                    {
                        Assert.NotSame(faulted, current);
                        Assert.Equal(CommunicationState.Opened, current.State);
                        Assert.Equal(fault, ((IServiceHostFaultStats)current).FaultedCount);
                    }
                    else
                    {
                        Assert.Same(faulted, current);
                    }
                }
            }
        }
    }
}
