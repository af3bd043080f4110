/*
 * A request is an empty marker, and a handler turns a request plus a service locator into an
 * untyped result. RequestHandler<TRequest> casts the incoming request to its own type before
 * calling OnProcessRequest.
 */
using Velrato.Services.Interfaces;

namespace Velrato.Core.Interfaces
{
    public interface IRequest
    {
    }

    public interface IRequestHandler
    {
        object ProcessRequest(IRequest request, IServiceLocatorService serviceLocator);
    }

    public abstract class RequestHandler<TRequest> : IRequestHandler where TRequest : IRequest
    {
        public object ProcessRequest(IRequest request, IServiceLocatorService serviceLocator)
        {
            // A request of any other type fails here with InvalidCastException; the engine avoids
            // this by choosing the handler by request type.
            return OnProcessRequest((TRequest)request, serviceLocator);
        }

        protected abstract object OnProcessRequest(TRequest request, IServiceLocatorService serviceLocator);
    }
}
