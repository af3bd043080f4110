/*
 * Tests for the service registry. They check lookup by concrete type, that the registry returns
 * itself for the locator interface, and that an unregistered interface is reported unavailable.
 * They also check that one instance registered under two types is listed once, and that a lookup
 * matching two instances fails.
 */
using System;
using Velrato.Diagnostics.Interfaces;
using Velrato.Services.Impl;
using Velrato.Services.Interfaces;
using Xunit;

namespace Velrato.Tests
{
    public class ServiceRegistrationLocatorServiceTests
    {
        private class SampleService : Service
        {
        }

        [Fact]
        public void FindsRegisteredServicesByType()
        {
            ServiceRegistrationLocatorService services = new ServiceRegistrationLocatorService();
            SampleService sample = new SampleService();
            services.RegisterService(sample);

            Assert.Same(sample, services.GetRegisteredService<SampleService>());
            // The registry is expected to be registered as a service from construction.
            Assert.Same(services, services.GetRegisteredService<IServiceLocatorService>());
            Assert.False(services.IsServiceAvailable<IMonitorableService>());
        }

        [Fact]
        public void ListsAServiceOnceAndRefusesAnAmbiguousLookup()
        {
            ServiceRegistrationLocatorService services = new ServiceRegistrationLocatorService();
            SampleService sample = new SampleService();
            services.RegisterService(sample);
            // The same instance is registered again under object, which must not create a second
            // entry.
            services.RegisterService((object)sample);

            // The registry comes first and the sample is listed only once, despite being
            // registered twice.
            Assert.Equal(new IServiceImpl[] { services, sample }, services.GetAllRegisteredServices<IServiceImpl>());
            services.RegisterService(new SampleService());
            // A second, distinct SampleService makes the lookup ambiguous, and the registry
            // refuses to pick one.
            Assert.Throws<InvalidOperationException>(() => services.GetRegisteredService<SampleService>());
        }
    }
}
