/*
 * Sends each request to the single handler registered for its exact runtime type. The handler is
 * also given the service locator received at construction. The engine is itself a service and
 * returns itself when asked for the local engine.
 */
using System;
using System.Collections.Generic;
using Velrato.Core.Interfaces;
using Velrato.Core.Internal;
using Velrato.Services.Impl;
using Velrato.Services.Interfaces;

namespace Velrato.Core
{
    public class RequestHandlerEngine : Service, IRequestHandlerEngineLocatorService, IRequestHandlerEngine
    {
        private readonly IServiceLocatorService m_serviceLocator;
        /// <summary>
        /// Keyed by exact request type, so a handler registered for a base request type never
        /// serves a derived one.
        /// </summary>
        private readonly Dictionary<Type, IRequestHandler> m_requestHandlers = new Dictionary<Type, IRequestHandler>();

        public RequestHandlerEngine(IServiceLocatorService serviceLocator)
        {
            m_serviceLocator = serviceLocator;
        }

        public void RegisterRequestHandler<TRequest>(RequestHandler<TRequest> handler) where TRequest : IRequest
        {
            // Registering a second handler for the same request type replaces the first.
            m_requestHandlers[typeof(TRequest)] = handler;
        }

        public IRequestHandlerEngine GetLocalEngine()
        {
            return this;
        }

        public object Process(IRequest request)
        {
            // Unknown request types are refused with InvalidOperationException before the
            // dictionary lookup could throw KeyNotFoundException.
            Check.AssertException(m_requestHandlers.ContainsKey(request.GetType()), "no request handler registered for: " + request.GetType());
            return m_requestHandlers[request.GetType()].ProcessRequest(request, m_serviceLocator);
        }
    }
}
