namespace Huxley.ServerLocator.Model.ServiceHosts
{
    /// <summary>
    /// Interface for recovering the fault stats as part of the Host recovery process
    /// </summary>
    public interface IServiceHostFaultStats
    {
        int MaxFaultRetries { get; }
        /// <summary>
        /// Recovery copies this value onto replacement hosts, so it counts faults across the whole
        /// run.
        /// </summary>
        int FaultedCount { get; set; }
    }
}
