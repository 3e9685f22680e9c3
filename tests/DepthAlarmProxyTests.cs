/*
 * xUnit tests sharing one ProxyFixture per class. The fixture runs load, acquire and start and
 * records lifecycle, parameter, active-source and alarm events as strings in Events. Since the
 * tests share this state and their order is not fixed, each one notes Events.Count first and
 * asserts only on later entries.
 */
namespace Lornevia.ViewManagement.DepthAlarmProxy.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Xunit;

    public class ProxyFixture
    {
        public readonly Integrator Integrator = new Integrator();
        public readonly List<string> Events = new List<string>();
        public readonly DepthAlarmProxy Proxy;

        public ProxyFixture()
        {
            Proxy = new DepthAlarmProxy(Integrator);
            Proxy.ConfigurationLoaded += (sender, e) => Events.Add("loaded");
            // At ServicesAcquired each parameter is logged as "name group value", which is the
            // second expected entry of the first test.
            Proxy.ServicesAcquired += (sender, e) => Events.AddRange(Proxy.Parameters.Select(p => p.Name + " " + p.Group + " " + p.Value));
            Proxy.ProcessStarted += (sender, e) => Events.Add("started");
            Proxy.ProcessStopped += (sender, e) => Events.Add("stopped");
            // The name is logged with the prefixes subscribed at that moment, so "Remote1 Remote1"
            // means the parameter server had already moved to Remote1.
            Proxy.ActiveSourceApplicationChanged += name => Events.Add(name + " " + string.Join(",", Integrator.ParameterServer.SubscribedPrefixes));
            Proxy.LoadConfiguration();
            Proxy.AcquireServices();
            Proxy.Start();
            Events.AddRange(Integrator.ParameterServer.SubscribedPrefixes);
            var adapter = Proxy.SaAlarmAdapter();
            // The last field records whether the handler ran on the main window dispatcher thread.
            adapter.AlarmChanged += (sender, e) => Events.Add("alarm " + adapter.IsAlarmActive + " " + Integrator.WindowManager.MainWindowDispatcher.CheckAccess());
        }
    }

    public class DepthAlarmProxyTests : IClassFixture<ProxyFixture>
    {
        private readonly ProxyFixture _fixture;
        private readonly Integrator _integrator;

        public DepthAlarmProxyTests(ProxyFixture fixture)
        {
            _fixture = fixture;
            _integrator = fixture.Integrator;
        }

        [Fact]
        public void LifecycleRaisesEventsInOrderAndSubscribesLocal()
        {
            Assert.Equal(new[] { "loaded", "MaximumSignalValue gain control 40", "started", "Local" }, _fixture.Events.Take(4));
            Assert.Throws<ArgumentException>(() => new DepthAlarmProxy());
            var count = _fixture.Events.Count;
            var local = new RemoteApplication("Local", _integrator.BottomProfileManager);
            _fixture.Proxy.Stop();
            _integrator.DataSourceManager.SetActiveSourceApplication(local);
            _fixture.Proxy.Start();
            _integrator.DataSourceManager.SetActiveSourceApplication(local);
            // Per the expected list, the source change while stopped logs nothing, and the one
            // after the restart logs "Local" with the "Local" prefix.
            Assert.Equal(new[] { "stopped", "started", "Local Local" }, _fixture.Events.Skip(count));
        }

        [Fact]
        public void AlarmOfSubscribedApplicationReachesAdapterOnMainWindowThread()
        {
            var count = _fixture.Events.Count;
            Assert.Same(_fixture.Proxy.SaAlarmAdapter(), _fixture.Proxy.SaAlarmAdapter());
            // The adapter is registered under "Local", so this publish reaches nobody and only the
            // next publish yields an event.
            _integrator.BottomProfileManager.Publish("Other", false);
            _integrator.BottomProfileManager.Publish("Local", true);
            _integrator.WindowManager.WaitForMainWindow();
            Assert.Equal(new[] { "alarm True True" }, _fixture.Events.Skip(count));
        }

        [Fact]
        public void ActiveSourceChangeMovesSubscriptionsToRemoteApplicationOnly()
        {
            var count = _fixture.Events.Count;
            var publisher = _integrator.BottomProfileManager;
            var sources = _integrator.DataSourceManager;
            sources.SetActiveSourceApplication(new RemoteApplication("Remote1", publisher));
            publisher.Publish("Local", true);
            publisher.Publish("Remote1", false);
            // A plain object is not a RemoteApplication; the assertions below expect it to raise
            // no event and leave no prefix subscribed.
            sources.SetActiveSourceApplication(new object());
            _integrator.WindowManager.WaitForMainWindow();
            Assert.Equal(new[] { "Remote1 Remote1", "alarm False True" }, _fixture.Events.Skip(count));
            Assert.Empty(_integrator.ParameterServer.SubscribedPrefixes);
            // Restores "Local" for the other tests sharing the fixture.
            sources.SetActiveSourceApplication(new RemoteApplication("Local", publisher));
        }

        [Fact]
        public void ServicesForTheViewsComeFromTheIntegrator()
        {
            Assert.Same(_integrator.ParameterServer, _fixture.Proxy.ParameterServer);
            Assert.NotEqual(_fixture.Proxy.Name, _fixture.Proxy.Description);
        }
    }
}
