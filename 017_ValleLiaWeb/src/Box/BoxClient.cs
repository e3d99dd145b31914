/*
 * Works with Box's Content API for one signed-in user. The class is both the OAuth2 client that
 * validates and revokes tokens and the storage client that lists, finds, creates, deletes, locks,
 * downloads and uploads entries. Every JSON call goes through SendAsync, which refreshes the
 * token, builds the request from a factory, maps errors through ThrowIfErrorResponseAsync and
 * returns the parsed reply or null. ToEntry turns each reply into a BoxDirectory or BoxFile.
 * Uploads choose a single multipart post or a chunked upload session by file size, and folder
 * listings page by marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using ValleLia.Web.Properties;

namespace ValleLia.Web.Box {

	/// <summary>
	/// The client of Box (Content API 2.0). It is its own storage client: folders and files are
	/// found by id, by name under a folder, or by shared link; paths are walked by
	/// CompatibleCloudStorageClient. Large files are sent in parts through an upload session.
	/// </summary>
	public class BoxClient : OAuth2Client, ICloudStorageService, ICloudStorageClient {

		#region Constants

		private const string ApiBaseUrl = "https://api.box.com/2.0/";

		/// <summary>
		/// Uploads go to this separate host; every other call uses ApiBaseUrl.
		/// </summary>
		private const string UploadBaseUrl = "https://upload.box.com/api/2.0/";

		/// <summary>
		/// The fields every entry is asked for; the models read no others.
		/// </summary>
		private const string Fields = "type,id,etag,name,size,sha1,modified_at,path_collection,permissions";

		/// <summary>
		/// GetRootDirectoryAsync fetches this id exactly like any other folder.
		/// </summary>
		private const string RootId = "0";

		/// <summary>
		/// Entries asked for per listing page.
		/// </summary>
		private const int PageSize = 1000;

		private const int DefaultBufferSize = 81920;

		/// <summary>
		/// Files of this size or more go up in parts through an upload session; Box takes at most
		/// 50 MB in one request.
		/// </summary>
		private const long SessionUploadThreshold = 50L * 1024 * 1024;
		#endregion

		#region Properties

		internal static string Key { get; } = "Box";

		internal static string Name { get; } = "Box";

		public override string ServiceKey => Key;

		public override string ServiceName => Name;

		protected override string TokenKey => "Box.Token";

		public string CloudStorageKey => Key;

		public bool SupportsLock => true;

		/// <summary>
		/// Path lookups throw NotSupportedException, while shared links are resolved through
		/// shared_items, and locks through LockFileAsync and UnlockFileAsync.
		/// </summary>
		public bool SupportsFindPath => false;

		public bool SupportsFindSharedLink => true;
		#endregion

		#region Constructors

		/// <summary>
		/// RevokeTokenCoreAsync reads back the client id and secret given here. State is used and
		/// PKCE is not.
		/// </summary>
		public BoxClient() {
			InitializeOAuth2(new OAuth2Setting {
				ClientID = "YOUR_BOX_CLIENT_ID",
				ClientSecret = "YOUR_BOX_CLIENT_SECRET",
				AuthorizationEndpointUrl = new Uri("https://account.box.com/api/oauth2/authorize"),
				TokenEndpointUrl = new Uri("https://api.box.com/oauth2/token"),
				UseState = true,
				UsePKCE = false,
				RedirectPortType = OAuth2RedirectPortType.Semidynamic,
			}, null);
		}
		#endregion

		#region Shared links

		/// <summary>
		/// A link of box.com or one of its subdomains whose path is a shared item ("/s/...",
		/// "/shared/...", "/v/...").
		/// </summary>
		public static bool IsSharedLink(Uri url) {
			// Null or relative URIs are rejected first, because Host can only be read from an
			// absolute URI.
			if (url == null || !url.IsAbsoluteUri) {
				return false;
			}
			var host = url.Host.ToLowerInvariant();
			// 'app.box.com' passes by the suffix and 'box.com' by equality. 'notbox.com' fails,
			// because the suffix test includes the dot.
			if (host != "box.com" && !host.EndsWith(".box.com")) {
				return false;
			}
			var path = url.AbsolutePath.ToLowerInvariant();
			return path.StartsWith("/s/") || path.StartsWith("/shared/") || path.StartsWith("/v/");
		}
		#endregion

		#region OAuth2Client

		/// <summary>
		/// Revokes the current access token with a form post that carries the client credentials.
		/// It bypasses SendAsync, so no token refresh or timeout mapping happens, and a failure
		/// status throws through ThrowIfErrorResponseAsync.
		/// </summary>
		protected override async Task RevokeTokenCoreAsync(CancellationToken cancellationToken) {
			var parameters = new Dictionary<string, string> {
				["client_id"] = OAuth2.Setting.ClientID,
				["client_secret"] = OAuth2.Setting.ClientSecret,
				["token"] = Token.AccessToken,
			};
			using (var response = await HttpClientPool.Default.PostAsync("https://api.box.com/oauth2/revoke", parameters.ToFormUrlEncodedContent(), cancellationToken).ConfigureAwait(false)) {
				await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The token is good when the service tells who the user is; a 401 means it is not.
		/// </summary>
		protected override async Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken) {
			try {
				using (var response = await HttpClientPool.Default.GetAsync(ApiBaseUrl + "users/me?fields=id", Token, cancellationToken).ConfigureAwait(false)) {
					// Only 401 counts as an invalid token. Any other failure status throws, and a
					// timeout becomes a TimeoutException.
					if (response.StatusCode == HttpStatusCode.Unauthorized) {
						return false;
					}
					await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
					return true;
				}
			} catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested) {
				throw new TimeoutException(Resources.HttpRequestTimeout, ex);
			}
		}
		#endregion

		#region ICloudStorageService

		/// <summary>
		/// The service returns itself, so one instance holds both the token and the storage calls.
		/// </summary>
		ICloudStorageClient ICloudStorageService.GetCloudStorageClient() => this;
		#endregion

		#region Requests

		/// <summary>
		/// A JSON error body becomes a BoxException; any other failure an HttpRequestException.
		/// </summary>
		private static async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken) {
			if (response.IsSuccessStatusCode) {
				return;
			}
			// Only a reply labelled application/json is parsed as a BoxError; a JSON body that
			// reads as null falls through to the line below.
			if (response.Content?.Headers?.ContentType?.MediaType?.Equals("application/json", StringComparison.OrdinalIgnoreCase) == true) {
				var error = await response.Content.ReadFromJsonAsync<BoxError>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
				if (error != null) {
					throw new BoxException(error);
				}
			}
			// This line is reached only for a failure status, so here it always throws
			// HttpRequestException.
			response.EnsureSuccessStatusCode();
		}

		/// <summary>
		/// Sends a request made by create with the current token and reads the JSON reply. A 404
		/// gives null when notFoundIsNull is set.
		/// </summary>
		private async Task<JsonDocument> SendAsync(Func<HttpRequestMessage> create, bool notFoundIsNull, CancellationToken cancellationToken) {
			await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
			// The request is created only after the refresh, and it is disposed, together with any
			// content it owns, when this call ends.
			using (var request = create()) {
				try {
					using (var response = await HttpClientPool.Default.SendAsync(request, Token, cancellationToken).ConfigureAwait(false)) {
						if (notFoundIsNull && response.StatusCode == HttpStatusCode.NotFound) {
							return null;
						}
						await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
						// 204 also gives null. DELETE callers receive it and dispose it in a
						// using, which accepts null.
						if (response.StatusCode == HttpStatusCode.NoContent) {
							return null;
						}
						return await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
					}
				} catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested) {
					// Same timeout mapping as elsewhere, but only TaskCanceledException is caught
					// here.
					throw new TimeoutException(Resources.HttpRequestTimeout, ex);
				}
			}
		}

		/// <summary>
		/// A folder or a file from its JSON; other kinds (web links) give null.
		/// </summary>
		internal static BoxEntry ToEntry(JsonElement element) {
			// Elements that are not objects, and objects without 'type', give null so callers can
			// skip them. The switch compares exact lower-case strings.
			if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty("type", out var type)) {
				return null;
			}
			switch (type.GetString()) {
				case "folder":
					return element.Deserialize<BoxDirectory>(JsonSerializerGlobal.DefaultOptions);
				case "file":
					return element.Deserialize<BoxFile>(JsonSerializerGlobal.DefaultOptions);
				default:
					return null;
			}
		}

		/// <summary>
		/// Fetches one entry by URL and treats 404 as null. When sharedLinkHeader is set, it is
		/// sent in the BoxApi header so the item can be reached through its shared link.
		/// </summary>
		private async Task<BoxEntry> GetEntryAsync(string url, CancellationToken cancellationToken, string sharedLinkHeader = null) {
			using (var json = await SendAsync(() => {
				var request = new HttpRequestMessage(HttpMethod.Get, url);
				if (sharedLinkHeader != null) {
					request.Headers.TryAddWithoutValidation("BoxApi", sharedLinkHeader);
				}
				return request;
			}, true, cancellationToken).ConfigureAwait(false)) {
				return json == null ? null : ToEntry(json.RootElement);
			}
		}
		#endregion

		#region Entries

		public Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken)
			=> throw new NotSupportedException();

		/// <summary>
		/// Lists every page of the parent and returns the first name that matches ignoring case,
		/// whether file or folder, or null.
		/// </summary>
		public async Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
			var entries = await GetEntriesAsync(parent, cancellationToken).ConfigureAwait(false);
			return entries.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken)
			=> FindEntryAsync(sharedLink, null, cancellationToken);

		/// <summary>
		/// The item a shared link points at (shared_items), or null when there is none.
		/// </summary>
		public async Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) {
			var header = "shared_link=" + sharedLink.AbsoluteUri;
			if (password != null) {
				header += "&shared_link_password=" + password;
			}
			// The shared_items reply is a single entry. A 404, or a kind other than folder or
			// file, gives null.
			return await GetEntryAsync(ApiBaseUrl + "shared_items?fields=" + Fields, cancellationToken, header).ConfigureAwait(false);
		}

		public async Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken) {
			if (directory == null) {
				throw new ArgumentNullException(nameof(directory));
			}
			var entries = new List<IEntry>();
			// A null marker asks for the first page. usemarker=true turns on marker paging, and
			// each later page is requested with the previous reply's next_marker.
			string marker = null;
			do {
				var url = $"{ApiBaseUrl}folders/{directory.Id}/items?fields={Fields}&limit={PageSize}&usemarker=true" +
					(marker != null ? "&marker=" + Uri.EscapeDataString(marker) : "");
				// Listing passes notFoundIsNull as false, so a missing folder throws instead of
				// listing as empty.
				using (var json = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, url), false, cancellationToken).ConfigureAwait(false)) {
					foreach (var element in json.RootElement.GetProperty("entries").EnumerateArray()) {
						var entry = ToEntry(element);
						if (entry != null) {
							entries.Add(entry);
						}
					}
					// An absent, null or empty next_marker ends the loop after this page. A string
					// value is escaped into the next page's URL.
					marker = json.RootElement.TryGetProperty("next_marker", out var next) && next.ValueKind == JsonValueKind.String ? next.GetString() : null;
				}
			} while (!string.IsNullOrEmpty(marker));
			return entries.ToArray();
		}

		public async Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken) {
			// A ParentId, when set, is fetched as a folder. An entry that is not a BoxEntry, or
			// has no ParentId, gives null.
			var parentId = (entry as BoxEntry)?.ParentId;
			return parentId == null ? null : await GetDirectoryAsync(parentId, cancellationToken).ConfigureAwait(false);
		}
		#endregion

		#region Directories

		public Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken)
			=> GetDirectoryAsync(RootId, cancellationToken);

		/// <summary>
		/// Null when the folder answers 404 or the reply is not a folder.
		/// </summary>
		public async Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken)
			=> await GetEntryAsync($"{ApiBaseUrl}folders/{id}?fields={Fields}", cancellationToken).ConfigureAwait(false) as IDirectory;

		public Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken)
			=> throw new NotSupportedException();

		/// <summary>
		/// Reads only folders, matching ignoring case; when names repeat, the first one listed
		/// wins.
		/// </summary>
		public async Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken)
			=> (await GetDirectoriesAsync(parent, cancellationToken).ConfigureAwait(false))
				.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

		public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken)
			=> FindDirectoryAsync(sharedLink, null, cancellationToken);

		public async Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
			=> await FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false) as IDirectory;

		public async Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
			var body = new { name, parent = new { id = parent.Id } };
			// The new folder comes from the POST reply, read with the same Fields as any lookup.
			using (var json = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, $"{ApiBaseUrl}folders?fields={Fields}") { Content = body.ToJsonContent() }, false, cancellationToken).ConfigureAwait(false)) {
				return ToEntry(json.RootElement) as IDirectory;
			}
		}

		/// <summary>
		/// Deletes the folder with all it holds.
		/// </summary>
		public async Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken) {
			// The empty reply comes back as null, which the empty using accepts.
			using (await SendAsync(() => new HttpRequestMessage(HttpMethod.Delete, $"{ApiBaseUrl}folders/{directory.Id}?recursive=true"), false, cancellationToken).ConfigureAwait(false)) {
			}
		}

		public async Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken)
			=> (await GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<IDirectory>().ToArray();
		#endregion

		#region Files

		public async Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken)
			=> (await GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<IFile>().ToArray();

		/// <summary>
		/// Null when the file answers 404 or the reply is not a file.
		/// </summary>
		public async Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken)
			=> await GetEntryAsync($"{ApiBaseUrl}files/{id}?fields={Fields}", cancellationToken).ConfigureAwait(false) as IFile;

		public Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken)
			=> throw new NotSupportedException();

		/// <summary>
		/// Reads only files, matching ignoring case; when names repeat, the first one listed wins.
		/// </summary>
		public async Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken)
			=> (await GetFilesAsync(parent, cancellationToken).ConfigureAwait(false))
				.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

		public Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken)
			=> FindFileAsync(sharedLink, null, cancellationToken);

		public async Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
			=> await FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false) as IFile;

		public async Task DeleteFileAsync(IFile file, CancellationToken cancellationToken) {
			// Deleting a missing file throws, because notFoundIsNull is false.
			using (await SendAsync(() => new HttpRequestMessage(HttpMethod.Delete, $"{ApiBaseUrl}files/{file.Id}"), false, cancellationToken).ConfigureAwait(false)) {
			}
		}

		public Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken)
			=> DownloadFileAsync(file, path, null, cancellationToken);

		/// <summary>
		/// Writes the file's content to path; progress gets the bytes written.
		/// </summary>
		public async Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken) {
			// The token is refreshed here because this request bypasses SendAsync, so it can
			// stream the content instead of parsing it.
			await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
			try {
				// ResponseHeadersRead returns once the headers arrive, and the client with no
				// timeout lets a long body run. Errors are checked before the file is created, so
				// a failure leaves nothing at path.
				using (var response = await HttpClientPool.InfiniteTimeout.GetAsync($"{ApiBaseUrl}files/{file.Id}/content", Token, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false)) {
					await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
					// The progress total is Content-Length, or file.Size when the reply has none.
					// Cancelling disposes the response so that a blocked read ends.
					using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
					using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
					using (var progressStream = new HttpProgressStream(fileStream, null, new HttpProgressWrapper(progress, response.Content.Headers.ContentLength ?? (long?)file.Size)))
					using (cancellationToken.Register(response.Dispose)) {
						await stream.CopyToAsync(progressStream, DefaultBufferSize, cancellationToken).ConfigureAwait(false);
						await progressStream.FlushAsync(cancellationToken).ConfigureAwait(false);
					}
				}
			} catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested) {
				// The ObjectDisposedException caused by that dispose is reported as the
				// cancellation it came from.
				throw new OperationCanceledException(cancellationToken);
			}
		}

		public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken)
			=> UploadFileAsync(path, name, parent, null, cancellationToken);

		/// <summary>
		/// Sends a new file named name into parent.
		/// </summary>
		public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken) {
			// Example: a 60 MB file (62,914,560 bytes) is at or over the threshold and goes by
			// session with folder_id, file_size and file_name. A 10 MB file goes as one multipart
			// post with its name and parent in attributes.
			var length = new FileInfo(path).Length;
			return length >= SessionUploadThreshold
				? UploadWithSessionAsync(UploadBaseUrl + "files/upload_sessions", new { folder_id = parent.Id, file_size = length, file_name = name }, path, progress, cancellationToken)
				: UploadAsync(UploadBaseUrl + "files/content?fields=" + Fields, path, new { name, parent = new { id = parent.Id } }, progress, cancellationToken);
		}

		public Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken)
			=> UploadFileAsync(path, file, null, cancellationToken);

		/// <summary>
		/// Sends the local file as a new version of file.
		/// </summary>
		public Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken) {
			// The file id in the URL selects the item. The session body carries only the size, and
			// a single post's attributes carry only the current name.
			var length = new FileInfo(path).Length;
			return length >= SessionUploadThreshold
				? UploadWithSessionAsync($"{UploadBaseUrl}files/{file.Id}/upload_sessions", new { file_size = length }, path, progress, cancellationToken)
				: UploadAsync($"{UploadBaseUrl}files/{file.Id}/content?fields={Fields}", path, new { name = file.Name }, progress, cancellationToken);
		}

		/// <summary>
		/// Sends one multipart form with an 'attributes' JSON part and a 'file' part. Progress is
		/// measured against the local file's length. The stored file is read from index 0 of the
		/// reply's entries array.
		/// </summary>
		private async Task<IFile> UploadAsync<T>(string url, string path, T attributes, IHttpProgress progress, CancellationToken cancellationToken) {
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var fileContent = new StreamContent(fileStream))
			using (var content = new MultipartFormDataContent()) {
				fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				content.Add(new StringContent(JsonSerializer.Serialize(attributes, JsonSerializerGlobal.DefaultOptions)), "attributes");
				// The local file name is only the form part's filename; the name to store travels
				// in attributes.
				content.Add(new HttpProgressContent(fileContent, new HttpProgressWrapper(progress, fileStream.Length)), "file", Path.GetFileName(path));
				using (var json = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, url) { Content = content }, false, cancellationToken).ConfigureAwait(false)) {
					return ToEntry(json.RootElement.GetProperty("entries")[0]) as IFile;
				}
			}
		}

		/// <summary>
		/// Opens an upload session, sends the file in the parts the session asks for, each with its
		/// SHA-1, and commits the parts with the SHA-1 of the whole file. A commit the service is
		/// still working on (202) is asked again after the time it gives.
		/// </summary>
		private async Task<IFile> UploadWithSessionAsync<T>(string sessionUrl, T sessionBody, string path, IHttpProgress progress, CancellationToken cancellationToken) {
			// The session reply supplies the part size and the endpoints used for the parts and
			// for the commit.
			BoxUploadSession session;
			using (var json = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, sessionUrl) { Content = sessionBody.ToJsonContent() }, false, cancellationToken).ConfigureAwait(false)) {
				session = json.RootElement.Deserialize<BoxUploadSession>(JsonSerializerGlobal.DefaultOptions);
			}
			var parts = new List<BoxUploadPart>();
			string digest;
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var whole = SHA1.Create())
			using (var sha = SHA1.Create()) {
				var total = fileStream.Length;
				// Example: a 20,971,520-byte file with an 8,388,608-byte part size goes as parts
				// at offsets 0, 8,388,608 and 16,777,216; the last part is 4,194,304 bytes. The
				// first part's Content-Range is 0-8388607/20971520.
				while (fileStream.Position < total) {
					var offset = fileStream.Position;
					var buffer = new byte[System.Math.Min((long)session.PartSize, total - offset)];
					var filled = 0;
					// ReadAsync may return fewer bytes than asked for, so reading repeats until
					// the part's buffer is full.
					while (filled < buffer.Length) {
						filled += await fileStream.ReadAsync(buffer, filled, buffer.Length - filled, cancellationToken).ConfigureAwait(false);
					}
					// Parts feed the whole-file hash in file order, while sha hashes each part
					// alone; ComputeHash starts fresh for every part.
					whole.TransformBlock(buffer, 0, buffer.Length, null, 0);
					var partDigest = "sha=" + Convert.ToBase64String(sha.ComputeHash(buffer));
					// The factory captures this pass's buffer, offset and digest, so the request
					// it builds carries exactly this part.
					using (var json = await SendAsync(() => {
						var content = new HttpProgressContent(new ByteArrayContent(buffer), new HttpProgressWrapper(progress, offset, total));
						content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
						content.Headers.ContentRange = new ContentRangeHeaderValue(offset, offset + buffer.Length - 1, total);
						var request = new HttpRequestMessage(HttpMethod.Put, session.EndPoints.UploadPartsEndPointUrl) { Content = content };
						request.Headers.TryAddWithoutValidation("Digest", partDigest);
						return request;
					}, false, cancellationToken).ConfigureAwait(false)) {
						// Part records are kept in upload order for the commit body.
						parts.Add(json.RootElement.GetProperty("part").Deserialize<BoxUploadPart>(JsonSerializerGlobal.DefaultOptions));
					}
				}
				// An empty final block closes the whole-file hash so Hash can be read.
				whole.TransformFinalBlock(new byte[0], 0, 0);
				digest = "sha=" + Convert.ToBase64String(whole.Hash);
			}
			var body = new { parts };
			// The commit bypasses SendAsync because a 202 must be seen before any error check. A
			// new request is built on every pass, since a sent HttpRequestMessage cannot be sent
			// again, and the token is refreshed each time.
			while (true) {
				await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
				using (var request = new HttpRequestMessage(HttpMethod.Post, session.EndPoints.CommitSessionEndPointUrl) { Content = body.ToJsonContent() }) {
					request.Headers.TryAddWithoutValidation("Digest", digest);
					using (var response = await HttpClientPool.Default.SendAsync(request, Token, cancellationToken).ConfigureAwait(false)) {
						if (response.StatusCode == HttpStatusCode.Accepted) {
							// A Retry-After given as a delay sets the wait. Without one, or when
							// it is given as a date, the wait is one second.
							var wait = response.Headers.RetryAfter?.Delta ?? TimeSpan.FromSeconds(1);
							await Task.Delay(wait, cancellationToken).ConfigureAwait(false);
							continue;
						}
						await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
						using (var json = await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false)) {
							// As with a single upload, the committed file is the first element of
							// entries.
							return ToEntry(json.RootElement.GetProperty("entries")[0]) as IFile;
						}
					}
				}
			}
		}

		/// <summary>
		/// The lock leaves downloads allowed.
		/// </summary>
		public Task LockFileAsync(IFile file, CancellationToken cancellationToken)
			=> SetLockAsync(file, new { type = "lock", is_download_prevented = false }, cancellationToken);

		public Task UnlockFileAsync(IFile file, CancellationToken cancellationToken)
			=> SetLockAsync(file, (object)null, cancellationToken);

		/// <summary>
		/// A dictionary writes the key as 'lock', and for an unlock it carries a null value. The
		/// reply asks only for the lock field and is disposed unread.
		/// </summary>
		private async Task SetLockAsync<T>(IFile file, T @lock, CancellationToken cancellationToken) {
			var body = new Dictionary<string, object> { ["lock"] = @lock };
			using (await SendAsync(() => new HttpRequestMessage(HttpMethod.Put, $"{ApiBaseUrl}files/{file.Id}?fields=lock") { Content = body.ToJsonContent() }, false, cancellationToken).ConfigureAwait(false)) {
			}
		}
		#endregion
	}
}
