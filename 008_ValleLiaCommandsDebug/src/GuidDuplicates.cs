/*
 * Counts how many entities share each non-empty GUID, writes every GUID seen two or more times to
 * the debug message output, then ends the command. Entities with a null or empty GUID are skipped.
 */
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// GUID 重複のチェック．
    /// </summary>
    public class GuidDuplicates : Command
    {
        public GuidDuplicates()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();

            foreach (var e in base.Entities)
            {
                if (!string.IsNullOrEmpty(e.GUID))
                {
                    int count = 0;
                    // A missing key leaves count at 0, so the first occurrence stores 1; three
                    // entities with one GUID end at 3.
                    if (!dic.TryGetValue(e.GUID, out count))
                    {
                        count = 0;
                    }
                    count += 1;
                    dic[e.GUID] = count;
                }
            }

            foreach (var key in dic.Keys)
            {
                if (dic[key] >= 2)
                {
                    Message.Debug(key);
                }
            }

            CommandEnd();
        }
    }
}
