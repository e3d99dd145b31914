/*
 * Shows a tool-window drop-down with a checked list, lets the user tick names, and hands the
 * ticked names back as one string built by StringConvert.GetCsvString. A caller fills it with
 * SetItems, then sizes and places it with SetCellData, which also stores the callback. SetItems
 * must come first because the height is computed from the item count. Any close not caused by
 * Escape reports the selection through the callback once, while Escape closes without reporting.
 * The form registers itself with FormManager while shown and removes itself on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Entities.Drawing
{
    public class DropDownViewportNames : Form
    {
        private ValleLia.Forms.Controls.CheckedListBox checkedListBox;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Set on the first OnClosed, so the callback runs at most once per form.
        /// </summary>
        bool closed = false;
        /// <summary>
        /// Set only by the Escape key; when true, OnClosed skips the callback.
        /// </summary>
        bool escape = false;

        /// <summary>
        /// Receives the result string. It stays null until SetCellData is called, and while it is
        /// null nothing is reported.
        /// </summary>
        private ValueChangedEventHandler eventHandler;

        public DropDownViewportNames()
        {
            // fail becomes true only after both setup calls finish; if either throws, the finally
            // block disposes the half-built form before the exception leaves the constructor.
            Boolean fail = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                fail = true;
            }
            finally
            {
                if ( !fail ) base.Dispose ( true );
            }
        }

        /// <summary>
        /// Releases the designer components container when one exists; Dispose(true) calls it.
        /// </summary>
        private void cp()
        {
            if (this.components != null) this.components.Dispose();

            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                typeof(DropDownViewportNames));
            this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.SuspendLayout();
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBox.Name = "checkedListBox";
            // 
            // DropDownViewportNames
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ControlBox = false;
            this.Controls.Add(this.checkedListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DropDownViewportNames";
            this.ShowInTaskbar = false;
            this.ResumeLayout ( false );
        }


        public void SetItems(List<String> items, String value)
        {
            // Matching is exact and case-sensitive: with items A, B, C and split values A and C, A
            // and C are added checked and B unchecked. Items are appended, so a second call adds
            // them again.
            var values = StringConvert.SplitCsvString(value);
            foreach (var item in items)
            {
                var checkState = CheckState.Unchecked;
                foreach (var subItem in values)
                {
                    if (subItem == item)
                    {
                        checkState = CheckState.Checked;
                        break;
                    }
                }
                checkedListBox.Add(item, checkState);
            }

            GC.KeepAlive(this);
        }

        public void SetCellData(Rectangle cellBounds, ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;

            // Height cap of 300 logical pixels, converted for the current DPI.
            Int32 hmax = DpiHelper.ToDevice(300);
            Size size = SystemInformation.BorderSize;
            Size dropDownSize = this.Size;
            // The drop-down is never narrower than the cell, but it may be wider.
            if (cellBounds.Width > dropDownSize.Width)
            {
                dropDownSize.Width = cellBounds.Width;
            }
            Int32 ic = checkedListBox.Items.Count;
            Int32 th = this.checkedListBox.ItemHeight;
            Int32 ch = ic * th;
            // Full height is one border above and one below plus every row; with no items only the
            // two borders remain.
            dropDownSize.Height = size.Height * 2 + ch;

            // Worked example: item height 20, border 1, cap 300 and 20 items give 402, so 300 / 20
            // = 15 rows fit. The height then becomes 15 * 20 + 2 = 302, and the width grows by the
            // vertical scroll bar width.
            if (dropDownSize.Height > hmax)
            {
                Int32 i = hmax / this.checkedListBox.ItemHeight;

                dropDownSize.Height = this.checkedListBox.ItemHeight * i;
                Int32 hei = size.Height*2;
                dropDownSize.Height += hei;
                dropDownSize.Width += SystemInformation.VerticalScrollBarWidth;
            }

            // GetDropDownBounds places the computed size relative to the cell, and the result
            // replaces the form's bounds.
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, dropDownSize);
            base.Bounds = dropDownBounds;

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override Boolean ProcessDialogKey(Keys keyData)
        {
            // Return closes with escape still false, so OnClosed reports the ticks; returning true
            // marks the key as handled.
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // The flag must be set before Close, because Close runs OnClosed, which reads it.
                this.escape = true;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unregisters before building the result, pairing with AddDropDown in OnShown.
            FormManager.Remove(this);
            if ( this.closed == false)
            {
                this.closed = true;

                if (escape == false && eventHandler != null)
                {
                    List<String> result = new List<String>();
                    // Collects checked values in list order, so the result keeps the order that
                    // SetItems gave.
                    for (Int32 index = 0; index < checkedListBox.Items.Count; ++index)
                    {
                        if (checkedListBox.get_ItemChecked(index))
                        {
                            result.Add(checkedListBox.get_ItemValue(index).ToString());
                        }
                    }

                    eventHandler(StringConvert.GetCsvString(result.ToArray()));
                }
            }
            GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Managed cleanup runs only when disposing; the finally block makes base.Dispose(true)
            // run even if cp throws.
            if (disposing)
            {
                try
                {
                    this.cp();
                }
                finally
                {
                    base.Dispose ( true );
                }
            }
            else
            {
                 base.Dispose ( false );
            }
        }
    }
}
