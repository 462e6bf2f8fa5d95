/*
 * Sandboxes Mono's machine registry and event log in a fresh folder per run and writes the Huxley
 * keys. Test parallelism is off because every test shares this one registry.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Huxley.ServerLocator.Model.Tests
{
    /// <summary>
    /// Points Mono's machine registry and event log at folders of the tests' own, and writes the
    /// Huxley entries that the code reads.
    /// </summary>
    internal static class TestRegistry
    {
        internal const string HuxleyKey = @"SOFTWARE\VALNEVIK\Huxley\";
        internal static readonly string EventLogFolder;

        static TestRegistry()
        {
            // A new GUID folder per run keeps keys and logs from earlier runs out.
            var folder = Path.Combine(Path.GetTempPath(), "huxley-tests-" + Guid.NewGuid().ToString("N"));
            EventLogFolder = Path.Combine(folder, "eventlog");
            // Each test touches TestRegistry before building a host, so these variables are set
            // before the code under test reads the registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
        }

        internal static void SetPort(string keyName, int? port)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(HuxleyKey + keyName))
            {
                // Passing false makes deleting an absent value a no-op.
                if (port == null) key.DeleteValue("PortNumber", false);
                else key.SetValue("PortNumber", port.Value, RegistryValueKind.DWord);
            }
        }

        internal static void SetAppServers(params string[] versions)
        {
            // Clearing the whole AppServer tree makes each call replace the installed versions
            // rather than add to them; false tolerates a missing tree.
            Registry.LocalMachine.DeleteSubKeyTree(HuxleyKey + "AppServer", false);
            for (int i = 0; i < versions.Length; i++)
            {
                // The port is 9000 plus the index, so the first version listed gets 9000.
                SetPort(@"AppServer\" + versions[i], 9000 + i);
            }
        }
    }
}
