/*
 * Typed lookups into an IServiceProvider. Each method asks for the service registered under one
 * interface type and casts it with as. A missing service, or one of another type, therefore gives
 * null instead of an exception, and callers must check.
 */
namespace Lornevia.CommonAndInterfaces.Utility
{
    using System;
    using Lornevia.CommonAndInterfaces.Interop.ComManager;
    using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
    using Lornevia.CommonAndInterfaces.Interop.Parameter2;
    using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;

    public static class ServiceFactory
    {
        public static IParameterServerDN ParameterServer(IServiceProvider integrator)
        {
            return integrator.GetService(typeof(IParameterServerDN)) as IParameterServerDN;
        }

        public static ISkinManager SkinManager(IServiceProvider integrator)
        {
            return integrator.GetService(typeof(ISkinManager)) as ISkinManager;
        }

        public static IPaletteManager PaletteManager(IServiceProvider integrator)
        {
            return integrator.GetService(typeof(IPaletteManager)) as IPaletteManager;
        }

        /// <summary>
        /// Despite its name, this returns whatever is registered for IProcessedDataPublisher, the
        /// publisher SaAlarmSubscriber uses to receive alarm values.
        /// </summary>
        public static IProcessedDataPublisher BottomProfileManager(IServiceProvider integrator)
        {
            return integrator.GetService(typeof(IProcessedDataPublisher)) as IProcessedDataPublisher;
        }

        public static IDataSourceManager DataSourceManager(IServiceProvider integrator)
        {
            return integrator.GetService(typeof(IDataSourceManager)) as IDataSourceManager;
        }
    }
}
