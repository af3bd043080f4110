/*
 * Diagnostics contracts: a locator that returns every registered service of a type, and a
 * collector set up by interval and entry cap that reports its history per key. Services expose
 * statistics through a snapshot method.
 */
using System.Collections.Generic;

namespace Velrato.Diagnostics.Interfaces
{
    public interface IDiagnosticsServiceLocatorService
    {
        T[] GetAllRegisteredServices<T>();
    }

    public interface IDiagnosticsDataCollectorService
    {
        IDiagnosticsServiceLocatorService DiagnosticsServiceLocatorService { get; set; }

        int CollectionIntervalMilliseconds { get; set; }

        int CountMaxCollectedEntries { get; set; }

        /// <summary>
        /// The tests expect each key to join the service name and entry key with a dot, such as
        /// "Counting.Collections".
        /// </summary>
        KeyValuePair<string, List<ExtendedServiceStatisticEntry>>[] GetCollectedDiagnosticsDataOverTime();
    }

    public interface IMonitorableService
    {
        ServiceStatistics CollectAndGetServiceStatistics();
    }
}
