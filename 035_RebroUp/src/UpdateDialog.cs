/*
 * Checks for, downloads and installs updates for a locally installed program, shown as a WinForms
 * dialog. The constructor reads positional arguments (optionally replaced by a Debug.txt file),
 * finds the target executable and its version, and probes the update servers. IsNeedShowDialog
 * then asks the server for the newest version and uses a saved history file to decide whether the
 * dialog should appear at all. Once shown, the form loads release notes into a WebBrowser and
 * offers either an install (buttonUpload) or, in notice mode, opening links (buttonNotify).
 * Installing closes running instances, downloads each installer by HTTP POST and drives a helper
 * process, RebroUpdate.exe, through marker files in a shared folder; closing the form may record a
 * reminder choice in the history file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.DirectoryServices;
using System.Web;
using System.Threading;
using ValleLia.Tools;
using ValleLia.Forms;
using LanguageText = ValleLia.Application.DpiHelper;

namespace RebroUp
{
    /// <summary>
    /// Nearly all state lives in instance fields: VersionNow, VersionNew, ServerUrl, NotifyMode and
    /// the path properties are read by most methods instead of being passed in. The order of calls
    /// therefore decides what each method sees: constructor, then IsNeedShowDialog, then Load, then
    /// the button handlers.
    /// </summary>
    public class UpdateDialog : Form
    {
        /// <summary>
        /// A four-part version number. The Version property turns it to and from dotted text, and
        /// IsNewVersion compares the parts as integers.
        /// </summary>
        public class VersionInfo {
            /// <summary>
            /// メジャーバージョン
            /// </summary>
            public int Version1;
            /// <summary>
            /// マイナーバージョン
            /// </summary>
            public int Version2;
            /// <summary>
            /// ビルド番号
            /// </summary>
            public int Version3;
            /// <summary>
            /// リビジョン番号
            /// </summary>
            public int Version4;

            /// <summary>
            /// バージョン文字列「0.0.0.0」形式
            /// </summary>
            public string Version {
                get {
                    string result = string.Format("{0:00}.{1:00}.{2:00}.{3:00}", Version1, Version2, Version3, Version4);
                    return result;
                }
                set {
                    // Missing parts become 0, so "5.1" sets 5, 1, 0, 0. Parts past the fourth are
                    // ignored. int.Parse throws on any non-numeric part, and callers rely on their
                    // own try blocks for that.
                    string[] vv = value.Split('.');
                    this.Version1 = int.Parse((vv.Length > 0) ? vv[0] : "0");
                    this.Version2 = int.Parse((vv.Length > 1) ? vv[1] : "0");
                    this.Version3 = int.Parse((vv.Length > 2) ? vv[2] : "0");
                    this.Version4 = int.Parse((vv.Length > 3) ? vv[3] : "0");
                }
            }
            public string VersionName;
            public DateTime VersionDate;
        }
        /// <summary>
        /// One entry of the server's update list, filled from tab-separated name/value lines in
        /// DownloadUploadList. Most of its flags are copied into the .3.ini file for the helper,
        /// and DlgClose and VerNotCheck steer ProcInstalle directly.
        /// </summary>
        public class UploadItem
        {
            public string FileName;
            public double FileByte;
            public VersionInfo VerNew = new VersionInfo();
            public bool VerNotCheck;
            public bool InstNotWait;
            public bool InstNotCheck;
            public bool InstNotArg;
            public string InstArg;
            public string InstRes;
            public bool DlgClose;
            public string DlgMsg;
        }
        /// <summary>
        /// Result of an update attempt. SendLog sends the member name, from ToString, to the
        /// server, so renaming a member changes the logged text as well as the message chosen in
        /// GetErrMessage.
        /// </summary>
        public enum ERR_CODE
        {
            SUCCESS = 0,
            /// <summary>
            /// DLG_CLOSE is 1 and every later member counts up from it in declaration order.
            /// </summary>
            DLG_CLOSE = 1,
            REBRO_CLOSE,
            ER1_ADMIN,
            ER2_VERSION,
            ER3_DOWNLOAD,
            ER4_RUN,
            ER5_TIMEOUT,
            ER6_LIST,
            ER7_RUNUPDATE,
            ER8_NULLUPDATE,
            ER9_VERSIONNULL,
            ER10_RES,
            ER11_INI,
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button buttonSetting;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonUpload;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.SplitContainer splitContainerUpdate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelNew;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelOld;
        private System.Windows.Forms.PictureBox pictureBoxArrow1;
        private System.Windows.Forms.PictureBox pictureBoxArrow1_;
        private System.Windows.Forms.Label labelMsg;
        private System.Windows.Forms.SplitContainer splitContainerBfMsg;
        private System.Windows.Forms.Label labelUpdateBefore;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonNotify;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// True unless args[0] is "2". When true, IsNeedShowDialog always shows the dialog, TopMost
        /// stays off, and closing never asks for a reminder choice.
        /// </summary>
        bool StartMenu;
        /// <summary>
        /// Set in IsNeedShowDialog when the newest version's name contains "NOTIFY". It switches
        /// the form to notice mode and also changes PathSaveFolder, and with it PathUpdateFile.
        /// </summary>
        bool NotifyMode;
        /// <summary>
        /// Set by buttonNotify_Click once a link has been opened. FormClosedNotify then records
        /// "NOTIFY" in the history file without asking.
        /// </summary>
        bool OpenedNotify;
        /// <summary>
        /// True when the server reports a version newer than VersionNow. It controls the upload
        /// button, the version panel and the release-notes URL.
        /// </summary>
        bool ExistNewFile;
        /// <summary>
        /// Rebro.exeの隣に置いてある「ProtectorNo.txt」に書かれている番号
        /// </summary>
        string ProtectorNo;
        /// <summary>
        /// Windows 32/64ビット
        /// </summary>
        string RebroBit;
        /// <summary>
        /// Taken from args[2]. Only DownloadNewVersion sends it, as crCode.
        /// </summary>
        string CrackMessage;
        /// <summary>
        /// シェル種類
        /// </summary>
        private string ShellType;
        /// <summary>
        /// Rebro種類
        /// </summary>
        private string RebroType;
        /// <summary>
        /// アカデミック版かどうか
        /// </summary>
        private string EditionType;
        /// <summary>
        /// Full path of the executable whose file version is read, both before the update and again
        /// after it to verify the result.
        /// </summary>
        string PathRebro;
        /// <summary>
        /// Root folder for downloads and history files, from args[7] or
        /// FileOperations.LocalDataUpdatePath. InternetInfos.txt is also read from here.
        /// </summary>
        string BaseSavePath;
        /// <summary>
        /// 参照URL
        /// </summary>
        string ServerUrl;
        /// <summary>
        /// 今起動しているのバージョン
        /// </summary>
        VersionInfo VersionNow;
        /// <summary>
        /// 新しいバージョン
        /// </summary>
        VersionInfo VersionNew;
        /// <summary>
        /// アップデート後のバージョン
        /// </summary>
        VersionInfo VersionLast;
        /// <summary>
        /// インターネット関係の通信情報
        /// </summary>
        InternetInfos internetInfos;

        /// <summary>
        /// ダウンロード中のファイル番号
        /// </summary>
        int DownLoadItemIndex;
        /// <summary>
        /// ダウンロード合計数
        /// </summary>
        int DownLoadItemCount;
        /// <summary>
        /// インストーラーの終了コード
        /// </summary>
        string ExistCode;
        /// <summary>
        /// True once SetServerUrl got a recognised reply from any server. SetDialogForm uses it to
        /// choose between online release notes and the local CommunicationErr.htm.
        /// </summary>
        bool CommunicationSuccess;
        /// <summary>
        /// Candidate server base URLs in the order SetServerUrl tries them.
        /// </summary>
        List<string> urls;
        /// <summary>
        /// Set when Msg.txt exists in LocalDataUpdatePath. Request then shows every request and
        /// response in message boxes.
        /// </summary>
        bool msgShow;
        /// <summary>
        /// Set when the chosen server answered "ConnectionServerFull". buttonUpload_Click refuses
        /// to install while it is true.
        /// </summary>
        bool serverFull;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="args"></param>
        public UpdateDialog(string[] args)
        {
            // Controls must exist before the font setup and before any MessageBox that uses this
            // form as owner.
            InitializeComponent();
            LanguageText.SetupDefaultFont(this);
            this.Visible = false;
            this.serverFull = false;
            int i;
            // Debug.txt and Msg.txt are looked up in LocalDataUpdatePath, not in the args[7]
            // folder, because args are not parsed yet.
            string pathTest = FileOperations.LocalDataUpdatePath + "\\Debug.txt";
            msgShow = System.IO.File.Exists(FileOperations.LocalDataUpdatePath + "\\Msg.txt");
            if (System.IO.File.Exists(pathTest))
            {
                // When Debug.txt exists, its lines replace the arguments by position, and only the
                // first eight positions are kept. An empty line keeps the caller's argument at
                // that position. For example, lines "2", "" and "LDK" give args[0]="2",
                // args[1]=the caller's args[1] and args[2]="LDK".
                string[] argsCopy = args;
                args = new string[8];

                using (System.IO.StreamReader sr = new System.IO.StreamReader(pathTest, Encoding.UTF8))
                {
                    string s = null;
                    i = 0;
                    while ((s = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(s) && args.Length > i)
                        {
                            args[i] = s;
                        }
                        else if (argsCopy.Length > i)
                        {
                            args[i] = argsCopy[i];
                        }
                        i++;
                    }
                }
            }
            //[0]  引数 1=起動ボタンから,2=起動時とダイアログ表示時
            this.StartMenu = true;
            // Any value other than "2", or no argument at all, counts as a launch from the start
            // menu.
            if (args.Length > 0 && args[0] == "2")
            {
                this.StartMenu = false;
            }
            //[1]  引数 protectorNo Rebro.exeの隣に置いてある「ProtectorNo.txt」に書かれている番号
            if (args.Length > 1  && !string.IsNullOrEmpty(args[1]))
            {
                this.ProtectorNo = args[1];
            }
            // Without a protector number the server still receives "99999", after the user has
            // been told the lookup failed.
            if (string.IsNullOrEmpty(this.ProtectorNo))
            {
                this.ProtectorNo = "99999";
                MessageBox.Show(this, "Failed in acquisition of protector number.", "Rebro Update");
            }
            //[2]  クラック番号(正規版以外はND固定)
            this.CrackMessage = "";
            if (args.Length > 2 && !string.IsNullOrEmpty(args[2]))
            {
                this.CrackMessage = args[2];
            }
            //[3]  画面表示している Rebro Rebro.EXEの種類(STD,LDK)受け取り
            this.RebroType = "STD";
            if (args.Length > 3 && !string.IsNullOrEmpty(args[3]))
            {
                this.RebroType = args[3];
            }
            // The shell type sent to the server is the Rebro type plus "_EN", for example
            // "STD_EN". It is also part of the release-notes URL.
            this.ShellType = this.RebroType + "_EN";
            //[4]  Windows 64ビットOS32/64
            this.RebroBit = "64";
            if (args.Length > 4 && !string.IsNullOrEmpty(args[4]))
            {
                this.RebroBit = args[4];
            }

            // アカデミック版かどうか
            this.EditionType = "";

            // Rebro.EXEのフルパス
            if (this.RebroType == "VIEW")
            {
                PathRebro = Application.StartupPath + "\\RebroViewer.exe";
            }
            else if (this.RebroType == "LDK")
            {
                string path = Application.StartupPath + "\\Rebro.exe";
                this.PathRebro = path;
                if (!File.Exists(path))
                {
                    if (File.Exists(Application.StartupPath + "\\Rebro-A.exe"))
                    {
                        this.PathRebro = Application.StartupPath + "\\Rebro-A.exe";
                        this.EditionType = "ACADEMIC";
                    }
                }
            }
            else
            {
                this.PathRebro = Application.StartupPath + "\\Rebro" + this.RebroType + ".exe";
            }

            // 作業対象ファイルのバージョン
            this.VersionNow = new VersionInfo();
            // Defaults shown when the file cannot be read. VersionDate is just the current time
            // and is never compared.
            this.VersionNow.VersionDate = DateTime.Now;
            this.VersionNow.Version = "0.0.0.0";
            this.VersionNow.VersionName = "Can not acquire version.";
            try
            {
                if (System.IO.File.Exists(this.PathRebro))
                {
                    FileVersionInfo vinfo = FileVersionInfo.GetVersionInfo(this.PathRebro);
                    this.VersionNow.Version1 = vinfo.FileMajorPart;
                    this.VersionNow.Version2 = vinfo.FileMinorPart;
                    this.VersionNow.Version3 = vinfo.FileBuildPart;
                    this.VersionNow.Version4 = vinfo.FilePrivatePart;
                    this.VersionNow.VersionName = vinfo.ProductVersion;
                }
            }
            catch (Exception)
            {
            }
            //[5]  作業対象ファイルのバージョン 0.0.0.0形式
            if (args.Length > 5 && !string.IsNullOrEmpty(args[5]))
            {
                // Version text passed by the caller overrides the version read from the file, and
                // args[6] overrides the product version name in the same way.
                this.VersionNow.Version = args[5];
            }
            //[6]  作業対象ファイルのバージョン(バージョン名)
            if (args.Length > 6 && !string.IsNullOrEmpty(args[6]))
            {
                this.VersionNow.VersionName = args[6];
            }
            //[7]プログラム固有のアプリケーションデータフォルダ
            string basepath = FileOperations.LocalDataUpdatePath; //programData または applicationData
            if (args.Length > 7 && !string.IsNullOrEmpty(args[7]))
            {
                basepath = args[7];
            }
            this.BaseSavePath = basepath;

            // ダウンロード一時保存フォルダを作成します。
            if (!Directory.Exists(this.PathSaveFolder))
            {
                Directory.CreateDirectory(this.PathSaveFolder);
            }

            //インターネット通信情報(プロキシサーバー)
            this.internetInfos = new InternetInfos(basepath + "\\InternetInfos.txt");

            //参照URL
            this.urls = new List<string>();
            // The parity of the current millisecond picks which of the two servers is tried first,
            // spreading first attempts between them. A URL in args[8] replaces both.
            if ((DateTime.Now.Millisecond % 2) > 0)
            {
                this.urls.Add("https://en1.updates.example/");
                this.urls.Add("https://en2.updates.example/");
            }
            else
            {
                this.urls.Add("https://en2.updates.example/");
                this.urls.Add("https://en1.updates.example/");
            }
            if (args.Length > 8 && !string.IsNullOrEmpty(args[8]))
            {
                this.urls.Clear();
                this.urls.Add(args[8]);
            }
            // Probes the servers now so that ServerUrl and serverFull are ready before
            // IsNeedShowDialog sends its requests.
            SetServerUrl();
        }
        /// <summary>
        /// 更新情報を保存するファイルのパス
        /// </summary>
        public string PathUpdateFile {
            get {
                string result = PathSaveFolder + "\\update" + VersionNow.Version + ".txt"; ;
                return result;
            }
        }
        /// <summary>
        /// 更新情報を保存するフォルダのパス
        /// </summary>
        public string PathSaveFolder {
            get {
                string result = this.BaseSavePath + "\\update_" + "EN" + "[" + "STD" + "64" + "]" + this.EditionType;
                if (this.NotifyMode)
                {
                    VersionInfo v = this.VersionNew;
                    if(v != null)
                    {
                        result += " " + v.VersionName;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// マシン名
        /// </summary>
        public string MachineName {
            get {
                // The value is URL-encoded because it is placed directly into the form-encoded
                // POST body.
                string result = HttpUtility.UrlEncode(Environment.MachineName);
                return result;
            }
        }
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName {
            get {
                string result = HttpUtility.UrlEncode(Environment.UserName);
                return result;
            }
        }
        /// <summary>
        /// ユーザーログイン名
        /// </summary>
        public string AccountName {
            get {
                string UserDomain = Environment.UserDomainName;
                string PCuserID = Environment.UserName;
                // Looks up the local or domain account through the WinNT directory provider to
                // read its full name. Any failure, including a missing FullName, leaves the plain
                // user name.
                string GroupPolicyPath = "WinNT://" + UserDomain + "/" + PCuserID;
                string result = PCuserID;
                try
                {
                    DirectoryEntry objuser = new DirectoryEntry(GroupPolicyPath);
                    if (objuser != null)
                    {
                        result = objuser.Properties["FullName"].Value.ToString();
                    }
                }
                catch (Exception)
                {
                }
                // Encoded for the same form-body reason as MachineName.
                result = HttpUtility.UrlEncode(result);
                return result;
            }
        }

        /// <summary>
        /// 通信
        /// </summary>
        /// <param name="postData"></param>
        /// <param name="responseText"></param>
        /// <returns></returns>
        bool Request(string postData,ref string responseText)
        {
            bool result = true;
            try
            {
                // Posts postData to update/update.aspx under the current ServerUrl and returns the
                // whole UTF-8 body. SetServerUrl changes ServerUrl before calling this, so every
                // call goes to whichever server is current at that moment.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerUrl + "update/update.aspx");
                IWebProxy proxy = internetInfos.GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // The body is encoded as ASCII. Callers URL-encode their free-text values, which
                // keeps the body within that range.
                Encoding enc = Encoding.GetEncoding("ASCII");
                byte[] data = enc.GetBytes(postData);
                request.ContentLength = data.Length;
                Stream ms = request.GetRequestStream();
                ms.Write(data, 0, data.Length);
                ms.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(stream, Encoding.UTF8);
                responseText = sr.ReadToEnd();

                sr.Close();
                stream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                // On any failure the exception message replaces the response text and false is
                // returned. Callers parse responseText only after a true result.
                responseText = ex.Message;
                result = false;
            }
            // This diagnostic output appears for failures as well as successes.
            if (this.msgShow)
            {
                MessageBox.Show(this, "Request:\n" + ServerUrl + "\n\n" + "postData" + "\n" + postData, "Rebro Update");
                MessageBox.Show(this, "Request:\n" + ServerUrl + "\n\n" + "res" + "\n" + result, "Rebro Update");
                MessageBox.Show(this, "Request:\n" + ServerUrl + "\n\n" + "responseText" + "\n" + responseText, "Rebro Update");
            }
            return result;
        }
        /// <summary>
        /// 通信
        /// </summary>
        /// <param name="postData"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        bool RequestFile(string postData, string savePath)
        {
            bool result = false;
            try
            {
                // Same POST as Request, but the response body is streamed into savePath in 10 KB
                // blocks. It reports success only when the saved file is larger than one block
                // (more than 10,240 bytes), so a short body, such as an error text, counts as
                // failure.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerUrl + "update/update.aspx");
                IWebProxy proxy = internetInfos.GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                Encoding enc = Encoding.GetEncoding("ASCII");
                byte[] data = enc.GetBytes(postData);
                request.ContentLength = data.Length;
                Stream ms = request.GetRequestStream();
                ms.Write(data, 0, data.Length);
                ms.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // FileMode.Create overwrites a file left by an earlier attempt.
                FileStream fs = new FileStream(savePath, FileMode.Create);
                Stream stream = response.GetResponseStream();
                const int bufSize = 10 * 1024;/*10K*/
                byte[] buf = new byte[bufSize];
                int size = 0;
                do
                {
                    size = stream.Read(buf, 0, buf.Length);
                    fs.Write(buf, 0, size);
                    // Pumps window messages between blocks so the dialog keeps repainting during
                    // long downloads.
                    Application.DoEvents();
                } while (size != 0);
                result = ((bufSize < fs.Length));

                fs.Close();
                stream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                // Any exception leaves result false. A partly written file may remain at savePath.
                string message = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 最新バージョンのアップデート情報を取得
        /// </summary>
        /// <returns>最新バージョンのアップデート情報</returns>
        VersionInfo DownloadNewVersion()
        {
            VersionInfo result = null;
            // Asks the server for the newest version. The expected reply is lines
            // "DownloadNewVersion", "OK", a count and "version,name,date". Only the first entry is
            // used, and a count of 0, a malformed reply or a failed request returns null.
            if (string.IsNullOrEmpty(this.ShellType))
            {
                return null;
            }
            string postData = string.Format("guid={0}", internetInfos.GUID);
            // The account details are added to every request except from the VIEW type.
            postData += string.Format("&actiontype={0}&protectorNo={1}&rebroBit={2}&shellType={3}&rebroType={4}&versionOld={5}&crCode={6}", "DownloadNewVersion", this.ProtectorNo, this.RebroBit, this.ShellType, this.EditionType, this.VersionNow.Version, this.CrackMessage);
            if (this.RebroType != "VIEW")
            {
                postData += string.Format("&machineName={0}&userName={1}&accountName={2}", this.MachineName, this.UserName, this.AccountName);
            }
            try
            {
                string responseText = null;
                if (this.Request(postData, ref responseText))
                {
                    string[] ss = responseText.Split(new char[] { '\n' });
                    // At least four lines are needed, because the entry itself is on the fourth
                    // line.
                    if (3 < ss.Length && ss[0] == "DownloadNewVersion" && ss[1] == "OK")
                    {
                        int count = int.Parse(ss[2]);
                        if (count > 0)
                        {
                            // An entry with fewer than three comma fields gives null. An
                            // unparsable version or date throws and is caught below.
                            string[] nks = ss[3].Split(new char[] { ',' });
                            if (nks != null && nks.Length > 2)
                            {
                                result = new VersionInfo();
                                result.Version = nks[0];
                                result.VersionName = nks[1];
                                DateTime vdate = DateTime.Parse(nks[2]);
                                result.VersionDate = vdate;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// アップデート一覧を取得
        /// </summary>
        /// <returns></returns>
        UploadItem[] DownloadUploadList()
        {
            string responseText = null;
            string postData = string.Format("guid={0}", internetInfos.GUID);
            // Requests the list of installers that lead from VersionNow to VersionNew. VersionNew
            // must already be set by IsNeedShowDialog, because it is read here without a null
            // check.
            postData += string.Format("&actiontype={0}&protectorNo={1}&rebroBit={2}&shellType={3}&rebroType={4}&versionOld={5}&versionNew={6}", "DownloadUpdateList", this.ProtectorNo, this.RebroBit, this.ShellType, this.EditionType, this.VersionNow.Version, this.VersionNew.Version);
            if (this.RebroType != "VIEW")
            {
                postData += string.Format("&machineName={0}&userName={1}&accountName={2}", this.MachineName, this.UserName, this.AccountName);
            }
            List<UploadItem> itemList = new List<UploadItem>();
            try
            {
                responseText = null;
                if (this.Request(postData, ref responseText))
                {
                    string[] ss = responseText.Split(new char[] { '\n' });
                    int cnt = 0;
                    // A missing or non-"OK" header leaves cnt at 0, so an empty array is returned.
                    if (2 < ss.Length && ss[0] == "DownloadUpdateList" && ss[1] == "OK")
                    {
                        cnt = int.Parse(ss[2]);
                    }
                    // Lines from index 3 on are "itemIndex\tname\tvalue", grouped by ascending
                    // item index. Each pass of the for loop creates item ii and reads lines until
                    // one belongs to a later item.
                    int index = 3;
                    for (int ii = 0; ii < cnt; ii++)
                    {
                        UploadItem sn = new UploadItem();
                        // Every item expects VersionNew unless a "VerNew" line overrides it.
                        sn.VerNew.Version = this.VersionNew.Version;
                        itemList.Add(sn);
                        while (index < ss.Length)
                        {
                            string[] sss = ss[index].Split(new char[] { '\t' });
                            if (sss != null && 3 <= sss.Length)
                            {
                                int it = int.Parse(sss[0]);
                                if (it > ii)
                                {
                                    index--;
                                    break;
                                }
                                if (it == ii)
                                {
                                    string n = sss[1];
                                    string k = sss[2];
                                    // Unknown names and empty values are ignored. Flags are true
                                    // only for "TRUE" in any letter case.
                                    if (!string.IsNullOrEmpty(n) && !string.IsNullOrEmpty(k))
                                    {
                                        if (n == "FileName")
                                        {
                                            sn.FileName = k;
                                        }
                                        else if (n == "FileByte")
                                        {
                                            sn.FileByte = double.Parse(k);
                                        }
                                        else if (n == "VerNew")
                                        {
                                            sn.VerNew.Version = k;
                                        }
                                        else if (n == "VerNotCheck")
                                        {
                                            sn.VerNotCheck = ( k.ToUpper() == "TRUE");
                                        }
                                        else if (n == "InstNotWait")
                                        {
                                            sn.InstNotWait = (k.ToUpper() == "TRUE");
                                        }
                                        else if (n == "InstNotCheck")
                                        {
                                            sn.InstNotCheck = (k.ToUpper() == "TRUE");
                                        }
                                        else if (n == "InstNotArg")
                                        {
                                            sn.InstNotArg = (k.ToUpper() == "TRUE");
                                        }
                                        else if (n == "InstArg")
                                        {
                                            sn.InstArg = k;
                                        }
                                        else if (n == "InstRes")
                                        {
                                            sn.InstRes = k;
                                        }
                                        else if (n == "DlgClose")
                                        {
                                            sn.DlgClose = (k.ToUpper() == "TRUE");
                                        }
                                        else if (n == "DlgMsg")
                                        {
                                            sn.DlgMsg = k;
                                        }
                                    }
                                }
                            }
                            index++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse error throws away the whole list, so callers see an empty array
                // instead of a partial list.
                string message = ex.Message;
                itemList.Clear();
            }
            UploadItem[] result = itemList.ToArray();
            return result;
        }
        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="keyItem"></param>
        /// <param name="itemIndex"></param>
        /// <param name="uploadItem"></param>
        /// <returns></returns>
        string DownloadInstaller(string keyItem, int itemIndex, UploadItem uploadItem)
        {
            string result = null;
            string postData = string.Format("guid={0}", internetInfos.GUID);
            // Downloads one installer. Returns the saved path, or null when RequestFile fails.
            postData += string.Format("&actiontype={0}&protectorNo={1}&rebroBit={2}&shellType={3}&rebroType={4}&versionOld={5}&versionNew={6}&itemIndex={7}&fileName={8}", "DownloadInstaller", this.ProtectorNo, this.RebroBit, this.ShellType, this.EditionType, this.VersionNow.Version, this.VersionNew.Version, itemIndex, uploadItem.FileName);
            if (this.RebroType != "VIEW")
            {
                postData += string.Format("&machineName={0}&userName={1}&accountName={2}", this.MachineName, this.UserName, this.AccountName);
            }
            string s = uploadItem.FileName;
            // The file name is the key, ".1.", then the server's file name. For key P[0] and file
            // "setup.exe" this gives P[0].1.setup.exe.
            string savePath = keyItem + ".1." + s;
            if (RequestFile(postData, savePath))
            {
                result = savePath;
            }
            return result;
        }
        /// <summary>
        /// アップデート情報をサーバーにLog送信
        /// </summary>
        /// <param name="errCode"></param>
        void SendLog(ERR_CODE errCode)
        {
            string responseText = null;

            // For ER10_RES the installer exit code is appended, for example "ER10_RES:1603". It is
            // read before GetErrMessage runs, because buttonUpload_Click logs before showing the
            // message.
            string errName = errCode.ToString();
            if (errCode == ERR_CODE.ER10_RES && !string.IsNullOrEmpty(this.ExistCode))
            {
                errName += ":" + this.ExistCode;
            }
            string versionOld = this.VersionNow == null ? "" : this.VersionNow.Version;
            string versionNew = this.VersionNew == null ? "" : this.VersionNew.Version;
            string versionLast = this.VersionLast == null ? "" : this.VersionLast.Version;
            string postData = string.Format("guid={0}", internetInfos.GUID);
            postData += string.Format("&actiontype={0}&protectorNo={1}&rebroBit={2}&shellType={3}&rebroType={4}&versionOld={5}&versionNew={6}&versionLast={7}&errCode={8}&itemIndex={9}&itemCount={10}", "SendLog", this.ProtectorNo, this.RebroBit, this.ShellType, this.EditionType, versionOld, versionNew, versionLast, errName, this.DownLoadItemIndex, this.DownLoadItemCount);
            if (this.RebroType != "VIEW")
            {
                postData += string.Format("&machineName={0}&userName={1}&accountName={2}", this.MachineName, this.UserName, this.AccountName);
            }
            responseText = null;
            // The server's reply and any failure are ignored.
            this.Request(postData, ref responseText);
        }
        /// <summary>
        /// エラーメッセージ取得
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        string GetErrMessage(ERR_CODE errCode)
        {
            // Builds the text shown after an install attempt. DLG_CLOSE and any unlisted code
            // return an empty string; buttonUpload_Click closes without a message for DLG_CLOSE.
            string message = "";
            switch (errCode)
            {
                case ERR_CODE.SUCCESS:
                    {
                        message = "Update was completed.\n";
                        message += "Start Rebro.";
                        break;
                    }
                case ERR_CODE.DLG_CLOSE:
                // The empty default also covers DLG_CLOSE, which buttonUpload_Click never passes
                // here.
                default:
                    {
                        break;
                    }
                case ERR_CODE.REBRO_CLOSE:
                    {
                        message = "Rebro could not be finished.\n";
                        message += "During processing, or DIALOG is opened?\n";
                        message += "Rebro is used in different Windows account.\n";
                        message += "Please start update again after finishing Rebro.";
                        break;
                    }
                case ERR_CODE.ER1_ADMIN:
                    {
                        message = "Failed in update.\n";
                        message += "[ER1] Please carry out update by a user with administrator permission.";
                        break;
                    }
                case ERR_CODE.ER2_VERSION:
                    {
                        message = "Failed in update.\n";
                        message += "[ER2] Version after update is unjust.";
                        break;
                    }
                case ERR_CODE.ER3_DOWNLOAD:
                    {
                        message = "Failed in update.\n";
                        message += "[ER3] Failed in downloading of update file.";
                        break;
                    }
                case ERR_CODE.ER4_RUN:
                    {
                        message = "Failed in update.\n";
                        message += "[ER4] Failed in practice of update.";
                        break;
                    }
                case ERR_CODE.ER5_TIMEOUT:
                    {
                        message = "Failed in update.\n";
                        message += "[ER5] Update did time-out.";
                        break;
                    }
                case ERR_CODE.ER6_LIST:
                    {
                        message = "Failed in update.\n";
                        message += "[ER6] failed in obtaining of update list.";
                        break;
                    }
                case ERR_CODE.ER7_RUNUPDATE:
                    {
                        message = "Failed in update.\n";
                        message += "[ER7] Failed in practice of RebroViewerUpdate.\n";
                        message += "　　UAC (user account control) might be refused.";
                        break;
                    }
                case ERR_CODE.ER8_NULLUPDATE:
                    {
                        message = "Failed in update.\n";
                        message += "[ER8] failed in monitoring of RebroViewerUpdate.";
                        break;
                    }
                case ERR_CODE.ER9_VERSIONNULL:
                    {
                        message = "Failed in update.\n";
                        message += "[ER9] Failed in acquisition of version.";
                        break;
                    }
                case ERR_CODE.ER10_RES:
                    {
                        message = "Failed in update.\n";
                        // Exit code "1618" gets the message about another installation running.
                        // Any other code is shown inside the bracket.
                        if (this.ExistCode == "1618")
                        {
                            message += "[ER10] There is possibility that other application. is installing.\n";
                            message += "　　After confirmation, please start update again.";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(this.ExistCode))
                            {
                                // This rewrites the ExistCode field itself, so later readers of
                                // the field see the leading colon.
                                this.ExistCode = ":" + this.ExistCode;
                            }
                            message += "[ER10" + this.ExistCode + "]" + "Update was not installed properly.";
                        }
                        break;
                    }
                case ERR_CODE.ER11_INI:
                    {
                        message = "Failed in update.\n";
                        message += "[ER11] failed in obtainin of update information.";
                        break;
                    }
            }
            return message;
        }
        /// <summary>
        /// ServerUrlのセット 接続を確認できたURLを使用する
        /// </summary>
        private void SetServerUrl()
        {
            string responseText = null;
            this.CommunicationSuccess = false;
            // Tries each candidate server in order with a ConnectionCheck request.
            // "ConnectionSucsess" (spelled as the server sends it) wins at once and clears
            // serverFull. "ConnectionServerFull" is remembered but the search goes on, so a later
            // full server replaces an earlier one. With no recognised reply, ServerUrl falls back
            // to the first candidate and CommunicationSuccess stays false.
            string uu = urls[0];
            foreach (string u in urls)
            {
                // ServerUrl is set before the request because Request reads it.
                this.ServerUrl = u;

                string postData = string.Format("actiontype={0}&rebroBit={1}&shellType={2}&rebroType={3}"
                    , "ConnectionCheck", this.RebroBit, this.ShellType, this.EditionType);
                responseText = null;
                if (this.Request(postData, ref responseText))
                {
                    if (responseText == "ConnectionSucsess")
                    {
                        this.CommunicationSuccess = true;
                        uu = u;
                        this.serverFull = false;
                        break;
                    }
                    else if (responseText == "ConnectionServerFull")
                    {
                        this.CommunicationSuccess = true;
                        uu = u;
                        this.serverFull = true;
                    }
                }
            }
            // Restores the chosen URL, since the loop leaves ServerUrl at the last server it
            // tried.
            this.ServerUrl = uu;
        }
        /// <summary>
        /// ダイアログ内容のセット
        /// </summary>
        private void SetDialogForm()
        {
            //******************************************
            //ボタン表示
            //******************************************

            if (this.NotifyMode)
            {
                // Refreshes the visible form from the current state: button choice, version
                // labels, release-notes page and the message about the previous reminder choice.
                // It runs at Load and again after proxy settings change.
                this.buttonNotify.Visible = true;
                this.buttonUpload.Visible = false;
                this.splitContainerUpdate.Panel2Collapsed = true;
            }
            else
            {
                this.buttonNotify.Visible = false;
                this.buttonUpload.Visible = true;
                this.buttonUpload.Enabled = this.ExistNewFile;
                this.splitContainerUpdate.Panel2Collapsed = !(this.ExistNewFile);
                if (this.ExistNewFile)
                {
                    this.labelOld.Text = "・" + this.VersionNow.VersionName;
                    this.labelNew.Text = "・" + this.VersionNew.VersionName;
                }
            }

            //******************************************
            //URL
            //******************************************

            if (this.CommunicationSuccess)
            {
                string url = this.ServerUrl + "update_html/";
                if (this.ExistNewFile)
                {
                    url += this.VersionNew.Version;
                }
                else
                {
                    url += this.VersionNow.Version;
                }
                url += "/[" + this.ShellType + "][" + this.RebroBit + "]" + "/" + this.VersionNow.Version; ;
                url += ".htm";
                // Assigning Url starts navigation at once and replaces the placeholder set in
                // InitializeComponent.
                this.webBrowser1.Url = new System.Uri(url, System.UriKind.Absolute);
            }
            else
            {
                string urlpath = Application.StartupPath + "\\" + "CommunicationErr.htm";
                this.webBrowser1.Url = new System.Uri(urlpath, System.UriKind.Absolute);
            }

            //******************************************
            //更新メッセージ
            //******************************************

            string pathUpdateFile;
            string flugType;
            string flugValue;
            string flugDate;

            // All three flag strings start empty, so a missing or unreadable history file leaves
            // labelUpdateBefore empty.
            pathUpdateFile = "";
            flugType = pathUpdateFile;
            flugValue = pathUpdateFile;
            flugDate = pathUpdateFile;
            GetUpdateFileFlug(this.PathUpdateFile, ref flugType, ref flugValue, ref flugDate);

            this.labelUpdateBefore.Text = "";

            if ((flugType == "Day"))
            {
                this.labelUpdateBefore.Text = string.Format("\"Notify again after a day,\" was chosen at time of end of last time.({0})", flugDate);
            }
            else if ((flugType == "Week"))
            {
                this.labelUpdateBefore.Text = string.Format("\"Notify again one week later, \"was chosen at the time of the end of last time.({0})", flugDate);
            }
            else if ((flugType == "New"))
            {
                this.labelUpdateBefore.Text = string.Format("\"Did not notify until new update, \"was notified of, was chosen at time of end of last time.({0})", flugDate);
            }
            else if ((flugType == "NOTIFY"))
            {
                this.labelUpdateBefore.Text = string.Format("Last time ({0}) \"Open notice\" was selected.", flugDate);
            }
            // The message strip is hidden whenever no earlier choice was found.
            this.splitContainerBfMsg.Panel2Collapsed = string.IsNullOrEmpty(this.labelUpdateBefore.Text);
        }

        private void FormClosedUpdate()
        {
            //通常起動か
            //選択していない
            //アップデートファイルがある
            if (!this.StartMenu && this.ExistNewFile && this.DialogResult != DialogResult.OK)
            {
                string pathUpdateFile = this.PathUpdateFile;
                NextDateDialog dialog = new NextDateDialog();
                dialog.VersionNew = this.VersionNew.Version;
                dialog.Text = this.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string nextType = dialog.NextType;
                    string nextValue = dialog.NextValue;
                    UpdateDialog.VersionInfo versionNew = this.VersionNew;
                    UpdateDialog.SaveHistoryFile(pathUpdateFile, versionNew, nextType, nextValue);
                }
            }
        }

        private void FormClosedNotify()
        {
            string pathUpdateFile = this.PathUpdateFile;
            // In notice mode, opening a link records "NOTIFY" with the version name, which hides
            // the same notice on later automatic launches.
            if (this.OpenedNotify)
            {
                string nextType;
                UpdateDialog.VersionInfo versionNew = this.VersionNew;
                string nextValue = versionNew.VersionName;
                nextType = "NOTIFY";
                UpdateDialog.SaveHistoryFile(pathUpdateFile, versionNew, nextType, nextValue);
            }
            else if (!this.StartMenu && this.DialogResult != DialogResult.OK)
            {
                NextDateDialog dialog = new NextDateDialog();
                dialog.VersionNew = this.VersionNew.Version;
                dialog.Text = this.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string nextValue = dialog.NextValue;
                    string nextType = dialog.NextType;
                    UpdateDialog.VersionInfo versionNew = this.VersionNew;
                    UpdateDialog.SaveHistoryFile(pathUpdateFile, versionNew, nextType, nextValue);
                }
            }
        }

        /// <summary>
        /// 履歴ファイルに保存
        /// </summary>
        private static void SaveHistoryFile(string pathUpdateFile,VersionInfo versionNew, string nextType, string nextValue)
        {
            System.IO.StreamWriter sw = null;
            try
            {
                // Overwrites the history file with one line, so only the latest choice is kept.
                sw = new System.IO.StreamWriter(pathUpdateFile, false, System.Text.Encoding.UTF8);
                string flugDate = DateTime.Now.ToString("yyyy/MM/dd");
                // Field order is version, name, version date, type, value, today as yyyy/MM/dd.
                // GetUpdateFileFlug reads the fields by position, so this order must match it. A
                // comma inside any field would shift the fields that follow.
                string line = versionNew.Version + "," + versionNew.VersionName + "," + versionNew.VersionDate + "," + nextType + "," + nextValue + "," + flugDate;
                sw.WriteLine(line);
            }
            catch (Exception)
            {
            }
            if (sw != null)
            {
                sw.Close();
            }
        }
        /// <summary>
        /// 保存ファイルを開く
        /// </summary>
        /// <returns>アップデート情報</returns>
        static bool GetUpdateFileFlug(string pathUpdateFile, ref string flugType, ref string flugValue, ref string flugDate)
        {
            VersionInfo result = null;
            System.IO.StreamReader sr = null;
            try
            {
                // Reads the history file written by SaveHistoryFile. The last non-empty line with
                // at least six fields wins, and it returns true only if such a line parsed. A bad
                // date throws into the catch, and flag values assigned before the throw stay in
                // the ref arguments.
                if (System.IO.File.Exists(pathUpdateFile))
                {
                    sr = new System.IO.StreamReader(pathUpdateFile, System.Text.Encoding.UTF8);
                    string s = null;
                    while ((s = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            string[] ss = s.Split(new char[] { ',' });
                            if (ss.Length > 5)
                            {
                                result = new VersionInfo();
                                result.Version = ss[0];
                                result.VersionName = ss[1];
                                DateTime vdate = DateTime.Parse(ss[2]);
                                result.VersionDate = vdate;
                                flugType = ss[3];
                                flugValue = ss[4];
                                flugDate = ss[5];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            if (sr != null)
            {
                sr.Close();
            }
            // Callers in this form ignore this value and test the ref strings instead.
            return (result != null);
        }
        /// <summary>
        /// 新しいバージョンかどうか
        /// </summary>
        /// <returns>新しいバージョンかどうか</returns>
        bool IsNewVersion(VersionInfo versionNow, VersionInfo versionNew)
        {
            //文字の比較がうまくいかない
            int a1, a2;
            bool result = false;
            if (versionNow != null && versionNew != null)
            {
                a1 = versionNow.Version1;
                a2 = versionNew.Version1;
                if (a1 < a2 || ((a1 == a2) && versionNow.Version2 < versionNew.Version2) || ((a1 == a2) && (versionNow.Version2 == versionNew.Version2) && versionNow.Version3 < versionNew.Version3) || ((a1 == a2) && (versionNow.Version2 == versionNew.Version2) && versionNow.Version3 == versionNew.Version3 && versionNow.Version4 < versionNew.Version4))
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// アップデートファイルをダウンロードして、インストール
        /// </summary>
        /// <returns></returns>
        ERR_CODE ProcInstalle()
        {
            // Removes files left by an earlier attempt at the same new version before anything is
            // downloaded.
            this.DeleteFile(false);

            string[] sss;

            UploadItem[] uploadItems = DownloadUploadList();
            if (uploadItems == null || uploadItems.Length == 0)
            {
                return ERR_CODE.ER6_LIST;
            }
            else
            {
                Process pp;
                string path = Application.StartupPath + "\\" + "RebroUpdate.exe";
                // path0 is the key shared with the helper. Marker files are path0 plus a suffix,
                // and per-item files are path0[i] plus a suffix.
                string path0 = this.PathSaveFolder + "\\" + this.VersionNew.Version;

                #region ダウンロードしてもらう
                pp = null;
                try
                {
                    // The helper receives the quoted key and the item count as its two arguments.
                    pp = Process.Start(path, "\"" + path0 + "\""+" \"" + uploadItems.Length + "\"");
                }
                catch (System.Exception ex)
                {
                    string Err_Message = ex.Message;
                    pp = null;
                }
                if (pp == null)
                {
                    return ERR_CODE.ER7_RUNUPDATE;
                }
                bool RequstAdmin = false;
                // Blocks, polling every 100 ms, until the helper exits or creates path0.admin. If
                // path0.user appears first, the helper is given up and the result is ER1_ADMIN. If
                // the helper exits without either marker, the item loop below returns
                // ER8_NULLUPDATE.
                while (!pp.HasExited && !System.IO.File.Exists(path0 + ".admin"))
                {
                    if (System.IO.File.Exists(path0 + ".user"))
                    {
                        RequstAdmin = true;
                        pp.Close();
                        pp = null;
                    }
                    System.Threading.Thread.Sleep(100);
                    if (pp == null)
                    {
                        break;
                    }
                }
                if (RequstAdmin)
                {
                    return ERR_CODE.ER1_ADMIN;
                }
                else
                {
                    // DownLoadItemIndex and DownLoadItemCount stay at their last values after a
                    // failure, so SendLog reports which item stopped the update.
                    this.DownLoadItemCount = uploadItems.Length;
                    for (this.DownLoadItemIndex = 0; this.DownLoadItemIndex < this.DownLoadItemCount; this.DownLoadItemIndex++)
                    {
                        // Every item needs the helper still running, because the helper performs
                        // the install.
                        if (pp == null || pp.HasExited)
                        {
                            return ERR_CODE.ER8_NULLUPDATE;
                        }
                        // For item 0 this gives path0[0]. Its files are .1.<name> (download),
                        // .2.dlsuc or .2.dlerr, .3.ini and the .4.* results.
                        string path1 = path0 + "[" + this.DownLoadItemIndex + "]";
                        UploadItem uploadItem = uploadItems[this.DownLoadItemIndex];
                        this.labelMsg.Text = "Under downloading" + "(" + (this.DownLoadItemIndex + 1) + "/" + this.DownLoadItemCount + ")";
                        string uploadItemFile = DownloadInstaller(path1, this.DownLoadItemIndex, uploadItem);
                        if (string.IsNullOrEmpty(uploadItemFile) || (!System.IO.File.Exists(uploadItemFile)))
                        {
                            string[] sss5 = new string[] { };
                            // An empty .2.dlerr file tells the helper that this download failed.
                            WriteFile(path1 + ".2.dlerr", sss5);
                            return ERR_CODE.ER3_DOWNLOAD;
                        }

                        this.labelMsg.Text = "Under installation" + "(" + (this.DownLoadItemIndex + 1) + "/" + this.DownLoadItemCount + ")";
                        // Settings for the helper as tab-separated name/value lines. Booleans are
                        // written as "True" or "False".
                        sss = new string[]{
                            "FileName" + "\t" + uploadItem.FileName,
                            "InstNotWait" + "\t" + uploadItem.InstNotWait,
                            "InstNotCheck" + "\t" + uploadItem.InstNotCheck,
                            "InstNotArg" + "\t" + uploadItem.InstNotArg,
                            "InstArg" + "\t" + uploadItem.InstArg,
                            "InstRes" + "\t" + uploadItem.InstRes,
                            "DlgClose" + "\t" + uploadItem.DlgClose
                        };
                        // The .3.ini file is written before the .2.dlsuc marker, so it already
                        // exists when the marker appears.
                        WriteFile(path1 + ".3.ini", sss);

                        string[] sss2 = new string[] { };
                        WriteFile(path1 + ".2.dlsuc", sss2);

                        // Pumps messages while waiting for .4.runsuc or one of the error markers.
                        // The loop also ends when the helper exits, and the checks below then
                        // decide the outcome.
                        while (!pp.HasExited && !System.IO.File.Exists(path1 + ".4.runsuc"))
                        {
                            if (System.IO.File.Exists(path1 + ".4.runerr"))
                            {
                                return ERR_CODE.ER4_RUN;
                            }
                            else if (System.IO.File.Exists(path1 + ".4.reserr"))
                            {
                                try
                                {
                                    // The helper's exit code for a result error is read from
                                    // .4.existcode. A missing file leaves ExistCode unchanged.
                                    using (System.IO.StreamReader sr = new System.IO.StreamReader(path1 + ".4.existcode", System.Text.Encoding.UTF8))
                                    {
                                        this.ExistCode = sr.ReadToEnd().Trim();
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    string Err_Message = ex.Message;
                                }
                                return ERR_CODE.ER10_RES;
                            }
                            else if (System.IO.File.Exists(path1 + ".4.inierr"))
                            {
                                return ERR_CODE.ER11_INI;
                            }
                            else if (System.IO.File.Exists(path1 + ".4.timeout"))
                            {
                                return ERR_CODE.ER5_TIMEOUT;
                            }
                            Application.DoEvents();
                        }
                        // A DlgClose item ends the whole update after this item, without a version
                        // check. The result is DLG_CLOSE unless an error marker exists, and the
                        // same markers map to the same codes as in the loop.
                        if (uploadItem.DlgClose)
                        {
                            if (System.IO.File.Exists(path1 + ".4.runerr"))
                            {
                                return ERR_CODE.ER4_RUN;
                            }
                            else if (System.IO.File.Exists(path1 + ".4.reserr"))
                            {
                                return ERR_CODE.ER10_RES;
                            }
                            else if (System.IO.File.Exists(path1 + ".4.inierr"))
                            {
                                return ERR_CODE.ER11_INI;
                            }
                            else
                            {
                                return (System.IO.File.Exists(path1 + ".4.timeout")) ? ERR_CODE.ER5_TIMEOUT : ERR_CODE.DLG_CLOSE;
                            }
                        }
                        else
                        {
                            if (!uploadItem.VerNotCheck)
                            {
                                try
                                {
                                    FileVersionInfo vinfo = FileVersionInfo.GetVersionInfo(PathRebro);
                                    this.VersionLast = new VersionInfo();
                                    this.VersionLast.Version1 = vinfo.FileMajorPart;
                                    this.VersionLast.Version2 = vinfo.FileMinorPart;
                                    this.VersionLast.Version3 = vinfo.FileBuildPart;
                                    this.VersionLast.Version4 = vinfo.FilePrivatePart;
                                    this.VersionLast.VersionName = vinfo.ProductVersion;

                                    if (this.VersionLast.Version != uploadItem.VerNew.Version)
                                    {
                                        return ERR_CODE.ER2_VERSION;
                                    }
                                }
                                catch (Exception)
                                {
                                    return ERR_CODE.ER9_VERSIONNULL;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region　終了
                // Only the handle is released. The helper process is not stopped.
                if (pp != null)
                {
                    pp.Close();
                }

                // After success every file in the save folder is removed. The folder itself is
                // deleted only if nothing else is left in it, because failures are ignored.
                DeleteFile(true);
                try
                {
                    string p = this.PathSaveFolder;
                    Directory.Delete(p);
                }
                catch (Exception)
                {
                }
                return ERR_CODE.SUCCESS;
                #endregion
            }
        }

        /// <summary>
        /// Overwrites file with one line per entry. An empty array still creates an empty file,
        /// which is how the marker files are made. Write failures are ignored.
        /// </summary>
        void WriteFile(string file, params string[] line)
        {
            System.IO.StreamWriter sw = null;
            try
            {
                sw = new System.IO.StreamWriter(file, false, Encoding.UTF8);
                if (line != null)
                {
                    for (int i = 0; (i < line.Length); i++)
                    {
                        sw.WriteLine(line[i]);
                    }
                }
            }
            catch (Exception)
            {
            }
            if (sw != null)
            {
                sw.Close();
            }
        }
        void DeleteFile(bool allFile)
        {
            VersionInfo v = this.VersionNew;
            if (v != null)
            {
                string filenamepattern;
                if (allFile)
                {
                    filenamepattern = "*";
                    foreach (string fn1 in System.IO.Directory.GetFiles(this.PathSaveFolder, filenamepattern))
                    {
                        try
                        {
                            System.IO.File.Delete(fn1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    filenamepattern = "*";
                    foreach (string fn1 in System.IO.Directory.GetFiles(this.PathSaveFolder, v.Version + filenamepattern))
                    {
                        try
                        {
                            System.IO.File.Delete(fn1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ダイアログを表示させるかどうか
        /// </summary>
        /// <returns>ダイアログを表示させるかどうか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsNeedShowDialog()
        {
            // Queries the newest version, sets VersionNew, ExistNewFile and NotifyMode, and
            // decides whether the dialog should be shown. It must run before the form loads,
            // because SetDialogForm and PathSaveFolder read these fields. The attribute above
            // makes the result marshal as a one-byte boolean.
            string flugType = null;
            string flugValue = null;
            string flugDate = null;
            try
            {
                VersionInfo versionNew = DownloadNewVersion();
                this.VersionNew = versionNew;
                // A null VersionNew, from a failed query, gives false here.
                this.ExistNewFile = this.IsNewVersion(this.VersionNow, versionNew);

                VersionInfo v = this.VersionNew;
                if (v != null)
                {
                    // Notice mode switches PathSaveFolder to a folder named after this version,
                    // which is created here because the constructor made only the base folder.
                    this.NotifyMode = v.VersionName.Contains("NOTIFY");
                    if (this.NotifyMode)
                    {
                        if (!System.IO.Directory.Exists(this.PathSaveFolder))
                        {
                            System.IO.Directory.CreateDirectory(this.PathSaveFolder);
                        }
                        this.Text = "Notice";
                    }
                }
                else
                {
                    this.NotifyMode = false;
                }
                if (StartMenu)
                {
                    return true;
                }
                if (!ExistNewFile)
                {
                    return false;
                }
                // An ordinary update is offered automatically only when
                // FileOperations.IsNotifyUpdate allows it. Notices skip this setting.
                if (!NotifyMode && !FileOperations.IsNotifyUpdate())
                {
                    return false;
                }

                string pathUpdateFile = this.PathUpdateFile;
                GetUpdateFileFlug(pathUpdateFile, ref flugType, ref flugValue, ref flugDate);
                // "Day" hides the dialog until the day after the date stored in flugValue, and
                // "Week" until seven days after it. With a value of day D, "Day" shows again from
                // D+1.
                if (flugType == "Day" && DateTime.Now.Date < DateTime.Parse(flugValue).AddDays(1).Date)
                {
                    return false;
                }
                else if (flugType == "Week" && DateTime.Now.Date < DateTime.Parse(flugValue).AddDays(7).Date)
                {
                    return false;
                }
                else if (NotifyMode && flugType == "NOTIFY")
                {
                    return false;
                }
                else if (flugType == "New")
                {
                    VersionInfo v2 = new VersionInfo();
                    v2.Version = flugValue;
                    if (!IsNewVersion(v2, this.VersionNew))
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception, such as an unparsable stored date, falls through to showing the
            // dialog.
            return true;
        }

        private void buttonSetting_Click(object sender, EventArgs e)
        {
            // After the proxy settings are accepted, servers are probed again and the version
            // check and form contents are refreshed. The bool result of IsNeedShowDialog is not
            // used here.
            InternetDialog d = new InternetDialog();
            d.InternetInfos = this.internetInfos;
            if (d.ShowDialog(this) == DialogResult.OK)
            {
                SetServerUrl();
                this.IsNeedShowDialog();
                this.SetDialogForm();
            }
        }
        private void buttonUpload_Click(object sender, EventArgs e)
        {
            // Installing is refused while the chosen server reported itself full.
            if (this.serverFull)
            {
                MessageBox.Show(this, "Because a server is crowded, can not update.\nFinish update dialogue, and please do at time of start on next time.", "Rebro Update");
                return;
            }

            List<Process> pl = new List<Process>();
            ERR_CODE errCode;

            // TopMost is turned off so installer windows and message boxes are not hidden behind
            // this form.
            this.TopMost = false;
            this.buttonUpload.Enabled = false;
            this.buttonCancel.Enabled = false;
            this.buttonSetting.Enabled = false;
            this.labelMsg.Text = "Under ending Rebro";

            MessageBox.Show(this, "Start update." + "\r\n" + "When Rebro is starting, please push start button again after being finished.", "Rebro Update");

            // LDK collects four process names. Other types use one name built from RebroType.
            if (this.RebroType == "LDK")
            {
                pl.AddRange(Process.GetProcessesByName("Rebro"));
                pl.AddRange(Process.GetProcessesByName("Rebro-E"));
                pl.AddRange(Process.GetProcessesByName("Rebro-A"));
                pl.AddRange(Process.GetProcessesByName("Rebro-D"));
            }
            else
            {
                pl.AddRange(Process.GetProcessesByName("Rebro" + this.RebroType));
            }
            this.labelMsg.Visible = true;
            this.pictureBoxArrow1_.Visible = true;
            this.pictureBoxArrow1.Visible = false;

            bool nullFlug = true;
            try
            {
                foreach (Process p in pl)
                {
                    // Asks each instance to close its main window. A failure here blocks the
                    // install.
                    p.CloseMainWindow();
                }
            }
            catch (Exception)
            {
                nullFlug = false;
            }
            try
            {
                foreach (Process p in pl)
                {
                    // Each instance gets up to 5 seconds to exit. The first one still running
                    // stops the check and gives REBRO_CLOSE, with no install and no log.
                    if (p.HasExited || p.WaitForExit(5 * 1000))
                    {
                        p.Close();
                        continue;
                    }
                    nullFlug = false;
                    break;
                }
            }
            catch (Exception)
            {
                nullFlug = false;
            }
            if (nullFlug)
            {
                errCode = ProcInstalle();
                try
                {
                    // The version after the attempt is read for the log whatever the result. If
                    // the read fails, VersionLast keeps any value set in ProcInstalle.
                    FileVersionInfo vinfo = FileVersionInfo.GetVersionInfo(PathRebro);
                    this.VersionLast = new VersionInfo();
                    this.VersionLast.Version1 = vinfo.FileMajorPart;
                    this.VersionLast.Version2 = vinfo.FileMinorPart;
                    this.VersionLast.Version3 = vinfo.FileBuildPart;
                    this.VersionLast.Version4 = vinfo.FilePrivatePart;
                    this.VersionLast.VersionName = vinfo.ProductVersion;
                }
                catch (Exception)
                {
                }
                this.SendLog(errCode);
            }
            else
            {
                errCode = ERR_CODE.REBRO_CLOSE;
            }
            this.buttonUpload.Enabled = true;
            this.buttonCancel.Enabled = true;
            this.buttonSetting.Enabled = true;
            this.pictureBoxArrow1_.Visible = false;
            this.pictureBoxArrow1.Visible = true;
            this.labelMsg.Visible = false;
            // DLG_CLOSE closes without a message. Every other result shows GetErrMessage, and only
            // SUCCESS then starts the program and closes.
            if (errCode == ERR_CODE.DLG_CLOSE)
            {
                Close();
            }
            else
            {
                MessageBox.Show(this, GetErrMessage(errCode), "Rebro Update");

                if (errCode == ERR_CODE.SUCCESS)
                {
                    string path;
                    // LDK starts its launcher. Other types start PathRebro again.
                    if (this.RebroType == "LDK")
                    {
                        path = Application.StartupPath + "\\" + "RebroLauncher.exe";
                    }
                    else
                    {
                        path = this.PathRebro;
                    }
                    if (File.Exists(path))
                    {
                        Process.Start(path);
                    }
                    Close();
                }
            }
        }
        private void buttonNotify_Click(object sender, EventArgs e)
        {
            int index;

            // Notice mode uses the same update list, but each FileName is treated as a link and
            // opened in the default browser. Entries that are not absolute http or https URLs are
            // skipped.
            UploadItem[] uploadItems = DownloadUploadList();
            if (uploadItems != null && uploadItems.Length != 0)
            {
                for (index = 0; index < uploadItems.Length; index++)
                {
                    try
                    {
                        string uploadItemFile = uploadItems[index].FileName;
                        if (!IsWebUrl(uploadItemFile))
                        {
                            continue;
                        }
                        ProcessStartInfo ps = new ProcessStartInfo();
                        ps.FileName = uploadItemFile;
                        Process pp = new Process();
                        pp.StartInfo = ps;
                        pp.Start();
                        // Marks that at least one link opened, so FormClosedNotify records
                        // "NOTIFY".
                        this.OpenedNotify = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Notice");
                    }
                }
            }
            else
            {
                MessageBox.Show(this, GetErrMessage(ERR_CODE.ER6_LIST), "Notice");
            }
            // The form closes whether or not any link opened.
            Close();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void UpdateDialog_Load(object sender, EventArgs e)
        {
            // NotifyMode is already known here because IsNeedShowDialog ran before the form was
            // shown.
            this.Text = this.NotifyMode ? "Notice" : "Rebro Update";
            this.TopMost = !(this.StartMenu);
            SetDialogForm();
        }

        private void UpdateDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.NotifyMode)   //お知らせモード
            {
                //結果記録
                //通常起動にした場合には、dialogResult = OK になって記録に残らない。
                FormClosedNotify();
            }
            else   //workdingmode アップデートモード
            {
                //選択していないで、終了でマークを消す
                FormClosedUpdate();
            }
        }
        private void WebBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            // Pages are never opened in a new browser window. The link under the pointer, taken
            // from StatusText, goes to the default browser only if it is http or https.
            e.Cancel = true;
            try
            {
                string link = this.webBrowser1.StatusText;
                if (IsWebUrl(link))
                {
                    System.Diagnostics.Process.Start(link);
                }
            }
            catch (Exception)
            {
            }
        }

        private static bool IsWebUrl(string value)
        {
            Uri uri;
            // Relative paths, file paths and other schemes all return false.
            return Uri.TryCreate(value, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        protected override void Dispose(bool disposing)
        {
            // Standard disposal of designer components before the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree and loads layout and text from resources. buttonUpload and
        /// buttonNotify carry DialogResult.OK and buttonCancel carries Cancel, which the FormClosed
        /// handlers test. The webBrowser1 address set here is replaced by SetDialogForm at Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDialog));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainerBfMsg = new System.Windows.Forms.SplitContainer();
            this.splitContainerUpdate = new System.Windows.Forms.SplitContainer();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBoxArrow1 = new System.Windows.Forms.PictureBox();
            this.pictureBoxArrow1_ = new System.Windows.Forms.PictureBox();
            this.labelNew = new System.Windows.Forms.Label();
            this.labelMsg = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelOld = new System.Windows.Forms.Label();
            this.labelUpdateBefore = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonUpload = new System.Windows.Forms.Button();
            this.buttonNotify = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSetting = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerBfMsg)).BeginInit();
            this.splitContainerBfMsg.Panel1.SuspendLayout();
            this.splitContainerBfMsg.Panel2.SuspendLayout();
            this.splitContainerBfMsg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerUpdate)).BeginInit();
            this.splitContainerUpdate.Panel1.SuspendLayout();
            this.splitContainerUpdate.Panel2.SuspendLayout();
            this.splitContainerUpdate.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArrow1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArrow1_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainerBfMsg);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            // 
            // splitContainerBfMsg
            // 
            resources.ApplyResources(this.splitContainerBfMsg, "splitContainerBfMsg");
            this.splitContainerBfMsg.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerBfMsg.Name = "splitContainerBfMsg";
            // 
            // splitContainerBfMsg.Panel1
            // 
            resources.ApplyResources(this.splitContainerBfMsg.Panel1, "splitContainerBfMsg.Panel1");
            this.splitContainerBfMsg.Panel1.Controls.Add(this.splitContainerUpdate);
            // 
            // splitContainerBfMsg.Panel2
            // 
            resources.ApplyResources(this.splitContainerBfMsg.Panel2, "splitContainerBfMsg.Panel2");
            this.splitContainerBfMsg.Panel2.Controls.Add(this.labelUpdateBefore);
            // 
            // splitContainerUpdate
            // 
            resources.ApplyResources(this.splitContainerUpdate, "splitContainerUpdate");
            this.splitContainerUpdate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainerUpdate.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerUpdate.Name = "splitContainerUpdate";
            // 
            // splitContainerUpdate.Panel1
            // 
            resources.ApplyResources(this.splitContainerUpdate.Panel1, "splitContainerUpdate.Panel1");
            this.splitContainerUpdate.Panel1.Controls.Add(this.webBrowser1);
            // 
            // splitContainerUpdate.Panel2
            // 
            resources.ApplyResources(this.splitContainerUpdate.Panel2, "splitContainerUpdate.Panel2");
            this.splitContainerUpdate.Panel2.Controls.Add(this.panel2);
            // 
            // webBrowser1
            // 
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Url = new System.Uri("https://main.updates.example/update_html", System.UriKind.Absolute);
            this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.WebBrowser1_NewWindow);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.Window;
            this.panel2.Controls.Add(this.pictureBoxArrow1);
            this.panel2.Controls.Add(this.pictureBoxArrow1_);
            this.panel2.Controls.Add(this.labelNew);
            this.panel2.Controls.Add(this.labelMsg);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.labelOld);
            this.panel2.Name = "panel2";
            // 
            // pictureBoxArrow1
            // 
            resources.ApplyResources(this.pictureBoxArrow1, "pictureBoxArrow1");
            this.pictureBoxArrow1.Name = "pictureBoxArrow1";
            this.pictureBoxArrow1.TabStop = false;
            // 
            // pictureBoxArrow1_
            // 
            resources.ApplyResources(this.pictureBoxArrow1_, "pictureBoxArrow1_");
            this.pictureBoxArrow1_.Name = "pictureBoxArrow1_";
            this.pictureBoxArrow1_.TabStop = false;
            // 
            // labelNew
            // 
            resources.ApplyResources(this.labelNew, "labelNew");
            this.labelNew.Name = "labelNew";
            // 
            // labelMsg
            // 
            resources.ApplyResources(this.labelMsg, "labelMsg");
            this.labelMsg.Name = "labelMsg";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelOld
            // 
            resources.ApplyResources(this.labelOld, "labelOld");
            this.labelOld.Name = "labelOld";
            // 
            // labelUpdateBefore
            // 
            resources.ApplyResources(this.labelUpdateBefore, "labelUpdateBefore");
            this.labelUpdateBefore.Name = "labelUpdateBefore";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonUpload);
            this.panel1.Controls.Add(this.buttonNotify);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Controls.Add(this.buttonSetting);
            this.panel1.Name = "panel1";
            // 
            // buttonUpload
            // 
            resources.ApplyResources(this.buttonUpload, "buttonUpload");
            this.buttonUpload.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.UseVisualStyleBackColor = true;
            this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
            // 
            // buttonNotify
            // 
            resources.ApplyResources(this.buttonNotify, "buttonNotify");
            this.buttonNotify.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonNotify.Name = "buttonNotify";
            this.buttonNotify.UseVisualStyleBackColor = true;
            this.buttonNotify.Click += new System.EventHandler(this.buttonNotify_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonSetting
            // 
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.UseVisualStyleBackColor = true;
            this.buttonSetting.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // UpdateDialog
            // 
            this.AcceptButton = this.buttonUpload;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.Name = "UpdateDialog";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateDialog_FormClosed);
            this.Load += new System.EventHandler(this.UpdateDialog_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainerBfMsg.Panel1.ResumeLayout(false);
            this.splitContainerBfMsg.Panel2.ResumeLayout(false);
            this.splitContainerBfMsg.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerBfMsg)).EndInit();
            this.splitContainerBfMsg.ResumeLayout(false);
            this.splitContainerUpdate.Panel1.ResumeLayout(false);
            this.splitContainerUpdate.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerUpdate)).EndInit();
            this.splitContainerUpdate.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArrow1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxArrow1_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
