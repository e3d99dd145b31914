using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    public class CommandLoadTests
    {
        /// <summary>
        /// The program reaches this part only by name: each "Cmd.Facility.X" that the main program's
        /// command list names loads the assembly ValleLia.Commands.Facility and creates its class X.
        /// </summary>
        [Fact]
        public void ListedFacilityCommandsAreCreatedFromTheirIds()
        {
            string list = File.ReadAllText(Path.Combine(Root(), "021_ValleLia", "Files", "CommandInfos.xml"));
            var ids = new SortedSet<string>();
            foreach (Match match in Regex.Matches(list, @"Cmd\.Facility\.\w+"))
                ids.Add(match.Value);
            Assert.NotEmpty(ids);

            var failed = new List<string>();
            foreach (string id in ids)
            {
                string[] cmd = id.Split('.');
                Command command = null;
                string message = CloseMessageBoxes(() => command = Command.CreateInstance(cmd));
                string made = command == null ? "null: " + message : command.GetType().FullName;
                if (made != "ValleLia.Commands.Facility." + cmd[2])
                    failed.Add(id + " -> " + made);
            }
            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }

        /// <summary>
        /// Runs the action with a timer on this thread that closes the message boxes it shows (a failed
        /// creation says why in one) and gives back the text of the first one, or null.
        /// </summary>
        private static string CloseMessageBoxes(Action action)
        {
            string text = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name != "MessageBoxForm")
                            continue;
                        FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null)
                            text = field != null ? (string)field.GetValue(form) : form.Text;
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return text;
        }

        /// <summary>The tree's top folder, above the test's output folder.</summary>
        internal static string Root()
        {
            string folder = Path.GetDirectoryName(typeof(CommandLoadTests).Assembly.Location);
            while (!File.Exists(Path.Combine(folder, "ValleLia.sln")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }
}
