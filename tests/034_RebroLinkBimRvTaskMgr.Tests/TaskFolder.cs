using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RebroLinkBimRvTaskMgr.Tests
{
    /// <summary>
    /// A fresh task folder, set as Program.XmlBasePath, and task XML files in it.
    /// </summary>
    class TaskFolder
    {
        public readonly string Path;

        public TaskFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "034_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            Program.XmlBasePath = Path;
        }

        /// <summary>
        /// Writes a task naming the stand-in exporter (built beside the tests) and returns its XML path.
        /// </summary>
        public string AddTask(string outputFileName, string overwrite = "True", bool withProduct = true)
        {
            string exporterFolder = System.IO.Path.GetDirectoryName(typeof(TaskFolder).Assembly.Location);
            string xmlFileName = System.IO.Path.Combine(Path, Guid.NewGuid() + ".xml");
            File.WriteAllText(xmlFileName,
                "<Settings>" +
                "<Value Key=\"IsSaveFileOverwrite\">" + overwrite + "</Value>" +
                "<Value Key=\"OutputRevitProjectFileName\">" + System.IO.Path.Combine(Path, outputFileName) + "</Value>" +
                "<Value Key=\"RebroLinkRvExePath\">" + exporterFolder + "</Value>" +
                (withProduct ? "<Value Key=\"TargetRevitProduct\">2022</Value>" : "") +
                "</Settings>");
            return xmlFileName;
        }

        /// <summary>
        /// Runs the window messages (the task thread's Invoke calls) until done() or 30 s.
        /// </summary>
        public static bool PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }
    }
}
