using System;
using System.Windows.Forms;

namespace RebroLinkBimRvTaskMgr
{
    public static class Program
    {
        /// <summary>
        /// The folder of the task files: each task's XML, its .pause marker, its booking file and
        /// the exporter's temporary .rvt, all named after the task GUID.
        /// </summary>
        public static string XmlBasePath;

        /// <summary>
        /// The one argument is the task folder; without it, the current folder.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            XmlBasePath = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TaskMgrDialog());
        }
    }
}
