/*
 * Receives alarm values from the processed-data publisher and exposes them through
 * ISaAlarmAdapter, with this same instance serving as both subscriber and adapter.
 * SetupSubscription registers under ServerApplicationPrefix, which starts as "Local". Each
 * delivered value is applied on the dispatcher's thread, and then AlarmChanged fires.
 */
namespace Lornevia.Viewmanagement.Utility
{
    using System;
    using System.Windows.Threading;
    using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Lornevia.CommonAndInterfaces.Utility;

    public interface ISaAlarmSubscriber
    {
        string ServerApplicationPrefix { get; set; }

        ISaAlarmAdapter SaAlarmAdapter { get; }

        void SetupSubscription();
    }

    public class SaAlarmSubscriber : ISaAlarmSubscriber, ISaAlarmAdapter, IProcessedDataSubscriber
    {
        private readonly IServiceProvider _integrator;

        private readonly Dispatcher _dispatcher;

        public SaAlarmSubscriber(IServiceProvider integrator, Dispatcher dispatcher, bool isAlarmActive)
        {
            _integrator = integrator;
            _dispatcher = dispatcher;
            IsAlarmActive = isAlarmActive;
            ServerApplicationPrefix = "Local";
        }

        public event EventHandler AlarmChanged;

        public string ServerApplicationPrefix { get; set; }

        public bool IsAlarmActive { get; private set; }

        public ISaAlarmAdapter SaAlarmAdapter
        {
            get
            {
                return this;
            }
        }

        public void SetupSubscription()
        {
            var bottomProfileManager = ServiceFactory.BottomProfileManager(_integrator);
            // Removing any earlier registration first lets a repeat call, made after
            // ServerApplicationPrefix changes, move the subscription to the new name.
            bottomProfileManager.Unsubscribe(this);
            bottomProfileManager.Subscribe(ServerApplicationPrefix, this);
        }

        public void OnProcessedData(object data)
        {
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                SetAlarmState(data);
            }
            else
            {
                // BeginInvoke returns at once, so IsAlarmActive may still hold the old value when
                // OnProcessedData returns.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<object>(SetAlarmState), data);
            }
        }

        private void SetAlarmState(object data)
        {
            // The data must be a boxed bool; any other value throws InvalidCastException, on the
            // dispatcher thread when queued.
            IsAlarmActive = (bool)data;
            var handler = AlarmChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
