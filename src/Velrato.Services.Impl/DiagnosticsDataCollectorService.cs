/*
 * Keeps a rolling history of statistics from every monitorable service, sampled on a
 * background-priority dispatcher timer. DoSetup starts the timer and DoShutdown stops it. Each
 * tick asks the injected diagnostics locator for every IMonitorableService and appends each of its
 * statistic entries to a list keyed by service name and entry key, trimming the oldest entry once
 * the list exceeds CountMaxCollectedEntries. The locator property has to be filled before the
 * first tick, and the interval has to be set before DoSetup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Velrato.Services.Interfaces;
using Velrato.Diagnostics.Interfaces;

namespace Velrato.Services.Impl
{
    public class DiagnosticsDataCollectorService : Service, IDiagnosticsDataCollectorService
    {
        private IDiagnosticsServiceLocatorService m_diagnosticsServiceLocatorService;
        #region IDiagnosticsDataCollectorService Members

        /// <summary>
        /// The ServiceRequest attribute marks this property for filling by
        /// ResolveDependenciesRequestHandler, which sets it to the first registered service
        /// assignable to the property type.
        /// </summary>
        [ServiceRequest]
        public IDiagnosticsServiceLocatorService DiagnosticsServiceLocatorService
        {
            get { return m_diagnosticsServiceLocatorService; }
            set { m_diagnosticsServiceLocatorService = value; }
        }

        private int m_collectionIntervalMilliseconds;
        /// <summary>
        /// Read only in DoSetup, so a change made after setup does not alter the running timer.
        /// </summary>
        public int CollectionIntervalMilliseconds
        {
            get { return m_collectionIntervalMilliseconds; }
            set { m_collectionIntervalMilliseconds = value; }
        }
        private int m_countMaxCollectedEntries;
        public int CountMaxCollectedEntries
        {
            get { return m_countMaxCollectedEntries; }
            set { m_countMaxCollectedEntries = value; }
        }
        /// <summary>
        /// The array is a fresh snapshot of the pairs, but each List in it is the same instance the
        /// timer keeps appending to and trimming.
        /// </summary>
        public KeyValuePair<string, List<ExtendedServiceStatisticEntry>>[] GetCollectedDiagnosticsDataOverTime()
        {
            return m_data.ToArray();
        }

        #endregion

        public DiagnosticsDataCollectorService()
        {
            // With these defaults each key holds at most 100 samples taken 2000 ms apart, which is
            // about 200 seconds of history.
            CollectionIntervalMilliseconds = 2000;
            CountMaxCollectedEntries = 100;
        }
        readonly Dictionary<string, List<ExtendedServiceStatisticEntry>> m_data = new Dictionary<string, List<ExtendedServiceStatisticEntry>>();
        DispatcherTimer m_worker = new DispatcherTimer();

        public override void DoSetup()
        {
            base.DoSetup();
            // A DispatcherTimer created without an explicit dispatcher ticks on the current
            // thread's dispatcher, so OnWorkerTick runs on the thread that called DoSetup and
            // never runs at the same time as other work on that dispatcher.
            m_worker = new DispatcherTimer(DispatcherPriority.Background);
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so 2000
            // gives a two-second interval.
            m_worker.Interval = new TimeSpan(0, 0, 0, 0, CollectionIntervalMilliseconds);
            m_worker.Tick += OnWorkerTick;
            m_worker.Start();
        }

        public override void DoShutdown()
        {
            base.DoShutdown();
            m_worker.Tick -= OnWorkerTick;
            m_worker.Stop();
        }

        private void OnWorkerTick(object sender, EventArgs e)
        {
            // The services are looked up again on every tick, so services registered after setup
            // are sampled from their next tick on.
            foreach (IMonitorableService monitorableService in DiagnosticsServiceLocatorService.GetAllRegisteredServices<IMonitorableService>())
            {
                ServiceStatistics serviceStatistics = monitorableService.CollectAndGetServiceStatistics();
                foreach (ServiceStatisticEntry serviceStatisticEntry in serviceStatistics.ServiceStatisticEntries)
                {
                    // For a service named "Cache" with an entry keyed "Hits", the key is
                    // "Cache.Hits". Two services reporting the same name and entry key share one
                    // list.
                    var key = serviceStatistics.ServiceName + "." + serviceStatisticEntry.Key;
                    if (!m_data.ContainsKey(key))
                    {
                        m_data.Add(key, new List<ExtendedServiceStatisticEntry>());
                    }

                    List<ExtendedServiceStatisticEntry> statisticsEntries = m_data[key];
                    // The whole ServiceStatistics object is stored alongside the entry so that
                    // each sample keeps its originating snapshot.
                    statisticsEntries.Add(new ExtendedServiceStatisticEntry
                    {
                        ServiceStatisticEntry = serviceStatisticEntry,
                        ServiceStatistics = serviceStatistics
                    });

                    // With a cap of 100, the 101st add pushes Count to 101 and the oldest sample
                    // at index 0 is dropped.
                    if (m_data[key].Count > CountMaxCollectedEntries)
                    {
                        m_data[key].RemoveAt(0);
                    }
                }
            }
        }
    }
}
