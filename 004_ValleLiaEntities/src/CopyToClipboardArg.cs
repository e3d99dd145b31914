/*
 * Collects clipboard payloads as text and CSV, and records in a flag set which of them were
 * assigned. Each setter ORs its own flag into formats, so HaveText and HaveCSV report whether that
 * setter ever ran, even when the value it was given was null.
 */
namespace ValleLia.Entities
{
    public class CopyToClipboardArg
    {
        /// <summary>
        /// Each value is a separate bit, so both formats can be marked at once: Text | CSV gives
        /// 0x03.
        /// </summary>
        [System.Flags]
        public enum DataFormat : uint
        {
            None = 0x00,
            /// <summary>
            /// ユニコード
            /// </summary>
            Text = 0x01,
            /// <summary>
            /// CSV形式
            /// </summary>
            CSV = 0x02,
        }
        private DataFormat formats =  DataFormat.None;
        private string text;
        public string Text 
        {
            get { return text; }
            set 
            { 
                formats |= DataFormat.Text;
                text = value; 
            }
        }
        private string csv;
        public string CSV
        {
            get { return csv; }
            set 
            { 
                formats |= DataFormat.CSV;
                csv = value; 
            }
        }

        public bool HaveText()
        {
            return (formats & DataFormat.Text) == DataFormat.Text;
        }
        public bool HaveCSV()
        {
            return (formats & DataFormat.CSV) == DataFormat.CSV;
        }
    }
}
