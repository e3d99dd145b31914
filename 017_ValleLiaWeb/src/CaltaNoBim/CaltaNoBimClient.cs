using ValleLia.Tools;
using ValleLia.Web.Json;
using ValleLia.Web.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ValleLia.Web.CaltaNoBim {
    public class CaltaNoBimClient : IService {
        private static readonly string EndpointUrl = "https://3dv-prd-api.spider-net.jp";
        private static readonly string ClientKey = "<client-key>";

        public string ServiceKey { get { return "CALTANO"; } }
        public string ServiceName { get { return "DORDENO"; } }

        /// <summary>
        /// Retrieve CALTANO properties of a project in CSV format asynchronously.
        /// This method returns a task assotiated with the process.
        /// </summary>
        /// <param name="token">Authentication token obtained via OAuth.</param>
        /// <param name="progress">
        /// An object to receive the process while fetching the CSV document.
        /// This object is expected to be an instance of <see cref="IHttpProgress"/>.
        /// </param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="ArgumentNullException"><paramref name="token"/> is <b>null</b>.</exception>
        /// <exception cref="OperationCanceledException"><paramref name="cancellationToken"/> has requested.</exception>
        /// <exception cref="TimeoutException">The HTTP request has timed out.</exception>
        /// <exception cref="CaltaNoBimException">An error has occurred on server side.</exception>
        public async Task<CaltaNoBimProperties> GetPropertiesAsync(string token, IHttpProgress progress, CancellationToken cancellationToken) {
            var properties = new CaltaNoBimProperties();

            using (var request = new HttpRequestMessage(HttpMethod.Get, EndpointUrl + "/models/paint")) {
                request.Headers.Add("token", token);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/csv"));
                request.Headers.Add("Client-key", ClientKey);

                try {
                    using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken)) {
                        // The timeout source is linked to the caller's token, so either one
                        // cancels the send. The catch clauses below tell the two apart by checking
                        // only the caller's token.
                        timeout.CancelAfter(HttpConfig.DownloadTimeout);

                        // ResponseContentRead buffers the whole body before returning, so the
                        // linked timeout also covers the download. The pooled client's own timeout
                        // is infinite, so this linked source is the only time limit.
                        using (var response = await HttpClientPool.InfiniteTimeout.SendAsync(request, HttpCompletionOption.ResponseContentRead, timeout.Token).ConfigureAwait(false)) {
                            // This uses the caller's token rather than the timeout token, so
                            // reading an error body is not limited by the download timeout.
                            await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);

                            // The total length is not known here; -1 is passed as the total, and 0
                            // marks the start of parsing.
                            progress?.Report(0, -1);

                            using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            using (var reader = new StreamReader(stream)) {
                                var doc = new CSVDocument();
                                // The CSV is loaded with false as its second argument. Rows are
                                // then filtered by column count, so short rows are skipped
                                // silently rather than failing the whole download.
                                doc.Load(reader, false);
                                foreach (List<string> row in doc) {
                                    // ColumnCount is the number of CsvColumn names, which is 6,
                                    // matching the six cells read next. Extra trailing cells are
                                    // ignored.
                                    if (row.Count >= CaltaNoBimProperty.ColumnCount) {
                                        // TryAdd rejects duplicate GUIDs and unparsable colours or
                                        // timestamps. Such rows are dropped without an error.
                                        properties.TryAdd(row[0], row[1], row[2], row[3], row[4], row[5]);
                                    }
                                }

                                return properties;
                            }
                        }
                    }
                } catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested) {
                    throw new OperationCanceledException(cancellationToken);
                } catch (TaskCanceledException e) when (!cancellationToken.IsCancellationRequested) {
                    throw new TimeoutException(Resources.HttpRequestTimeout, e);
                }
            }
        }

        /// <summary>
        /// Retrieve CALTANO properties of projects in CSV format asynchronously.
        /// This method returns a task assotiated with the process.
        /// </summary>
        /// <param name="namesAndTokens">Sequence of project names and authentication tokens obtained via OAuth.</param>
        /// <param name="progress">
        /// An object to receive the overall completion of this function of which a type of value is a ratio of the
        /// total count of <paramref name="namesAndTokens"/>, not an individual ratio about each project.
        /// </param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="ArgumentNullException"><paramref name="namesAndTokens"/> is <b>null</b>.</exception>
        public async Task<FetchResult> GetPropertiesAsync(IEnumerable<Tuple<string, string>> namesAndTokens, IProgress<double> progress, CancellationToken cancellationToken) {
            var result = new FetchResult();

            // If the sequence is empty, the loop never runs, so the division below never sees a
            // zero max. Only the initial 0 is reported.
            var max = namesAndTokens.Count();
            var count = 0.0;

            progress.Report(0);
            // Each project is fetched in turn. A failure is recorded against its name and the loop
            // goes on, so one bad token never stops the rest.
            foreach (var (name, token) in namesAndTokens) {
                try {
                    // AddRange drops any GUID already collected from an earlier project, so the
                    // first project to report a GUID keeps it.
                    result.Properties.AddRange(await GetPropertiesAsync(token, null, cancellationToken).ConfigureAwait(false));
                    result.Successes.Add(name);

                } catch (CaltaNoBimException e) {
                    result.Errors.Add(new Error(name, e.ErrorSummary));
                } catch (Exception e) {
                    result.Errors.Add(new Error(name, e.Message));
                }

                // Progress is the share of projects finished, successful or not. For example, with
                // 4 projects it reports 0.25, 0.5, 0.75 and 1.
                progress.Report(++count / max);
            }

            return result;
        }

        private async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken) {
            if (response.IsSuccessStatusCode) {
                return;
            }

            // A structured error is read only when the body is declared as JSON. Any other failure
            // status falls through to EnsureSuccessStatusCode, which throws HttpRequestException.
            if (response.Content?.Headers?.ContentType?.MediaType?.Equals("application/json", StringComparison.OrdinalIgnoreCase) == true) {
                using (var document = await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false)) {
                    CaltaNoBimError error = null;
                    try {
                        // A body that cannot be turned into CaltaNoBimError is reported as
                        // "UnknownError" with the HTTP status. The status always comes from the
                        // response, not from the body.
                        error = document.Deserialize<CaltaNoBimError>();
                        error.Status = (int)response.StatusCode;
                    } catch (Exception) {
                        throw new CaltaNoBimException((int)response.StatusCode, "UnknownError");
                    }

                    // This is thrown outside the try block so that the catch-all above cannot
                    // rewrite a parsed error as "UnknownError".
                    throw new CaltaNoBimException(error);
                }
            } else {
                response.EnsureSuccessStatusCode();
            }
        }
    }

    /// <summary>
    /// This is the shape of the JSON error body. Only "message" is mapped; Status is filled in from
    /// the HTTP response after deserialization.
    /// </summary>
    public class CaltaNoBimError {
        // Never used in JSON, but we get the status from response object instead.
        public int Status { get; set; }

        // We do not use this class instance other than for deserialization,
        // so property setters are included to prepare for re-serialization cases.
        [JsonInclude]
        [JsonPropertyName("message")]
        public string ErrorSummary { get; set; }

        public CaltaNoBimError() {
        }
    }

    /// <summary>
    /// Message adds ErrorSummary on a new line after the base message. Callers that need only the
    /// server text read ErrorSummary directly.
    /// </summary>
    public class CaltaNoBimException : Exception {
        public int Status { get; private set; }
        public string ErrorSummary { get; private set; }

        public override string Message {
            get { return base.Message + Environment.NewLine + ErrorSummary; }
        }

        public CaltaNoBimException(int status, string errorSummary) {
            Status = status;
            ErrorSummary = errorSummary;
        }

        public CaltaNoBimException(CaltaNoBimError error) {
            Status = error.Status;
            ErrorSummary = error.ErrorSummary;
        }
    }

    /// <summary>
    /// This records one failed project: the name passed in with its token, and a reason taken from
    /// the exception.
    /// </summary>
    public class Error {
        private Error() {
        }

        public Error(string name, string reason) {
            Name = name;
            Reason = reason;
        }

        public string Name { get; }
        public string Reason { get; }
    }

    /// <summary>
    /// Successes and Errors together hold every project name exactly once. Properties collects the
    /// records from all successful projects, with GUIDs kept unique.
    /// </summary>
    public class FetchResult {
        public FetchResult() {
            Successes = new List<string>();
            Errors = new List<Error>();
            Properties = new CaltaNoBimProperties();
        }

        public List<string> Successes { get; }
        public List<Error> Errors { get; }
        public CaltaNoBimProperties Properties { get; }
    }
}
