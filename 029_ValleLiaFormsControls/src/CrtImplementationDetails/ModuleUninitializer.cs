/*
 * Keeps one process-wide stack of cleanup handlers and runs them when the application domain
 * unloads or the process exits. A single instance is created during type initialization, and its
 * constructor hooks SingletonDomainUnload to both events. AddHandler pushes handlers under a
 * shared static lock. The unload callback takes the same lock and invokes every stacked handler in
 * pop order, so the most recently added one runs first. Both methods prepare constrained regions
 * so the lock release in finally is made ready in advance.
 */
namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : System.Collections.Stack
    {
        private static object @lock = new object();
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        [System.Security.SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            var lockTaken = false;

            try
            {
                // Marks the following try as a constrained region, so its finally block, and with
                // it the lock release, is prepared before the try runs.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();

                // lockTaken becomes true only once the lock is really held, so the finally block
                // releases only a lock this call acquired.
                System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);

                // Prepares the handler ahead of time, because it will later be invoked from inside
                // the constrained region of SingletonDomainUnload.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);

                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// singleton and its event hooks are created when the type is first used.
        /// </summary>
        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
        }

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            System.EventHandler handler = new System.EventHandler(this.SingletonDomainUnload);
            System.AppDomain.CurrentDomain.DomainUnload += handler;
            System.AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        [System.Security.SecurityCritical]
        private void SingletonDomainUnload(object source, System.EventArgs arguments)
        {
            var lockTaken = false;

            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();

                System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);

                foreach (System.EventHandler handler in (System.Collections.IEnumerable)this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }
    }
}
