/*
 * Splits one loaded CSV into a drawing section and a property section, and writes them back as one
 * file. Load reads all lines through the base class. It sends "<HEADER_" lines to a new
 * DrawingCSVDocument and item, value and link lines to a new PropertyCSVDocument. A section is
 * kept only if every line offered to it was accepted. Flush rebuilds this document's lines from
 * the two sections. Save with noColumnHeader does this on a copy after stripping cell 0 from every
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ValleLia.Tools
{
    public class TagCSVDocument : CSVDocument
    {
        private DrawingCSVDocument drawingCSVDoc;
        private PropertyCSVDocument propertyCSVDoc;

        public TagCSVDocument()
        {
            this.drawingCSVDoc = new DrawingCSVDocument();
            this.propertyCSVDoc = new PropertyCSVDocument();
        }

        public DrawingCSVDocument DrawingDoc
        {
            get { return this.drawingCSVDoc; }
        }

        public PropertyCSVDocument PropertyDoc
        {
            get { return this.propertyCSVDoc; }
        }

        /// <summary>
        /// A successful load swaps in new section objects, so references taken earlier through
        /// DrawingDoc or PropertyDoc no longer track this document. Returns false only when the
        /// base load fails.
        /// </summary>
        public override bool Load(StreamReader reader, bool removeCRLF)
        {
            if (!base.Load(reader, removeCRLF))
            {
                return false;
            }
            var tempDrawingDoc = new DrawingCSVDocument();
            var tempPropertyDoc = new PropertyCSVDocument();
            bool? isDrawingCSV = null;
            bool? isPropertyCSV = null;
            foreach (List<string> line in this)
            {
                // Blank lines are skipped, which includes the separator line Flush writes between
                // the sections.
                if (line.Count > 0 && !IsEmpty(line))
                {
                    var firstHeader = "<HEADER_";
                    if (line[0].StartsWith(firstHeader))
                    {
                        // Once TryLoad rejects a line, the flag stays false and later lines for
                        // that section are not offered. Example: a "<HEADER_X>" line fails
                        // DrawingCSVDocument.TryLoad and discards the drawing section.
                        if (isDrawingCSV == null || (bool)isDrawingCSV)
                            isDrawingCSV = tempDrawingDoc.TryLoad(line);
                    }
                    else
                    {
                        var firstItem = "<ITEM_";
                        if (line[0].StartsWith(firstItem) ||
                            line[0] == "<VALUE>" ||
                            line[0] == "<BLCJ_LINK>")
                        {
                            if (isPropertyCSV == null || (bool)isPropertyCSV)
                                isPropertyCSV = tempPropertyDoc.TryLoad(line);
                        }
                    }
                }
            }

            // A flag still null means no line for that section appeared, so the section is cleared
            // just as for a rejected one.
            if (isDrawingCSV != null && (bool)isDrawingCSV)
            {
                drawingCSVDoc = tempDrawingDoc;
            }
            else
            {
                drawingCSVDoc.Clear();
            }

            if (isPropertyCSV != null && (bool)isPropertyCSV)
            {
                propertyCSVDoc = tempPropertyDoc;
            }
            else
            {
                propertyCSVDoc.Clear();
            }
            return true;
        }

        public override void Clear()
        {
            base.Clear();
            this.drawingCSVDoc.Clear();
            this.propertyCSVDoc.Clear();
        }

        public void Flush()
        {
            // Replaces this document's lines with the drawing lines, one blank line if any drawing
            // lines exist, then the property lines. Changes made through DrawingDoc or PropertyDoc
            // reach the saved lines only through this call.
            base.Clear();
            for (var i = 0; i < drawingCSVDoc.LineCount; ++i)
            {
                var contents = drawingCSVDoc[i];
                InsertLine(LineCount, contents);
            }
            if (drawingCSVDoc.LineCount > 0)
            {
                AddLine(new string[] { "" });
            }
            for (var i = 0; i < propertyCSVDoc.LineCount; ++i)
            {
                var contents = propertyCSVDoc[i];
                InsertLine(LineCount, contents);
            }
        }

        public override void Copy(CSVDocument source)
        {
            base.Copy(source);
            // Section contents are copied into this document's existing section objects, so
            // DrawingDoc and PropertyDoc keep the same objects.
            if (source is TagCSVDocument tagSource)
            {
                this.drawingCSVDoc.Copy(tagSource.drawingCSVDoc);
                this.propertyCSVDoc.Copy(tagSource.propertyCSVDoc);
            }
        }

        public TagCSVDocument Clone()
        {
            var doc = new TagCSVDocument();
            doc.Copy(this);
            return doc;
        }

        public bool Save(string filename, bool isTab, System.Text.Encoding encoding, bool noColumnHeader, bool killException)
        {
            // Works on a copy so this document keeps its label cells. The copy is flushed before
            // saving, so its sections, not its previously held lines, are written.
            if (noColumnHeader)
            {
                var copyDoc = new TagCSVDocument();
                copyDoc.Copy(this);
                copyDoc.drawingCSVDoc.RemoveColumnHeaders();
                copyDoc.propertyCSVDoc.RemoveColumnHeaders();
                copyDoc.Flush();
                return copyDoc.Save(filename, isTab, encoding, killException);
            }
            // Writes the lines this document holds now, which come from the last Load or Flush.
            return this.Save(filename, isTab, encoding, killException);
        }

        // 1行が[]であるか調べる
        private bool IsEmpty(List<string> line)
        {
            foreach (var item in line)
            {
                if (!string.IsNullOrEmpty(item.Trim()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
