/*
 * Maps old path strings to new ones, all held in one dictionary that is filled by Add or by Load
 * from a text file. The indexer answers exact matches only. Convert tries an exact match, then the
 * longest mapped leading run of backslash-separated segments, appending the remaining segments.
 * ConvertNearGUID tries an exact match, then the first key that starts with the input. A later
 * entry for the same key overwrites the earlier one, and the GC.KeepAlive(this) calls only keep
 * the instance reachable up to that point without changing any result.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
    // パス変換情報
    public class PathConvertInfos
    {
        public PathConvertInfos()
        {
            dictionary = new Dictionary<string, string>();
        }

        public int Count { get { int count = dictionary.Count; GC.KeepAlive(this); return count; } }


        /// <summary>
        /// Returns null for a null or empty key and for a key with no entry; no prefix matching is
        /// done here.
        /// </summary>
        public string this[string oldPath]
        {
            get
            {
                if (String.IsNullOrEmpty(oldPath))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                string newPath;
                if (dictionary.TryGetValue(oldPath, out newPath) == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return newPath;
            }


        }

        public Dictionary<string, string>.KeyCollection Keys { get { Dictionary<string, string>.KeyCollection keys = dictionary.Keys; GC.KeepAlive(this); return keys; } }

        //情報を足す
        public void Add(string oldPath, string newPath)
        {
            // Pairs with a null or empty side are dropped silently, and an existing key is
            // overwritten rather than rejected.
            if (String.IsNullOrEmpty(oldPath) || String.IsNullOrEmpty(newPath))
            {
                GC.KeepAlive(this);
                return;
            }

            dictionary[oldPath] = newPath;

            GC.KeepAlive(this);
        }
        //パスを変換する
        public string Convert(string oldPath)
        {
            if (String.IsNullOrEmpty(oldPath))
            {
                GC.KeepAlive(this);
                return oldPath;
            }

            string newPath;
            if (dictionary.TryGetValue(oldPath, out newPath))
            {
                GC.KeepAlive(this);
                return newPath;
            }

            // Tries ever shorter leading runs of segments, longest first. For "A\B\C" with no
            // exact entry, c=1 looks up "A\B" and, if it maps to "X", returns "X\C"; c=2 looks up
            // "A" and would return "X\B\C". The whole string was already tried above, so c starts
            // at 1. A path without a backslash splits into one part, so the loop never runs and
            // the input comes back unchanged.
            string[] parts = oldPath.Split('\\');
            int c = 1;
            int count = parts.Length;
            while (c < count)
            {
                string path = String.Join("\\", parts, 0, count - c);
                if (dictionary.TryGetValue(path, out newPath))
                {
                    int i = parts.Length - c;
                    string s = String.Join("\\", parts, i, c);
                    string n = newPath + "\\" + s;

                    GC.KeepAlive(this);
                    return n;
                }
                c++;
                count = parts.Length;
            }

            GC.KeepAlive(this);
            return oldPath;
        }

        //先頭が一致しているものがあるならば、変換して返す
        public string ConvertNearGUID(string oldPath)
        {
            if (String.IsNullOrEmpty(oldPath))
            {
                GC.KeepAlive(this);
                return oldPath;
            }

            string newPath;
            if (dictionary.TryGetValue(oldPath, out newPath))
            {
                GC.KeepAlive(this);
                return newPath;
            }

            // Only the input as a prefix of a key counts here, and the first hit in the
            // dictionary's enumeration order wins. With no hit the result is an empty string, not
            // the input.
            foreach (string oldPath2 in dictionary.Keys)
            {
                if (oldPath2.StartsWith(oldPath))
                {
                    string newPath2 = dictionary[oldPath2];
                    GC.KeepAlive(this);
                    return newPath2;
                }
            }


            GC.KeepAlive(this);
            return "";
        }


        //ファイルよりロードする
        public bool Load(string fileName)
        {
            string[] lines;
            int i;
            string[] parts;

            try
            {
                // Each line is split on '>', and only lines with exactly one '>' are kept, as
                // old>new with no trimming. Later lines overwrite earlier ones for the same key,
                // and unlike Add, empty halves are accepted.
                lines = File.ReadAllLines(fileName);
                for (i = 0; i < lines.Length; i++)
                {
                    parts = lines[i].Split('>');
                    if (parts.Length == 2)
                    {
                        dictionary[parts[0]] = parts[1];
                    }
                }

            }
            catch (Exception)
            {
                // Any exception, such as the file not existing, makes the result false.
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        //原画IDに変換する
        private string GetOriginalID(string guid)
        {
            // Builds a PartsID from the string. An empty ID gives the input back, an ID with an
            // empty item part gives FolderFullID_Original, and any other ID gives FullID_Original.
            PartsID id = new PartsID(guid);
            if (id.IsEmpty())
            {
                GC.KeepAlive(this);
                return guid;
            }
            string guid2;
            if (id.IsEmptyItemID())
            {
                guid2 = id.FolderFullID_Original;
            }
            else
            {
                guid2 = id.FullID_Original;
            }

            GC.KeepAlive(this);
            return guid2;
        }


        //言語付きIDに変換する
        private string GetIDByLanguage(string guid)
        {
            // Makes the same choice as GetOriginalID but returns FolderFullID or FullID.
            PartsID id = new PartsID(guid);
            if (id.IsEmpty())
            {
                GC.KeepAlive(this);
                return guid;
            }
            string guid2;
            if (id.IsEmptyItemID())
            {
                guid2 = id.FolderFullID;
            }
            else
            {
                guid2 = id.FullID;
            }

            GC.KeepAlive(this);
            return guid2;
        }

        /// <summary>
        /// Keyed by the exact old path string with the default comparer, so lookups are
        /// case-sensitive and separators must match exactly.
        /// </summary>
        Dictionary<string, string> dictionary;
    }
}
