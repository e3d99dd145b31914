namespace CrtImplementationDetails
{
    /// <summary>Represents the exception that is thrown when C++/CLI attempts to load a mixed-mode assembly that contains native dependencies on another module.</summary>
    [System.Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// A nested exception occurred after the primary exception that caused the C++ module to fail to load.
        ///
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// Used by binary serialization to rebuild the exception from a SerializationInfo.
        /// </summary>
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:System.ManagedLoader.ModuleLoadException" /> class that has the specified error message and inner exception.</summary>
        /// <param name="message">The error message that describes the reason for this exception. </param>
        /// <param name="innerException">The exception that is the cause of the current exception. If <paramref name="innerException" /> is not a null reference, the current exception is raised in a catch block that handles the inner exception. </param>
        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:System.ManagedLoader.ModuleLoadException" /> class that has the specified error message.</summary>
        /// <param name="message">The error message that describes the reason for this exception.  </param>
        public ModuleLoadException(string message) : base(message)
        {
        }
    }
}
