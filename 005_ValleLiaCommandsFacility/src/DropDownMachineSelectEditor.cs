/*
 * A grid cell value editor that opens as a dialog, since IsDialog is true, and shows stored values
 * as their own text. It keeps the database passed to SetDatabase in a field.
 */
using ValleLia.Forms;
using System.Windows.Forms;
using Drawing = System.Drawing;

using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Commands.Fabricate;

namespace ValleLia.Commands.Facility
{
    public class DropDownMachineSelectEditor : ValueEditor , ISetDatabase
    {
        /// <summary>
        /// Stays null until SetDatabase is called.
        /// </summary>
        private Database database = null;

        public virtual void SetDatabase(Database database)
        {
            this.database = database;
        }
        public override string ValueToDisplayText(string value)
        {
            return value;
        }

        public override bool IsDialog
        {
            get { return true; }
        }

        public override string ShowDialog(Control owner, System.Drawing.Rectangle cellBounds, string value)
        {
            
            return "";
        }
}
}
