/*
 * Client for the service's HTTP API that logs in, lists buildings, drawings and building flows,
 * uploads IFC files and downloads a progress CSV to disk. Login stores a session whose access
 * token is sent as a Bearer header on each later request. Each public async method checks that
 * session, copies it and the cancellation token into a small state object, and runs a private
 * worker through Task.Factory.StartNew. The worker blocks on a private request method whose
 * ContinueWith parser turns faults and status codes into exceptions and JSON into DataContract
 * classes, then maps them to the public BimXd types. The synchronous wrappers block on those tasks
 * and rethrow a single inner exception with its original stack, so callers catch the real
 * exception type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Math;

namespace ValleLia.Tools {
    /// <summary>
    /// BimXdサーバとの通信を行うHttpクライアントです。
    /// </summary>
    public class BimXdClient {
        /// <summary>
        /// サーバの基本URLです。
        /// </summary>
        public const string ServerBaseUrl = "https://qa-api.service.example/";
        public const string WebUrl = "https://qa.service.example/";
        /// <summary>
        /// Format for the CSV address with building code and flow id; an address of this shape is
        /// what the regular expression in LoginAndDownloadFile takes apart.
        /// </summary>
        public const string ExternalPropertyUrlFormat = "https://qa-api.service.example/forge/api/v2/progress-histories/current/rebro/csv?buildingCode={0}&buildingFlowId={1}";

        
        /// <summary>
        /// Shared by every request of this instance and created once in the constructor, so the
        /// proxy choice and the 30-second timeout apply to all calls.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Base for all endpoint paths; relative paths such as api/v1/... are resolved against it,
        /// so it must keep its trailing slash or its last segment would be replaced.
        /// </summary>
        private Uri serverUrl;
        /// <summary>
        /// Null until Login succeeds, and every public method that uses it throws
        /// InvalidOperationException while it is null. Each async call copies it into its state
        /// object, so a later Login does not change the token of a call already running.
        /// </summary>
        private Session session;
        
        /// <summary>
        /// BimXdClientのインスタンスを初期化します。
        /// </summary>
        /// <param name="proxy">プロキシを指定する場合はそのプロキシを、指定しない場合はnull、プロキシサーバを利用しない場合はSystem.Net.GlobalProxySelection.GetEmptyWebProxy()を指定してください。</param>
        public BimXdClient(IWebProxy proxy) {
            serverUrl = new Uri(ServerBaseUrl);
            // UseProxy is true only for a non-null proxy, so passing null makes the handler use no
            // proxy at all.
            httpClient = new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = (proxy != null) });
            httpClient.Timeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// BimXdサーバにログインします。（同期メソッド）
        /// </summary>
        /// <param name="account">ログインアカウントを指定してください。</param>
        /// <param name="password">パスワードを指定してください。</param>
        public bool Login(string account, string password) {
            // Blocks on CreateSessionAsync. Only a single BimXdException with ErrorCode 400, which
            // pairs with the BadRequest case in ParseSession, becomes false; any other single
            // inner exception is rethrown with its original stack, and several inner exceptions
            // rethrow the AggregateException. On failure session keeps its previous value, because
            // the assignment never runs.
            try {
                // CancellationToken不使用　
                var token = CancellationToken.None;
                // セッション情報の獲得
                session = CreateSessionAsync(account, password, token).Result;
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    var badRequestException = e.InnerExceptions[0] as BimXdException;
                    if (badRequestException != null && badRequestException.ErrorCode == 400) {
                        return false;
                    } else {
                        ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                    }
                } else throw;
            }
            return true;
        }

        /// <summary>
        /// Login request body; the DataMember names give the JSON keys email, password and
        /// company_code.
        /// </summary>
        [DataContract]
        class CreateSessionArgs {
            [DataMember(Name = "email")]
            public string Account;
            [DataMember(Name = "password")]
            public string Password;
            [DataMember(Name = "company_code")]
            public string CompanyCode;
        }

        /// <summary>
        /// Login response. This class reads only Data.Attributes.AccessToken, sent as the Bearer
        /// token, and Data.ID, sent as the userId of uploads.
        /// </summary>
        [DataContract]
        class Session {
            [DataMember(Name = "data")]
            public SessionData Data;

            [DataContract]
            public class SessionData {
                [DataMember(Name = "id")] public string ID;
                [DataMember(Name = "type")] public string Type;
                [DataMember(Name = "attributes")] public Attribute Attributes;

                [DataContract]
                public class Attribute {
                    [DataMember(Name = "access_token")] public string AccessToken;
                    [DataMember(Name = "email")] public string Email;
                    [DataMember(Name = "name")] public string Name;
                    [DataMember(Name = "company_code")] public string CompanyCode;
                    [DataMember(Name = "role_type")] public string RoleType;
                }
            }
        }

        /// <summary>
        /// Posts the credentials as JSON to the token endpoint and hands the response to
        /// ParseSession; the continuation is cancelled with the token.
        /// </summary>
        private Task<Session> CreateSessionAsync(string account, string password, CancellationToken token) {
            Uri uri = new Uri(serverUrl, "api/v1/master_service/token");
            var args = new CreateSessionArgs { Account = account, Password = password, CompanyCode = "" };
            return httpClient.PostAsync(uri, GetJsonContent(args), token).ContinueWith(ParseSession, token);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ThrowIfSessionNull() { if (session == null) throw new InvalidOperationException(); }

        /// <summary>
        /// Serializes args with DataContractJsonSerializer into a MemoryStream. The stream is
        /// rewound to 0 before it is wrapped, otherwise StreamContent would start at its end and
        /// send an empty body.
        /// </summary>
        private static HttpContent GetJsonContent<T>(T args) {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, args);
            stream.Seek(0, SeekOrigin.Begin);
            var content = new StreamContent(stream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            content.Headers.ContentType.CharSet = "utf-8";
            return content;
        }

        /// <summary>
        /// Reads the whole JSON stream into T; keys missing from the JSON leave the matching fields
        /// at their defaults, null or 0.
        /// </summary>
        private static T ParseJson<T>(Stream stream) {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            return (T)serializer.ReadObject(stream);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void ThrowIfTaskFaulted(Task task) {
            if (task.IsFaulted) {
                if (task.Exception.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(task.Exception.InnerExceptions[0]).Throw();
                else ExceptionDispatchInfo.Capture(task.Exception).Throw();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ThrowIfServerError(HttpResponseMessage response) {
            switch ((int)response.StatusCode) {
                case 400: //BadRequest
                case 401: //Unauthorized
                case 403: //Forbidden
                case 404: //NotFound
                    try {
                        using (var stream = response.Content.ReadAsStreamAsync().Result) {
                            var data = ParseJson<ServerErrorData>(stream);
                            if (data.StatusCode != 0 && !string.IsNullOrEmpty(data.Message)) throw new BimXdException(data.StatusCode, data.Message);
                        }
                    } catch (AggregateException e) {
                        // ReadAsStreamAsync().Result wraps its failures; a single one is unwrapped
                        // so callers see the real exception type.
                        if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                        throw;
                    }
                    break;
            }
        }

        /// <summary>
        /// Error body read by ThrowIfServerError; statusCode 0 or an empty message counts as no
        /// usable error, and the generic status exception follows.
        /// </summary>
        [DataContract]
        private class ServerErrorData
        {
            [DataMember(Name = "statusCode")] public int StatusCode;
            [DataMember(Name = "message")]    public string Message;
        }

        /// <summary>
        /// Continuation for the JSON GET requests. A non-2xx status fails in
        /// EnsureSuccessStatusCode, and any 2xx other than 200, for example 204, throws
        /// BimXdException(0, ...). The body is parsed completely before finally disposes the
        /// response and the stream, so the returned object holds no reference to either.
        /// </summary>
        private T ParseServerResponse<T>(Task<HttpResponseMessage> task) {
            ThrowIfTaskFaulted(task);
            var response = task.Result;
            Stream stream = null;
            try {
                response = task.Result;
                response.EnsureSuccessStatusCode();
                if (response.StatusCode != HttpStatusCode.OK) throw new BimXdException(0, "Unknown response.");
                stream = response.Content.ReadAsStreamAsync().Result;
                return ParseJson<T>(stream);
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                throw;
            } finally {
                if (response != null) response.Dispose();
                if (stream != null) stream.Dispose();
            }
        }

        /// <summary>
        /// One page of the building list; ir holds the paging info whose TotalPages ends the loop
        /// in the private GetBuildings.
        /// </summary>
        [DataContract]
        class Buildings {
            [DataMember(Name = "data")]
            public BuildingData[] Data;
            [DataMember(Name = "pageInfo")]
            public PageInfo ir;

            [DataContract]
            public class BuildingThumbnail {
                [DataMember(Name = "url")]
                public string Url;
                [DataMember(Name = "filename")]
                public string FileName;
            }

            [DataContract]
            public class BuildingData {
                [DataMember(Name = "id")]
                public string ID;
                [DataMember(Name = "code")]
                public string Code;
                [DataMember(Name = "name")]
                public string Name;
                [DataMember(Name = "startedDate")]
                public string StartedDate;
                [DataMember(Name = "finishedDate")]
                public string FinishedDate;
                [DataMember(Name = "statusType")]
                public string StatusType;
                [DataMember(Name = "bimType")]
                public string BimType;
                [DataMember(Name = "thumbnail")]
                public BuildingThumbnail Thumbnail;
            }

            [DataContract]
            public class PageInfo {
                [DataMember(Name = "itemCount")]
                public int ItemCount;
                [DataMember(Name = "totalItems")]
                public int TotalItems;
                [DataMember(Name = "itemsPerPage")]
                public int ItemsPerPage;
                [DataMember(Name = "totalPages")]
                public int TotalPages;
                [DataMember(Name = "currentPage")]
                public int CurrentPage;
            }
        }

        [DataContract]
        class PutDrawingFileArgs {
            [DataMember(Name = "userId")]
            public string UserID;
        }

        /// <summary>
        /// State handed to the private GetBuildings through Task.Factory.StartNew, carrying the
        /// session captured when the call was made.
        /// </summary>
        class GetBuildingsState {
            public Session Session;
            public CancellationToken CancellationToken;
        }

        /// <summary>
        /// Worker run on the thread pool: it fetches pages of 50 starting at page 1 and loops while
        /// the next page number is at most TotalPages from the latest response. With TotalPages 3
        /// it requests pages 1, 2 and 3; with TotalPages 0 it still requests page 1 once, because
        /// the loop body runs before the test. Only ID, Code and Name are copied into each
        /// BimXdBuilding.
        /// </summary>
        private BimXdBuilding[] GetBuildings(object state) {
            try {
                var s = (GetBuildingsState ) state;
                var session = s.Session;
                var token = s.CancellationToken;
                token.ThrowIfCancellationRequested();
                int limit = 50;
                List<BimXdBuilding> result = new List<BimXdBuilding>();
                int page = 1;
                int maxPage = 0;
                do {

                    var task1 = GetBuildingsAsync(session, page, limit, token);
                    // Wait(token) throws OperationCanceledException on cancellation and
                    // AggregateException on a fault; the catch at the end unwraps the latter.
                    task1.Wait(token);
                    token.ThrowIfCancellationRequested();
                    var buildings = task1.Result;


                    var buildingdata = buildings.Data;

                    // A response without a data array leaves Data null, and this loop then throws
                    // NullReferenceException.
                    for (int i = 0; i < buildingdata.Length; ++i) {
                        var b = buildingdata[i];
                        var building = new BimXdBuilding();
                        building.ID = b.ID;
                        building.Code = b.Code;
                        building.Name = b.Name;
                        result.Add(building);
                    }
                    page++;
                    // Read after every page, so the total from the latest response decides when to
                    // stop.
                    maxPage = buildings.ir.TotalPages;
                    token.ThrowIfCancellationRequested();

                } while (page <= maxPage);
                return result.ToArray();
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                throw;
            }
        }

        /// <summary>
        /// 登録されている建物のリストを返します。（同期メソッド）
        /// </summary>
        public BimXdBuilding[] GetBuildings() {
            // Blocking wrapper over GetBuildingsAsync; a single inner exception is rethrown so
            // callers catch the original type, such as BimXdException or HttpRequestException.
            try {
                var token = CancellationToken.None;
                return GetBuildingsAsync(token).Result;
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            }
        }

        private Task<Buildings> GetBuildingsAsync(Session session, int page, int limit, CancellationToken token) {
            // Builds the GET for one page; page and limit are integers, so escaping leaves them
            // unchanged.
            Uri uri = new Uri(serverUrl, $"forge/api/v1/buildings?page={Uri.EscapeDataString(page.ToString())}&limit={Uri.EscapeDataString(limit.ToString())}");
            // The bearer token is set on this request only, so each call carries its own session's
            // token.
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Data.Attributes.AccessToken);
            return httpClient.SendAsync(request, token).ContinueWith(ParseServerResponse<Buildings>, token);
        }

        /// <summary>
        /// 登録されている建物のリストを返します。（非同期メソッド）
        /// </summary>
        /// <param name="token">非同期処理のキャンセル用トークンです。</param>
        public Task<BimXdBuilding[]> GetBuildingsAsync(CancellationToken token) {
            // Checked on the caller's thread, so a missing login throws here and no task is
            // created.
            if (session == null) {
                throw new InvalidOperationException();
            }

            GetBuildingsState state = new GetBuildingsState();
            state.Session = session;
            state.CancellationToken = token;

            // If the token is already cancelled, StartNew returns a cancelled task without running
            // the worker.
            return Task.Factory.StartNew(GetBuildings, state, token);
        }
        /// <summary>
        /// Same as the token overload, with no cancellation.
        /// </summary>
        public Task<BimXdBuilding[]> GetBuildingsAsync() {
            var token = CancellationToken.None;
            return GetBuildingsAsync(token);
        }


        /// <summary>
        /// Drawing list from the ifc-files endpoint; only ID and VersionTitle are used.
        /// </summary>
        [DataContract]
        class Drawings {
            [DataMember(Name = "data")]
            public DrawingData[] Data;

            [DataContract]
            public class DrawingData {
                [DataMember(Name = "id")]                    public string ID;
                [DataMember(Name = "versionTitle")]          public string VersionTitle;
                [DataMember(Name = "latestUpdatedAt")]       public string LatestUpdatedAt;
                [DataMember(Name = "latestUpdatedUserName")] public string LatestUpdatedUserName;
            }
        }

        class GetDrawingsState {
            public string BuildingCode;
            public Session Session;
            public CancellationToken CancellationToken;
        }

        /// <summary>
        /// Worker for GetDrawingsAsync: one request, no paging. Each DrawingData becomes a
        /// BimXdDrawing whose Title is the server's versionTitle, with a cancellation check before
        /// each copy.
        /// </summary>
        private BimXdDrawing[] GetDrawings(object state) {
            try {
                var s = (GetDrawingsState) state;
                var session = s.Session;
                var buildingCode = s.BuildingCode;
                var token = s.CancellationToken;
                token.ThrowIfCancellationRequested();
                var task1 = GetDrawingsAsync(session, buildingCode, token);
                task1.Wait(token);
                token.ThrowIfCancellationRequested();
                var drawings = task1.Result;


                var drawingdata = drawings.Data;
                List<BimXdDrawing> result = new List<BimXdDrawing>();

                for (int i = 0; i < drawingdata.Length; ++i) {
                    var d = drawingdata[i];
                    token.ThrowIfCancellationRequested();
                    var drawing = new BimXdDrawing();
                    drawing.ID = d.ID;
                    drawing.Title = d.VersionTitle;
                    result.Add(drawing);
                }

                token.ThrowIfCancellationRequested();

                return result.ToArray();
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                throw;
            }
        }

        public BimXdDrawing[] GetDrawings(string buildingCode) {
            // Blocking wrapper over GetDrawingsAsync, with the same single-exception unwrapping as
            // GetBuildings.
            try {
                var token = CancellationToken.None;
                return GetDrawingsAsync(buildingCode, token).Result;
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            }
        }

        private Task<Drawings> GetDrawingsAsync(Session session, string buildingCode, CancellationToken token) {
            // buildingCode is escaped as a query value, so characters such as & or spaces cannot
            // split the query. A null buildingCode makes EscapeDataString throw
            // ArgumentNullException.
            Uri uri = new Uri(serverUrl, $"forge/api/v1/ifc-files?buildingCode={Uri.EscapeDataString(buildingCode)}");
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Data.Attributes.AccessToken);
            return httpClient.SendAsync(request, token).ContinueWith(ParseServerResponse<Drawings>, token);
        }

        public Task<BimXdDrawing[]> GetDrawingsAsync(string buildingCode, CancellationToken token) {
            // buildingCode is not checked here; a null value surfaces as ArgumentNullException
            // from the returned task.
            if (session == null) {
                throw new InvalidOperationException();
            }

            GetDrawingsState state = new GetDrawingsState();
            state.BuildingCode = buildingCode;
            state.Session = session;
            state.CancellationToken = token;

            return Task.Factory.StartNew(GetDrawings, state, token);
        }


        /// <summary>
        /// Building flow list; only ID, Type and Attributes.Name reach the public result.
        /// </summary>
        [DataContract]
        class BuildingFlows {
            [DataMember(Name = "data")] public BuildingFlowData[] Data;

            [DataContract]
            public class BuildingFlowData {
                [DataMember(Name = "id")] public string ID;
                [DataMember(Name = "type")] public string Type;
                [DataMember(Name = "attributes")] public Attribute Attributes;
            }

            [DataContract]
            public class Attribute {
                [DataMember(Name = "created_at")] public string CreatedAt;
                [DataMember(Name = "updated_at")] public string UpdatedAt;
                [DataMember(Name = "name")] public string Name;
                [DataMember(Name = "row_order")] public int RowOrder;
                [DataMember(Name = "created_user_name")] public string CreatedUserName;
            }


        }

        class GetBuildingFlowsState {
            public string BuildingCode;
            public Session Session;
            public CancellationToken CancellationToken;
        }

        /// <summary>
        /// Worker for GetBuildingFlowsAsync, shaped like GetDrawings: one request, then one
        /// BimXdBuildingFlow per entry, with a cancellation check before each.
        /// </summary>
        private BimXdBuildingFlow[] GetBuildingFlows(object state) {
            try {
                var s = (GetBuildingFlowsState) state;
                var session = s.Session;
                var buildingCode = s.BuildingCode;
                var token = s.CancellationToken;
                token.ThrowIfCancellationRequested();
                var task1 = GetBuildingFlowsAsync(session, buildingCode, token);
                task1.Wait(token);
                token.ThrowIfCancellationRequested();
                var buildingFlows = task1.Result;


                var buildingFlowData = buildingFlows.Data;
                List<BimXdBuildingFlow> result = new List<BimXdBuildingFlow>();

                for (int i = 0; i < buildingFlowData.Length; ++i) {
                    var d = buildingFlowData[i];
                    token.ThrowIfCancellationRequested();
                    var buildingFlow = new BimXdBuildingFlow();
                    buildingFlow.ID = d.ID;
                    buildingFlow.Type = d.Type;
                    buildingFlow.Attributes.Name = d.Attributes.Name;
                    result.Add(buildingFlow);
                }

                token.ThrowIfCancellationRequested();

                return result.ToArray();
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                throw;
            }
        }

        public BimXdBuildingFlow[] GetBuildingFlows(string buildingCode) {
            try {
                var token = CancellationToken.None;
                return GetBuildingFlowsAsync(buildingCode, token).Result;
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            }
        }


        private Task<BuildingFlows> GetBuildingFlowsAsync(Session session, string buildingCode, CancellationToken token) {
            // Here buildingCode is a path segment, so EscapeDataString also encodes a slash and
            // the code cannot add segments to the path.
            Uri uri = new Uri(serverUrl, $"api/v1/building_service/buildings/{Uri.EscapeDataString(buildingCode)}/building_flows");
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Data.Attributes.AccessToken);
            return httpClient.SendAsync(request, token).ContinueWith(ParseServerResponse<BuildingFlows>, token);
        }

        public Task<BimXdBuildingFlow[]> GetBuildingFlowsAsync(string buildingCode, CancellationToken token) {
            if (session == null) {
                throw new InvalidOperationException();
            }

            GetBuildingFlowsState state = new GetBuildingFlowsState();
            state.BuildingCode = buildingCode;
            state.Session = session;
            state.CancellationToken = token;

            return Task.Factory.StartNew(GetBuildingFlows, state, token);
        }

        /// <summary>
        /// IFCファイルをサーバにアップロードします。ファイル数が多い場合は本メソッドを複数回に分けて呼び出したり、非同期にコールすることを推奨します。（同期メソッド）
        /// </summary>
        /// <param name="file">IFCファイルのフルパスを指定してください。</param>
        /// <param name="id">サーバ上に登録されているIFCファイルのIDを指定してください。</param>
        public void UploadFile(string file, string id) {
            // Single-file form of UploadFiles.
            UploadFiles(new[] { file }, new[] { id });
        }

        /// <summary>
        /// IFCファイルをサーバにアップロードします。ファイル数が多い場合は本メソッドを複数回に分けて呼び出したり、非同期にコールすることを推奨します。（非同期メソッド）
        /// </summary>
        /// <param name="file">IFCファイルのフルパスを指定してください。</param>
        /// <param name="id">サーバ上に登録されているIFCファイルのIDを指定してください。</param>
        /// <param name="token">非同期処理のキャンセル用トークンです。</param>
        public Task UploadFileAsync(string file, string id, CancellationToken token) {
            // Single-file form of UploadFilesAsync.
            return UploadFilesAsync(new[] { file }, new[] { id }, token);
        }

        /// <summary>
        /// State for the upload worker; Files and IDs are paired by index.
        /// </summary>
        class UploadFilesState {
            public string[] Files;
            public string[] IDs;
            public string Description;
            public Session Session;
            public CancellationToken CancellationToken;
        }

        /// <summary>
        /// Uploads the files one after another. Each file is read fully into memory, then posted
        /// with the ID at the same index, and that upload is awaited before the next file starts.
        /// Cancellation is checked between files, and a failed upload stops the loop: earlier files
        /// stay uploaded and later ones are not sent.
        /// </summary>
        private void UploadFiles(object state) {
            try {
                var s = (UploadFilesState) state;
                var files = s.Files;
                var ids = s.IDs;
                var session = s.Session;
                var token = s.CancellationToken;
                token.ThrowIfCancellationRequested();

                for (int i = 0; i < files.Length; ++i) {
                    token.ThrowIfCancellationRequested();
                    string file = files[i];
                    FileStream stream = null;
                    try {
                        // ファイルサイズに等しいバッファを用意し、ファイルストリームにIO同期処理で読み込んでバッファに蓄積
                        var bytes = new byte[new FileInfo(file).Length];
                        stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                        stream.ReadAsync(bytes, 0, bytes.Length).Wait(token);
                        // Closing before the upload releases the file while the bytes already read
                        // are sent; the finally still disposes the stream if an exception comes
                        // before this point.
                        stream.Close();
                        token.ThrowIfCancellationRequested();
                        // 組み立てたバッファを元にサーバへ送信してレスポンスを転送の完了;
                        PutDrawingFileAsync(session, ids[i], Path.GetFileName(file), new MemoryStream(bytes), bytes.Length, token).Wait(token);
                    } finally {
                        if (stream != null) stream.Dispose();
                    }
                }
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// IFCファイルをサーバにアップロードします。ファイル数が多い場合は本メソッドを複数回に分けて呼び出したり、非同期にコールすることを推奨します。（同期メソッド）
        /// </summary>
        /// <param name="files">IFCファイルのフルパスを指定してください。順序はidsと一致している必要があります。</param>
        /// <param name="ids">サーバ上に登録されているIFCファイルのIDを指定してください。順序はfilesと一致している必要があります。</param>
        public void UploadFiles(IEnumerable<string> files, IEnumerable<string> ids) {
            // Blocking wrapper. The argument and file checks in UploadFilesAsync throw before any
            // task exists, so they reach the caller directly and are not wrapped.
            try {
                var token = CancellationToken.None;
                UploadFilesAsync(files, ids, token).Wait();
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                else throw;
            }
        }

        /// <summary>
        /// IFCファイルをサーバにアップロードします。ファイル数が多い場合は本メソッドを複数回に分けて呼び出したり、非同期にコールすることを推奨します。（非同期メソッド）
        /// </summary>
        /// <param name="files">IFCファイルのフルパスを指定してください。順序はidsと一致している必要があります。</param>
        /// <param name="ids">サーバ上に登録されているIFCファイルのIDを指定してください。順序はfilesと一致している必要があります。</param>
        /// <param name="token">非同期処理のキャンセル用トークンです。</param>
        public Task UploadFilesAsync(IEnumerable<string> files, IEnumerable<string> ids, CancellationToken token) {
            // All checks run synchronously on the caller's thread. Each path must exist at this
            // moment; a file removed after this check fails later, inside the task.
            if (session == null) {
                throw new InvalidOperationException();
            }
            if (files == null) {
                throw new ArgumentNullException();
            }
            if (ids == null) {
                throw new ArgumentNullException();
            }

            // Both sequences are enumerated once, here, so the worker does not enumerate lazy
            // sequences again. ids must have at least as many entries as files, because the worker
            // reads ids[i] for each file.
            string[] file_array = files.ToArray();
            string[] id_array = ids.ToArray();

            for (int i = 0; i < file_array.Length; ++i) {
                if (!File.Exists(file_array[i])) {
                    throw new FileNotFoundException();
                }
            }

            UploadFilesState state = new UploadFilesState();
            state.Files = file_array;
            state.IDs = id_array;
            state.Session = session;
            state.CancellationToken = token;

            return Task.Factory.StartNew(UploadFiles, state, token);
        }

        /// <summary>
        /// Posts one file as multipart form data. A userId part holds the session's Data.ID and a
        /// file part carries the local file name; ProcessServerResponse then checks only the
        /// status.
        /// </summary>
        private Task PutDrawingFileAsync(Session session, string ifcFileId, string fileName, Stream stream, int length, CancellationToken token) {
            Uri uri = new Uri(serverUrl, $"forge/api/v1/ifc-files/{Uri.EscapeDataString(ifcFileId)}/details/with-import");

            var request = new HttpRequestMessage(HttpMethod.Post, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Data.Attributes.AccessToken);

            var args = new PutDrawingFileArgs();
            args.UserID = session.Data.ID;

            var multi_form_content = new MultipartFormDataContent("multipart/form-data");
            

            
            HttpContent userIdContent = new StringContent(session.Data.ID);
            multi_form_content.Add(userIdContent, "userId");

            var fileContent = new StreamContent(stream, length);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream"); 
            multi_form_content.Add(fileContent, "file", fileName);

            request.Content = multi_form_content;
            return httpClient.SendAsync(request, token).ContinueWith(ProcessServerResponse, token);
        }

        /// <summary>
        /// Continuation for uploads: a fault is rethrown unwrapped and any non-2xx status becomes
        /// HttpRequestException. The response body is never read and is disposed with the response.
        /// </summary>
        private void ProcessServerResponse(Task<HttpResponseMessage> task) {
            ThrowIfTaskFaulted(task);
            var response = task.Result;
            try {
                response.EnsureSuccessStatusCode();
            } finally {
                if (response != null) response.Dispose();
            }
        }

        /// <summary>
        /// State for the CSV download worker.
        /// </summary>
        class DownloadFileState {
            public string BuildingCode;
            public string BuildingFlowId;
            public string SaveDir;
            public string SaveFileName;
            public Session Session;
            public CancellationToken CancellationToken;
        }

        /// <summary>
        /// Continuation for login. A 400 response becomes a BimXdException that carries the status
        /// code, which Login reports as false; other non-2xx statuses throw from
        /// EnsureSuccessStatusCode, and a 2xx other than 200 throws BimXdException(0, ...).
        /// </summary>
        private Session ParseSession(Task<HttpResponseMessage> task) {
            ThrowIfTaskFaulted(task);

            HttpResponseMessage response = null;
            Stream stream = null;
            try {
                response = task.Result;
                if (response.StatusCode == HttpStatusCode.BadRequest)
                    throw new BimXdException((int)response.StatusCode, response.RequestMessage.ToString()); // Login失敗

                response.EnsureSuccessStatusCode();
                if (response.StatusCode != HttpStatusCode.OK) throw new BimXdException(0, "Unknown response.");
                stream = response.Content.ReadAsStreamAsync().Result;
                return ParseJson<Session>(stream);
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            } finally {
                if (response != null) response.Dispose();
                if (stream != null) stream.Dispose();
            }
        }

        /// <summary>
        /// Worker for DownloadFileAsync. It streams the CSV into a temporary file named
        /// code_flowId.DownloadTemp in saveDir, loads that file with ProgressCsvFile and saves it
        /// under saveFileName. Any existing file at that target path is deleted first, and the
        /// temporary file is deleted last. For code B01 and flow 42 the temporary file is
        /// B01_42.DownloadTemp.
        /// </summary>
        private string DownloadFile(object state) {
            try {
                var s = (DownloadFileState) state;
                var session = s.Session;
                var buildingCode = s.BuildingCode;
                var buildingFlowId = s.BuildingFlowId;
                var saveDir = s.SaveDir;
                var saveFileName = s.SaveFileName;
                var token = s.CancellationToken;
                token.ThrowIfCancellationRequested();

                var task1 = GetCsvFileAsync(session, buildingCode, buildingFlowId, token);
                task1.Wait(token);
                // From here the response body stream belongs to this method, and the finally below
                // disposes it.
                var stream = task1.Result.Stream;

                {
                    FileStream fileStream = null;

                    try {
                        token.ThrowIfCancellationRequested();
                        // CombineInDirectory throws ArgumentException when the building code or
                        // flow id would place the file outside saveDir.
                        string tempName = CombineInDirectory(saveDir, buildingCode + "_" + buildingFlowId + ".DownloadTemp");
                        // FileMode.Create overwrites a leftover temporary file that an earlier run
                        // left for the same code and flow.
                        fileStream = new FileStream(tempName, FileMode.Create, FileAccess.Write, FileShare.None);

                        token.ThrowIfCancellationRequested();
                        stream.CopyToAsync(fileStream).Wait(token);
                        token.ThrowIfCancellationRequested();
                        fileStream.FlushAsync(token).Wait(token);
                        // Closed before ProgressCsvFile reads the same path: the FileShare.None
                        // handle must be released first, and the written data must be on disk.
                        fileStream.Close();
                        token.ThrowIfCancellationRequested();

                        string result = null;
                         
                        if (!string.IsNullOrEmpty(saveFileName)) {
                            result = CombineInDirectory(saveDir, saveFileName);
                        } else {
                            result = CombineInDirectory(saveDir, buildingCode + "_" + buildingFlowId + ".csv");
                        }
                        if (File.Exists(result)) {
                            File.Delete(result);
                        }
                        var progressCsvFile = new ProgressCsvFile();
                        progressCsvFile.Load(tempName);
                        progressCsvFile.Save(result);
                        // Reached only when Load and Save succeed; after an exception the
                        // temporary file stays in saveDir.
                        File.Delete(tempName);


                        return result;

                    } finally {
                        if (stream != null) stream.Dispose();
                        if (fileStream != null) fileStream.Dispose();
                    }
                }
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            }
        }

        /// <summary>
        /// Returns dir combined with fileName after checking that the resolved path stays inside
        /// dir. A separator is appended first, so with dir C:\out the path C:\outside\x.csv fails
        /// the prefix test. With fileName ..\x.csv the full path resolves to C:\x.csv, which also
        /// fails the test and throws. The comparison ignores case, and the unresolved Path.Combine
        /// form is what gets returned.
        /// </summary>
        private static string CombineInDirectory(string dir, string fileName) {
            string baseDir = Path.GetFullPath(dir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("The file name must refer to a location inside the save directory.", "fileName");
            }
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// Pairs the open response body stream with the file name from Content-Disposition; the
        /// stream stays open until DownloadFile disposes it.
        /// </summary>
        [DataContract]
        class CsvFile {
            public string FileName;
            public Stream Stream;
        }

        /// <summary>
        /// Continuation for the CSV request. A server error JSON body for 400, 401, 403 or 404
        /// becomes BimXdException, any other non-2xx becomes HttpRequestException, and a missing
        /// Content-Disposition header becomes BimXdException(0, ...). The response is not disposed
        /// here, because its body stream is still read afterwards.
        /// </summary>
        private CsvFile ParseGetCsvFile(Task<HttpResponseMessage> task) {
            ThrowIfTaskFaulted(task);
            HttpResponseMessage response = task.Result;
            ThrowIfServerError(response);
            response.EnsureSuccessStatusCode();
            var dispo = response.Content.Headers.ContentDisposition;
            if (dispo == null) throw new BimXdException(0, "ContentDisposition is null.");
            CsvFile result = new CsvFile() {
                FileName = dispo.FileName,
                Stream = response.Content.ReadAsStreamAsync().Result,
            };
            return result;
        }
        private Task<CsvFile> GetCsvFileAsync(Session session, string buildingCode, string buildingFlowId, CancellationToken token) {
            Uri uri = new Uri(serverUrl, $"forge/api/v2/progress-histories/current/rebro/csv?buildingCode={Uri.EscapeDataString(buildingCode)}&buildingFlowId={Uri.EscapeDataString(buildingFlowId)}");
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Data.Attributes.AccessToken);

            // ResponseHeadersRead completes the task as soon as the headers arrive, so the body is
            // streamed to the file and not buffered in memory first.
            return httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ContinueWith(ParseGetCsvFile, token);
        }

        /// <summary>
        /// 外部プロパティとして、建物の授受システムに登録されているセッションに対応したCSVファイルを保存する。（同期メソッド）
        /// </summary>
        /// <param name="buildingCode">建物コードを指定してください（建物情報取得APIの返り値として得られます）。</param>
        /// <param name="buildingFlowId">ファイルIDを指定してください（授受システムセッション取得APIの返り値として得られます）。</param>
        /// <param name="saveDir">保存先ディレクトリのフルパスを指定してください。</param>
        /// <param name="saveFileName">保存時に指定するファイル名です。</param>
        public string DownloadFile(string buildingCode, string buildingFlowId, string saveDir, string saveFileName) {
            // Blocking wrapper over DownloadFileAsync; it returns the path of the saved CSV.
            try{
                var token = CancellationToken.None;
                return DownloadFileAsync(buildingCode, buildingFlowId, saveDir, saveFileName, token).Result;
            } catch (AggregateException e) {
                if (e.InnerExceptions.Count == 1) {
                    ExceptionDispatchInfo.Capture(e.InnerExceptions[0]).Throw();
                }
                throw;
            }
        }

        /// <summary>
        /// 外部プロパティとして、建物の授受システムに登録されているセッションに対応したCSVファイルを保存する。（非同期メソッド）
        /// </summary>
        /// <param name="buildingCode">建物コードを指定してください（建物情報取得APIの返り値として得られます）。</param>
        /// <param name="buildingFlowId">ファイルIDを指定してください（授受システムセッション取得APIの返り値として得られます）。</param>
        /// <param name="saveDir">保存先ディレクトリのフルパスを指定してください。</param>
        /// <param name="saveFileName">保存時に指定するファイル名です。</param>
        /// <param name="token">非同期処理のキャンセル用トークンです。</param>
        public Task<string> DownloadFileAsync(string buildingCode, string buildingFlowId, string saveDir, string saveFileName, CancellationToken token) {
            // Validated on the caller's thread: every argument must be non-empty, and a null or
            // empty one throws ArgumentNullException with no parameter name.
            if (session == null) {
                throw new InvalidOperationException();
            }

            if (string.IsNullOrEmpty(buildingCode)) {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(buildingFlowId)) {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(saveDir)) {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(saveFileName)) {
                throw new ArgumentNullException();
            }

            DownloadFileState state = new DownloadFileState();
            state.BuildingCode = buildingCode;
            state.BuildingFlowId = buildingFlowId;
            state.SaveDir = saveDir;
            state.SaveFileName = saveFileName;
            state.Session = session;
            state.CancellationToken = token;
            return Task.Factory.StartNew(DownloadFile, state, token);
        }

        /// <summary>
        /// Same as the token overload, with no cancellation.
        /// </summary>
        public Task<string> DownloadFileAsync(string buildingCode, string buildingFlowId, string saveDir, string saveFileName) {
            var token = CancellationToken.None;
            return DownloadFileAsync(buildingCode, buildingFlowId, saveDir, saveFileName, token);
        }


        /// <summary>
        /// 指定した外部プロパティURLからCSVをダウンロードし保存する。
        /// 
        /// </summary>
        /// <param name="account">ログインアカウント</param>
        /// <param name="password">パスワード</param>
        /// <param name="externalPropertyUrl">外部プロパティURL　https://qa-api.service.example/forge/api/v2/progress-histories/current/rebro/csv?buildingCode=[buildingCode]&amp;buildingFlowId=[buildingFlowId]</param>
        public bool LoginAndDownloadFile(string account, string password, string tempDir, string externalPropertyUrl, string externalPropertyName, ref string downloadFilePath) {
            // Empty credentials return false without sending a request. Login returns false only
            // for a 400 login failure; any other exception from it propagates out of this method.
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password)) {
                return false;
            }

            var result = Login(account, password);
            if (result == false) {
                return false;
            }

            // Captures everything after the first buildingCode= up to the last &buildingFlowId= as
            // the code, and the rest of the string as the flow id. For
            // ...?buildingCode=B01&buildingFlowId=42 this gives B01 and 42. The captured text is
            // used as it stands and escaped again when the request is built.
            var reg = new Regex("^.*?buildingCode=(.*)&buildingFlowId=(.*)$");

            var match = reg.Match(externalPropertyUrl);

            if (match.Success && match.Groups.Count == 3) {
                var buildingCode = match.Groups[1].Value;
                var buildingFlowId = match.Groups[2].Value;

                string saveFileName;

                saveFileName = StringConvert.GetUniqueFileName(tempDir, externalPropertyName, ".csv", true, false);

                var ret = true;
                // Any download failure becomes false, including a name outside tempDir or a CSV
                // conversion error; downloadFilePath is then left as it was passed in.
                try {

                    downloadFilePath = DownloadFile(buildingCode, buildingFlowId, tempDir, saveFileName);
                } catch (Exception) {
                    ret = false;
                }

                return ret;

            }
            // An address without both query keys in that order returns false after a successful
            // login, and the new session stays in place.
            return false;
        }
    }
}
