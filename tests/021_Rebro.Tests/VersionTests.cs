/*
 * Checks that the dialog opened by the Main.Version command shows the running program's version
 * and build. A Windows Forms timer polls every 100 ms for the open dialog, copies its texts and
 * closes it, which lets the command return so the values can be compared.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Tests
{
    public class VersionTests
    {
        /// <summary>The dialog バージョン情報 (Main.Version) opens shows the running program's version and build.</summary>
        [Fact]
        public void TheVersionDialogShowsTheRunningProgramsVersionAndBuild()
        {
            TheProgram.NewDrawing();
            string version = null, build = null;
            // System.Windows.Forms.Timer raises Tick on the UI thread's message loop, so it can
            // run while the command's dialog is processing messages.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    VersionDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<VersionDialog>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    version = dialog.VersionText;
                    build = dialog.BuildText;
                    dialog.Close();
                };
                timer.Start();
                TheProgram.MainForm.OnCommand("Main.Version");
            }

            Version running = Assembly.GetEntryAssembly().GetName().Version;
            // The version is compared in its full four-part form, and the build as the third
            // component alone.
            Assert.Equal(running.ToString(4), version);
            Assert.Equal(running.Build.ToString(), build);
        }
    }
}
