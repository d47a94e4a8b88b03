/*
 * A contract for registering service objects and fetching them by type.
 */
namespace Dinghy.Interfaces
{
    public interface IServiceLocator
    {
        T Get<T>();

        void RegisterService(object type, object service);

        bool IsServiceRegistered<T>();
    }
}
