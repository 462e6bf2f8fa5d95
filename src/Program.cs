using System;
using Huxley.ServerLocator.Model.Host;

namespace Huxley.ServerLocator.Model
{
    /// <summary>
    /// Starts the Server Locator host from the console and stops it when Enter is pressed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var host = new ServerLocatorHost())
            {
                host.StartServices();
                foreach (var serviceHost in host.ServiceHosts.Values)
                {
                    Console.WriteLine("{0} {1}", serviceHost.Description.Endpoints[0].Address, serviceHost.State);
                }
                Console.ReadLine();
            }
        }
    }
}
