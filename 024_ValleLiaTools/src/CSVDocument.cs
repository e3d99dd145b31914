/*
 * Holds a table of text as a list of rows, each row a list of field strings, and moves it to and
 * from CSV text. Loading goes from a file path or an HTTP GET response into a StreamReader. There
 * ReadLine joins physical lines until the count of double quotes is even, so a quoted field may
 * span lines, and StringConvert.SplitCsvString turns each joined record into fields that are
 * appended as a row. Saving walks the rows in order and writes each through StringConvert as a
 * comma- or tab-separated line. Loads append to the rows already held, so call Clear first to
 * replace the contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class CSVDocument : IEnumerable
    {
        /// <summary>
        /// Rows in file order; each inner list holds one record's fields. Lists passed to the List
        /// overloads of AddLine and InsertLine are stored as given, not copied.
        /// </summary>
        private List<List<string>> lineList;
        public CSVDocument()
        {
            lineList = new List<List<string>>();
        }

        public int LineCount
        {
            get
            {
                int count = lineList.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator result = lineList.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the stored row list itself, so changing it changes the document; an index
        /// outside 0..LineCount-1 throws from List.
        /// </summary>
        public List<string> this[int index]
        {
            get
            {
                List<string> result = lineList[index];
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual void Clear()
        {
            lineList.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Inserting at LineCount places the row after the last one, so this appends; a null list
        /// is ignored.
        /// </summary>
        public void AddLine(List<string> lineItems)
        {
            int index = LineCount;
            if (lineItems != null)
            {
                lineList.Insert(index, lineItems);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the array into a new list, so later changes to the caller's array do not reach
        /// the stored row.
        /// </summary>
        public void AddLine(string[] lineItems)
        {
            List<string> lineItems2 = new List<string>(lineItems);
            AddLine(lineItems2);
        }

        public void InsertLine(int index, List<string> lineItems)
        {
            if (lineItems != null)
            {
                lineList.Insert(index, lineItems);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Like the List overload, but stores a new list holding the array's items.
        /// </summary>
        public void InsertLine(int index, string[] lineItems)
        {
            List<string> list = new List<string>(lineItems);
            if (list != null)
            {
                lineList.Insert(index, list);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Clamps the range to the rows that exist, and a negative count means up to the end. With
        /// 10 rows, start 7 and count 5 removes rows 7 to 9 because count becomes 3, and count -1
        /// does the same. A start outside 0..9 or a count of 0 removes nothing.
        /// </summary>
        public void RemoveRangeLines(int startIndex, int count)
        {
            int lineCount = LineCount;
            if (startIndex >= 0 && startIndex < lineCount && count != 0)
            {
                if (count > 0)
                {
                    if (startIndex + count > lineCount)
                    {
                        count = lineCount - startIndex;
                    }
                }
                else
                {
                    count = lineCount - startIndex;
                }
                lineList.RemoveRange(startIndex, count);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads records until the reader is exhausted and appends each one as a row, keeping any
        /// rows already held. An exception returns false and leaves in place the rows added before
        /// it.
        /// </summary>
        public virtual bool Load(System.IO.StreamReader reader, bool removeCRLF)
        {
            string line = null;
            try
            {
                while (true)
                {
                    line = "";
                    bool hasMore = ReadLine(reader, removeCRLF, ref line);
                    // Stops only when ReadLine found no more input and built no text. A blank
                    // physical line comes back as an empty string with hasMore true, so it is
                    // still split and added as a row. A record whose quotes never close at the end
                    // of input is added once, and the next call ends the loop.
                    bool atEnd = string.IsNullOrEmpty(line) && !hasMore;
                    if (atEnd)
                    {
                        break;
                    }
                    List<string> lineItems = StringConvert.SplitCsvString(line);
                    lineList.Add(lineItems);
                }
            }
            catch (Exception)
            {
                bool result = false;
                return result;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Returns false without reading when the file does not exist, and false on any open or
        /// read error; otherwise it returns true after the records are appended.
        /// </summary>
        public bool Load(string filename, bool removeCRLF, Encoding requestEncording)
        {
            bool missing = !System.IO.File.Exists(filename);
            if (missing)
            {
                GC.KeepAlive(this);
                return false;
            }
            System.IO.StreamReader reader = null;
            System.IO.FileStream fileStream = null;
            try
            {
                bool errorResult = false;
                try
                {
                    // FileShare.ReadWrite lets the file open even while another process holds it
                    // open for writing.
                    fileStream = new System.IO.FileInfo(filename).Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    reader = new System.IO.StreamReader(fileStream, requestEncording);
                    bool loaded = Load(reader, removeCRLF);
                    bool result;
                    if (!loaded)
                    {
                        result = false;
                        return result;
                    }
                }
                catch (Exception)
                {
                    bool result = errorResult;
                    return result;
                }
            }
            finally
            {
                // Runs on every return path, including the early returns inside the try, so the
                // reader and stream are closed whether loading succeeded or not.
                bool hasReader = reader != null;
                if (hasReader)
                {
                    reader.Close();
                    reader.Dispose();
                }
                bool hasStream = fileStream != null;
                if (hasStream)
                {
                    fileStream.Close();
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        public bool Load(string filename, bool removeCRLF)
        {
            // Files read through this overload are decoded as Shift_JIS.
            Encoding requestEncording = Encoding.GetEncoding("shift_jis");
            GC.KeepAlive(this);
            return Load(filename, removeCRLF, requestEncording);
        }

        /// <summary>
        /// Writes every row in order with one WriteLine each, as tab-separated text when isTab is
        /// set and comma-separated otherwise. An exception is rethrown unless killException is
        /// true; in that case false is returned and the rows already written stay in the writer.
        /// </summary>
        public virtual bool Save(System.IO.StreamWriter writer, bool isTab, bool killException)
        {
            string text;
            List<string> line;
            try
            {
                List<List<string>>.Enumerator enumerator = lineList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    line = enumerator.Current;
                    text = null;
                    if (isTab)
                    {
                        text = StringConvert.GetTabString(line.ToArray());
                    }
                    else
                    {
                        text = StringConvert.GetCsvString(line.ToArray());
                    }
                    writer.WriteLine(text);
                }
            }
            catch (Exception)
            {
                if (!killException)
                {
                    throw;
                }
                bool result = false;
                return result;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Always writes comma-separated output.
        /// </summary>
        public bool Save(System.IO.StreamWriter writer, bool killException)
        {
            bool result = Save(writer, false, killException);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Comma-separated output, with exceptions turned into a false result.
        /// </summary>
        public bool Save(System.IO.StreamWriter writer)
        {
            bool result = Save(writer, false, killException: true);
            return result;
        }

        /// <summary>
        /// Creates or overwrites the file, since append is false, using the given encoding; a null
        /// or empty name returns false. With killException false, errors from opening the file or
        /// from the row writer reach the caller.
        /// </summary>
        public bool Save(string filename, bool isTab, Encoding encoding, bool killException)
        {
            if (string.IsNullOrEmpty(filename))
            {
                GC.KeepAlive(this);
                return false;
            }
            System.IO.StreamWriter writer = null;
            try
            {
                bool errorResult = false;
                try
                {
                    writer = new System.IO.StreamWriter(filename, false, encoding);
                    bool saved = Save(writer, isTab, killException);
                    bool result;
                    if (!saved)
                    {
                        result = false;
                        return result;
                    }
                }
                catch (Exception)
                {
                    if (!killException)
                    {
                        throw;
                    }
                    bool result = errorResult;
                    return result;
                }
            }
            finally
            {
                // Closing the writer in finally flushes what was written, even when an error
                // return is taken.
                bool hasWriter = writer != null;
                if (hasWriter)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        public bool Save(string filename, Encoding encoding, bool killException)
        {
            bool result = Save(filename, false, encoding, killException);
            GC.KeepAlive(this);
            return result;
        }

        public bool Save(string filename, Encoding encoding)
        {
            bool result = Save(filename, false, encoding, killException: true);
            return result;
        }

        /// <summary>
        /// Sends a GET to url, through proxy when one is given, and parses a 200 OK body as
        /// Shift_JIS CSV, appending the rows. A failed request or any other status returns false
        /// without touching the rows.
        /// </summary>
        public bool Download(string url, IWebProxy proxy, bool removeCRLF)
        {
            HttpWebResponse httpWebResponse = null;
            try
            {
                HttpWebRequest obj = (HttpWebRequest)WebRequest.Create(url);
                if (proxy != null)
                {
                    obj.Proxy = proxy;
                }
                obj.Method = "GET";
                httpWebResponse = (HttpWebResponse)obj.GetResponse();
            }
            catch (Exception)
            {
                bool result = false;
                return result;
            }
            if (httpWebResponse == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (httpWebResponse.StatusCode != HttpStatusCode.OK)
            {
                GC.KeepAlive(this);
                return false;
            }
            System.IO.Stream stream = null;
            System.IO.StreamReader reader = null;
            try
            {
                try
                {
                    Encoding encoding = Encoding.GetEncoding("shift_jis");
                    stream = httpWebResponse.GetResponseStream();
                    reader = new System.IO.StreamReader(stream, encoding);
                    // A partial parse reports failure.
                    if (!Load(reader, removeCRLF))
                    {
                        bool result = false;
                        return result;
                    }
                }
                catch (Exception)
                {
                    bool result = false;
                    return result;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Compares the extension without regard to case, so data.csv and DATA.CSV both give true;
        /// a name with no extension has an empty extension and gives false.
        /// </summary>
        public static bool IsCSVFileName(string filename)
        {
            string extension = System.IO.Path.GetExtension(filename);
            bool result;
            if (extension != null && extension.ToLower() == ".csv")
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Replaces this document's rows with new lists holding the source rows' strings, so later
        /// edits to the rows of one document do not show in the other.
        /// </summary>
        public virtual void Copy(CSVDocument source)
        {
            lineList.Clear();
            List<List<string>>.Enumerator enumerator = source.lineList.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    List<string> line = enumerator.Current;
                    lineList.Add(new List<string>(line));
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns an independent copy built through Copy.
        /// </summary>
        public CSVDocument Clone()
        {
            CSVDocument cSVDocument = new CSVDocument();
            cSVDocument.Copy(this);
            return cSVDocument;
        }

        /// <summary>
        /// Counts every double-quote character in line, doubled escape quotes included; ReadLine
        /// uses only whether the total is odd or even.
        /// </summary>
        private int CountDoubleQuote(string line)
        {
            int count = 0;
            int position = line.IndexOf('"');
            if (position >= 0)
            {
                do
                {
                    count++;
                    position = line.IndexOf('"', position + 1);
                }
                while (position >= 0);
            }
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// Builds one logical record into line. After each physical line it checks the running
        /// quote count, and an even total means every quoted field is closed, so it returns true.
        /// For the physical lines a,"b and c",d the first gives a count of 1, so the second is
        /// joined to give a,"b\nc",d, or a,"bc",d when removeCRLF is true. Returns false when input
        /// ends first, with line holding whatever was joined.
        /// </summary>
        private bool ReadLine(System.IO.StreamReader reader, bool removeCRLF, ref string line)
        {
            line = "";
            string text = reader.ReadLine();
            if (!(text == null))
            {
                int quoteCount = 0;
                do
                {
                    // No newline goes before the first piece, because line is still empty then.
                    if (!removeCRLF && !string.IsNullOrEmpty(line))
                    {
                        line += "\n";
                    }
                    line += text;
                    quoteCount += CountDoubleQuote(text);
                    if (quoteCount % 2 == 0)
                    {
                        return true;
                    }
                    text = reader.ReadLine();
                }
                while (!(text == null));
            }
            return false;
        }
    }
}
