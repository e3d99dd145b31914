/*
 * Tests the task object that exchanges lines with an exporter process. The test swaps its private
 * reader and writer for in-memory streams and calls the private ServerMain by reflection. Each
 * message is one command line with fields split by '|'. ServerMain returns a result name and
 * writes a reply: OK or NG, or Pause or Cancel when the window has asked for one. The last test
 * builds a task XML in a TaskFolder and checks what Initialize reads from that file and from a
 * ".pause" marker file.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RebroLinkBimRvTaskMgr.Tests
{
    public class RebroLinkBimRvTaskTests
    {
        /// <summary>
        /// The private fields and methods are instance members, so reflection needs both flags.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// A task in a grid row, as TaskMgrDialog makes it (the grid's handle serves its Invoke calls).
        /// </summary>
        static RebroLinkBimRvTask NewTask()
        {
            var grid = new DataGridView();
            grid.Columns.Add("main", "main");
            grid.Rows.Add();
            // Reading Handle forces the grid's window handle to be created, which Invoke on the
            // grid needs.
            grid.Handle.ToString();
            var task = new RebroLinkBimRvTask(grid, grid.Rows[0].Cells[0]);
            grid.Rows[0].Cells[0].Value = task;
            return task;
        }

        static EventWaitHandle Flag(RebroLinkBimRvTask task, string name)
        {
            // The wait handles are private fields, looked up by name.
            return (EventWaitHandle)typeof(RebroLinkBimRvTask).GetField(name, Private).GetValue(task);
        }

        /// <summary>
        /// Hands the task one message from the exporter (its lines) and returns how the task ends
        /// the read and the reply line it writes back.
        /// </summary>
        static string Serve(RebroLinkBimRvTask task, string lines)
        {
            var type = typeof(RebroLinkBimRvTask);
            var output = new MemoryStream();
            var writer = new StreamWriter(output);
            type.GetField("processReader", Private).SetValue(task, new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(lines))));
            type.GetField("processWriter", Private).SetValue(task, writer);
            object result = type.GetMethod("ServerMain", Private).Invoke(task, null);
            writer.Flush();
            // The result and the reply are joined with a space and trimmed, so a message that gets
            // no reply reads as just "Error".
            return (result + " " + Encoding.UTF8.GetString(output.ToArray())).Trim();
        }

        [Theory]
        [InlineData("RegisterSectionInfos|2\nRead||300|True|True\nConvert|{0}/{1}|700|False|False\n", "Default OK")]
        [InlineData("RegisterSectionInfos|1\nRead||300|True\n", "Default NG")]
        [InlineData("RegisterSectionInfos|1\nRead||300|1|1\n", "Error")]
        [InlineData("SetProgressSection|2|50\n", "Default OK")]
        [InlineData("SetProgressSection|3|50\n", "ProjectFileSaved OK")]
        [InlineData("SetProgressSection|2\n", "Error OK")]
        [InlineData("SetProgressValue|7\n", "Default OK")]
        [InlineData("SetProgressValue\n", "Default NG")]
        [InlineData("ProgressPerformStep\n", "Default OK")]
        [InlineData("End|OK\n", "Finish OK")]
        [InlineData("End|Pause\n", "Pause OK")]
        [InlineData("End|Cancel\n", "Cancel OK")]
        [InlineData("End|ok\n", "Error OK")]
        [InlineData("End\n", "Error OK")]
        [InlineData("Save|all\n", "Default NG")]
        [InlineData("", "Error")]
        public void EachExporterLineGetsItsResultAndReply(string lines, string expected)
        {
            Assert.Equal(expected, Serve(NewTask(), lines));
        }

        [Theory]
        [InlineData("pauseEventHandle", "Default Pause")]
        [InlineData("cancelEventHandle", "Default Cancel")]
        public void APauseOrCancelFromTheWindowIsTheNextReply(string requested, string expected)
        {
            var task = NewTask();
            // The flag is set before the message, so the reply to the next line carries the
            // request in place of OK.
            Flag(task, requested).Set();
            Assert.Equal(expected, Serve(task, "ProgressPerformStep\n"));
        }

        [Fact]
        public void SectionsWeighTheProgressByTheirRatios()
        {
            var task = NewTask();
            Serve(task, "RegisterSectionInfos|3\nA||300|True|True\nB|{0}/{1}|500|True|True\nC||200|False|False\n");
            Serve(task, "SetProgressSection|1|50\n");
            Serve(task, "SetProgressValue|20\n");
            var progressValue = typeof(RebroLinkBimRvTask).GetProperty("ProgressValue", Private);
            // Progress is the ratios of the completed sections plus a share of the current one.
            // Section 0 adds 300, and 20 of 50 steps in section 1 (ratio 500) add 20*500/50 = 200,
            // giving 500.
            Assert.Equal(300 + 20 * 500 / 50, progressValue.GetValue(task));
            Serve(task, "ProgressPerformStep\n");
            // PerformStep adds one step, so the value becomes 300 + 21*500/50 = 510.
            Assert.Equal(300 + 21 * 500 / 50, progressValue.GetValue(task));
        }

        [Theory]
        [InlineData("True", true, false, true, true)]
        [InlineData("True", true, true, true, false)]
        [InlineData("True", false, false, false, true)]
        [InlineData("yes", true, false, false, true)]
        public void StateIsReadFromTheTaskXmlAndItsPauseMarker(string overwrite, bool withProduct, bool paused,
            bool expectRead, bool expectReady)
        {
            var folder = new TaskFolder();
            string xmlFileName = folder.AddTask("model.rvt", overwrite, withProduct);
            string taskGuid = Path.GetFileNameWithoutExtension(xmlFileName);
            // The marker file is named after the task GUID, which is the XML file name without its
            // extension.
            if (paused) File.WriteAllText(Path.Combine(folder.Path, taskGuid + ".pause"), "");

            var task = NewTask();
            task.Initialize(xmlFileName);

            Assert.Equal(taskGuid, task.TaskGuid);
            Assert.Equal(expectRead, task.RebroLinkRvExePath != null);
            Assert.Equal(expectRead, task.IsSaveFileOverwrite);
            Assert.Equal(expectReady, task.IsTaskReadyStatus);
            Assert.Equal(paused, Flag(task, "pausedEventHandle").WaitOne(0));
            // Right after Initialize the task is resting, whatever the XML held.
            Assert.True(task.IsTaskResting);
            Directory.Delete(folder.Path, true);
        }
    }
}
