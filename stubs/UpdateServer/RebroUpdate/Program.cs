// Stand-in for RebroUpdate.exe, the installer runner that RebroUp starts beside itself as
// `RebroUpdate.exe "<save folder>\<new version>" "<file count>"`; the real one runs the
// downloaded installers with administrator rights, which these machines cannot do. It goes
// through the marker files that UpdateDialog.ProcInstalle watches: it writes "<path>.admin" (it
// has the rights it needs), then for each file i waits for "<path>[i].2.dlsuc" (downloaded) and
// reads "<path>[i].3.ini", and writes "<path>[i].4.runsuc" when the downloaded file
// "<path>[i].1.<FileName>" is there, "<path>[i].4.runerr" (and ends) when it is not. It runs no
// installer and changes no program: a run leaves the installed version as it was. It gives up
// after ten minutes without a file to take (".2.dlerr" ends it at once).
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace RebroUpdate
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                return 1;
            }
            string path0 = args[0];
            int count = int.Parse(args[1]);
            File.WriteAllText(path0 + ".admin", "");
            for (int i = 0; i < count; i++)
            {
                string path1 = path0 + "[" + i + "]";
                DateTime limit = DateTime.Now.AddMinutes(10);
                while (!File.Exists(path1 + ".2.dlsuc"))
                {
                    if (File.Exists(path1 + ".2.dlerr") || DateTime.Now > limit)
                    {
                        return 1;
                    }
                    Thread.Sleep(100);
                }
                string fileName = "";
                foreach (string line in File.ReadAllLines(path1 + ".3.ini", Encoding.UTF8))
                {
                    if (line.StartsWith("FileName\t"))
                    {
                        fileName = line.Substring("FileName\t".Length);
                    }
                }
                string installer = path1 + ".1." + fileName;
                bool found = File.Exists(installer);
                Console.WriteLine("RebroUpdate: " + installer + (found ? " (" + new FileInfo(installer).Length + " bytes) taken, not run" : " missing"));
                File.WriteAllText(path1 + (found ? ".4.runsuc" : ".4.runerr"), "");
                if (!found)
                {
                    return 1;
                }
            }
            return 0;
        }
    }
}
