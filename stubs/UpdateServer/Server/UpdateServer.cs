// Stand-in for the Rebro update server, which cannot be had here. It answers what RebroUp's
// UpdateDialog sends: POST update/update.aspx by its actiontype (ConnectionCheck,
// DownloadNewVersion, DownloadUpdateList, DownloadInstaller, SendLog), and GET
// update_html/<version>/[<shell>][<bit>]/<installed version>.htm, the page that the dialog's web
// browser shows. It serves a folder made for the run:
//   <folder>/<a.b.c.d>/version.txt  line 1 the version name, line 2 its date (yyyy/MM/dd); further
//                                   lines "Key<TAB>Value" go with each file of the version
//                                   (VerNotCheck, InstArg, DlgClose, ... as UpdateDialog reads them)
//   <folder>/<a.b.c.d>/notes.htm    what is new in the version, shown on its page (may be missing)
//   <folder>/<a.b.c.d>/<any other>  the files of the update, in name order
// The newest version folder is the one offered; SendLog lines are added to <folder>/log.txt.
// Start: mono UpdateServer.exe <folder> [port]; it binds http://127.0.0.1:<port>/ (8765 by default).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        public UpdateServer(string folder, int port)
        {
            this.folder = folder;
            this.Url = "http://127.0.0.1:" + port + "/";
            this.listener.Prefixes.Add(this.Url);
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Listen()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    this.Answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (request.HttpMethod == "POST" && path == "/update/update.aspx")
            {
                NameValueCollection form;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.ASCII))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }
                string action = form["actiontype"];
                Console.WriteLine(action + " versionOld=" + form["versionOld"] + " versionNew=" + form["versionNew"] + " itemIndex=" + form["itemIndex"] + " errCode=" + form["errCode"]);
                switch (action)
                {
                    case "ConnectionCheck":
                        Text(response, "ConnectionSucsess");
                        return;
                    case "DownloadNewVersion":
                        Text(response, this.NewVersion());
                        return;
                    case "DownloadUpdateList":
                        Text(response, this.UpdateList(form["versionNew"]));
                        return;
                    case "DownloadInstaller":
                        this.Installer(response, form["versionNew"], form["itemIndex"], form["fileName"]);
                        return;
                    case "SendLog":
                        File.AppendAllText(Path.Combine(this.folder, "log.txt"), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + string.Join("&", form.AllKeys.Select(k => k + "=" + form[k])) + "\n");
                        Text(response, "SendLog\nOK");
                        return;
                }
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/update_html/"))
            {
                // update_html/<version>/[<shell>][<bit>]/<installed version>.htm
                string[] parts = path.Split('/');
                if (parts.Length == 5 && parts[4].EndsWith(".htm"))
                {
                    this.Page(response, parts[2], parts[4].Substring(0, parts[4].Length - 4));
                    return;
                }
            }
            response.StatusCode = 404;
        }

        private static void Text(HttpListenerResponse response, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        private static Version ParseVersion(string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : null;
        }

        /// <summary>The version folders, oldest first.</summary>
        private List<string> Versions()
        {
            return Directory.GetDirectories(this.folder).Where(d => ParseVersion(Path.GetFileName(d)) != null)
                .OrderBy(d => ParseVersion(Path.GetFileName(d))).ToList();
        }

        private string VersionFolder(string version)
        {
            Version wanted = ParseVersion(version);
            return this.Versions().FirstOrDefault(d => ParseVersion(Path.GetFileName(d)) == wanted);
        }

        private static string[] VersionLines(string versionFolder)
        {
            string file = Path.Combine(versionFolder, "version.txt");
            return File.Exists(file) ? File.ReadAllLines(file, Encoding.UTF8) : new string[0];
        }

        /// <summary>The files of a version, in name order.</summary>
        private static List<string> Files(string versionFolder)
        {
            return Directory.GetFiles(versionFolder).Select(Path.GetFileName)
                .Where(n => n != "version.txt" && n != "notes.htm").OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>"DownloadNewVersion\nOK\n1\n&lt;version&gt;,&lt;name&gt;,&lt;date&gt;" for the newest version, a count of 0 when there is none.</summary>
        private string NewVersion()
        {
            string newest = this.Versions().LastOrDefault();
            if (newest == null)
            {
                return "DownloadNewVersion\nOK\n0";
            }
            string[] lines = VersionLines(newest);
            string name = lines.Length > 0 ? lines[0] : Path.GetFileName(newest);
            string date = lines.Length > 1 ? lines[1] : Directory.GetLastWriteTime(newest).ToString("yyyy/MM/dd");
            return "DownloadNewVersion\nOK\n1\n" + Path.GetFileName(newest) + "," + name + "," + date;
        }

        /// <summary>"DownloadUpdateList\nOK\n&lt;count&gt;" and then "&lt;index&gt;\t&lt;key&gt;\t&lt;value&gt;" lines for each file.</summary>
        private string UpdateList(string version)
        {
            string versionFolder = this.VersionFolder(version);
            if (versionFolder == null)
            {
                return "DownloadUpdateList\nNG\n0";
            }
            List<string> files = Files(versionFolder);
            string[] options = VersionLines(versionFolder).Skip(2).Where(l => l.Contains("\t")).ToArray();
            StringBuilder text = new StringBuilder("DownloadUpdateList\nOK\n" + files.Count);
            for (int i = 0; i < files.Count; i++)
            {
                text.Append("\n" + i + "\tFileName\t" + files[i]);
                text.Append("\n" + i + "\tFileByte\t" + new FileInfo(Path.Combine(versionFolder, files[i])).Length);
                text.Append("\n" + i + "\tVerNew\t" + Path.GetFileName(versionFolder));
                foreach (string option in options)
                {
                    text.Append("\n" + i + "\t" + option);
                }
            }
            return text.ToString();
        }

        private void Installer(HttpListenerResponse response, string version, string itemIndex, string fileName)
        {
            string versionFolder = this.VersionFolder(version);
            List<string> files = versionFolder == null ? new List<string>() : Files(versionFolder);
            int index;
            if (!int.TryParse(itemIndex, out index) || index < 0 || index >= files.Count || files[index] != fileName)
            {
                response.StatusCode = 404;
                return;
            }
            byte[] data = File.ReadAllBytes(Path.Combine(versionFolder, fileName));
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        /// <summary>The page of the offered version: what is new in it, or that the installed one is the newest.</summary>
        private void Page(HttpListenerResponse response, string version, string installed)
        {
            Version offered = ParseVersion(version);
            Version now = ParseVersion(installed);
            string body;
            if (offered != null && now != null && offered > now)
            {
                string versionFolder = this.VersionFolder(version);
                string[] lines = versionFolder == null ? new string[0] : VersionLines(versionFolder);
                string notes = versionFolder != null && File.Exists(Path.Combine(versionFolder, "notes.htm")) ? File.ReadAllText(Path.Combine(versionFolder, "notes.htm"), Encoding.UTF8) : "";
                body = "<h2>" + WebUtility.HtmlEncode(lines.Length > 0 ? lines[0] : version) + "</h2><p>An update from " + installed + " to " + version + " is ready.</p>" + notes;
            }
            else
            {
                body = "<h2>Rebro is up to date</h2><p>" + installed + " is the newest version; there is no update.</p>";
            }
            byte[] data = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Rebro Update</title></head><body>" + body + "</body></html>");
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("usage: UpdateServer.exe <folder of versions> [port]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
            UpdateServer server = new UpdateServer(args[0], port);
            server.Start();
            Console.WriteLine("Update server at " + server.Url + " serving " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
