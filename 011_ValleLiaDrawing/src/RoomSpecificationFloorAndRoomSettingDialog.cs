/*
 * Shows a modal dialog for choosing a group, floor and room from three drop-down lists, and checks
 * the floor/room choice against pairs already in use before OK may close it. The caller fills the
 * lists and the used pairs through the constructor and, before showing, may set Group, Floor,
 * SelectedIndexes and UsedGroups. When the form is shown, the boxes are prefilled either with the
 * values shared by every selected entry or with defaults. On closing with OK, the handler rejects
 * empty names or a floor/room pair that clashes with another entry, and cancels the close so the
 * user can correct it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public class RoomSpecificationFloorAndRoomSettingDialog : System.Windows.Forms.Form
    {
        #region Window components
        /// <summary>
        /// Its DialogResult is Cancel and it is the form's CancelButton, so Escape or a click
        /// closes with Cancel, which the closing handler lets through unchecked.
        /// </summary>
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// A click sets DialogResult to OK, which starts the checks in the FormClosing handler; a
        /// failed check keeps the dialog open.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.ValueBox floorValueBox;
        private ValleLia.Forms.Controls.ValueBox roomValueBox;
        private ValleLia.Forms.Controls.ValueBox groupValueBox;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RoomSpecificationFloorAndRoomSettingDialog
            (string[] groups, string[] floors, string[] rooms, FloorAndRoomKeyPair[] usedRoomKeyPairs, bool isEditMode)
        {
            // If building the form fails, the base form is disposed before the exception is
            // rethrown, so the half-built window releases its resources.
            try
            {
                InitializeComponent();

                // InitializeComponent leaves the border style None, so this later assignment gives
                // the dialog its fixed frame.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;

                this.groupValueBox.Items.AddRange(groups);
                this.floorValueBox.Items.AddRange(floors);
                this.roomValueBox.Items.AddRange(rooms);

                // SelectedIndexes entries are positions in this array, and both event handlers
                // read it by those positions.
                this.usedRoomKeyPairs = usedRoomKeyPairs;

                if (isEditMode)
                {
                    this.Text = "Edit room name";
                }
                else
                {
                    this.Text = "Add room name";
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Release unmanaged resources
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose; the finally releases the base
            // form even if that throws.
            if (disposing)
            {
				try
				{
                    if (components != null)
                    {
						components.Dispose();
                    }
				}
				finally
				{
                    base.Dispose (disposing);
				}
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Initialize each control
        /// <summary>
        /// Initialize each control
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.RoomSpecificationFloorAndRoomSettingDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.floorValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.roomValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// floorValueBox
			// 
			resources.ApplyResources(this.floorValueBox, "floorValueBox");
			this.floorValueBox.Name = "floorValueBox";
			this.floorValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// roomValueBox
			// 
			resources.ApplyResources(this.roomValueBox, "roomValueBox");
			this.roomValueBox.Name = "roomValueBox";
			this.roomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// groupValueBox
			// 
			resources.ApplyResources(this.groupValueBox, "groupValueBox");
			this.groupValueBox.Name = "groupValueBox";
			this.groupValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// RoomSpecificationFloorAndRoomSettingDialog
			// 
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupValueBox);
			this.Controls.Add(this.roomValueBox);
			this.Controls.Add(this.floorValueBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationFloorAndRoomSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.RoomSpecificationFloorAndRoomSettingDialog_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomSpecificationFloorAndRoomSettingDialog_FormClosing);
			this.ResumeLayout(false);

        }
        #endregion

        #region Window properties
        ///<summary>
        /// Group
        ///</summary>
        public string Group
        {
            get { return groupValueBox.Value; }
            // A value set before showing is kept only if it is in the list; otherwise the Shown
            // handler picks the first item.
            set { groupValueBox.Value = value; }
        }

        ///<summary>
        /// Floor
        ///</summary>
        public string Floor
        {
            get { return floorValueBox.Value; }
            set { floorValueBox.Value = value; }
        }

        ///<summary>
        /// Room
        ///</summary>
        public string Room
        {
            // There is no setter, so callers cannot preset the room; only the Shown handler fills
            // it, from the selected entries.
            get { return roomValueBox.Value; }
        }
        #endregion

        #region Common public variables
        ///<summary>
        /// Selected index list
        ///</summary>
        public int[] SelectedIndexes;

        ///<summary>
        /// Groups already used
        ///</summary>
        public string[] UsedGroups;

        ///<summary>
        /// Group name before editing
        ///</summary>
        public string BfEditGroup;

        /// <summary>
        /// Floor and room shared by the selected entries at show time, blank where they differed;
        /// stays null without a selection, which makes the closing handler do a plain duplicate
        /// check.
        /// </summary>
        private FloorAndRoomKeyPair bfEditKeyPair;
        private FloorAndRoomKeyPair[] usedRoomKeyPairs;
        #endregion

        #region Shown event handler
        /// <summary>
        /// Shown event handler
        /// </summary>
        private void RoomSpecificationFloorAndRoomSettingDialog_Shown(object sender, EventArgs e)
        {
            // The edit path runs only when entries are selected and the used groups are known;
            // otherwise the defaults below apply.
            if ((SelectedIndexes != null) && (0 < SelectedIndexes.Length))
            {
                string[] usedGroups = UsedGroups;
                if (usedGroups != null)
                {
                    int i = SelectedIndexes[0];
                    // An index past the end of UsedGroups counts as no group.
                    string e_Layer = (i < usedGroups.Length) ? usedGroups[i] : string.Empty;
                    string e_Floor, e_Room;
                    FloorAndRoomKeyPair firstRoomKeyPair = usedRoomKeyPairs[SelectedIndexes[0]];
                    e_Floor = firstRoomKeyPair.Floor;
                    e_Room = firstRoomKeyPair.Room;
                    // Each later entry is compared with the first, and a differing field is
                    // blanked and stays blank. For example, pairs (1F,A) and (2F,A) give an empty
                    // floor and room A.
                    for (i = 1; i < SelectedIndexes.Length; ++i)
                    {
                        if (!(string.IsNullOrEmpty(e_Layer)))
                        {
                            int index = SelectedIndexes[i];
                            if ((usedGroups.Length <= index) || (e_Layer != usedGroups[index]))
                            {
                                e_Layer = string.Empty;
                            }
                        }
                        if ((!(string.IsNullOrEmpty(e_Floor))) &&
                            (e_Floor != usedRoomKeyPairs[SelectedIndexes[i]].Floor))
                        {
                            e_Floor = string.Empty;
                        }
                        if ((!(string.IsNullOrEmpty(e_Room))) &&
                            (e_Room != usedRoomKeyPairs[SelectedIndexes[i]].Room))
                        {
                            e_Room = string.Empty;
                        }
                    }

                    this.groupValueBox.Value = e_Layer;
                    this.floorValueBox.Value = e_Floor;
                    this.roomValueBox.Value = e_Room;
                    // The starting values tell the closing handler which fields the user may leave
                    // blank.
                    BfEditGroup = e_Layer;
                    bfEditKeyPair = new FloorAndRoomKeyPair(e_Floor, e_Room);
                    return;
                }
            }

            // Without a selection, a preset Group or Floor missing from its list is replaced by
            // the first item.
            if (this.groupValueBox.Items.IndexOf(Group) < 0)
            {
                this.groupValueBox.SelectedIndex = 0;
            }
            if (this.floorValueBox.Items.IndexOf(Floor) < 0)
            {
                this.floorValueBox.SelectedIndex = 0;
            }
            this.roomValueBox.Focus();
        }
        #endregion

        #region FormClosingイベントハンドラ
        /// <summary>
        /// FormClosingイベントハンドラ
        /// </summary>
        private void RoomSpecificationFloorAndRoomSettingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // A blank in the starting pair means the selected entries disagreed on that field,
                // so each entry keeps its own value wherever the user leaves the field blank.
                if ((bfEditKeyPair != null) &&
                    ((string.IsNullOrEmpty(bfEditKeyPair.Floor)) || (string.IsNullOrEmpty(bfEditKeyPair.Room))))
                {
                    var f1f2RoomKeyPairs = new List<FloorAndRoomKeyPair>();
                    for (int i = 0; i < usedRoomKeyPairs.Length; ++i)
                    {
                        if (Array.IndexOf(SelectedIndexes, i) < 0)
                        {
                            f1f2RoomKeyPairs.Add(usedRoomKeyPairs[i]);
                        }
                        else
                        {
                            string c1_Room = (string.IsNullOrEmpty(Room)) ? usedRoomKeyPairs[i].Room : Room;
                            string c1_Floor = (string.IsNullOrEmpty(Floor)) ? usedRoomKeyPairs[i].Floor : Floor;
                            f1f2RoomKeyPairs.Add(new FloorAndRoomKeyPair(c1_Floor, c1_Room));
                        }
                    }
                    // Distinct uses FloorAndRoomKeyPair's equality, and a shorter list means two
                    // entries end with the same pair. For example, used pairs (1F,A), (1F,B),
                    // (2F,C) with 0 and 2 selected, Floor 1F and Room blank give three distinct
                    // pairs and are accepted; Room B makes all three (1F,B), so the close is
                    // cancelled.
                    f1f2RoomKeyPairs = f1f2RoomKeyPairs.Distinct().ToList();

                    if (usedRoomKeyPairs.Length != f1f2RoomKeyPairs.Count)
                    {
                        Application.MessageBox.ShowError("The specified floor name/room name is already in use.", this.Text);

                        e.Cancel = true;
                    }
                }
                else
                {
                    // Single or new entry: both names are required, and focus moves to the first
                    // empty box.
                    if (string.IsNullOrEmpty(Floor))
                    {
                        Application.MessageBox.ShowError("Floor name has not been entered.", this.Text);

                        e.Cancel = true;
                        floorValueBox.Focus();
                    }
                    else if (string.IsNullOrEmpty(Room))
                    {
                        Application.MessageBox.ShowError("The room name has not been entered.", this.Text);

                        e.Cancel = true;
                        roomValueBox.Focus();
                    }
                    else
                    {
                        FloorAndRoomKeyPair f2RoomKeyPair = new FloorAndRoomKeyPair(Floor, Room);
                        // A pair already in use is allowed only when it equals the pair being
                        // edited, so saving an unchanged edit is no clash; with no starting pair,
                        // any match is rejected.
                        if ((Array.IndexOf(usedRoomKeyPairs, f2RoomKeyPair) >= 0) && ((bfEditKeyPair == null) || (!(bfEditKeyPair.Equals(f2RoomKeyPair)))))
                        {
                            Application.MessageBox.ShowError("The specified floor name/room name is already in use.", this.Text);

                            e.Cancel = true;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
