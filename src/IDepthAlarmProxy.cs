/*
 * Declares the proxy's contract: an event carrying the newly active remote application's name, and
 * an accessor for an adapter exposing an alarm flag with its change event.
 */
namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
    using System;

    public delegate void ActiveSourceApplicationChangedHandler(string remoteApplicationName);

    public interface IDepthAlarmProxy
    {
        event ActiveSourceApplicationChangedHandler ActiveSourceApplicationChanged;

        ISaAlarmAdapter SaAlarmAdapter();
    }

    public interface ISaAlarmAdapter
    {
        event EventHandler AlarmChanged;

        bool IsAlarmActive { get; }
    }
}
