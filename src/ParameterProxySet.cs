/*
 * Tracks one parameter-server subscription by prefix. Unsubscribe releases the recorded prefix and
 * clears it, so a second Unsubscribe does nothing.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    using Lornevia.CommonAndInterfaces.Interop.Parameter2;

    public class ParameterProxySet
    {
        private readonly IParameterServerDN _parameterServer;

        private string _prefix;

        public ParameterProxySet(IParameterServerDN parameterServer)
        {
            _parameterServer = parameterServer;
        }

        public void Subscribe(string prefix)
        {
            // A second Subscribe overwrites the stored prefix without unsubscribing the first, so
            // only the latest prefix is released later.
            _prefix = prefix;
            _parameterServer.Subscribe(prefix);
        }

        public void Unsubscribe()
        {
            if (_prefix != null)
            {
                _parameterServer.Unsubscribe(_prefix);
                _prefix = null;
            }
        }
    }
}
