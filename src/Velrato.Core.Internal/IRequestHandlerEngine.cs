/*
 * Contracts for an engine that processes requests and for a service that hands out such an engine.
 */
using Velrato.Core.Interfaces;

namespace Velrato.Core.Internal
{
    public interface IRequestHandlerEngineLocatorService
    {
        IRequestHandlerEngine GetLocalEngine();
    }

    public interface IRequestHandlerEngine
    {
        object Process(IRequest request);
    }
}
