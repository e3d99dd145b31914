/*
 * Connects to the service over OAuth2 and wraps its REST endpoints for building lists, building
 * flows, drawing models, drawing uploads and materials-report CSV downloads. The constructor hands
 * an OAuth2 setup to the base class. Every public operation then follows one sequence: validate
 * the token, derive the API host from the token's "host" extension data through GetRequestUrl,
 * send a bearer-authenticated request through the shared HttpClientPool, and turn failures into
 * BimXdException in IfThrowExceptionAsync. JSON replies are read into nested wrapper classes and
 * copied into the simpler public result types. The synchronous wrappers block on Result, so errors
 * reach callers wrapped in AggregateException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Math;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.BIMXD;

/// <summary>
/// BIMXDのクライアントです。
/// </summary>
public class BimXdClient : OAuth2Client, IService
{
    /// <summary>
    /// 外部属性情報取得時のURLの書式文書を取得します。
    /// </summary>
    public const string ExternalPropertyUrlFormat = "{0}forge/api/v1/materials/reports/rebro?buildingCode={1}&buildingFlowId={2}";

    #region 抽象プロパティ
    /// <summary>
    /// サービス情報を一意のキーで取得します。
    /// </summary>
    public override string ServiceKey => "BIMXD";

    /// <summary>
    /// サービス名を取得します。
    /// </summary>
    public override string ServiceName => "BIMXD";

    /// <summary>
    /// トークンを保管するキーを取得します。
    /// </summary>
    protected override string TokenKey => "Cmd.IFCdirect.BimXd.OAuth2Token";
    #endregion

    /// <summary>
    /// BIMXDのクライアントを初期化します。
    /// </summary>
    /// <exception cref="Exception"/>
    public BimXdClient()
    {
        // There is no client secret. The flow uses a state parameter, leaves PKCE off and listens
        // for the redirect on a port chosen at run time.
        var oauth = new BimXdOAuth2(new OAuth2Setting {
            ClientID = "YOUR_CLIENT_ID",
            ClientSecret = null,
            AuthorizationEndpointUrl = new Uri("https://bimxd.jp/auth"),
            TokenEndpointUrl = new Uri("https://api.bimxd.jp/forge/api/v2/token"),
            UseState = true,
            UsePKCE = false,
            RedirectPortType = OAuth2RedirectPortType.Dynamic,
        });
        // The inherited Token and TokenEnabled members, which every request below reads, come from
        // the base class set up here.
        InitializeOAuth2(oauth, null);
    }

    #region 継承メンバ
    /// <summary>
    /// Revocation sends nothing to the service and completes at once.
    /// </summary>
    protected override Task RevokeTokenCoreAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Token validation makes no request and reports every token as valid, so the
    /// ValidateTokenAsync checks in the public methods rely on the base class alone.
    /// </summary>
    protected override Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }
    #endregion

    #region プライベートメソッド
    /// <summary>
    /// A success status returns without reading the body. A JSON error body becomes a
    /// BimXdException that carries the service's code and message. Any other failing response falls
    /// through to EnsureSuccessStatusCode, which throws HttpRequestException.
    /// </summary>
    private async Task IfThrowExceptionAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        // MediaType excludes parameters, so "application/json; charset=utf-8" still matches here,
        // while any other media type goes to the generic throw.
        if (response.Content.Headers.ContentType?.MediaType == "application/json")
        {
            using var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            var error = await JsonSerializer.DeserializeAsync<BimXdError>(
                stream, JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
            throw new BimXdException(error!);
        }
        response.EnsureSuccessStatusCode();
    }
    #endregion
    
    #region パブリックメソッド
    /// <summary>
    /// Makes the shared HTTP clients anew, so changed proxy settings take effect.
    /// </summary>
    public static void ProxyReset() => HttpClientPool.Reset();

    /// <summary>
    /// APIのベースURIを取得します。
    /// </summary>
    /// <returns>取得したベースURIを返します。</returns>
    /// <exception cref="Exception"/>
    public Uri GetRequestUrl()
    {
        // The host can only be derived when TokenEnabled is set, is true, and the token's
        // extension data has a "host" entry. In every other case the method throws. This includes
        // a token that was never loaded.
        if (TokenEnabled.HasValue)
        {
            if (TokenEnabled.Value && Token.ExtensionData.ContainsKey("host"))
            {
                // Only the scheme and host are given, so the URI has the default https port and a
                // path of "/". That trailing slash is why callers can pass relative paths such as
                // "forge/api/v1/buildings" and get them appended under the host.
                var builder = new UriBuilder("https", Token.ExtensionData["host"]?.ToString());
                return builder.Uri;
            }
        }
        throw new BimXdException("Token is not enabled.");
    }

    /// <summary>
    /// ユーザサイトのベースURIを取得します。
    /// </summary>
    /// <returns>取得したベースURIを返します。</returns>
    /// <exception cref="Exception"/>
    public string GetBaseUrl()
    {
        // AbsoluteUri keeps the trailing slash, so the returned site URL ends with "/" as well.
        var baseUri = GetRequestUrl().AbsoluteUri;
        if (baseUri.Contains("-api"))
        {
            baseUri = baseUri.Replace("-api", "");
        }
        else
        {
            baseUri = baseUri.Replace("api.", "");
        }
        return baseUri;
    }

    /// <summary>
    /// 図面モデルをアップロードします。ファイル名はアップロード後のIFCファイルIDです。
    /// </summary>
    /// <param name="files">アップロードするファイル名一覧です。</param>
    /// <exception cref="Exception"/>
    public async Task UploadFilesAsync(IEnumerable<string> files, IEnumerable<string> ids, CancellationToken cancellationToken)
    {
        // Both sequences are required. The exception carries no parameter name.
        if (files == null || ids == null)
        {
            throw new ArgumentNullException();
        }
        // When validation fails, the method returns without uploading anything and without
        // signalling an error.
        if (!await ValidateTokenAsync(cancellationToken))
        {
            return;
        }
        // Files and ids are paired by position. The ids must have at least as many entries as
        // there are files, or the indexing below throws once a shorter ids array runs out.
        var fileArray = files.ToArray();
        var fileIdArray = ids.ToArray();
        
        // Every path is checked before the first request, so one missing file aborts the whole
        // batch before anything is sent.
        for (var i = 0; i < fileArray.Length; i++)
        {
            if (!File.Exists(fileArray[i]))
            {
                throw new FileNotFoundException();
            }
        }

        for (var i = 0; i < fileArray.Length; i++)
        {
            var file = fileArray[i];
            
            var fileInfo = new FileInfo(file);
            // Empty files are skipped, so no request is made for their paired id.
            if (fileInfo.Length == 0)
            {
                continue;
            }
            // The whole file is read into memory, and its byte count is passed on with the stream.
            var buffer = new byte[fileInfo.Length];
            using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // ファイルを読んでbufferに格納
                await fileStream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                // Files upload one at a time. Only the file name, without its directory, is sent.
                // An exception from any upload stops the remaining files.
                await PutDrawingFileAsync(fileIdArray[i], Path.GetFileName(file), new MemoryStream(buffer), buffer.Length, cancellationToken).ConfigureAwait(false);
            }
        }
    }
    
    /// <summary>
    /// 図面モデル更新ファイルの情報を更新します。
    /// </summary>
    /// <param name="ifcFileId">図面モデルのIDです。</param>
    /// <param name="fileName">アップロードするファイル名です。</param>
    /// <param name="cancellationToken">Task操作をキャンセルするためのトークンです。</param>
    /// <exception cref="Exception"/>
    private async Task PutDrawingFileAsync(string ifcFileId, string fileName, Stream stream, int length, CancellationToken cancellationToken)
    {
        // The id is escaped so that characters such as "/" stay inside one path segment of
        // ifc-files/{id}/details/with-import.
        var uriPart = $"/{Uri.EscapeDataString(ifcFileId)}";
        var requestUrl = new Uri(GetRequestUrl(), "forge/api/v1/ifc-files" + uriPart + "/details/with-import");
        
        // The constructor argument is the multipart boundary, so the parts are separated by that
        // literal text.
        using var content = new MultipartFormDataContent("multipart/form-data");
        // The second StreamContent argument is the copy buffer size, here set to the whole file
        // length.
        using var streamContent = new StreamContent(stream, length);
        
        var dispositionValue = $"form-data; name=\"file\"; filename=\"{fileName}\"";
        // Each UTF-8 byte of the header text becomes one char. ASCII names pass through unchanged,
        // but a non-ASCII letter such as "é" (bytes C3 A9) becomes the two chars "Ã©", so the raw
        // UTF-8 bytes go out in the header.
        var src = Encoding.UTF8.GetBytes(dispositionValue);
        var dst = new StringBuilder();
        foreach (var s in src)
        {
            dst.Append((char)s);
        }
        
        streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // The disposition is added as plain header text rather than as a
        // ContentDispositionHeaderValue, so the hand-built filename string is sent exactly as
        // assembled above.
        streamContent.Headers.Add("Content-Disposition", dst.ToString());
        content.Add(streamContent);
        
        using var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);

        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AccessToken);
        request.Content = content;
        // The pooled shared client sends the request, and the response is disposed once the error
        // check has run.
        using var response = await HttpClientPool.Default.SendAsync(request, cancellationToken).ConfigureAwait(false);
        await IfThrowExceptionAsync(response, cancellationToken);
    }
    
    /// <summary>
    /// 部材表ファイルをダウンロードし、指定したフォルダに複製する
    /// </summary>
    /// <param name="buildingCode">図面ID</param>
    /// <param name="buildingFlowId">BIMFLOW ID</param>
    /// <param name="saveDir">保存フォルダ</param>
    /// <param name="saveFileName">保存ファイル名</param>
    /// <param name="cancellationToken">キャンセルトークン</param>
    /// <returns>一時フォルダ上のCSVファイルパス</returns>
    public async Task<string> DownloadFileAsync(string buildingCode, int buildingFlowId, string saveDir, string saveFileName, CancellationToken cancellationToken)
    {
        // A flow id of 0 counts as missing. Every argument failure here throws
        // ArgumentNullException, even the one for the integer.
        if (string.IsNullOrEmpty(buildingCode) || buildingFlowId == 0 || string.IsNullOrEmpty(saveDir))
        {
            throw new ArgumentNullException();
        }
        if (string.IsNullOrEmpty(saveFileName))
        {
            throw new ArgumentNullException();
        }
        // An invalid token gives an empty string instead of a path, and
        // DownloadExternalPropertyFile treats that as failure.
        if (!await ValidateTokenAsync(cancellationToken))
        {
            return "";
        }

        // This call runs synchronously. It blocks until the response headers arrive and returns
        // the still-unread body stream for the copy below.
        var csvFile = GetCsvFileAsync(buildingCode, buildingFlowId, cancellationToken);
        string filePath;
        if(!string.IsNullOrEmpty(saveFileName))
        {
            filePath = Path.Combine(saveDir, saveFileName);
        }
        else
        {
            filePath = Path.Combine(saveDir, buildingCode + "_" + buildingFlowId + ".csv");
        }
        // Any earlier file at the target path is removed before the new one is created.
        if(File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        // Disposing the response stream after the copy releases the connection held open by the
        // headers-only read.
        using (var contentStream = csvFile.Stream)
        using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            await contentStream.CopyToAsync(fileStream).ConfigureAwait(false);
            await fileStream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }
        return filePath;
    }
    
    /// <summary>
    /// 指定した部材表ファイルを取得する。
    /// </summary>
    /// <param name="buildingCode">図面識別子</param>
    /// <param name="buildingFlowId">BIMFLOW ID</param>
    /// <param name="cancellationToken">キャンセルトークン</param>
    /// <returns>部材表ファイル</returns>
    private CsvFile GetCsvFileAsync(string buildingCode, int buildingFlowId, CancellationToken cancellationToken)
    {
        // The building code is escaped for the query string, and the flow id is inserted as a
        // plain integer.
        var uriPart = $"?buildingCode={Uri.EscapeDataString(buildingCode)}&buildingFlowId={buildingFlowId}";
        var requestUrl = new Uri(GetRequestUrl(), "forge/api/v1/materials/reports/rebro" + uriPart);
        
        using var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AccessToken);

        // ResponseHeadersRead keeps the body unbuffered, so large CSV files stream straight to
        // disk in DownloadFileAsync.
        using var task = HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        // The send is waited on synchronously here, which blocks the calling thread until the
        // headers arrive.
        var response = task.WaitAndUnwrapException();
        // Failures on this path raise HttpRequestException rather than BimXdException, because
        // IfThrowExceptionAsync is not used.
        response.EnsureSuccessStatusCode();
        
        var contentDisposition = response.Content.Headers.ContentDisposition;
        // A reply without a Content-Disposition header is rejected even when its status is
        // success.
        if (contentDisposition == null)
        {
            throw new BimXdException("ContentDisposition is null.");
        }
        return new CsvFile {
            FileName = contentDisposition.FileName,
            Stream = response.Content.ReadAsStreamAsync().Result
        };
    }
    
    /// <summary>
    /// Reads the building code and flow id back out of a URL shaped like ExternalPropertyUrlFormat,
    /// then downloads the CSV into tempDir. It returns true only on success, and only then writes
    /// the saved path into downloadFilePath. For example,
    /// "...?buildingCode=AB12&amp;buildingFlowId=7" gives the code "AB12" and the id 7.
    /// </summary>
    public bool DownloadExternalPropertyFile(string tempDir, string externalPropertyUrl, string externalPropertyName, ref string downloadFilePath)
    {
        var regex = new Regex("^.*\\?buildingCode=(.*)&buildingFlowId=(.*)$");
        var match = regex.Match(externalPropertyUrl);
        // A successful match has the whole match plus two groups, so the count is 3 whenever the
        // pattern fits.
        if (!match.Success || match.Groups.Count != 3)
        {
            return false;
        }
        var buildingCode = match.Groups[1].Value;
        // A non-numeric flow id returns false. An id of 0 parses but later makes DownloadFileAsync
        // throw, and the catch below turns that into false.
        if (!int.TryParse(match.Groups[2].Value, out var buildingFlowId))
        {
            return false;
        }
        // The name returned by StringConvert.GetUniqueFileName for ".csv" inside tempDir becomes
        // the saved file's name.
        var uniqueFileName = StringConvert.GetUniqueFileName(tempDir, externalPropertyName, ".csv", true, false);

        var result = true;
        try
        {
            // The call blocks on Result. Any failure, including one wrapped in AggregateException,
            // lands in the catch and is reported only as false.
            var path = DownloadFileAsync(buildingCode, buildingFlowId, tempDir, uniqueFileName, CancellationToken.None).Result;
            if (string.IsNullOrEmpty(path))
            {
                result = false;
            }
            else
            {
                downloadFilePath = path;
            }
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }
    
    /// <summary>
    /// 部材表情報一覧を取得します。
    /// </summary>
    /// <param name="buildingCode">BIMXD図面IDです。</param>
    /// <returns>取得した部材表情報一覧を返します。</returns>
    public BimXdBuildingFlow[] GetBuildingFlows(string buildingCode)
    {
        // Blocks until the async call finishes, so exceptions arrive wrapped in
        // AggregateException.
        return GetBuildingFlowsAsync(buildingCode, CancellationToken.None).Result;
    }

    /// <summary>
    /// 部材表情報一覧を取得します。
    /// </summary>
    /// <param name="buildingCode">BIMXD図面IDです。</param>
    /// <param name="cancellationToken">Task操作をキャンセルするためのトークンです。</param>
    /// <returns>取得した部材表情報一覧を返します。</returns>
    public async Task<BimXdBuildingFlow[]> GetBuildingFlowsAsync(string buildingCode, CancellationToken cancellationToken)
    {
        // An invalid token yields an empty array rather than an exception, so callers cannot tell
        // it apart from a building with no flows.
        if (!await ValidateTokenAsync(cancellationToken))
        {
            return Array.Empty<BimXdBuildingFlow>();
        }
        var totalBuildingFlows = new List<BimXdBuildingFlow>();
        // Flows come from a single request with no paging, unlike GetBuildingsAsync.
        var requestUrl = new Uri(GetRequestUrl(), "forge/api/v1/building-flows?buildingCode=" + Uri.EscapeDataString(buildingCode));
        using (var request = new HttpRequestMessage(HttpMethod.Get, requestUrl))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AccessToken);
            using (var response = await HttpClientPool.Default.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                await IfThrowExceptionAsync(response, cancellationToken);
                if (response.Content == null)
                {
                    throw new BimXdException("Missing response content.");
                }

                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var data = await JsonSerializer.DeserializeAsync<BuildingFlows>(stream,
                        JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                    // Each entry keeps only its id and name.
                    foreach (var entry in data.Data)
                    {
                        var buildingFlow = new BimXdBuildingFlow() {
                            ID = entry.ID,
                            Name = entry.Name
                        };
                        totalBuildingFlows.Add(buildingFlow);
                    }
                }
            }
        }
        
        return totalBuildingFlows.ToArray();
    }

    /// <summary>
    /// 図面情報一覧を取得します。
    /// </summary>
    /// <returns>取得した図面情報一覧を返します。</returns>
    public BimXdBuilding[] GetBuildings()
    {
        return GetBuildingsAsync(CancellationToken.None).Result;
    }
    
    /// <summary>
    /// 図面情報一覧を取得します。
    /// </summary>
    /// <param name="cancellationToken">Task操作をキャンセルするためのトークンです。</param>
    /// <returns>取得した図面情報一覧を返します。</returns>
    public async Task<BimXdBuilding[]> GetBuildingsAsync(CancellationToken cancellationToken)
    {
        if (!await ValidateTokenAsync(cancellationToken))
        {
            return Array.Empty<BimXdBuilding>();
        }
        // Pages start at 1, and totalPages starts at 0, so the do-while always makes at least one
        // request. totalPages is then refreshed from each reply's pageInfo.
        var currentPage = 1;
        var totalPages = 0;
        var totalBuildings = new List<BimXdBuilding>();

        do
        {
            // With 50 per page and 120 buildings, the service reports 3 pages. Pages 1, 2 and 3
            // are fetched, currentPage reaches 4, and the loop ends. If 0 pages are reported, the
            // first reply ends the loop.
            const int limit = 50;
            var uriPart = $"?page={Uri.EscapeDataString(currentPage.ToString())}&limit={Uri.EscapeDataString(limit.ToString())}";
            // The base URL is derived again for each page from the current token.
            var requestUrl = new Uri(GetRequestUrl(), "forge/api/v1/buildings" + uriPart);
            using (var request = new HttpRequestMessage(HttpMethod.Get, requestUrl))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AccessToken);
                using (var response = await HttpClientPool.Default.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    await IfThrowExceptionAsync(response, cancellationToken);
                    if (response.Content == null)
                    {
                        throw new BimXdException("Missing response content.");
                    }

                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        var data = await JsonSerializer.DeserializeAsync<Buildings>(stream,
                            JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                        foreach (var entry in data.Data)
                        {
                            var building = new BimXdBuilding() {
                                ID = entry.ID,
                                Code = entry.Code,
                                Name = entry.Name,
                            };
                            totalBuildings.Add(building);
                        }
                        // The page counter advances only after a page has been read, so an
                        // exception on any page drops the buildings already collected.
                        ++currentPage;
                        totalPages = data.PageInfo.TotalPages;
                    }
                }
            }
        } while (currentPage <= totalPages);
        return totalBuildings.ToArray();
    }
    
    /// <summary>
    /// 図面モデル情報一覧を取得します。
    /// </summary>
    /// <returns>取得した図面モデル情報一覧を返します。</returns>
    public BimXdDrawing[] GetDrawings(string buildingCode)
    {
        return GetDrawingsAsync(buildingCode, CancellationToken.None).Result;
    }
    
    /// <summary>
    /// 図面モデル情報一覧を取得します。
    /// </summary>
    /// <param name="cancellationToken">Task操作をキャンセルするためのトークンです。</param>
    /// <returns>取得した図面モデル情報一覧を返します。</returns>
    public async Task<BimXdDrawing[]> GetDrawingsAsync(string buildingCode, CancellationToken cancellationToken)
    {
        if (!await ValidateTokenAsync(cancellationToken))
        {
            return Array.Empty<BimXdDrawing>();
        }

        var totalDrawings = new List<BimXdDrawing>();

        // Drawings come from a single request filtered by building code, with no paging.
        var uriPart = $"?buildingCode={Uri.EscapeDataString(buildingCode)}";
        var requestUrl = new Uri(GetRequestUrl(), "forge/api/v1/ifc-files" + uriPart);
        using (var request = new HttpRequestMessage(HttpMethod.Get, requestUrl))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AccessToken);
            using var response = await HttpClientPool.Default.SendAsync(request, cancellationToken).ConfigureAwait(false);
            await IfThrowExceptionAsync(response, cancellationToken);
            if (response.Content == null)
            {
                throw new BimXdException("Missing response content.");
            }

            using var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            var data = await JsonSerializer.DeserializeAsync<Drawings>(stream,
                JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
            foreach (var entry in data.Data)
            {
                // Drawing ids are kept as text, and the title comes from the JSON field
                // "versionTitle".
                var drawing = new BimXdDrawing() {
                    ID = entry.ID,
                    Title = entry.VersionTitle,
                };
                totalDrawings.Add(drawing);
            }
        }

        return totalDrawings.ToArray();
    }
    #endregion

    /// <summary>
    /// Pairs the name from the reply's Content-Disposition with the open response body. Whoever
    /// reads Stream is responsible for disposing it.
    /// </summary>
    public class CsvFile
    {
        public string FileName { get; set; }
        
        public Stream Stream { get; set; }
    }

    /// <summary>
    /// JSONデータから情報を取得するための部材表情報クラスです。
    /// </summary>
    public class BuildingFlows
    {
        /// <summary>
        /// Unlike the other wrappers, this is a public field rather than a property. JsonInclude
        /// still lets it be filled from "data".
        /// </summary>
        [JsonInclude, JsonPropertyName("data")]
        public BuildingFlowData[] Data;
        
        /// <summary>
        /// JSONデータから情報を取得するための部材表情報クラスです。
        /// </summary>
        public class BuildingFlowData
        {
            [JsonInclude, JsonPropertyName("id")]
            public int ID { get; private set; }
            
            [JsonInclude, JsonPropertyName("name")]
            public string Name { get; private set; }
        }
    }
    
    /// <summary>
    /// 部材表情報クラスです。
    /// </summary>
    public class BimXdBuildingFlow
    {
        /// <summary>
        /// 部材表IDを取得・設定を行います。
        /// </summary>
        public int ID { get; set; }
        
        /// <summary>
        /// 部材表タイトルを取得・設定を行います。
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// JSONデータから情報を取得するための図面表情報クラスです。
    /// </summary>
    public class Buildings
    {
        /// <summary>
        /// 図面情報一覧を取得します。
        /// </summary>
        [JsonInclude, JsonPropertyName("data")]
        public BuildingData[] Data { get; private set; }
        
        /// <summary>
        /// 表ページ送り情報を取得します。
        /// </summary>
        [JsonInclude, JsonPropertyName("pageInfo")]
        public BuildingPageInfo PageInfo { get; private set; } 

        /// <summary>
        /// JSONデータから情報を取得するための表サムネイル情報クラスです。
        /// </summary>
        public class BuildingThumbnail
        {
            /// <summary>
            /// サムネイルへのURLを取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("url")]
            public string Url { get; private set; }

            /// <summary>
            /// サムネイルへのファイル名を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("filename")]
            public string FileName { get; private set; }
        }

        /// <summary>
        /// JSONデータから情報を取得するための表情報クラスです。
        /// </summary>
        public class BuildingData
        {
            /// <summary>
            /// 図面IDを取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("id")]
            public int ID { get; private set; }
            
            /// <summary>
            /// 図面識別子を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("code")]
            public string Code { get; private set; }

            /// <summary>
            /// 図面表タイトルを取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("name")]
            public string Name { get; private set; }

            /// <summary>
            /// プロジェクト開始日を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("startedDate")]
            public string StartedDate { get; private set; }

            /// <summary>
            /// プロジェクト終了予定日を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("finishedDate")]
            public string FinishedDate { get; private set; }

            /// <summary>
            /// プロジェクト進捗状況を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("statusType")]
            public string StatusType { get; private set; }

            /// <summary>
            /// BIM運用種別を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("bimType")]
            public string BimType { get; private set; }

            /// <summary>
            /// サムネイル情報を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("thumbnail")]
            public BuildingThumbnail Thumbnail { get; private set; }
        }

        /// <summary>
        /// JSONデータから情報を取得するための表ページ送り情報クラスです。
        /// </summary>
        public class BuildingPageInfo
        {
            /// <summary>
            /// 件数配列の長さを取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("itemCount")]
            public int ItemCount { get; private set; }

            /// <summary>
            /// 総件数を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("totalItems")]
            public int TotalItems { get; private set; }

            /// <summary>
            /// 1ページの数を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("itemsPerPage")]
            public int ItemsPerPage { get; private set; }

            /// <summary>
            /// 全ページの数を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("totalPages")]
            public int TotalPages { get; private set; }

            /// <summary>
            /// 現在のページ番号を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("currentPage")]
            public int CurrentPage { get; private set; }
        }
    }
    
    /// <summary>
    /// 図面情報クラスです。
    /// </summary>
    public class BimXdBuilding
    {
        /// <summary>
        /// 図面IDを取得・設定を行います。
        /// </summary>
        public int ID { get; set; }
        
        /// <summary>
        /// 図面識別子を取得・設定を行います。
        /// </summary>
        public string Code { get; set; }
        
        /// <summary>
        /// 図面表タイトルを取得・設定を行います。
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// JSONデータから情報を取得するための図面モデル情報クラスです。
    /// </summary>
    public class Drawings
    {
        /// <summary>
        /// 図面モデル情報一覧を取得します。
        /// </summary>
        [JsonInclude, JsonPropertyName("data")]
        public DrawingData[] Data { get; private set; } 

        /// <summary>
        /// JSONデータから情報を取得するための図面モデル情報クラスです。
        /// </summary>
        public class DrawingData
        {
            /// <summary>
            /// The JSON id is read as a string, unlike the integer ids of buildings and flows.
            /// </summary>
            [JsonInclude, JsonPropertyName("id")]
            public string ID { get; private set; }

            /// <summary>
            /// 図面モデルテーブル タイトルを取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("versionTitle")]
            public string VersionTitle { get; private set; }

            /// <summary>
            /// 図面モデルテーブル 最終更新日時を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("latestUpdatedAt")]
            public string LatestUpdatedAt { get; private set; }

            /// <summary>
            /// 図面モデルテーブル 最終更新者を取得します。
            /// </summary>
            [JsonInclude, JsonPropertyName("latestUpdatedUserName")]
            public string LatestUpdatedUserName { get; private set; }
        }
    }

    /// <summary>
    /// 図面モデル情報クラスです。
    /// </summary>
    public class BimXdDrawing
    {
        /// <summary>
        /// Holds the drawing id as text, copied from DrawingData.ID.
        /// </summary>
        public string ID { get; set; }
        
        /// <summary>
        /// 図面モデルテーブル名を取得・設定を行います。
        /// </summary>
        public string Title { get; set; }
    }
}

/// <summary>
/// BIMXDのAPIで発生した例外です。
/// </summary>
public class BimXdException : Exception
{
    /// <summary>
    /// エラーコードを取得です。
    /// </summary>
    public int Code { get; private set; }
    
    /// <summary>
    /// 説明を取得です。
    /// </summary>
    public string Description { get; private set; }

    /// <summary>
    /// 説明を指定して、BimXdException を初期化します。
    /// </summary>
    public BimXdException(string description) : base(description)
    {
        // This constructor leaves Code at 0, which distinguishes local failures from errors
        // reported by the service.
        Description = description;
    }

    /// <summary>
    /// BIMXDのエラー情報を指定して、 BimXdException を初期化します。
    /// </summary>
    /// <exception cref="Exception"/>
    public BimXdException(BimXdError error) : base(error.Message)
    {
        // Code comes from the error body. Description prefers the first entry of Errors and falls
        // back to Message, while the exception message itself is always Message.
        Code = error.Code;
        if (error.Errors is {Length: > 0})
        {
            Description = error.Errors?[0];
            return;
        }
        Description = error.Message;
    }
}

/// <summary>
/// Shape of the JSON error body that IfThrowExceptionAsync reads from failing replies and passes to
/// BimXdException.
/// </summary>
public class BimXdError
{
    [JsonInclude, JsonPropertyName("code")]
    public int Code { get; private set; }

    [JsonInclude, JsonPropertyName("message")]
    public string Message { get; private set; }

    /// <summary>
    /// This may be absent or empty, in which case BimXdException uses Message as its description.
    /// </summary>
    [JsonInclude, JsonPropertyName("errors")]
    public string[] Errors { get; private set; }

    private BimXdError()
    {
    }
}
