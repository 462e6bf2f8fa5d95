/*
 * Checks the locator's registry-backed answers, with TestRegistry laying out AppServer subkeys
 * whose ports follow the order in which they are written.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace Huxley.ServerLocator.Model.Tests
{
    public class ServerLocatorTests
    {
        [Fact]
        public void GetServerPortNumberGivesTheVersionsPortAndTheHighestForNone()
        {
            // The ports are 9000, 9001 and 9002 in argument order. Null and empty resolve to
            // 10.1.0, the highest by Version comparison; by string order "9.0.3" would win.
            TestRegistry.SetAppServers("4.2.0", "10.1.0", "9.0.3");
            var locator = new ServiceImplementations.ServerLocator();

            Assert.Equal(9002, locator.GetServerPortNumber("9.0.3"));
            Assert.Equal(9001, locator.GetServerPortNumber(null));
            Assert.Equal(9001, locator.GetServerPortNumber(""));
            // A version with no subkey yields null rather than a fault.
            Assert.Null(locator.GetServerPortNumber("5.0.0"));
        }

        [Fact]
        public void GetLibraryServerPortNumberGivesTheLibraryServersPort()
        {
            TestRegistry.SetPort("LibraryServer", 8740);

            Assert.Equal(8740, new ServiceImplementations.ServerLocator().GetLibraryServerPortNumber());
        }

        [Fact]
        public void GetInstalledServersVersionListsEveryVersionAndFaultsOnABadName()
        {
            TestRegistry.SetAppServers("4.2.0", "10.1.0");
            var locator = new ServiceImplementations.ServerLocator();

            // Sorted first, because the order of the subkeys is not assumed.
            Assert.Equal(new[] { new Version(4, 2, 0), new Version(10, 1, 0) }, locator.GetInstalledServersVersion().OrderBy(v => v));

            // "latest" is not a parseable Version, so the call is expected to surface as a
            // FaultException with a fixed message.
            TestRegistry.SetAppServers("4.2.0", "latest");
            var fault = Assert.Throws<FaultException>(() => locator.GetInstalledServersVersion());
            Assert.Equal("Caught Exception while getting an array of installed servers version from registry", fault.Message);
        }
    }
}
