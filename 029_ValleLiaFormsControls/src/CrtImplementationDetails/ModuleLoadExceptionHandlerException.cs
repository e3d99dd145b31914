/*
 * An exception for a module load that failed and then failed again while the first failure was
 * being handled. The primary exception travels as InnerException and the second one as
 * NestedException. ToString prints both between start and end markers, and the serialization
 * constructor and GetObjectData carry NestedException through serialization.
 */
namespace CrtImplementationDetails
{
    [System.Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders: {0} is the exception type, {1} is the message, {2} is the primary
        /// exception text and {3} is the nested exception text, the same layout as the literal in
        /// ToString.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private System.Exception m_nestedException;

        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
        {
            // nameof(NestedException) gives "NestedException", the same key that GetObjectData
            // writes, so a round trip restores the nested exception.
            this.m_nestedException = (System.Exception)info.GetValue(nameof(NestedException), typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
          : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return this.m_nestedException;
            }
            set
            {
                this.m_nestedException = value;
            }
        }

        public override string ToString()
        {
            // A null inner or nested exception becomes an empty string, so both marker sections
            // are still printed, just with empty bodies.
            string innerExceptionMessage = this.InnerException != null ? this.InnerException.ToString() : string.Empty;
            string nestedExceptionMessage = this.NestedException != null ? this.NestedException.ToString() : string.Empty;
            return string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", (object)this.GetType(), this.Message != null ? (object)this.Message : (object)string.Empty, innerExceptionMessage != null ? (object)innerExceptionMessage : (object)string.Empty, nestedExceptionMessage != null ? (object)nestedExceptionMessage : (object)string.Empty);
        }

        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The base call writes the standard Exception fields first; the nested exception is
            // then added next to them under its own key.
            base.GetObjectData(info, context);
            info.AddValue("NestedException", (object)this.NestedException, typeof(System.Exception));
        }
    }
}
