/*
 * Modal picker that lists the board types of an ElectricBoardTypeSetting and returns the chosen
 * type's ID. The caller sets BoardTypeSetting, and optionally TypeID to preselect a type, before
 * showing the dialog. It reads TypeID after the dialog closes. OnShown fills and selects the list,
 * and OnFormClosed turns the selection into TypeID, or 0 when nothing was chosen.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public class ExportBoardTypeDialog : Form
    {
        #region Controls

        private ValleLia.Forms.Controls.ListBox boardTypelistBox;
        private Button buttonOK;
        private Button buttonCancel;

        #endregion Controls

        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Must be set before the dialog is shown, because OnShown reads its TypeList without a
        /// null check.
        /// </summary>
        public ElectricBoardTypeSetting BoardTypeSetting;

        /// <summary>
        /// Input and output at once. Above 0 it preselects a matching type on show. After close it
        /// holds the chosen ID, or 0.
        /// </summary>
        public uint TypeID;


        public ExportBoardTypeDialog()
        {
            // If construction throws, the finally block disposes the half-built form before the
            // exception leaves.
            bool success = false;
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                // derivative
                FormBorderStyle = FormBorderStyle.Sizable;

                // fix
                Size fixSize = this.Size;
                // The designer size becomes the minimum, so the now-sizable form can grow but not
                // shrink below its layout.
                MinimumSize = fixSize;

                // default
                TypeID = 0;

                success = true;
            }
            finally
            {
                if (!success)
                {
                    this.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Dialogで使用されているリソースを破棄します
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            } ////:~try
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportBoardTypeDialog));
            this.boardTypelistBox = new ValleLia.Forms.Controls.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // boardTypelistBox
            // 
            resources.ApplyResources(this.boardTypelistBox, "boardTypelistBox");
            this.boardTypelistBox.Name = "boardTypelistBox";
            this.boardTypelistBox.SelectedIndexChanged += new System.EventHandler(this.boardTypelistBox_SelectedIndexChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ExportBoardTypeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.boardTypelistBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportBoardTypeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.ResumeLayout(false);

        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // defaultIndex counts list positions, and index stays -1 unless TypeID matches a type.
            // With type IDs 3, 7 and 9 and TypeID 7, index becomes 1. With no match, the first
            // entry is selected. A repeated ID selects its last occurrence.
            int defaultIndex = 0;
            int index = -1;
            foreach (var typeInfo in this.BoardTypeSetting.TypeList)
            {
                var item = new Item();
                item.Name = typeInfo.TypeName;
                item.ID = typeInfo.TypeId;
                this.boardTypelistBox.Items.Add(item);
                if ( this.TypeID > 0 )
                {
                    var currentTypeID = this.TypeID;
                    if ( typeInfo.TypeId == currentTypeID )
                    {
                        index = defaultIndex;
                    }
                }
                defaultIndex++;
            }
            if (this.boardTypelistBox.Items.Count > 0)
            {
                if ( index >= 0 )
                {
                    boardTypelistBox.SelectedIndex = index;
                }
                else
                {
                    boardTypelistBox.SelectedIndex = 0;
                }
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // TypeID is reset first, so Cancel leaves 0. OK with no selection is turned into
            // Cancel.
            this.TypeID = 0;
            if (DialogResult == DialogResult.OK)
            {
                var index = this.boardTypelistBox.SelectedIndex;
                if (index >= 0)
                {
                    Item item = (Item)this.boardTypelistBox.Items[index];
                    this.TypeID = item.ID;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
        }

        #region Event handlers

        private void boardTypelistBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK can be pressed only while an entry is selected.
            buttonOK.Enabled = (boardTypelistBox.SelectedItems.Count > 0);
        }
        #endregion Event handlers

        /// <summary>
        /// The list box shows each entry through ToString, which returns the type name, while ID
        /// goes back to the caller.
        /// </summary>
        class Item
        {
            public string Name;
            public uint ID;

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
