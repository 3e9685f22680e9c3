/*
 * Adds no members; gives the framework's ServiceContainer the IServiceLocator2 interface.
 */
namespace Lornevia.CommonAndInterfaces.Utility
{
    using System.ComponentModel.Design;

    public interface IServiceLocator2 : IServiceContainer
    {
    }

    public class ServiceLocator : ServiceContainer, IServiceLocator2
    {
    }
}
