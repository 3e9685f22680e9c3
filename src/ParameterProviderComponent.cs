/*
 * Base for components driven through a lifecycle of five public calls. Each call only forwards to
 * its abstract hook and returns the hook's success flag, with no state tracking, so the caller
 * alone keeps the load, acquire, start, stop, release order. Subclasses register parameters with
 * Add, and Parameters yields them in the order they were added.
 */
namespace Lornevia.CommonAndInterfaces.Utility.Parameter.Provider
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

    public abstract class ParameterProviderComponent
    {
        private readonly List<DoubleParameter> _parameters = new List<DoubleParameter>();

        public string ComponentName { get; protected set; }

        public string ComponentDescription { get; protected set; }

        public IServiceProvider Integrator { get; set; }

        public IEnumerable<DoubleParameter> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        public bool LoadConfiguration()
        {
            return OnLoadConfiguration();
        }

        public bool AcquireServices()
        {
            return OnAcquireServices();
        }

        public bool Start()
        {
            return OnStart();
        }

        public bool Stop()
        {
            return OnStop();
        }

        public bool ReleaseServices()
        {
            return OnReleaseServices();
        }

        /// <summary>
        /// There is no check for null or repeats: each call appends, so a parameter added twice is
        /// listed twice.
        /// </summary>
        protected void Add(DoubleParameter parameter)
        {
            _parameters.Add(parameter);
        }

        protected abstract bool OnLoadConfiguration();

        protected abstract bool OnAcquireServices();

        protected abstract bool OnStart();

        protected abstract bool OnStop();

        protected abstract bool OnReleaseServices();

        protected abstract IEnumerable GetChildren();
    }
}
