/*
 * Keeps an ordered list of script entries and converts it to and from a line-based text format.
 * Load checks that the first line is a "RebroScript" header with a version below 2.0, then passes
 * the reader to Read. Read turns each Command, Operation, Parameter or Point line into a
 * ScriptInfo and appends it. Save passes a writer to Write, which writes the header "RebroScript
 * 1.00" and then one line per entry in list order. The other members wrap the private list and
 * reject null items and out-of-range indexes by returning false or null instead of throwing.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 
    /// </summary>
    public class ScriptInfos : IEnumerable
    {
        /// <summary>
        /// 
        /// </summary>
        private List<ScriptInfo> scriptInfoList;

        /// <summary>
        /// 
        /// </summary>
        public ScriptInfos()
        {
            // Every other member reads or changes this list. Add, Insert and Read never put null
            // into it, so entries are never null and keep their insertion order.
            this.scriptInfoList = new List<ScriptInfo>();
        }

        /// <summary>
        /// 
        /// </summary>
        public ScriptInfo this[int index]
        {
            [DebuggerStepThrough]
            get
            {
                // An index outside 0..Count-1 returns null instead of throwing, so callers must
                // check the result. For example, with 3 entries both this[3] and this[-1] return
                // null.
                if ((index < 0) || (this.Count <= index))
                {
                    ScriptInfo info = null;
                    return info;
                }
                ScriptInfo info2 = this.scriptInfoList[index];
                GC.KeepAlive(this);
                return info2;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int Count
        {
            [DebuggerStepThrough]
            get { int count = this.scriptInfoList.Count; GC.KeepAlive(this); return count; }
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            // Returns the private list's own enumerator. Adding or removing entries while a
            // foreach over this collection is running makes that enumerator throw
            // InvalidOperationException.
            IEnumerator enumerator = this.scriptInfoList.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Add(ScriptInfo value)
        {
            // A null item is refused with false and the list stays unchanged. Any other item is
            // appended at the end.
            if (value == null)
            {
                return false;
            }
            this.scriptInfoList.Add(value);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool AddRange(ScriptInfos value)
        {
            // Appends every entry of value in order, read through its indexer. A null argument
            // returns false, and an empty collection returns true with nothing added.
            if (value == null)
            {
                return false;
            }
            int index = 0;
            if (0 < value.Count)
            {
                do
                {
                    this.scriptInfoList.Add(value[index]);
                    index++;
                }
                while (index < value.Count);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Insert(int index, ScriptInfo value)
        {
            // Only an existing position 0..Count-1 is accepted, so inserting at Count to append is
            // refused with false, and on an empty list every Insert fails. The new item goes in
            // before the entry currently at index.
            if ((index < 0) || (this.Count <= index))
            {
                return false;
            }
            if (value == null)
            {
                return false;
            }
            this.scriptInfoList.Insert(index, value);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Clear()
        {
            this.scriptInfoList.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored without any error or return value.
            if ((0 <= index) && (this.Count > index))
            {
                this.scriptInfoList.RemoveAt(index);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Load(string filename)
        {
            try
            {
                // The file is read with code page 932 and Save writes with the same code page, so
                // the two must be kept in step for non-ASCII text to round-trip.
                Encoding encoding = Encoding.GetEncoding(932);
                using (TextReader textReader = new StreamReader(filename, encoding))
                {
                    // The first line must start with "RebroScript". Any other file, including an
                    // empty one, returns false before any entry is read.
                    string version = textReader.ReadLine();
                    if (!string.IsNullOrEmpty(version) && version.StartsWith("RebroScript"))
                    {
                        // Substring(12) skips the 11 characters of "RebroScript" plus one
                        // separator, so "RebroScript 1.00" gives "1.00", which parses to 1.0 and
                        // is accepted. A header of exactly "RebroScript" makes Substring throw,
                        // and the catch turns that into false.
                        double ver = StringConvert.ToDouble(version.Substring(12));
                        // Version 2.0 and above is refused. Write always writes 1.00, so files
                        // saved by this class pass this check.
                        if (ver >= 2.0)
                        {
                            textReader.Close();
                            return false;
                        }
                        // Read appends to the entries already held and nothing is cleared first,
                        // so loading the same file twice doubles the list.
                        this.Read(textReader);
                        textReader.Close();
                        GC.KeepAlive(this);
                        return true;
                    }
                    textReader.Close();
                    return false;
                }
            }
            catch (Exception)
            {
            }
            // An exception from opening, decoding or parsing reaches this point and is reported
            // only as false. Entries that Read appended before the failure stay in the list.
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Save(string filename)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding(932);
                // The file is overwritten, not appended to. Any exception while creating or
                // writing it is caught, and Save returns false.
                using (TextWriter textWriter = new StreamWriter(filename, false, encoding))
                {
                    this.Write(textWriter);
                    textWriter.Close();
                }
                GC.KeepAlive(this);
                return true;
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Read(TextReader text)
        {
            // Each line is matched against the keywords through a lowercase copy, so matching
            // ignores case. The text after the keyword is cut from the original line, so values
            // keep their case while IDs are lowercased below. Lines that match no keyword are
            // skipped, including blank lines and a header line if one is present.
            string str = text.ReadLine(), str2, paramid, paramvalue;
            while (str != null)
            {
                string lowerLine = str.ToLower();
                if (lowerLine.StartsWith("command"))
                {
                    // Substring(8) drops "command" (7 characters) and one separator, and TrimStart
                    // with an empty array removes any further leading whitespace. A line that is
                    // exactly "Command" is shorter than 8 characters and throws.
                    str2 = str.Substring(8);
                    str2 = str2.TrimStart(new char[0]);
                    ScriptInfo item = new ScriptInfo();
                    item.CommandType = ScriptInfo.Type.Command;
                    item.ParamID = str2.ToLower();
                    item.ParamValue = "";
                    if (item != null)
                    {
                        scriptInfoList.Add(item);
                        GC.KeepAlive(this);
                    }
                }
                else if (lowerLine.StartsWith("operation"))
                {
                    // Works like the Command branch: "operation" has 9 characters, so
                    // Substring(10) also skips one separator.
                    str2 = str.Substring(10);
                    str2 = str2.TrimStart(new char[0]);
                    ScriptInfo item = new ScriptInfo();
                    item.CommandType = ScriptInfo.Type.Operation;
                    item.ParamID = str2.ToLower();
                    item.ParamValue = "";
                    if (item != null)
                    {
                        scriptInfoList.Add(item);
                        GC.KeepAlive(this);
                    }
                }
                else if (lowerLine.StartsWith("parameter"))
                {
                    // Only the 9 keyword characters are cut here, and TrimStart removes the
                    // separator. The ID runs to the first space and the value is everything after
                    // it, spaces included. For example, "Parameter Width 100 mm" gives ID "width"
                    // and value "100 mm".
                    str2 = str.Substring(9);
                    str2 = str2.TrimStart(new char[0]);
                    if (str2.IndexOf(" ") != -1)
                    {
                        paramid = str2.Substring(0, str2.IndexOf(" "));
                        paramvalue = str2.Substring(str2.IndexOf(" ") + 1);
                    }
                    else
                    {
                        paramid = str2;
                        // The value is a single space, not an empty string. Write then outputs
                        // "Parameter id" followed by two spaces, and Read splits that back into
                        // this same single-space value.
                        paramvalue = " ";
                    }
                    ScriptInfo item = new ScriptInfo();
                    item.CommandType = ScriptInfo.Type.Parameter;
                    item.ParamID = paramid.ToLower();
                    item.ParamValue = paramvalue;
                    if (item != null)
                    {
                        scriptInfoList.Add(item);
                        GC.KeepAlive(this);
                    }
                }
                else if (lowerLine.StartsWith("point"))
                {
                    // No separator is skipped here; TrimStart removes the leading whitespace
                    // instead.
                    str2 = str.Substring(5);
                    str2 = str2.TrimStart(new char[0]);
                    // The numbers are separated by spaces and written with the invariant culture, so
                    // "Point 1.5 2 3" is read as (1.5, 2, 3) whatever the current culture.
                    string[] values = str2.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Resizing to exactly three entries turns missing coordinates into null and
                    // drops any fourth or later number. For example, "Point 1 2 3 4" keeps 1, 2
                    // and 3.
                    Array.Resize(ref values, 3);
                    Point point = new Point(StringConvert.ToDouble(values[0]), StringConvert.ToDouble(values[1]), StringConvert.ToDouble(values[2]));
                    // The point is rounded with Round(2) before it is stored, and Write rounds it
                    // again on output.
                    point.Round(2);
                    ScriptInfo item = new ScriptInfo();
                    item.CommandType = ScriptInfo.Type.Point;

                    // Point entries have no ID. The coordinates are kept only in ParamValue, as
                    // the Point's string form, which Write parses back.
                    item.ParamID = "";
                    item.ParamValue = point.ToString();
                    if (item != null)
                    {
                        scriptInfoList.Add(item);
                        GC.KeepAlive(this);
                    }
                }

                str = text.ReadLine();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Write(TextWriter text)
        {
            // Load checks this header, so its version must stay below 2.0 or files written here
            // can no longer be loaded.
            text.WriteLine("RebroScript 1.00");
            int i = 0;
            if (0 < Count)
            {
                do
                {
                    string separator;
                    string str = "";
                    // Each entry becomes one line. A CommandType outside these four cases leaves
                    // str empty, so a blank line is written, which Read skips.
                    switch (this[i].CommandType)
                    {
                        case ScriptInfo.Type.Command:
                            separator = " ";
                            str = string.Concat("Command", separator, this[i].ParamID);
                            break;
                        case ScriptInfo.Type.Operation:
                            separator = " ";
                            str = string.Concat("Operation", separator, this[i].ParamID);
                            break;
                        case ScriptInfo.Type.Parameter:
                            separator = " ";
                            string idSeparator = " ";
                            // Produces "Parameter <id> <value>", the shape that Read splits at the
                            // first space after the ID.
                            str = string.Concat("Parameter", idSeparator, this[i].ParamID, separator, this[i].ParamValue);
                            break;
                        case ScriptInfo.Type.Point:
                            {
                                // ParamValue holds Point.ToString(): fields separated by " , " in the current
                                // culture, so a decimal comma stays inside its field.
                                string[] values = this[i].ParamValue.Split(new string[] { " , " }, StringSplitOptions.None);
                                Array.Resize(ref values, 3);
                                Point point = new Point(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]), Convert.ToDouble(values[2]));
                                point.Round(2);
                                double z = point.Z;
                                string gap = " ";
                                double y = point.Y;
                                double x = point.X;
                                // Coordinates go out in X, Y, Z order, separated by spaces, as
                                // Read expects, and the numbers are formatted with the invariant
                                // culture.
                                str = string.Concat("Point", gap, x.ToString(CultureInfo.InvariantCulture), gap, y.ToString(CultureInfo.InvariantCulture), gap, z.ToString(CultureInfo.InvariantCulture));
                                break;
                            }
                    }
                    text.WriteLine(str);
                    i++;
                }
                while (i < Count);
            }
            GC.KeepAlive(this);
        }
    }
}
