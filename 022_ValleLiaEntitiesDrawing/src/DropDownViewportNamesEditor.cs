/*
 * Adapts the checked-name drop-down to the ValueEditor contract: it turns a stored value into
 * display text and opens a non-modal DropDownViewportNames for editing. That form later reports
 * the new value through the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Entities.Drawing
{
    public class DropDownViewportNamesEditor : ValueEditor
    {
        public List<String> Items;
        public event EventHandler Shown;
        public Database Database;

        public override String ValueToDisplayText(String value)
        {
            // An empty value shows the fixed text なし instead of an empty cell.
            if (String.Empty == value)
            {

                GC.KeepAlive(this);
                return "なし";
            }
            var values = StringConvert.SplitCsvString(value);
            String result = String.Join(",", values);

            GC.KeepAlive(this);
            return result;
        }

        public override Boolean IsDialog
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public override void ShowDropDown(Control owner, Rectangle cellBounds, String value, ValueChangedEventHandler eventHandler)
        {
            // Shown fires before Items is read, so a handler can refresh Items for this drop-down.
            // SetItems must run before SetCellData, which sizes the form from the item count.
            this.Shown?.Invoke(this, EventArgs.Empty);
            DropDownViewportNames lb = new DropDownViewportNames();
            lb.SetItems(this.Items, value);
            lb.SetCellData(cellBounds, eventHandler);
            lb.Show(owner);

            GC.KeepAlive(this);
        }
    }
}
