/*
 * Defines a serializable load-failure exception and a subclass that also carries a second
 * exception raised while the first was being handled. It also defines a single shared stack of
 * EventHandlers that are run at shutdown. The subclass writes its nested exception into
 * serialization data and reads it back under the same key, and its ToString prints the primary and
 * nested failures in separate marked sections. The uninitializer's static constructor creates the
 * lock before the single instance, whose constructor hooks DomainUnload and ProcessExit;
 * AddHandler pushes handlers under that lock and the unload callback runs them under it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization; 
using System.Security;
using System.Threading;
namespace ModuleSupport {
	[Serializable()]
	class ModuleLoadException : Exception {
		public const String Nested = 
			"A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		/// <summary>
		/// Deserialization constructor; the base restores the message and inner exception from the
		/// serialized data.
		/// </summary>
		protected ModuleLoadException( SerializationInfo info, StreamingContext context) : base( info, context) {
		}

		public ModuleLoadException(String message, Exception innerException) : base(
        message, innerException) {
	    }

		public ModuleLoadException(String message) : base(message) {
        }
    }

    [ Serializable()]
	 class ModuleLoadExceptionHandlerException : ModuleLoadException {
	    /// <summary>
	    /// Placeholders are {0} exception type, {1} message, {2} inner exception text and {3}
	    /// nested exception text; an absent exception leaves its section empty between the markers.
	    /// </summary>
	    const String formatString = 
		    "\n" + 
            "{0}: {1}\n" +
            "--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n" +
		    "\n" +
            "--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		System.Exception nestedException = null;

		protected ModuleLoadExceptionHandlerException( SerializationInfo info, StreamingContext context) : base(info, context) 
        { 
			// The key must match the one written in GetObjectData, since GetValue throws when the
			// entry is missing.
			NestedException = (Exception) info.GetValue("NestedException", typeof (Exception));
        }

        public ModuleLoadExceptionHandlerException(String message, Exception innerException, Exception nestedException) : base(
            message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException
        {
			get { return this.nestedException; }
			set	  { this.nestedException = value; }
        }

        public override String ToString()
        {
			String innerExceptionString, nestedExceptionString;
			
			if (this.InnerException != null)
				innerExceptionString = this.InnerException.ToString();
			else
				innerExceptionString = String.Empty;
			
			if (this.NestedException != null)
				nestedExceptionString = this.NestedException.ToString();
			else
				nestedExceptionString = String.Empty;

            return String.Format
                (formatString, this.GetType(), this.Message == null ? String.Empty : this.Message,
                 innerExceptionString == null ? String.Empty : innerExceptionString, 
				 nestedExceptionString == null ? String.Empty : nestedExceptionString);
        }

		[SecurityCritical]
		public override void GetObjectData( SerializationInfo info, StreamingContext context) {
			base.GetObjectData( info, context);
			info.AddValue( "NestedException", this.NestedException, typeof (Exception));
		}
    }

    class ModuleUninitializer : System.Collections.Stack {
		static Object	@lock;
        static internal ModuleUninitializer _ModuleUninitializer;
        [SecuritySafeCritical]
		internal void AddHandler( EventHandler handler) {
			bool tookLock = false;
			
			RuntimeHelpers.PrepareConstrainedRegions();
			try	{
				RuntimeHelpers.PrepareConstrainedRegions();
				// tookLock becomes true only once the lock is held, so the finally exits the
				// monitor only when this call owns it.
				Monitor.Enter( @lock, ref tookLock);
				// Prepares the handler ahead of time, so invoking it during unload does not first
				// need it made ready.
				RuntimeHelpers.PrepareDelegate( handler);
				this.Push( handler);
			}
			finally {
				if ( tookLock) Monitor.Exit( @lock);
			}
		}
        [SecurityCritical]
		static ModuleUninitializer() {
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}
        [SecuritySafeCritical]
		private ModuleUninitializer() {
			EventHandler eventHandler = new EventHandler( SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += eventHandler;
			AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }
        [SecurityCritical]
        [PrePrepareMethod()]
		private void SingletonDomainUnload( System.Object source, EventArgs arguments) {
			bool tookLock = false;
			
			RuntimeHelpers.PrepareConstrainedRegions();
			try {
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter( @lock, ref tookLock);
				System.Collections.IEnumerator enumerator = this.GetEnumerator();
				try {
					while ( enumerator.MoveNext()) (( EventHandler) enumerator.Current).Invoke( source, arguments);
				}
				finally {
					// The non-generic IEnumerator has no Dispose, so it is called only if the
					// enumerator also implements IDisposable.
					IDisposable disposable = enumerator as IDisposable;
					if ( disposable != null) disposable.Dispose();
				}
            }
            finally {
				if ( tookLock) Monitor.Exit( @lock);
			}
		}
	}
}
