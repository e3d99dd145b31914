// Stand-in for RebroLinkBimRvProjectExporter.exe, the exporter add-in of a CAD host (Revit) that
// these machines lack. RebroLinkBimRvTaskMgr starts it as `/<language> -i "<task xml>"`; it
// connects to the pipe RebroLinkBimRvPipe_<task guid> and goes through the protocol the task
// manager reads: it registers its sections, moves through them step by step and ends with OK.
// When a reply is Pause or Cancel it ends with that instead; a pause leaves the task's .pause
// marker beside the XML, holding the section to start again from. It converts and writes no
// model: the temporary <guid>.rvt that the task manager copies to the output file once section 3
// begins is an empty file.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace RebroLinkBimRvExporter
{
    static class Program
    {
        // <Message>|<CountText>|<Ratio of 1000>|<EnabledPause>|<EnabledCancel>; section 3 begins
        // once the project file is written, and can no longer be paused or cancelled.
        static readonly string[] Sections =
        {
            "Reading the task settings||100|True|True",
            "Converting elements|{0}/{1}|500|True|True",
            "Writing the project file|{0}/{1}|200|True|True",
            "Saving the project file||200|False|False",
        };
        const int StepsPerSection = 10;
        const int StepMilliseconds = 100;

        static StreamReader reader;
        static StreamWriter writer;

        /// <summary>
        /// Sends one message (its lines) and returns the task manager's one-line reply: OK, NG,
        /// Pause or Cancel, or null once the pipe is closed.
        /// </summary>
        static string Send(params string[] lines)
        {
            foreach (string line in lines)
            {
                writer.WriteLine(line);
            }
            writer.Flush();
            return reader.ReadLine();
        }

        static int Main(string[] args)
        {
            int i = Array.IndexOf(args, "-i");
            if (i < 0 || i + 1 >= args.Length) return 1;
            string xmlFileName = args[i + 1];
            string taskGuid = Path.GetFileNameWithoutExtension(xmlFileName);
            string taskFolder = Path.GetDirectoryName(xmlFileName);

            using (var pipe = new NamedPipeClientStream(".", "RebroLinkBimRvPipe_" + taskGuid, PipeDirection.InOut))
            {
                pipe.Connect(30000);
                reader = new StreamReader(pipe);
                writer = new StreamWriter(pipe);

                string[] register = new string[Sections.Length + 1];
                register[0] = "RegisterSectionInfos|" + Sections.Length;
                Sections.CopyTo(register, 1);
                string reply = Send(register);

                // A paused task starts again at the section where it stopped.
                string pauseFileName = Path.Combine(taskFolder, taskGuid + ".pause");
                int section = File.Exists(pauseFileName) ? int.Parse(File.ReadAllText(pauseFileName)) : 0;
                for (; section < Sections.Length && reply == "OK"; section++)
                {
                    if (section == 3)
                    {
                        File.WriteAllBytes(Path.Combine(taskFolder, taskGuid + ".rvt"), new byte[0]);
                    }
                    reply = Send("SetProgressSection|" + section + "|" + StepsPerSection);
                    for (int step = 1; step <= StepsPerSection && reply == "OK"; step++)
                    {
                        Thread.Sleep(StepMilliseconds);
                        reply = Send(section == 0 ? "SetProgressValue|" + step : "ProgressPerformStep");
                    }
                    if (reply != "OK") break;
                }

                if (reply == "Pause")
                {
                    File.WriteAllText(pauseFileName, section.ToString());
                }
                if (reply == "OK" || reply == "Pause" || reply == "Cancel")
                {
                    Send("End|" + reply);
                    return 0;
                }
                return 1;
            }
        }
    }
}
