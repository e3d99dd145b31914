/*
 * Talks to a file-storage web service over HTTP for login, listing, upload, download and delete.
 * Each call builds a URL from RebroCloudInfos.URL plus a fixed path and sends it through
 * CreateGetRequest or CreatePostRequest. The request then goes to GetResponse, which turns HTTP
 * error statuses into ordinary responses. JSON bodies are mapped by DataContractJsonSerializer
 * onto the small DataContract classes, and list entries are copied into the public RebroCloudFile
 * type. Every public call catches all exceptions, reports success as a bool or Response value and
 * disposes the response in finally.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;

namespace ValleLia.Tools{
    /// <summary>RebroCloudFile</summary>
    [DataContract]
	class FileItem{
		#region プロパティ
		/// <summary>ユーザーID</summary>
		[DataMember(Name = "userID")]
		public string UserID {get; set;}

		/// <summary>ファイルID</summary>
		[DataMember(Name = "fileID")]
		public string FileID {get; set;}

		/// <summary>ファイル名</summary>
		[DataMember(Name = "fileName")]
		public string FileName {get; set;}

		/// <summary>ファイル作成日時</summary>
		[DataMember(Name = "fileDate")]
		public string FileDate {get; set;}
		#endregion
	}	//	RebroCloudFile

	/// <summary>
	/// JSON shape of the listing reply; fileCount is taken as sent and is not checked against the
	/// length of files.
	/// </summary>
	[DataContract]
	class FileList{
		#region プロパティ
		/// <summary>ファイルの数</summary>
		[DataMember(Name = "fileCount")]
		public int FileCount {get; set;}

		/// <summary>ファイル情報数分配列を使用</summary>
		[DataMember(Name = "files")]
		public FileItem[] Files {get; set;}
		#endregion
	}	//	FileList
	/// <summary>
	/// This attribute applies to Download below, since the XML comment between them does not change
	/// that. Download is the JSON shape of a download reply, whose data field carries Base64
	/// content.
	/// </summary>
	[DataContract]

	/// <summary>RebroCloudDownloadFile</summary>
	class Download{
		#region プロパティ
		/// <summary>ファイル名</summary>
		[DataMember(Name = "fileName")]
		public string FileName {set; get;}

		/// <summary>ファイル情報</summary>
		[DataMember(Name = "data")]
		public string Data {set; get;}
		#endregion
	}
	/// <summary>
	/// Public copy of a listing entry, with no serializer attributes.
	/// </summary>
	public class RebroCloudFile{
		public string UserID;        //ユーザーID
		public string FileID;        //ファイルID
		public string FileName;      //ファイル名
		public string FileDate;      //ファイル作成日時
	}
	public partial class RebroCloudCommand{

		#region 定数クラス

		///メソッド名
		/// <summary>ログイン</summary>
		public const string LoginURL							=	"v1/Login";

		/// <summary>サーバーにあるファイルの一覧</summary>
		public const string FileListURL							=	"v1/FileList";

		/// <summary>クラウドへアップロード</summary>
		public const string FileUpoadURL						=	"v1/Upload";

		/// <summary>サーバーのファイルをダウンロード</summary>
		public const string FileDownloadURL						=	"v1/Download";

		/// <summary>サーバーのファイルを削除</summary>
		public const string FileDeleteURL						=	"v1/Delete";

		/// <summary>WebExceptionの待ち時間（ミリ秒）</summary>
		public const int TimeOutMSec = 30000;

		/// <summary>Webサーバーからのレスポンス</summary>
        public enum Response {
            /// <summary>
            /// Only three outcomes are told apart: status 200, any other HTTP status, and failure
            /// to get a response at all.
            /// </summary>
            Status200OK = 0,
            Status400BadRequest = 1,
            ServerError = 2
        }
		#endregion

		#region サーバーアクセスメソッド

		/// <summary>ログイン</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		public static RebroCloudCommand.Response LogIn(RebroCloudInfos infos, IWebProxy proxy){
			// Posts UserID and Password as form fields to LoginURL. ret_val starts as
			// Status400BadRequest, so any status other than 200, including 5xx, returns
			// Status400BadRequest. Only an exception, such as a timeout or a connection failure
			// rethrown by GetResponse, gives ServerError.
			HttpWebResponse		copy_01;
			RebroCloudCommand.Response	ret_val;
			Dictionary<string, string>	copy_02 = new Dictionary<string, string>();
            copy_02["UserID"]	= infos.UserID;
			copy_02["Password"]	= infos.UserPassword;
			ret_val	= RebroCloudCommand.Response.Status400BadRequest;
			copy_01	= null;
			try{
				string	copy_03 = LoginURL;
                ret_val				= (copy_01 = GetResponse(CreatePostRequest(infos.URL + copy_03, proxy, copy_02))).StatusCode != HttpStatusCode.OK ? 
					ret_val : RebroCloudCommand.Response.Status200OK;
			}catch(Exception){
				ret_val = RebroCloudCommand.Response.ServerError;
			}finally{
				if(copy_01 != null)
					((IDisposable)copy_01).Dispose();
			}
			return ret_val;
		}

		/// <summary>ログアウトする間数（未実装）</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <returns>ログアウト（true:成功,false:失敗）</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool LogOut(RebroCloudInfos infos){
			// Sends no request and always reports success.
			return true;
		}

		/// <summary>クラウドのファイル一覧</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <param name="count">ファイル一覧数</param>
		/// <param name="list">ファイル一覧</param>
		/// <returns>クラウドのファイル一覧（true:成功,false:失敗）</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetFileList(RebroCloudInfos infos, IWebProxy proxy, ref int count, ref List<RebroCloudFile> list){
			// Resets count to 0 and empties list before the request, creating a list if the caller
			// passed null, so a failed call leaves the caller with an empty list. The request is
			// GET URL + "v1/FileList/" + UserID. count receives fileCount from the reply, while
			// list receives one RebroCloudFile per element of files.
			RebroCloudFile				copy_01;
			HttpWebResponse				copy_02;
			FileItem						copy_03;
			int copy_04;
			FileList					copy_05;
			bool ret_var			= false;
            copy_02					= null;
			count					= 0;
            FileItem[]				copy_06;
			List<RebroCloudFile>		copy_07 = list;
			if(copy_07 == null){
				list	= new List<RebroCloudFile>();
			}else{
				copy_07.Clear();
			}
			try{
				string	tmp_01, tmp_02;
				string	copy_08 = infos.UserID;
				tmp_02	= "/";
				tmp_01	= FileListURL;
				if((copy_02	= GetResponse(CreateGetRequest(infos.URL + tmp_01 + tmp_02 + copy_08, proxy))).StatusCode == HttpStatusCode.OK){
					// A null body means the JSON could not be read; the method then returns false
					// with an empty list.
					if((copy_05 = GetResponseBody<FileList>(copy_02)) != null){
						count				= copy_05.FileCount;
						copy_06 				= copy_05.Files;
						copy_04		= 0;
						while(copy_04 < copy_06.Length){
							copy_03	= copy_06[copy_04];
							copy_01				= new RebroCloudFile();
							copy_01.UserID		= copy_03.UserID;
							copy_01.FileID		= copy_03.FileID;
							copy_01.FileName	= copy_03.FileName;
							copy_01.FileDate	= copy_03.FileDate;
							list.Add(copy_01);
							copy_04		= copy_04 + 1;
						}
						ret_var				= true;
					}
				}
			}catch(Exception){
				ret_var				= false;
			}finally{
				if(copy_02 != null)
					((IDisposable)copy_02).Dispose();
			}
			return ret_var;
		}

		/// <summary>ダウンロード</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <param name="fileName">ダウンロードするファイル名</param>
		/// <param name="fileID">サーバーのファイルID</param>
		/// <returns>ダウンロード（true:成功,false:失敗）</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DownloadFile(RebroCloudInfos infos, IWebProxy proxy, string fileName, string fileID){
			// Downloads one file and writes it to fileName, overwriting any existing file. Success
			// needs a 200 status and a readable JSON body. The data field is Base64-decoded,
			// turned into text as Shift_JIS and written back with the same encoding.
			HttpWebResponse			copy_01;
			StreamWriter			copy_02;
			string					copy_03;
			bool					ret_var	= false;
			copy_01					= null;
			copy_02					= null;
			try{
				string	copy_04;
				byte[]	copy_05;
				string	copy_06, copy_07;
				Download	copy_08;
				Encoding	copy_09;
				string	copy_10			= fileName.Substring(fileName.LastIndexOf("\\")+1);
				// A null or empty fileID is replaced by a fixed value, so that path segment is
				// never empty.
				if(string.IsNullOrEmpty(fileID))
					fileID					= "123";
				copy_04					= "/";
				copy_07					= infos.UserID;
				copy_06					= FileDownloadURL;
				if((copy_01				= GetResponse(CreateGetRequest(infos.URL + copy_06 + copy_04 + copy_07 + copy_04 + fileID + copy_04 + copy_10, proxy))).StatusCode == HttpStatusCode.OK){
					copy_08				= GetResponseBody<Download>(copy_01);
					if(copy_08 != null){
						copy_05	= Convert.FromBase64String(copy_08.Data);
						copy_09		= Encoding.GetEncoding("Shift_JIS");
						copy_03		= copy_09.GetString(copy_05);
						copy_02		= new StreamWriter(fileName, false, copy_09);
						copy_02.Write(copy_03);
						ret_var	= true;
					}
				}
			}catch(Exception){
				ret_var	= false;
			}finally{
				// The response is disposed before the writer is closed; closing the writer flushes
				// the text to disk.
				if(copy_01	!= null)
					((IDisposable)copy_01).Dispose();
				if(copy_02 != null)
					copy_02.Close();
			}
			return ret_var;
		}

		/// <summary>アップロード</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <param name="fileName">アップロードするファイル名</param>
		/// <param name="fileID">サーバーのファイルID</param>
		/// <returns>アップロード（true:成功,false:失敗）</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool UploadFile(RebroCloudInfos infos, IWebProxy proxy, string fileName, string fileID){
			// Reads the whole local file as Shift_JIS text, re-encodes it to Shift_JIS bytes and
			// sends them as Base64 in the Data form field. UserID, FileID and the file name
			// stripped of its folder, as in DownloadFile, go in the same form. Any read or network
			// failure returns false, and success needs status 200.
			Dictionary<string, string>	copy_01;
			HttpWebResponse				copy_02;
			StreamReader				copy_03;
			bool				ret_var	= false;
			copy_03				= null;
			copy_02				= null;
			try{
                Encoding copy_05 = Encoding.GetEncoding("Shift_JIS");
				copy_03	            = new StreamReader(fileName, copy_05);
				string	copy_06, copy_07;
				int		 copy_11;
				string	copy_08	= copy_03.ReadToEnd();
				string	copy_09 = Convert.ToBase64String(copy_05.GetBytes(copy_08));
				copy_01				= new Dictionary<string, string>();
				copy_01["UserID"]	= infos.UserID;
				copy_01["FileID"]	= fileID;
                copy_11         = (fileName).LastIndexOf("\\")+1;
				copy_07				= "FileName";
				copy_01[copy_07]	= fileName.Substring(copy_11);
				copy_01["Data"]		= copy_09;
				copy_06	= FileUpoadURL;
				ret_var				= (copy_02 = GetResponse(CreatePostRequest(infos.URL + copy_06, proxy, copy_01))).StatusCode != HttpStatusCode.OK ? ret_var : true;
			}catch(Exception){
				ret_var	= false;
			}finally{
				if(copy_03	!= null)
					copy_03.Close();
				if(copy_02 != null)
					((IDisposable)copy_02).Dispose();
			}
			return ret_var;
		}

		/// <summary>削除</summary>
		/// <param name="infos">infoファイル情報</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <param name="fileName">削除するファイル名</param>
		/// <param name="fileID">サーバーのファイルID</param>
		/// <returns>削除（true:成功,false:失敗）</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DeleteFile(RebroCloudInfos infos, IWebProxy proxy, string fileName, string fileID){
			// Sends GET URL + "v1/Delete/" + UserID + "/" + fileID + "/" + fileName. Unlike
			// DownloadFile, the name is used as passed, without stripping a folder path. Returns
			// true only on status 200.
			HttpWebResponse					copy_01;
			bool				ret_var			= false;
			copy_01					= null;
			try{
				string	copy_02	= "/";
				string	copy_04;
				string				copy_06;

				copy_04					= infos.UserID;
				copy_06					= FileDeleteURL;
				ret_var				= (copy_01 = GetResponse(CreateGetRequest(infos.URL + copy_06 + copy_02 + copy_04 + copy_02 + fileID + copy_02 + fileName, proxy))).StatusCode != HttpStatusCode.OK ? ret_var : true;
			}catch(Exception){
				ret_var			= false;
			}finally{
				if(copy_01 != null)
					((IDisposable)copy_01).Dispose();
			}
			return ret_var;
		}
		#endregion

		#region ユーティリティ
		/// <summary>POSTリクエストの作成</summary>
		/// <param name="serverUrl">サーバー名</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <param name="params">送信するパラメータ</param>
		/// <returns>HttpWebRequestオブジェクト</returns>
        static HttpWebRequest CreatePostRequest(string serverUrl, IWebProxy proxy, Dictionary<string, string> @params) {
			// Serializes the parameters with CreateQueryString, encodes them as UTF-8 and writes
			// them as a form-urlencoded body. ContentLength has to be set before GetRequestStream
			// is called. The stream is disposed here, so the returned request only needs to be
			// passed to GetResponse.
			HttpWebRequest	copy_01;
			byte[]			copy_02;
            Stream			copy_03;
			string			copy_04;
			copy_04					= CreateQueryString(@params);
			copy_02					= Encoding.UTF8.GetBytes(copy_04);
			copy_01					= (HttpWebRequest)WebRequest.Create(serverUrl);
			copy_01.Method			= "POST";
			copy_01.Timeout			= TimeOutMSec;
			// Without a proxy argument the request keeps the default proxy that WebRequest gives
			// it.
			if(proxy != null)
				copy_01.Proxy			= proxy;
			copy_01.ContentType		= "application/x-www-form-urlencoded";
			copy_01.ContentLength	= copy_02.Length;
			copy_03					= copy_01.GetRequestStream();
			try{
                copy_03.Write(copy_02, 0, copy_02.Length);
			}finally{
				if(copy_03 != null)
					copy_03.Dispose();
			}
			return copy_01;
		}

		/// <summary>Getリクエストの作成</summary>
		/// <param name="serverUrl">サーバー名</param>
		/// <param name="proxy">プロキシオブジェクト</param>
		/// <returns>HttpWebRequestオブジェクト</returns>
        static HttpWebRequest CreateGetRequest(string serverUrl, IWebProxy proxy) {
			// Builds a GET with the same 30-second timeout and proxy rule as CreatePostRequest;
			// nothing is sent until GetResponse.
			HttpWebRequest	copy_01;
			copy_01					= (HttpWebRequest)WebRequest.Create(serverUrl);
			copy_01.Method			= "GET";
			copy_01.Timeout			= TimeOutMSec;
			if(proxy != null)
				copy_01.Proxy			= proxy;
			return copy_01;
		}

		/// <summary>Webサーバーからのレスポンスを取得</summary>
		/// <param name="request">HttpWebRequestオブジェクト</param>
		/// <returns>HttpWebResponseオブジェクト</returns>
        static HttpWebResponse GetResponse(HttpWebRequest request) {
			// HttpWebRequest throws WebException for 4xx and 5xx replies; for ProtocolError the
			// attached response is returned so callers can read its StatusCode. Other statuses,
			// such as timeouts or name resolution failures, are rethrown and end up in the
			// callers' catch blocks.
			HttpWebResponse	copy_01;
			HttpWebResponse	ret_val;
			try{
				copy_01	= (HttpWebResponse)request.GetResponse();
			}catch(WebException copy_02){
				if(copy_02.Status != WebExceptionStatus.ProtocolError)
					throw;
				ret_val	= (HttpWebResponse)copy_02.Response;
				return ret_val;
			}
			return copy_01;
		}

		/// <summary>Webサーバーからのレスポンスのボディ部を取得するメソッド</summary>
		/// <param name="response">HttpWebResponseオブジェクト</param>
		/// <returns>Webサーバーからの要求</returns>
        static T GetResponseBody<T>(HttpWebResponse response) where T : class {
			// Deserializes the body as JSON into T, and any failure gives null instead of an
			// exception. The response stream is disposed here, but the response itself stays with
			// the caller.
			Stream		copy_01;
			T			copy_02;
			T			copy_03;
			copy_01	= null;
			try{
				copy_01		= response.GetResponseStream();
				copy_02	= (T)new DataContractJsonSerializer(typeof(T)).ReadObject(copy_01);
			}catch(Exception){
				copy_03		= default(T);
				copy_02	= copy_03;
			}finally{
				if(copy_01 != null)
					((IDisposable)copy_01).Dispose();
			}
			return copy_02;
		}

		/// <summary>長い文字列を32766文字ずつエスケープして連結するメソッド</summary>
		/// <param name="source">元の文字列</param>
		/// <returns>元の文字列をエスケープしたもの</returns>
        static string EscapeLongDataString(string source) {
			// Escapes the string in slices of at most 32766 characters and joins the results. For
			// a length of 70000 the slices start at 0, 32766 and 65532, with lengths 32766, 32766
			// and 4468. An empty string gives an empty result.
			int				copy_01;
			int 			copy_02;
			int				copy_03;
			StringBuilder	copy_04;
			copy_04				= new StringBuilder();
			copy_03		= source.Length;
			copy_02				= 0;
			if(0 < copy_03){
				copy_01		= copy_03;
				do{
					copy_04.Append(Uri.EscapeDataString(source.Substring(copy_02, System.Math.Min(32766, copy_01))));
					copy_02				= copy_02 + 32766;
					copy_01				= copy_01 + -32766;
				}while(copy_02		< copy_03);
			}
			return copy_04.ToString();
		}
		#endregion
	}

	public class RecentUserInfo {
		public string Product;
		public string Version;
		public string Build;
		public string ShellType;
		public string Bit;
		public string Size;
		public string SerialNumber;
		public string MachineName;
		public string UserName;
		public string AccountName;

		public string GUID;
		public string Culture;
		public string StartDate;
		public string SaveDate;
		public int UpdateCount;

		/// <summary>
		/// Renders twelve fields as two lines of six, separated by spaces. A third line with
		/// StartDate, SaveDate and UpdateCount follows only when StartDate is non-empty.
		/// </summary>
		public override string ToString() {
			object[] tmp_01	= new object[12];
			tmp_01[0]			= this.Product;
			tmp_01[1]			= this.Version;
			tmp_01[2]			= this.Build;
			tmp_01[3]			= this.ShellType;
			tmp_01[4]			= this.Bit;
			tmp_01[5]			= this.Size;
			tmp_01[6]			= this.SerialNumber;
			tmp_01[7]			= this.MachineName;
			tmp_01[8]			= this.UserName;
			tmp_01[9]			= this.AccountName;
			tmp_01[10]			= this.GUID;
			tmp_01[11]			= this.Culture;
			string	ret_var		= string.Format("{0} {1} {2} {3} {4} {5}\n{6} {7} {8} {9} {10} {11}\n", tmp_01);
			if(!string.IsNullOrEmpty(this.StartDate))
				ret_var				+= string.Format("{0} {1} {2}\n", this.StartDate, this.SaveDate, this.UpdateCount);
			GC.KeepAlive(this);
			return ret_var;
		}
	}
}
