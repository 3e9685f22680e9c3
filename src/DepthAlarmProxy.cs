/*
 * Implements a single-instance component that a component manager drives through load
 * configuration, acquire services, start and stop, and which sits between processing and the
 * views. Each stage raises a matching event. Start registers the component as a data source
 * observer and subscribes parameters under the local prefix, and stop undoes both. When the active
 * source application changes, the parameter proxy set and every alarm subscriber are moved to that
 * application's unique name, and then ActiveSourceApplicationChanged is raised. OnAcquireServices
 * must run before OnStart and before any source change, because it sets the Dispatcher and creates
 * the parameter proxy set.
 */
namespace Lornevia.ViewManagement.DepthAlarmProxy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Threading;
    using Lornevia.CommonAndInterfaces.Interop.ComManager;
    using Lornevia.CommonAndInterfaces.Interop.Core;
    using Lornevia.CommonAndInterfaces.Interop.Object;
    using Lornevia.CommonAndInterfaces.Interop.Parameter2;
    using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
    using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
    using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Lornevia.CommonAndInterfaces.Utility;
    using Lornevia.CommonAndInterfaces.Utility.Parameter.Provider;
    using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
    using Lornevia.ViewManagement.ProcessProxy;
    using Lornevia.Viewmanagement.Utility;

    public class DepthAlarmProxy : ParameterProviderComponent, IDepthAlarmProxy, IDataSourceObserver2, IDataSourceObserver
    {
        /// <summary>
        /// Prefix used for the first parameter subscription in OnStart, before any remote
        /// application has been reported; a source change replaces it with the application's unique
        /// name.
        /// </summary>
        private const string ServerApplicationPrefix = "Local";

        /// <summary>
        /// Instance of the proxy.
        /// </summary>
        private static DepthAlarmProxy _instance;

        /// <summary>
        /// Holds every subscriber passed to GetSaAlarmAdapter so a source change can retarget each
        /// one; duplicates are not checked, so adding the same subscriber twice makes it
        /// resubscribe twice.
        /// </summary>
        private readonly List<ISaAlarmSubscriber> _saAlarmSubscribers = new List<ISaAlarmSubscriber>();
        
        /// <summary>
        /// Registered in SetupParameters as "MaximumSignalValue" in group "gain control" with a
        /// default of 40.0.
        /// </summary>
        private readonly DoubleParameter _maximumSignalValue = new DoubleParameter();

        private readonly IServiceLocator2 _serviceLocator = new ServiceLocator();

        /// <summary>
        /// Created lazily by SaAlarmAdapter() and cached, so later calls return the same adapter.
        /// </summary>
        private ISaAlarmAdapter _saAlarmAdapter;

        /// <summary>
        /// Stays null until OnAcquireServices, which is why OnStart and OnStop check it.
        /// </summary>
        private ParameterProxySet _parameterProxySet;

        /// <summary>
        /// Initializes instance of the type <see cref="DepthAlarmProxy"/>.
        /// </summary>
        public DepthAlarmProxy()
        {
            // Nothing shown clears _instance, so any construction after the first throws, whether
            // it comes through this constructor or the one taking an integrator.
            if (_instance != null)
            {
                throw new ArgumentException("Constructor already called once. Access through the Instance method!");
            }
            _instance = this;
            ComponentName = "View Proxy Manager";
            ComponentDescription = "Proxy/adapter between the Process and the views";
        }

        /// <summary>
        /// Chains to the parameterless constructor so the single-instance check runs first; if it
        /// throws, Integrator is never set.
        /// </summary>
        public DepthAlarmProxy(IServiceProvider integrator)
            : this()
        {
            Integrator = integrator;
        }

        /// <summary>
        /// Never creates an instance; it only returns the one recorded by the constructor and
        /// throws if none exists yet.
        /// </summary>
        public static DepthAlarmProxy Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new ArgumentException("This class must be started by the Component Manager.");
                }

                return _instance;
            }
        }

        public IServiceLocator2 ServiceLocator
        {
            get
            {
                return _serviceLocator;
            }
        }

        /// <summary>
        /// Redeclares Integrator with a public getter and a protected setter, and both forward to
        /// the base property.
        /// </summary>
        public new IServiceProvider Integrator
        {
            get
            {
                return base.Integrator;
            }

            protected set
            {
                base.Integrator = value;
            }
        }

        /// <summary>
        /// Each read resolves the service again through ServiceFactory, and the result is not
        /// cached; the other service properties behave the same way.
        /// </summary>
        public IParameterServerDN ParameterServer
        {
            get
            {
                return ServiceFactory.ParameterServer(Integrator);
            }
        }

        public ISkinManager SkinManager
        {
            get
            {
                return ServiceFactory.SkinManager(Integrator);
            }
        }

        public IPaletteManager PaletteManager
        {
            get 
            {
                return ServiceFactory.PaletteManager(Integrator);
            }
        }

        public IProcessedDataPublisher BottomProfileManager
        {
            get
            {
                return ServiceFactory.BottomProfileManager(Integrator);
            }
        }

        public string Name
        {
            get
            {
                return ComponentName;
            }
        }

        public string Description
        {
            get
            {
                return ComponentDescription;
            }
        }

        public event ActiveSourceApplicationChangedHandler ActiveSourceApplicationChanged;

        public void OnActiveSourceApplicationChanged(string remoteApplicationName)
        {
            // Copies the delegate first so a handler removed between the null check and the call
            // cannot cause a null invocation; the Invoke methods below use the same pattern.
            var handler = ActiveSourceApplicationChanged;
            if (handler != null)
            {
                handler(remoteApplicationName);
            }
        }

        public ISaAlarmAdapter SaAlarmAdapter()
        {
            // The subscriber gets the current Dispatcher, which is still null if this runs before
            // OnAcquireServices or if no window manager was found.
            if (_saAlarmAdapter == null)
            {
                var subscriber = new SaAlarmSubscriber(Integrator, Dispatcher, false);
                _saAlarmAdapter = GetSaAlarmAdapter(subscriber);
            }

            return _saAlarmAdapter;
        }

        internal ISaAlarmAdapter GetSaAlarmAdapter(ISaAlarmSubscriber saAlarmSubscriber)
        {
            // The subscription is set up before the subscriber is stored and its adapter read, so
            // the adapter returned belongs to an active subscription.
            saAlarmSubscriber.SetupSubscription();
            _saAlarmSubscribers.Add(saAlarmSubscriber);
            return saAlarmSubscriber.SaAlarmAdapter;
        }

        protected override bool OnLoadConfiguration()
        {
            InvokeConfigurationLoaded();
            return true;
        }

        protected override bool OnAcquireServices()
        {
            // If Integrator or the window manager is missing, Dispatcher keeps its previous value,
            // which is null at first.
            if (Integrator != null)
            {
                var windowManager = Integrator.GetService(typeof(IWindowManager)) as IWindowManager;
                if (windowManager != null)
                {
                    Dispatcher = windowManager.MainWindowDispatcher;
                }
            }

            // Parameters are registered before ServicesAcquired is raised, so handlers can already
            // read them; the proxy set is created after the event.
            SetupParameters();
            InvokeServicesAcquired();

            _parameterProxySet = new ParameterProxySet(ServiceFactory.ParameterServer(Integrator));

            return true;
        }

        protected override bool OnStart()
        {
            // ProcessStarted fires before the observer registration and the parameter
            // subscription.
            InvokeProcessStarted();
            if (Integrator != null)
            {
                ServiceFactory.DataSourceManager(Integrator).AddDataSourceObserver(this);
            }

            if (_parameterProxySet != null)
            {
                _parameterProxySet.Subscribe(ServerApplicationPrefix);
            }

            return true;
        }

        protected Dispatcher Dispatcher { get; set; }

        protected override bool OnStop()
        {
            // Reverses OnStart: raises ProcessStopped, removes the observer and unsubscribes the
            // proxy set.
            InvokeProcessStopped();
            if (Integrator != null)
            {
                ServiceFactory.DataSourceManager(Integrator).RemoveDataSourceObserver(this);
            }

            if (_parameterProxySet != null)
            {
                _parameterProxySet.Unsubscribe();
            }

            return true;
        }

        protected override bool OnReleaseServices()
        {
            return true;
        }

        protected override IEnumerable GetChildren()
        {
            // Reports no child components.
            return null;
        }

        public event EventHandler ProcessStarted;
        private void InvokeProcessStarted()
        {
            var handler = ProcessStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ProcessStopped;

        private void InvokeProcessStopped()
        {
            var handler = ProcessStopped;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ServicesAcquired;

        private void InvokeServicesAcquired()
        {
            var handler = ServicesAcquired;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ConfigurationLoaded;

        private void InvokeConfigurationLoaded()
        {
            var handler = ConfigurationLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notifications about the active source and its access level are ignored, and only
        /// application changes are handled.
        /// </summary>
        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
        }

        public void NotifyActiveSourceAccessLevelChanged(object serverApplication)
        {
        }

        public void NotifyActiveSourceApplicationChanged(object serverApplication)
        {
            // The proxy set is unsubscribed first; if the argument is not an IRemoteApplication,
            // the method returns with nothing subscribed and no event raised.
            _parameterProxySet.Unsubscribe();
            var remoteApplication = serverApplication as IRemoteApplication;
            if (remoteApplication == null)
            {
                return;
            }

            object processedDataPublisher = null;
            Guid iid = typeof(IProcessedDataPublisher).GUID;
            ((IObjectServiceProvider)remoteApplication).QueryService(ref iid, ref processedDataPublisher);

            // Alarm subscribers are retargeted before the proxy set resubscribes and before the
            // event fires, so handlers see the updated subscriptions.
            NotifySubscribersActiveSourceApplicationChanged(remoteApplication);

            _parameterProxySet.Subscribe(remoteApplication.UniqueName);
            OnActiveSourceApplicationChanged(remoteApplication.UniqueName);
        }

        internal void NotifySubscribersActiveSourceApplicationChanged(IRemoteApplication remoteApplication)
        {
            foreach (var saAlarmSubscriber in _saAlarmSubscribers)
            {
                // The prefix is assigned before SetupSubscription so the new subscription uses the
                // new application's name.
                saAlarmSubscriber.ServerApplicationPrefix = remoteApplication.UniqueName;
                saAlarmSubscriber.SetupSubscription();
            }
        }

        private void SetupParameters()
        {
            // Initialize returns the parameter, and Add registers it with this provider component.
            Add(_maximumSignalValue.Initialize(@"MaximumSignalValue", @"gain control", 40.0));
        }
    }
}
