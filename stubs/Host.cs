// Stand-in for the host program that loads the proxy: the interfaces that the proxy calls, each
// with a small working service. Not part of the product.

namespace Lornevia.CommonAndInterfaces.Interop.Core
{
    public interface IDataSourceObserver
    {
        void NotifyActiveSourceChanged(string bstrServerApplication);

        void NotifyActiveSourceAccessLevelChanged(object serverApplication);
    }

    public interface IDataSourceObserver2 : IDataSourceObserver
    {
        void NotifyActiveSourceApplicationChanged(object serverApplication);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.ComManager
{
    using System.Collections.Generic;
    using System.Linq;
    using Lornevia.CommonAndInterfaces.Interop.Core;

    public interface IDataSourceManager
    {
        void AddDataSourceObserver(IDataSourceObserver observer);

        void RemoveDataSourceObserver(IDataSourceObserver observer);
    }

    public class DataSourceManager : IDataSourceManager
    {
        private readonly List<IDataSourceObserver> _observers = new List<IDataSourceObserver>();

        public void AddDataSourceObserver(IDataSourceObserver observer)
        {
            _observers.Add(observer);
        }

        public void RemoveDataSourceObserver(IDataSourceObserver observer)
        {
            _observers.Remove(observer);
        }

        public void SetActiveSourceApplication(object serverApplication)
        {
            foreach (var observer in _observers.OfType<IDataSourceObserver2>())
            {
                observer.NotifyActiveSourceApplicationChanged(serverApplication);
            }
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
    using System.Collections.Generic;

    public interface IParameterServerDN
    {
        void Subscribe(string prefix);

        void Unsubscribe(string prefix);
    }

    public class ParameterServer : IParameterServerDN
    {
        public readonly List<string> SubscribedPrefixes = new List<string>();

        public void Subscribe(string prefix)
        {
            SubscribedPrefixes.Add(prefix);
        }

        public void Unsubscribe(string prefix)
        {
            SubscribedPrefixes.Remove(prefix);
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.ProcessingManagement
{
    using System.Collections.Generic;

    public interface IProcessedDataSubscriber
    {
        void OnProcessedData(object data);
    }

    public interface IProcessedDataPublisher
    {
        void Subscribe(string serverApplication, IProcessedDataSubscriber subscriber);

        void Unsubscribe(IProcessedDataSubscriber subscriber);
    }

    public class ProcessedDataPublisher : IProcessedDataPublisher
    {
        private readonly Dictionary<IProcessedDataSubscriber, string> _serverApplications = new Dictionary<IProcessedDataSubscriber, string>();

        public void Subscribe(string serverApplication, IProcessedDataSubscriber subscriber)
        {
            _serverApplications[subscriber] = serverApplication;
        }

        public void Unsubscribe(IProcessedDataSubscriber subscriber)
        {
            _serverApplications.Remove(subscriber);
        }

        public void Publish(string serverApplication, object data)
        {
            foreach (var pair in _serverApplications)
            {
                if (pair.Value == serverApplication)
                {
                    pair.Key.OnProcessedData(data);
                }
            }
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.Object
{
    using System;

    public interface IObjectServiceProvider
    {
        void QueryService(ref Guid guidService, ref object service);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
    using System;
    using Lornevia.CommonAndInterfaces.Interop.Object;
    using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;

    public interface IRemoteApplication
    {
        string UniqueName { get; }
    }

    public class RemoteApplication : IRemoteApplication, IObjectServiceProvider
    {
        private readonly IProcessedDataPublisher _processedDataPublisher;

        public RemoteApplication(string uniqueName, IProcessedDataPublisher processedDataPublisher)
        {
            UniqueName = uniqueName;
            _processedDataPublisher = processedDataPublisher;
        }

        public string UniqueName { get; private set; }

        public void QueryService(ref Guid guidService, ref object service)
        {
            service = guidService == typeof(IProcessedDataPublisher).GUID ? _processedDataPublisher : null;
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.PaletteControl
{
    public interface ISkinManager
    {
    }

    public interface IPaletteManager
    {
    }

    public class SkinManager : ISkinManager
    {
    }

    public class PaletteManager : IPaletteManager
    {
    }
}

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
    using System;
    using System.ComponentModel.Design;
    using System.Threading;
    using System.Windows.Threading;
    using Lornevia.CommonAndInterfaces.Interop.ComManager;
    using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
    using Lornevia.CommonAndInterfaces.Interop.Parameter2;
    using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;

    public interface IWindowManager
    {
        Dispatcher MainWindowDispatcher { get; }
    }

    public class WindowManager : IWindowManager
    {
        public WindowManager()
        {
            var started = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                MainWindowDispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                Dispatcher.Run();
            });
            thread.IsBackground = true;
            thread.Start();
            started.WaitOne();
        }

        public Dispatcher MainWindowDispatcher { get; private set; }

        public void WaitForMainWindow()
        {
            var done = new ManualResetEvent(false);
            MainWindowDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => done.Set()));
            done.WaitOne();
        }
    }

    public class Integrator : ServiceContainer
    {
        public readonly WindowManager WindowManager = new WindowManager();

        public readonly ParameterServer ParameterServer = new ParameterServer();

        public readonly DataSourceManager DataSourceManager = new DataSourceManager();

        public readonly ProcessedDataPublisher BottomProfileManager = new ProcessedDataPublisher();

        public Integrator()
        {
            AddService(typeof(IWindowManager), WindowManager);
            AddService(typeof(IParameterServerDN), ParameterServer);
            AddService(typeof(IDataSourceManager), DataSourceManager);
            AddService(typeof(IProcessedDataPublisher), BottomProfileManager);
            AddService(typeof(ISkinManager), new SkinManager());
            AddService(typeof(IPaletteManager), new PaletteManager());
        }
    }
}
