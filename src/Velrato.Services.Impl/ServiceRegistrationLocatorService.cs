/*
 * Holds every registered object in one list and answers lookups by testing each entry against the
 * requested type, in registration order. The constructor registers the instance itself, so it can
 * be found and injected under any of the locator interfaces it implements. Registration skips an
 * object the list already contains according to Equals. Single lookups expect at most one match,
 * while the array lookups return every match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrato.Core.Interfaces;
using Velrato.Core;
using Velrato.Services.Interfaces;
using Velrato.Diagnostics.Interfaces;

namespace Velrato.Services.Impl
{
    public class ServiceRegistrationLocatorService : Service, IServiceRegistrationService, IServiceLocatorService, IDiagnosticsServiceLocatorService
    {
        public ServiceRegistrationLocatorService()
        {
            RegisterService<ServiceRegistrationLocatorService>(this);
        }

        /// <summary>
        /// Holds every registered object in insertion order. All lookups scan this list.
        /// </summary>
        private readonly List<object> m_availableServices = new List<object>();

        #region IServiceLocator Members

        public TServiceType GetRegisteredService<TServiceType>() where TServiceType : class
        {
            // Each entry is tested with "is", so a request for an interface matches every
            // registered implementation of it.
            var registeredServices = m_availableServices.Where(service => service is TServiceType);
            object[] objects = registeredServices.ToArray();
            // If two registered objects implement the requested type, this assertion fails instead
            // of picking one. GetRegisteredServices or GetAllRegisteredServices return every
            // match.
            Check.AssertException(objects.Length <= 1, "no more than one service should be available of type : " + typeof(TServiceType));
            if (objects.Length == 0)
            {
                return default(TServiceType);
            }
            else
            {
                return objects[0] as TServiceType;
            }
        }

        #endregion

        #region IServiceRegistrationService Members
        public TServiceType[] GetRegisteredServices<TServiceType>() where TServiceType : class
        {
            List<TServiceType> services = new List<TServiceType>();

            var availableServices = m_availableServices.Where(service => service is TServiceType).ToArray();
            foreach (var availableService in availableServices)
            {
                services.Add(availableService as TServiceType);
            }

            return services.ToArray();
        }

        /// <summary>
        /// Built on GetRegisteredService, so when two services match it hits the same assertion
        /// instead of returning true.
        /// </summary>
        public bool IsServiceAvailable<TServiceType>() where TServiceType : class
        {
            return (GetRegisteredService<TServiceType>() != null);
        }

        /// <summary>
        /// The type argument only constrains the call. The object is stored as is, and a later
        /// lookup can match it under any type it implements.
        /// </summary>
        public void RegisterService<TServiceType>(TServiceType service) where TServiceType : class
        {
            if (!m_availableServices.Contains(service))
            {
                m_availableServices.Add(service);
            }
        }

        public void RegisterService(Object service)
        {
            if (!m_availableServices.Contains(service))
            {
                m_availableServices.Add(service);
            }
        }

        /// <summary>
        /// Returns the first registered object assignable to the given runtime type, or null when
        /// none is assignable.
        /// </summary>
        private Object GetRegisteredService(Type t)
        {
            foreach (Object service in m_availableServices)
            {
                if (t.IsAssignableFrom(service.GetType()))
                {
                    return service;
                }
            }

            return null;
        }

        protected object[] GetRegisteredServices()
        {
            return m_availableServices.ToArray();
        }

        /// <summary>
        /// Has no class constraint, so it also accepts value types. Objects already added to the
        /// result are skipped, so each distinct object appears once, in registration order.
        /// </summary>
        public T[] GetAllRegisteredServices<T>()
        {
            List<T> services = new List<T>();
            foreach (object availableService in m_availableServices)
            {
                if (!(availableService is T) || services.Contains((T)availableService))
                {
                    continue;
                }

                services.Add((T)availableService);
            }

            return services.ToArray();
        }
        #endregion
    }
}
