/*
 * Wires a service registry to a request engine and registers handlers for three request types. It
 * then registers the engine, a property flattener, a diagnostics collector and a counting service.
 * Dependencies are resolved and setup is run, in that order. Next it runs a nested dispatcher loop
 * for one second so the collector's timed collections can happen on this thread. Finally it shuts
 * the collector down and prints every collected key with its values in collection order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Velrato.Core;
using Velrato.Diagnostics.Interfaces;
using Velrato.Services.Impl;
using Velrato.Services.Interfaces;

namespace Velrato.Example
{
    public class CounterService : Service, IMonitorableService
    {
        /// <summary>
        /// Number of snapshots taken so far; it is bumped before the snapshot is built, so the
        /// first snapshot reports 1.
        /// </summary>
        private int m_collections;

        public ServiceStatistics CollectAndGetServiceStatistics()
        {
            m_collections++;
            ServiceStatistics statistics = new ServiceStatistics { ServiceName = "CounterService" };
            statistics.ServiceStatisticEntries.Add(new ServiceStatisticEntry { Key = "Collections", Value = m_collections });
            return statistics;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ServiceRegistrationLocatorService services = new ServiceRegistrationLocatorService();
            RequestHandlerEngine engine = new RequestHandlerEngine(services);
            engine.RegisterRequestHandler(new ResolveDependenciesRequestHandler());
            engine.RegisterRequestHandler(new ResolveServicesDependenciesRequestHandler());
            engine.RegisterRequestHandler(new SetupServicesRequestHandler());

            // Collects every 100 ms and keeps at most 5 entries per key, so only the latest five
            // counts are printed.
            DiagnosticsDataCollectorService collector = new DiagnosticsDataCollectorService { CollectionIntervalMilliseconds = 100, CountMaxCollectedEntries = 5 };
            // The engine is itself a service, so it can be looked up like any other registered
            // service.
            services.RegisterService(engine);
            services.RegisterService(new ObjectHierarchyFlattenerService());
            services.RegisterService(collector);
            services.RegisterService(new CounterService());

            // Fills service dependencies before setup runs, so setup finds them already filled.
            engine.Process(new ResolveServicesDependenciesRequest());
            engine.Process(new SetupServicesRequest());

            // Dispatcher.PushFrame blocks here and pumps the dispatcher queue until frame.Continue
            // becomes false.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer stopTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
            // The timer stops itself on its first tick, about one second later, and that ends the
            // frame.
            stopTimer.Tick += delegate { stopTimer.Stop(); frame.Continue = false; };
            stopTimer.Start();
            Dispatcher.PushFrame(frame);
            // Stops further collection before the history is read, so the printed values stay
            // fixed.
            collector.DoShutdown();

            foreach (KeyValuePair<string, List<ExtendedServiceStatisticEntry>> data in collector.GetCollectedDiagnosticsDataOverTime())
            {
                Console.Write(data.Key + ":");
                foreach (ExtendedServiceStatisticEntry entry in data.Value)
                {
                    Console.Write(" " + entry.ServiceStatisticEntry.Value);
                }

                Console.WriteLine();
            }
        }
    }
}
