/*
 * Each test builds a fresh registry and engine with three handlers and a flattener service, then
 * drives the engine with requests. The tests check property injection, including a private
 * property on a base class and an optional dependency left empty. They also check that a missing
 * required service is refused, that services get their dependencies and are set up once, that the
 * collector's history is capped and stops after shutdown, and that a request without a handler is
 * refused.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Velrato.Core;
using Velrato.Diagnostics.Interfaces;
using Velrato.Services.Impl;
using Velrato.Services.Interfaces;
using Velrato.Utils.Interfaces;
using Xunit;

namespace Velrato.Tests
{
    public class RequestHandlerEngineTests
    {
        /// <summary>
        /// Counts setup calls and snapshot calls, so the tests can assert how often the engine and
        /// the collector reached it.
        /// </summary>
        public class CountingService : Service, IMonitorableService
        {
            private int m_setups;
            public int Setups
            {
                get { return m_setups; }
            }

            private int m_collections;
            public int Collections
            {
                get { return m_collections; }
            }

            public override void DoSetup()
            {
                m_setups++;
            }

            public ServiceStatistics CollectAndGetServiceStatistics()
            {
                m_collections++;
                ServiceStatistics statistics = new ServiceStatistics { ServiceName = "Counting" };
                statistics.ServiceStatisticEntries.Add(new ServiceStatisticEntry { Key = "Collections", Value = m_collections });
                return statistics;
            }
        }

        /// <summary>
        /// Its marked property is private and declared on the base class, so it is reachable only
        /// by walking the type hierarchy. ResolvedFlattener exposes what was injected.
        /// </summary>
        public class RequestingBase
        {
            private IObjectHierarchyFlattenerService m_flattener;
            [ServiceRequest]
            private IObjectHierarchyFlattenerService Flattener
            {
                get { return m_flattener; }
                set { m_flattener = value; }
            }

            public IObjectHierarchyFlattenerService ResolvedFlattener
            {
                get { return m_flattener; }
            }
        }

        public class Requesting : RequestingBase
        {
            private IMonitorableService m_monitorable;
            /// <summary>
            /// Optional, and no IMonitorableService is registered in that test, so resolution must
            /// leave this null instead of failing.
            /// </summary>
            [ServiceRequest(IsOptional = true)]
            public IMonitorableService Monitorable
            {
                get { return m_monitorable; }
                set { m_monitorable = value; }
            }
        }

        public class RequiringMonitorable
        {
            private IMonitorableService m_monitorable;
            /// <summary>
            /// Same service type as in Requesting but required, which drives the refusal test.
            /// </summary>
            [ServiceRequest]
            public IMonitorableService Monitorable
            {
                get { return m_monitorable; }
                set { m_monitorable = value; }
            }
        }

        /// <summary>
        /// xUnit creates a new instance of the test class for every test, so no registrations leak
        /// between tests.
        /// </summary>
        private readonly ServiceRegistrationLocatorService m_services = new ServiceRegistrationLocatorService();
        private readonly RequestHandlerEngine m_engine;

        public RequestHandlerEngineTests()
        {
            m_engine = new RequestHandlerEngine(m_services);
            m_engine.RegisterRequestHandler(new ResolveDependenciesRequestHandler());
            m_engine.RegisterRequestHandler(new ResolveServicesDependenciesRequestHandler());
            m_engine.RegisterRequestHandler(new SetupServicesRequestHandler());
            m_services.RegisterService(m_engine);
            m_services.RegisterService(new ObjectHierarchyFlattenerService());
        }

        /// <summary>
        /// Runs a nested dispatcher loop on the test thread for the given time, so timer-driven
        /// work posted to this dispatcher can run; it returns once the self-stopping timer ticks.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer stopTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            stopTimer.Tick += delegate { stopTimer.Stop(); frame.Continue = false; };
            stopTimer.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void ResolveDependenciesFillsRequestedPropertiesAndLeavesMissingOptionalOnesEmpty()
        {
            Requesting requesting = new Requesting();
            m_engine.Process(new ResolveDependenciesRequest { ResolveMyReferences = requesting });

            // The private base-class property received the very instance that the registry returns
            // for the interface.
            Assert.Same(m_services.GetRegisteredService<IObjectHierarchyFlattenerService>(), requesting.ResolvedFlattener);
            Assert.Null(requesting.Monitorable);
        }

        [Fact]
        public void ResolveDependenciesRefusesAMissingRequiredService()
        {
            ResolveDependenciesRequest request = new ResolveDependenciesRequest { ResolveMyReferences = new RequiringMonitorable() };
            // A missing required service surfaces as ArgumentNullException from the engine call.
            Assert.Throws<ArgumentNullException>(() => m_engine.Process(request));
        }

        [Fact]
        public void ResolveServicesDependenciesFillsEveryService()
        {
            DiagnosticsDataCollectorService collector = new DiagnosticsDataCollectorService();
            m_services.RegisterService(collector);
            m_engine.Process(new ResolveServicesDependenciesRequest());

            // The registry answers for the locator type itself, so the collector is handed the
            // registry.
            Assert.Same(m_services, collector.DiagnosticsServiceLocatorService);
        }

        [Fact]
        public void SetupServicesSetsEveryServiceUp()
        {
            CountingService first = new CountingService();
            CountingService second = new CountingService();
            m_services.RegisterService(first);
            m_services.RegisterService(second);
            m_engine.Process(new SetupServicesRequest());

            // Both instances of the same type were set up exactly once, so setup visits each
            // registered instance and not each type.
            Assert.Equal(1, first.Setups);
            Assert.Equal(1, second.Setups);
        }

        [Fact]
        public void CollectorKeepsACappedHistoryUntilShutdown()
        {
            CountingService counting = new CountingService();
            DiagnosticsDataCollectorService collector = new DiagnosticsDataCollectorService { CollectionIntervalMilliseconds = 50, CountMaxCollectedEntries = 3 };
            m_services.RegisterService(collector);
            m_services.RegisterService(counting);
            m_engine.Process(new ResolveServicesDependenciesRequest());
            m_engine.Process(new SetupServicesRequest());

            // At a 50 ms interval, one second gives well over three collections; the test only
            // requires more than three.
            Pump(1000);
            collector.DoShutdown();
            // The count is taken right after shutdown; it must not change during the following 300
            // ms pump, which shows collection has stopped.
            int collections = counting.Collections;
            Pump(300);

            // Single requires exactly one key: the collector itself must not add statistics.
            var data = collector.GetCollectedDiagnosticsDataOverTime().Single();
            Assert.Equal("Counting.Collections", data.Key);
            // The cap of 3 keeps only the newest values, e.g. if collections is 18, the history
            // holds 16, 17 and 18 in that order.
            Assert.Equal(new object[] { collections - 2, collections - 1, collections }, data.Value.Select(entry => entry.ServiceStatisticEntry.Value));
            Assert.True(collections > 3);
            Assert.Equal(collections, counting.Collections);
        }

        [Fact]
        public void RequestWithoutHandlerIsRefused()
        {
            RequestHandlerEngine engine = new RequestHandlerEngine(m_services);
            // A new engine has no handlers, so even a known request type is refused.
            Assert.Throws<InvalidOperationException>(() => engine.Process(new SetupServicesRequest()));
        }
    }
}
