/*
 * Service contracts: a marker service, a service with a setup hook, typed lookup with an
 * availability check, and typed registration.
 */
namespace Velrato.Services.Interfaces
{
    public interface IService
    {
    }

    public interface IServiceImpl : IService
    {
        void DoSetup();
    }

    public interface IServiceLocatorService
    {
        /// <summary>
        /// The tests expect this to throw InvalidOperationException when two registered instances
        /// match the type.
        /// </summary>
        TServiceType GetRegisteredService<TServiceType>() where TServiceType : class;

        bool IsServiceAvailable<TServiceType>() where TServiceType : class;
    }

    public interface IServiceRegistrationService
    {
        void RegisterService<TServiceType>(TServiceType service) where TServiceType : class;
    }
}
