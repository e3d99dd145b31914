/*
 * Defines supporting types for loading and unloading a module. ModuleLoadException carries a load
 * failure. Its subclass also keeps a second, nested exception, prints both, and serializes the
 * nested one. ModuleUninitializer is a single shared stack of EventHandlers. Its handlers run
 * under a lock when the domain unloads or the process exits. The remaining structs are fixed-size
 * opaque values with no usable members.
 */
using System;
using System.Security.Permissions;
using System.Collections;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails {
	[Serializable]
	internal class ModuleLoadException : Exception {
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
		protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		public ModuleLoadException(string message, Exception innerException) : base(message, innerException) {}
		public ModuleLoadException(string message) : base(message) {}
	}

	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
		/// <summary>
		/// Placeholders are filled in order: {0} is the runtime type, {1} the message, {2} the
		/// primary (inner) exception and {3} the nested exception.
		/// </summary>
		const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n" + "--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
		Exception _nestedException;

		protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
			// Reads back the key that GetObjectData writes, so both names must change together.
			_nestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException) {
			NestedException = nestedException;
		}

		public Exception NestedException { get
		{
			return _nestedException;
		} set
		{
			_nestedException = value;
		}

		}

		public override string ToString() {
			// A missing inner or nested exception prints as an empty section, but its start and
			// end markers still appear.
			string innerExceptionString = (InnerException != null) ? InnerException.ToString() : string.Empty;
			string nestedExceptionString = (NestedException != null) ? NestedException.ToString() : string.Empty;
			return string.Format(formatString, GetType(), Message ?? string.Empty, innerExceptionString ?? string.Empty, nestedExceptionString ?? string.Empty);
		}

		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[System.Runtime.CompilerServices.NativeCppClass]
	internal struct LanguageSupport {
		private long _data;
	}
		/// <summary>
		/// Handlers are pushed as they register and enumerated from the top, so the last handler
		/// added runs first at unload.
		/// </summary>
		internal class ModuleUninitializer : Stack {
		static object _lock = new object();

		[System.Security.SecuritySafeCritical]
		internal void AddHandler(EventHandler handler) {
			// lockTaken is set by Monitor.Enter only once the lock is held, so the finally block
			// releases it only if it was really taken.
			bool lockTaken = false;
			// Marks the following try/finally as a constrained execution region, so the lock
			// release is prepared ahead of time.
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try {
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(_lock, ref lockTaken);
				// Prepares the handler now so that calling it later during unload does not depend
				// on fresh preparation.
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			} finally {
				if (lockTaken) {
					Monitor.Exit(_lock);
				}
			}
		}

		/// <summary>
		/// The static initializer creates the only instance, and its constructor hooks the unload
		/// events as a side effect.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		private ModuleUninitializer() {
			// One delegate is attached to both events, so the handlers run for a domain unload as
			// well as a process exit.
			EventHandler closure = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += closure;
			AppDomain.CurrentDomain.ProcessExit += closure;
		}

		/// <summary>
		/// Runs every registered handler with the event's own source and arguments, holding the
		/// same lock that AddHandler uses so no push can interleave.
		/// </summary>
		[PrePrepareMethod]
		[System.Security.SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments) {
			bool lockTaken = false;
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try {
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(_lock, ref lockTaken);
				// Enumerating does not pop, so the handlers remain on the stack after they run.
				foreach (EventHandler handler in this) {
					handler(source, arguments);
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(_lock);
				}
			}
		}
	}
}

/// <summary>
/// Each of these structs only reserves the byte size given in StructLayout, and managed code can
/// hold or pass one but not read it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct HINSTANCE__ {
	private int _data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct IUnknown {
	private long _data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct __s_GUID {
	private int _data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _EXCEPTION_POINTERS {
	private long _data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct ICorRuntimeHost {
	private long _data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct ICLRRuntimeHost {
	private long _data;
}
