/*
 * Console harness that runs the depth alarm proxy on the in-process Integrator services. It takes
 * the proxy through load, acquire and start, then prints its name, description and parameters. It
 * echoes alarm and active-source events and turns each input line into a source switch or an alarm
 * publish. At end of input it stops the proxy and then releases its services.
 */
namespace Lornevia.ViewManagement.DepthAlarmProxy.Example
{
    using System;
    using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;

    public static class Program
    {
        public static void Main()
        {
            var integrator = new Integrator();
            var proxy = new DepthAlarmProxy(integrator);
            proxy.LoadConfiguration();
            proxy.AcquireServices();
            proxy.Start();
            Console.WriteLine("{0}: {1}", proxy.Name, proxy.Description);
            foreach (var parameter in proxy.Parameters)
            {
                Console.WriteLine("parameter {0} ({1}) = {2}", parameter.Name, parameter.Group, parameter.Value);
            }

            var adapter = proxy.SaAlarmAdapter();
            adapter.AlarmChanged += (sender, e) => Console.WriteLine("alarm {0}", adapter.IsAlarmActive ? "on" : "off");
            proxy.ActiveSourceApplicationChanged += name => Console.WriteLine("active source {0}", name);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ');
                // An empty line splits to one empty word and matches neither branch, but the wait
                // and prefix print below still run.
                if (words[0] == "source")
                {
                    // A lone "source" passes a plain object, which carries no application name.
                    // "source NAME" passes a RemoteApplication whose QueryService hands out the
                    // integrator's publisher.
                    integrator.DataSourceManager.SetActiveSourceApplication(words.Length == 1 ? new object() : new RemoteApplication(words[1], integrator.BottomProfileManager));
                }
                else if (words.Length == 3 && words[0] == "alarm")
                {
                    // Any third word other than "on" publishes false; "alarm" lines with another
                    // word count are ignored.
                    integrator.BottomProfileManager.Publish(words[1], words[2] == "on");
                }

                // The action is queued at Background priority, so this returns only after
                // dispatcher work queued earlier at higher priority has run, such as marshalled
                // alarm changes. Their output therefore comes before the prefix list.
                integrator.WindowManager.WaitForMainWindow();
                Console.WriteLine("subscribed: {0}", string.Join(", ", integrator.ParameterServer.SubscribedPrefixes));
            }

            proxy.Stop();
            proxy.ReleaseServices();
        }
    }
}
