/*
 * An exception that carries a CatendaHubErrorType, built either from a deserialized error or from
 * a type and a message.
 */
using System;
using System.Text.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubException : Exception
    {
        public CatendaHubErrorType Type { get; }

        /// <summary>
        /// Takes its message and type from the error, so the error must not be null.
        /// </summary>
        internal CatendaHubException(CatendaHubError error) : base(error.Message)
        {
            Type = error.Type;
        }

        internal CatendaHubException(CatendaHubErrorType type, string message) : base(message)
        {
            Type = type;
        }
    }
}
