/*
 * Runs work once the dialog is shown, handles its disposal, and defines a nested wrapper. The
 * wrapper builds an IFC entity class cell for a given schema version and passes that cell's
 * display text and value through as plain strings.
 */
namespace ValleLia.Commands.Parts
{
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class UserPartsCreateItemDialog : Form, IMoveFocusByEnterKey
    {
        private void UserPartsCreateItemDialog_Shown(object sender, EventArgs e)
        {
            // Writes the stored field back through its property, so whatever the setter does runs
            // once the form is visible.
            this.SymbolRatioByViewScale = this.symbolRatioByViewScale;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block makes base.Dispose(true) run even if ReleaseComponents throws.
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: ReleaseComponents is skipped here, and only the base form cleans
                // up.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// ToString returns the cell's display text, so a control that lists objects by ToString
        /// shows that text.
        /// </summary>
        private class IfcEntityData
        {
            private PropertyDataGridViewIfcEntityClassCell cell;

            public IfcEntityData(IfcSchemaVersionInfo.Versions schemaVersion)
            {
                this.cell = new PropertyDataGridViewIfcEntityClassCell(schemaVersion);
            }

            public override string ToString()
            {
                string str = this.cell.DisplayText;
                // Keeps the wrapper reachable until the cell has been read.
                GC.KeepAlive(this);
                return str;
            }

            public string Value
            {
                get
                {
                    string str = this.cell.Value;
                    GC.KeepAlive(this);
                    return str;
                }
                set
                {
                    this.cell.Value = value;
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
