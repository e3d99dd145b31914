using ValleLia.Web.OAuth;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.ACC
{
    partial class AccClient
    {
        /// <summary>
        /// This class represents an access class for Autodesk Forma storage service.
        /// </summary>
        public sealed class AccStorageClientImpl : AccStorageClient
        {
            /// <summary>
            /// Get the client.
            /// </summary>
            private AccClient Client { get; }

            /// <summary>
            /// Get the token associated with the client.
            /// </summary>
            protected override OAuth2Token Token => Client?.Token;

            /// <summary>
            /// Initialize a new instance of the client.
            /// </summary>
            /// <param name="client">The client.</param>
            /// <param name="hubId">The hub id.</param>
            /// <param name="projectId">The project id.</param>
            public AccStorageClientImpl(AccClient client, string hubId, string projectId)
                : base(hubId, projectId)
            {
                // The parent client is kept so this storage client shares its token and its token
                // refresh rather than holding its own.
                this.Client = client;
            }

            /// <summary>
            /// Refresh the token if needed.
            /// </summary>
            /// <param name="cancellationToken">A cancellation token.</param>
            /// <returns>Returns a task.</returns>
            protected override async Task RefreshTokenIfNeededAsync(CancellationToken cancellationToken)
            {
                // Refreshing through the parent updates the one token that both clients read.
                await Client.RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// Throw an exception if the response indicates an error.
            /// </summary>
            /// <param name="response">The response to check.</param>
            /// <param name="cancellationToken">The cancellation token.</param>
            /// <returns>Return a task.</returns>
            /// <exception cref="AccException">Thrown when the status code indicates and error.</exception>
            protected override Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
            {
                // Delegates so that storage requests report errors as AccException in the same way
                // as the parent client.
                return Client.ThrowIfErrorResponseAsync(response, cancellationToken);
            }
        }
    }
}
