/*
 * Defines the requests and handlers that wire registered services together and start them.
 * ResolveDependenciesRequestHandler takes one object, walks its properties through the object
 * hierarchy flattener service, and sets each property marked with ServiceRequest to the first
 * registered IServiceImpl assignable to the property's type.
 * ResolveServicesDependenciesRequestHandler sends that request through the local engine for every
 * registered IServiceImpl. SetupServicesRequestHandler calls DoSetup on every registered
 * IServiceImpl. Nothing in these handlers orders the two requests, so the sender decides whether
 * properties are injected before DoSetup runs.
 */
using System;
using Velrato.Core.Interfaces;
using Velrato.Diagnostics.Interfaces;
using Velrato.Services.Interfaces;
using Velrato.Utils.Interfaces;
using System.Reflection;

namespace Velrato.Services.Impl
{
    /// <summary>
    /// Carries the object whose ServiceRequest properties are to be filled. ToString embeds that
    /// object's own ToString text.
    /// </summary>
    public class ResolveDependenciesRequest : IRequest
    {
        #region IRequest Members

        private object m_resolveMyReferences;
        public Object ResolveMyReferences
        {
            get { return m_resolveMyReferences; }
            set { m_resolveMyReferences = value; }
        }

        #endregion
        
        public override string ToString()
        {
            return "Resolve dependencies for object: " + ResolveMyReferences;
        }
    }

    public class ResolveDependenciesRequestHandler : RequestHandler<ResolveDependenciesRequest>
    {
        private IObjectHierarchyFlattenerService m_objectHierarchyFlattenerService;
        /// <summary>
        /// If no flattener has been assigned, it is fetched from the locator on the first request
        /// and reused for every later one.
        /// </summary>
        public IObjectHierarchyFlattenerService ObjectHierarchyFlattenerService
        {
            get { return m_objectHierarchyFlattenerService; }
            set { m_objectHierarchyFlattenerService = value; }
        }

        protected override object OnProcessRequest(ResolveDependenciesRequest request, IServiceLocatorService serviceLocator)
        {
            Check.AssertException(serviceLocator.IsServiceAvailable<IDiagnosticsServiceLocatorService>(), "IDiagnosticsServiceLocatorService has to be available");

            var diagnosticsServiceLocatorService = serviceLocator.GetRegisteredService<IDiagnosticsServiceLocatorService>();
            // Only IServiceImpl instances are candidates for injection, so an object registered
            // without implementing IServiceImpl is never injected into a property.
            IServiceImpl[] services = diagnosticsServiceLocatorService.GetAllRegisteredServices<IServiceImpl>();
            if (ObjectHierarchyFlattenerService == null)
            {
                Check.AssertException(serviceLocator.IsServiceAvailable<IObjectHierarchyFlattenerService>(), "requires IObjectHierarchyFlattenerService");
                ObjectHierarchyFlattenerService = serviceLocator.GetRegisteredService<IObjectHierarchyFlattenerService>();
            }

            ResolveReferences(request.ResolveMyReferences, services);

            // Returns true whenever the assertions pass, including when the object had nothing to
            // resolve.
            return true;
        }
        private void ResolveReferences(object obj, IService[] services)
        {
            // Null and value-type targets are skipped without any change.
            if (obj == null || obj is System.ValueType)
            {
                return;
            }

            PropertyInfo[] props = ObjectHierarchyFlattenerService.GetAllProperties(obj.GetType());
            for (int i = 0; i < props.Length; i++)
            {
                PropertyInfo propertyInfo = props[i];
                // Passing true includes inherited attributes, so a ServiceRequest declared on an
                // overridden base property is also honoured.
                object[] attributes = propertyInfo.GetCustomAttributes(true);
                for (int j = 0; j < attributes.Length; j++)
                {
                    // Every custom attribute derives from Attribute, so this cast holds for every
                    // element.
                    Attribute attribute = (Attribute)attributes[j];
                    if (attribute is ServiceRequest)
                    {
                        // Services are scanned in registration order, so when two services fit the
                        // property type, the one registered first is injected.
                        Object registeredService = GetRegisteredService(propertyInfo.PropertyType, services);
                        if (registeredService == null && !(attribute as ServiceRequest).IsOptional)
                        {
                            // This line is reached only when the value is null, and the message
                            // names both the missing type and the object that asked for it.
                            Check.ArgumentNotNull(registeredService, "service not found:" + propertyInfo.PropertyType + ", has been requested by " + obj.GetType());
                        }

                        // For an optional request with no match, the property is set to null,
                        // which overwrites any value it already held.
                        propertyInfo.SetValue(obj, registeredService, null);
                    }
                }
            }
        }

        private Object GetRegisteredService(Type t, IService[] services)
        {
            foreach (IService service in services)
            {
                // IsAssignableFrom lets a property of interface or base type match any registered
                // implementation or subclass.
                if (t.IsAssignableFrom(service.GetType()))
                {
                    return service;
                }
            }

            return null;
        }

    }
    
    /// <summary>
    /// A request with no data: sending it triggers dependency resolution for all services.
    /// </summary>
    [Serializable]
    public class ResolveServicesDependenciesRequest : IRequest
    {
        
    }

    public class ResolveServicesDependenciesRequestHandler : RequestHandler<ResolveServicesDependenciesRequest>
    {
        protected override object OnProcessRequest(ResolveServicesDependenciesRequest request, IServiceLocatorService serviceLocator)
        {
            Check.AssertException(serviceLocator.IsServiceAvailable<IDiagnosticsServiceLocatorService>(), "IDiagnosticsServiceLocatorService has to be available");

            var diagnosticsServiceLocatorService = serviceLocator.GetRegisteredService<IDiagnosticsServiceLocatorService>();
            // Unlike the diagnostics locator, the engine locator is not checked for availability
            // before it is used.
            var requestProcessingEngineLocatorService = serviceLocator.GetRegisteredService<Velrato.Core.Internal.IRequestHandlerEngineLocatorService>();
            var services = diagnosticsServiceLocatorService.GetAllRegisteredServices<IServiceImpl>();
            foreach (IServiceImpl service in services)
            {
                // Each service goes through the same resolution as a single
                // ResolveDependenciesRequest, one after another, in the locator's registration
                // order.
                requestProcessingEngineLocatorService.GetLocalEngine().Process(new ResolveDependenciesRequest { ResolveMyReferences = service });
            }
            return true;
        }
    }
    
    public class SetupServicesRequestHandler : RequestHandler<SetupServicesRequest>
    {
        protected override object OnProcessRequest(SetupServicesRequest request, IServiceLocatorService serviceLocator)
        {
            // This handler makes no availability check here, unlike the other two handlers.
            IDiagnosticsServiceLocatorService diagnosticsServiceLocatorService = serviceLocator.GetRegisteredService<IDiagnosticsServiceLocatorService>();
            IServiceImpl[] services = diagnosticsServiceLocatorService.GetAllRegisteredServices<IServiceImpl>();
            foreach (IServiceImpl service in services)
            {
                service.DoSetup();
            }
            return true;
        }
    }
}
