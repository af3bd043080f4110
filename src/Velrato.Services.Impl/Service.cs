/*
 * Base class for services, with empty virtual setup and shutdown hooks that subclasses override
 * when needed.
 */
using Velrato.Services.Interfaces;

namespace Velrato.Services.Impl
{
    public abstract class Service : IServiceImpl
    {
        public virtual void DoSetup()
        {
        }

        public virtual void DoShutdown()
        {
        }
    }
}
