/*
 * Defines the exception types and the shutdown-handler registry used when loading and unloading a
 * mixed-mode C++ module. ModuleLoadExceptionHandlerException carries a second, nested exception
 * alongside the primary inner exception, writes it out in ToString and round-trips it through
 * serialization. ModuleUninitializer is a single stack of EventHandler delegates, guarded by one
 * static lock. Handlers go in through AddHandler and all of them are invoked when the current
 * AppDomain raises DomainUnload or ProcessExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Threading;

namespace CrtImplementationDetails { 
  /// <summary>Provides a specialized exception for common mixed mode debugging
  /// issues</summary>
  [Serializable]
  internal class ModuleLoadException : System.Exception
  {
    /// <summary>
    /// Message text that ends in a newline, kept as a public constant so it can be combined with
    /// other messages.
    /// </summary>
    public const string Nested = @"A nested exception occurred after the primary exception that caused the C++ module to fail to load." + "\n";

    #region ModuleLoadException (ctor)
    protected ModuleLoadException(SerializationInfo info, StreamingContext context)
    : base(info, context)
    {
    }
    #endregion

    #region (ctor)
    public ModuleLoadException (String message, System.Exception innerException) :
    base (message, innerException)
    {
    }

    public ModuleLoadException (String message) :
    base (message)
    {
    }
    #endregion

  }

  /// <summary>Represents the nested exception that occurs when an exception
  /// during a module load handler prevents a C++ mixed library from
  /// loading.</summary>
  [Serializable]
  internal class ModuleLoadExceptionHandlerException : ModuleLoadException
  {
    /// <summary>
    /// Format arguments are {0} the runtime type, {1} Message, {2} the inner (primary) exception
    /// text and {3} the nested exception text.
    /// </summary>
    private const string formatString =
      "\n" +
      "{0}: {1}\n" +
      "--- Start of primary exception ---\n" +
      "{2}\n" +
      "--- End of primary exception ---\n" +
      "\n" +
      "--- Start of nested exception ---\n" +
      "{3}\n" +
      "--- End of nested exception ---\n";
    private System.Exception _nestedException;

    #region ModuleLoadExceptionHandlerException (ctor)
    protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
    : base(info, context)
    {
      // The key must match the one written in GetObjectData, or deserialization will not find the
      // nested exception.
      NestedException = (System.Exception) info.GetValue("NestedException", typeof(System.Exception));
      
      
      // Keeps this instance reachable until the constructor has finished.
      GC.KeepAlive(this);
    }
    #endregion

    #region (ctor)
    /// <summary>Initializes a new instance of the
    /// ModuleLoadExceptionHandlerException class with a specified error
    /// message, a primary exception, and a nested exception.</summary>
    public ModuleLoadExceptionHandlerException (String message, System.Exception innerException, System.Exception nestedException) :
    base (message, innerException)
    {
      NestedException = nestedException;
    }
    #endregion

    #region NestedException
    /// <summary>Gets the nested exception that is associated with this
    /// exception.</summary>
    public System.Exception NestedException
    {
      get
      {
        return _nestedException;
      }

      set
      {
        _nestedException = value;
      }
    }
    #endregion

    #region ToString
    /// <summary>Overrides the Exception.ToString method.</summary>
    public override string ToString()
    {
      // A missing inner or nested exception prints as an empty section between its start and end
      // markers, not as a null reference error.
      var innerEx = InnerException == null ? string.Empty : InnerException.ToString();
      var nestedEx = NestedException == null ? string.Empty : NestedException.ToString();
      
      string result = String.Format(formatString, GetType(), Message ?? string.Empty, innerEx ?? string.Empty, nestedEx ?? string.Empty);
      
      GC.KeepAlive(this);
      return result;
    }
    #endregion

    #region GetObjectData
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      // Stored under the same key that the serialization constructor reads back.
      info.AddValue("NestedException", NestedException, typeof(System.Exception));
      
      GC.KeepAlive(this);
    }
    #endregion
  }

  /// <summary>Represents a place to register and call a shutdown handler.</summary>
  class ModuleUninitializer : Stack
  {
    /// <summary>
    /// Shared by AddHandler and SingletonDomainUnload, so a handler cannot be pushed while the
    /// stack is being enumerated.
    /// </summary>
    private static object @lock = new Object(); 
    /// <summary>
    /// Created once, when the type is initialized. The constructor is private, so all registrations
    /// go to this instance.
    /// </summary>
    internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    #region AddHandler
    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
      bool acquired = false;
      System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        // The overload with a ref bool sets acquired to true only once the lock is actually taken,
        // so the finally block releases it only in that case.
        Monitor.Enter(@lock, ref acquired);
        // Prepares the handler's code in advance so it can run inside the constrained region at
        // unload time.
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
        this.Push(handler);
      }
      finally
      {
        if(acquired) {
          Monitor.Exit(@lock);
        }
      }
    }
    #endregion

    #region ModuleUninitializer (ctor)
    /// <summary>Hooks the AppDomain associated with the single
    /// ModuleUninitializer instance to allow AppDomain notifications.</summary>
    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
      // The same method is subscribed to both events, so the registered handlers run whenever
      // either event is raised.
      var tmp = new EventHandler(SingletonDomainUnload);
      
      AppDomain.CurrentDomain.DomainUnload += tmp;
      AppDomain.CurrentDomain.ProcessExit += tmp;
    }
    #endregion

    #region SingletonDomainUnload
    [SecurityCritical]
    [PrePrepareMethod]
    private void SingletonDomainUnload(Object source, EventArgs arguments)
    {
      bool acquired = false;
      System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        Monitor.Enter(@lock, ref acquired);

        // Stack enumeration starts at the most recently pushed item, so the last handler
        // registered runs first. Handlers are not popped, so they stay registered. If a handler
        // throws, the loop ends and the exception propagates after the lock is released.
        foreach(EventHandler handler in this)
        {
          handler(source, arguments);
        }
      }
      finally
      {
        if(acquired) {
          Monitor.Exit(@lock);
        }
      }
    }
    #endregion
  }

  /// <summary>Specialized exception for cases with multiple AppDomains running
  /// while OpenMP is active.</summary>
  [Serializable]
  internal class OpenMPWithMultipleAppdomainsException : System.Exception
  {
    protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>Initializes an instance of the
    /// OpenMPWithMultipleAppdomainsException class.</summary>
    public OpenMPWithMultipleAppdomainsException () : base() { }
  }

  /// <summary>Provides a specialized exception for common mixed mode debugging
  /// issues</summary>
  [Serializable]
  internal class Exception : System.Exception
  {
    #region Exception (ctor)
    protected Exception(SerializationInfo info, StreamingContext context)
    : base(info, context)
    {
    }
    #endregion

    #region (ctor)
    public Exception (String message, System.Exception innerException) :
    base (message, innerException)
    {
    }

    public Exception (String message) :
    base (message)
    {
    }
    #endregion

  }
}
