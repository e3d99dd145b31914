/*
 * A modal dialog that collects a material name and a fire-proof type, either to add or to edit an
 * entry. The constructor sets the title and, when adding, a default type. The two properties read
 * and write the two ValueBox controls directly. When the dialog closes with OK, OnFormClosing
 * rejects an empty name, and a name found in the caller's list unless it equals
 * BfEditFloorMaterialName.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	public partial class OptionFloorMaterialInfosEditDialog : Form,
        IMoveFocusByEnterKey
	{
		/// <summary>
		/// Editing name of a wall material.
		/// </summary>
		public string BfEditFloorMaterialName;

        /// <summary>
        /// Names that count as taken; a typed name found here is rejected unless it equals
        /// BfEditFloorMaterialName.
        /// </summary>
        private StringCollection usingFloorMaterialName;    // Acquire all materials use 

        private bool isEditMode;            // Editing mode or adding mode

		public OptionFloorMaterialInfosEditDialog(
		    StringCollection usingFloorMaterialName, bool isEdit)
		{
		    bool success = false;
		    try
		    {
		        InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                this.usingFloorMaterialName = usingFloorMaterialName;
                isEditMode = isEdit;
                if (isEdit)
                {
                    this.Text = "Editing of wall material";
                }
                else
                {
                    this.Text = "Addition of wall material";
                    // Only adding mode preselects the first type; in editing mode the caller sets
                    // FireProofType instead.
                    fireProofTypeComboBox.SelectedIndex = 0;
                }

                success = true;
		    }
		    finally
		    {
		        // If InitializeComponent or the font setup throws, the partly built form is
		        // disposed before the exception leaves the constructor.
		        if (!success)
                {
                    base.Dispose(true);
                }
		    }
		}

        public string FloorMaterialName
        {
            get
            {
                string str = this.floorMaterialNameTextBox.Value;
                return str;
            }
            set
            {
                this.floorMaterialNameTextBox.Value = value;
            }
        }

        public string FireProofType
        {
            get
            {
                string str = this.fireProofTypeComboBox.Value;

                return str;
            }
            set
            {
                fireProofTypeComboBox.Value = value;
            }
        }

        #region IMoveFocusByEnterKey

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.floorMaterialNameTextBox, 0);
            list.Add(this.fireProofTypeComboBox, 0);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.FloorMaterialName))
                {
                    ValleLia.Application.MessageBox.ShowError(
                        "Material is not inputed.",
                        this.Text);
                    // Cancelling the close keeps the dialog open so the user can correct the name.
                    e.Cancel = true;
                }
                else if (this.usingFloorMaterialName.Contains(this.FloorMaterialName))
                {
                    string editMaterialName = this.BfEditFloorMaterialName;
                    // Example: with "Brick" in the list and BfEditFloorMaterialName "Brick",
                    // keeping "Brick" is accepted, but typing another listed name is rejected.
                    if (this.FloorMaterialName != editMaterialName)
                    {
                        ValleLia.Application.MessageBox.ShowError(
                            "The same material is already used.",
                            this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }

        #endregion IMoveFocusByEnterKey
    }
}
