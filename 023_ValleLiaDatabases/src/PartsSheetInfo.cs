/*
 * Holds descriptive metadata for one parts sheet in public fields, with no logic, and unset fields
 * keep language defaults (false, enum zero, null strings).
 */
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Databases
{
    public class PartsSheetInfo
    {
        /// <summary>
        /// This flag isn't enforced here; every field stays writable.
        /// </summary>
        public bool ReadOnly;
        public PartsSheetTypes SheetType;
        public PartsSheetFileTypes FileType;
        public string SheetID;
        public string FileName;
        public string SheetName;
        public string SheetRevisionID;
        /// <summary>
        /// Dates are raw strings, so no format is checked.
        /// </summary>
        public string SheetCreateDate;
        public string SheetUpdateDate;
        public string RebroVersion;
        public string RebroVersionSP;
        public string RebroOption;
    }
}
