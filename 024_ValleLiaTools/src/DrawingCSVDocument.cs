/*
 * Builds and reads a CSV section whose header rows are tagged "<HEADER_NAME>" and whose data rows
 * are tagged "<HEADER_VALUE>". The tag stays as the first cell of every line, so the base class
 * treats that cell as a column header. AddNameHeader and AddContents add the tag themselves, while
 * TryLoad accepts lines that already carry it.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class DrawingCSVDocument : HeaderCSVDocument
    {
        public DrawingCSVDocument()
        {
            this.ExistsColumnHeader = true;
        }

        public void AddNameHeader(List<string> headerItems)
        {
            List<string> header = new List<string>();
            header.Add("<HEADER_NAME>");
            header.AddRange(headerItems);
            AddHeader(header);
        }

        public void AddContents(List<string> items)
        {
            List<string> contentsLine = new List<string>();
            contentsLine.Add("<HEADER_VALUE>");
            contentsLine.AddRange(items);
            // Data rows go in at position LineCount, after the last line, and are not recorded as
            // header rows.
            InsertLine(LineCount, contentsLine);
        }

        /// <summary>
        /// Returns false for any other first cell, which TagCSVDocument.Load uses to reject the
        /// whole section.
        /// </summary>
        public bool TryLoad(List<string> line)
        {
            var head = line[0];
            if (head == "<HEADER_NAME>")
            {
                AddHeader(line);
                return true;
            }
            if (head == "<HEADER_VALUE>")
            {
                InsertLine(LineCount, line);
                return true;
            }
            return false;
        }

        public override void Copy(CSVDocument source)
        {
            base.Copy(source);
        }

        public new DrawingCSVDocument Clone()
        {
            var doc = new DrawingCSVDocument();
            doc.Copy(this);
            return doc;
        }
    }
}
