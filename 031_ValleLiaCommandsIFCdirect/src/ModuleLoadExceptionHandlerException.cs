/*
 * Provides exception types that carry a second, nested exception and a shared stack of handlers
 * run at shutdown. ModuleLoadExceptionHandlerException keeps a nested exception alongside the
 * inner one. It writes that exception into serialization data under the key "NestedException",
 * reads it back in its deserializing constructor, and prints both exceptions in ToString.
 * ModuleUninitializer has a single instance, built by its static constructor. That instance
 * subscribes to DomainUnload and ProcessExit, and on either event it invokes every handler pushed
 * through AddHandler, under a static lock.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace ValleLia.Commands.IFCdirect
{
  [Serializable]
  class ModuleLoadException : Exception
  {
    public ModuleLoadException( string message )
      : base( message )
    { }
    public ModuleLoadException( string message, Exception innerException )
      : base( message, innerException )
    { }
    /// <summary>
    /// Message text that callers can use; nothing in this class reads it.
    /// </summary>
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
    protected ModuleLoadException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    { }
  };

#pragma warning disable IDE1006 // Naming convention
  [Serializable]
  class ModuleLoadExceptionHandlerException : ModuleLoadException
  {
    public ModuleLoadExceptionHandlerException( string message, Exception innerException, Exception nestedException )
      : base( message, innerException )
    {
      this.NestedException = nestedException;
    }
    public Exception NestedException { get; set; }

    private const string formatString = @"
{0}: {1}
--- Start of primary exception ---
{2}
--- End of primary exception ---

--- Start of nested exception ---
{3}
--- End of nested exception ---
";
    public override string ToString()
    {
      // An absent nested or inner exception prints as an empty section between its markers, not as
      // a missing block.
      string nestedString = this.NestedException != null ? this.NestedException.ToString() : string.Empty;
      string innerExceptionString = this.InnerException != null ? this.InnerException.ToString() : string.Empty;
      // The placeholders are filled in order: {0} the runtime type, {1} the message, {2} the inner
      // exception, {3} the nested exception.
      return string.Format( formatString, this.GetType(), this.Message ?? string.Empty, innerExceptionString ?? string.Empty, nestedString ?? string.Empty );
    }

    [System.Security.SecurityCritical]
    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
      base.GetObjectData( info, context );
      // The key must match the one read in the deserializing constructor, or the nested exception
      // is lost after a round trip.
      info.AddValue( "NestedException", this.NestedException, typeof( Exception ) );
    }
    protected ModuleLoadExceptionHandlerException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    {
      this.NestedException = (Exception)info.GetValue( "NestedException", typeof( Exception ) );
    }
#pragma warning disable IDE1006 // Naming convention
  };

  class ModuleUninitializer : System.Collections.Stack
  {
    private static object @lock = new object();
    internal static ModuleUninitializer _ModuleUninitializer;

    [System.Security.SecuritySafeCritical]
    internal void AddHandler( EventHandler handler )
    {
      bool lockTaken = false;
      try
      {
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        // The ref flag records whether the lock was actually acquired, so the finally block
        // releases it only in that case.
        System.Threading.Monitor.Enter( @lock, ref lockTaken );
        // Prepares the delegate for a constrained execution region, so it can still run when the
        // domain is unloading.
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate( handler );
        this.Push( handler );
      }
      finally
      {
        if ( lockTaken )
        {
          System.Threading.Monitor.Exit( @lock );
        }
      }
    }

    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    private void SingletonDomainUnload( object source, EventArgs arguments )
    {
      bool lockTaken = false;
      try
      {
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        System.Threading.Monitor.Enter( @lock, ref lockTaken );
        // A Stack enumerates the most recent push first, so handlers run in the reverse order of
        // registration.
        foreach ( EventHandler handler in this )
        {
          handler.Invoke( source, arguments );
        }
      }
      finally
      {
        if ( lockTaken )
        {
          System.Threading.Monitor.Exit( @lock );
        }
      }
    }

    [System.Security.SecurityCritical]
    static ModuleUninitializer()
    {
      // The static constructor creates the one instance, and the private constructor's event
      // subscriptions are made at that point.
      _ModuleUninitializer = new ModuleUninitializer();
    }
    [System.Security.SecuritySafeCritical]
    private ModuleUninitializer()
    {
      EventHandler _event = SingletonDomainUnload;
      AppDomain.CurrentDomain.DomainUnload += _event;
      // The same handler list is wired to both domain unload and process exit.
      AppDomain.CurrentDomain.ProcessExit += _event;
    }
  };
}
