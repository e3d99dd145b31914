using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RebroLinkBimRvTaskMgr.Tests
{
    public class TaskMgrDialogTests
    {
        /// <summary>
        /// The dialog as another program drives it: 32784 rescans the task folder, 32785 asks
        /// whether every task rests.
        /// </summary>
        class DrivenDialog : TaskMgrDialog
        {
            public long Send(int msg)
            {
                Message m = Message.Create(Handle, msg, IntPtr.Zero, IntPtr.Zero);
                WndProc(ref m);
                return m.Result.ToInt64();
            }
        }

        [Fact]
        public void RescanRunsTheListedTasksInTurnThroughTheExporter()
        {
            var folder = new TaskFolder();
            folder.AddTask("first.rvt");
            folder.AddTask("second.rvt");
            string second = Path.Combine(folder.Path, "second.rvt");
            using (var dialog = new DrivenDialog())
            {
                dialog.Send(32784);
                Assert.Equal(0, dialog.Send(32785));
                Assert.True(TaskFolder.PumpUntil(() => File.Exists(second) && dialog.Send(32785) == 1));
            }
            // Each task's temporary .rvt went to its output file; its XML and temporary files are gone.
            Assert.Equal(new[] { "first.rvt", "second.rvt" },
                Directory.GetFiles(folder.Path).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Directory.Delete(folder.Path, true);
        }
    }
}
