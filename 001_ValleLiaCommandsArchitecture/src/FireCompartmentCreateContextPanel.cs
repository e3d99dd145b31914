/*
 * Mirrors the state of four shared panel objects (mode, type, height, info) into the controls of
 * this panel and writes user edits back to them. Callers construct it, call Initialize to fill the
 * floor lists and load the compartment types, then call InitParam to copy current state into the
 * controls. The isInit flag is raised while code sets controls itself, so the change handlers skip
 * their write-back during that time. The handlers also keep dependent controls consistent: the
 * second floor and height are hidden for floor type, all height inputs are disabled for entity
 * selection, the floor-height checkbox is enabled only for non-floor entity selection, and the
 * protection checkboxes follow the display checkbox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	public partial class FireCompartmentCreateContextPanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		/// <summary>
		/// Uses the list's Selected index directly as an index into fireCompartmentTypes, so it is
		/// only valid after ListInit has filled both in the same order.
		/// </summary>
		public FireCompartmentDivisionType DivisionType
		{
			get
			{
				FireCompartmentType type = fireCompartmentTypes[buttonFireCompartmentTypeList.Selected];
                return type.Type;
            }
		}

		/// <summary>
		/// Uses the same index as DivisionType and returns the name of that entry instead of its
		/// type.
		/// </summary>
		public string DivisionName
		{
			get
			{
				FireCompartmentType type = fireCompartmentTypes[buttonFireCompartmentTypeList.Selected];
				return type.Name;
			}
		}

		private FireCompartmentTypePanel typePanel;
		private FireCompartmentModePanel modePanel;
		private FireCompartmentHeightPanel heightPanel;
		private FireCompartmentInfoPanel infoPanel;
		private FloorHeightSetting floorSetting;
		private SettingsProvider documentSettings;
		/// <summary>
		/// True while InitParam or ListInit set controls; every change handler checks it before
		/// writing to the shared panels.
		/// </summary>
		private bool isInit;
		/// <summary>
		/// Its order matches the items of buttonFireCompartmentTypeList because ListInit adds one
		/// item per type in sequence, so the list index is the index into this collection.
		/// </summary>
		private FireCompartmentTypes fireCompartmentTypes;

		//---------------------------------------------------------
		public FireCompartmentCreateContextPanel(FireCompartmentModePanel mode, FireCompartmentTypePanel type, FireCompartmentHeightPanel height, FireCompartmentInfoPanel info)
		{
			// On any failure the partly built control is disposed before the exception is passed
			// on.
			try
			{
				InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.isInit = false;
				this.typePanel = type;
				this.modePanel = mode;
				this.heightPanel = height;
				this.infoPanel = info;
				this.fireCompartmentTypes = new FireCompartmentTypes();
			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Both height boxes join group 0, so Enter moves focus from the first height to the
			// second.
			list.Add(height1TextBox, 0);
			list.Add(height2TextBox, 0);
		}

		

		/// <summary>
		/// The floor lists are appended to without clearing, so each call adds the floor names
		/// again.
		/// </summary>
		public void Initialize(FloorHeightSetting floorSetting, SettingsProvider documentsettings)
		{
			this.floorSetting = floorSetting;
			this.documentSettings = documentsettings;

			this.floor1FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());
			this.floor2FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());

			this.ListInit();
			
		}

		public void InitParam()
		{
			// Every Checked, SelectedText and ValueDouble assignment below raises a change event,
			// and this flag stops those handlers from writing the values back into the panels.
			this.isInit = true;
			// Floor takes precedence over arc wall, and wall is the fallback when neither flag is
			// set.
			if (this.modePanel.IsFloorType)
			{
				this.radioButtonFloor.Checked = true;
			}
			else if (this.modePanel.IsArcWallType)
			{
				this.radioButtonArcWall.Checked = true;
			}
			else
			{
				this.radioButtonWall.Checked = true;
			}

			
			if (this.modePanel.IsSelectEntity)
			{
				this.radioButtonPoint.Checked = false;
				this.radioButtonEntity.Checked = true;
			}
			else
			{
				this.radioButtonPoint.Checked = true;
				this.radioButtonEntity.Checked = false;
			}


			// Floor type uses a single floor and height, so the second pair is hidden.
			if (this.radioButtonFloor.Checked == true)
			{
				this.height2TextBox.Visible = false;
				this.floor2FlatComboBox.Visible = false;
			}
			else
			{
				this.height2TextBox.Visible = true;
				this.floor2FlatComboBox.Visible = true;
			}


			// With entity selection the heights are not entered, so all four floor and height
			// inputs are disabled.
			if (this.radioButtonEntity.Checked == true)
			{
				this.height1TextBox.Enabled = false;
				this.floor1FlatComboBox.Enabled = false;
				this.height2TextBox.Enabled = false;
				this.floor2FlatComboBox.Enabled = false;
			}
			else
			{
				this.height1TextBox.Enabled = true;
				this.floor1FlatComboBox.Enabled = true;
				this.height2TextBox.Enabled = true;
				this.floor2FlatComboBox.Enabled = true;
			}

			
			this.SetItem(this.typePanel.DivisionType, this.typePanel.DivisionName);
			
			this.floor1FlatComboBox.SelectedText = this.heightPanel.FloorName1;
			this.height1TextBox.ValueDouble = this.heightPanel.Height1;
			this.floor2FlatComboBox.SelectedText = this.heightPanel.FloorName2;
			this.height2TextBox.ValueDouble = this.heightPanel.Height2;

			this.checkBoxDrawingToFloorHeight.Checked = this.heightPanel.IsDrawingToFloorHeight;

			// Same rule the radio handlers apply: enabled only when the type is not floor and
			// entity selection is on.
			if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
			{
				this.checkBoxDrawingToFloorHeight.Enabled = true;
			}
			else
			{
				this.checkBoxDrawingToFloorHeight.Enabled = false;
			}


			this.checkBoxDisplay.Checked = this.infoPanel.DivisionDisplay;
			this.checkBoxFireProtect.Checked = this.infoPanel.CheckFireProtect;
			this.checkBoxSemiFireProtect.Checked = this.infoPanel.CheckSemiFireProtect;
			if (this.checkBoxDisplay.Checked)
			{
				this.checkBoxFireProtect.Enabled = true;
				this.checkBoxSemiFireProtect.Enabled = true;
			}
			else
			{
				this.checkBoxFireProtect.Enabled = false;
				this.checkBoxSemiFireProtect.Enabled = false;
			}

			
			this.isInit = false;

		}

		//---------------------------------------------------------
		public void SetItem(FireCompartmentDivisionType type, string name)
		{
			// Whatever IndexOf returns becomes the selection as-is.
			this.buttonFireCompartmentTypeList.Selected = this.fireCompartmentTypes.IndexOf(type, name);
			
		}

		private void ListInit()
		{
			// Prevents the Selected = 0 assignment below from pushing the first type into
			// typePanel via the change handler.
			this.isInit = true;

			this.buttonFireCompartmentTypeList.Items.Clear();

			this.fireCompartmentTypes = new FireCompartmentTypes();

			string ValueName;
			string ValueCategoryName = "FireCompartmentDivisionType";
			// Rebuilds the collection from the named value list and application settings, so it
			// reflects any edits made in the settings dialog.
			this.fireCompartmentTypes.Load(ValleLia.Application.ValueLists[ValueCategoryName], ValleLia.Application.Settings);

			foreach (FireCompartmentType type in this.fireCompartmentTypes.Types)
			{
				ValueName = type.Name;
				this.buttonFireCompartmentTypeList.Items.Add(ValueName);
			}

			this.buttonFireCompartmentTypeList.Selected = 0;

			this.isInit = false;

		}


		private void RadioButtonWall_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// CheckedChanged also fires on the button being unchecked, so the mode is written
				// only for the newly checked button.
				if (this.radioButtonWall.Checked)
				{
					this.modePanel.IsWallType = this.radioButtonWall.Checked;
					
				}

				if (this.radioButtonFloor.Checked == true)
				{
					this.height2TextBox.Visible = false;
					this.floor2FlatComboBox.Visible = false;
				}
				else
				{
					this.height2TextBox.Visible = true;
					this.floor2FlatComboBox.Visible = true;
				}

				// Reads the flags back from modePanel rather than from the controls, so the result
				// follows whatever the mode panel holds after the write above.
				if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
				{
					this.checkBoxDrawingToFloorHeight.Enabled = true;
				}
				else
				{
					this.checkBoxDrawingToFloorHeight.Enabled = false;
				}
			}
		}

		private void RadioButtonArcWall_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				if (this.radioButtonArcWall.Checked)
				{
					this.modePanel.IsArcWallType = this.radioButtonArcWall.Checked;

				}

				if (this.radioButtonFloor.Checked == true)
				{
					this.height2TextBox.Visible = false;
					this.floor2FlatComboBox.Visible = false;
				}
				else
				{
					this.height2TextBox.Visible = true;
					this.floor2FlatComboBox.Visible = true;
				}

				if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
				{
					this.checkBoxDrawingToFloorHeight.Enabled = true;
				}
				else
				{
					this.checkBoxDrawingToFloorHeight.Enabled = false;
				}
			}
		}

		private void RadioButtonFloor_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				if (this.radioButtonFloor.Checked)
				{
					this.modePanel.IsFloorType = this.radioButtonFloor.Checked;

				}

				// Unlike the wall handlers, this one toggles visibility from its own button, which
				// fires both when floor is selected and when it is left.
				if (this.radioButtonFloor.Checked == true)
				{
					this.height2TextBox.Visible = false;
					this.floor2FlatComboBox.Visible = false;
				}
				else
				{
					this.height2TextBox.Visible = true;
					this.floor2FlatComboBox.Visible = true;
				}

				if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
				{
					this.checkBoxDrawingToFloorHeight.Enabled = true;
				}
				else
				{
					this.checkBoxDrawingToFloorHeight.Enabled = false;
				}
			}
		}

		//---------------------------------------------------------

		private void RadioButtonPoint_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// Only the checked state writes the flag; the Entity handler covers the opposite
				// case.
				if (this.radioButtonPoint.Checked)
				{
					this.modePanel.IsSelectEntity = false;
				}

				// Enabled state depends on the Entity button, which by this point has already
				// changed within the same group.
				if (this.radioButtonEntity.Checked == true)
				{
					this.height1TextBox.Enabled = false;
					this.floor1FlatComboBox.Enabled = false;
					this.height2TextBox.Enabled = false;
					this.floor2FlatComboBox.Enabled = false;
				}
				else
				{
					this.height1TextBox.Enabled = true;
					this.floor1FlatComboBox.Enabled = true;
					this.height2TextBox.Enabled = true;
					this.floor2FlatComboBox.Enabled = true;
				}

				if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
				{
					this.checkBoxDrawingToFloorHeight.Enabled = true;
				}
				else
				{
					this.checkBoxDrawingToFloorHeight.Enabled = false;
				}
			}
		}

		private void RadioButtonEntity_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				if (this.radioButtonEntity.Checked)
				{
					this.modePanel.IsSelectEntity = true;
				}

				if (this.radioButtonEntity.Checked == true)
				{
					this.height1TextBox.Enabled = false;
					this.floor1FlatComboBox.Enabled = false;
					this.height2TextBox.Enabled = false;
					this.floor2FlatComboBox.Enabled = false;
				}
				else
				{
					this.height1TextBox.Enabled = true;
					this.floor1FlatComboBox.Enabled = true;
					this.height2TextBox.Enabled = true;
					this.floor2FlatComboBox.Enabled = true;
				}

				if (!this.modePanel.IsFloorType && this.modePanel.IsSelectEntity)
				{
					this.checkBoxDrawingToFloorHeight.Enabled = true;
				}
				else
				{
					this.checkBoxDrawingToFloorHeight.Enabled = false;
				}
			}
		}

		private void ButtonFireCompartmentTypeList_SelectedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// Pushes the newly chosen compartment type to the type panel so both stay in step.
				typePanel.SetItem(this.DivisionType, this.DivisionName);
			}
		}


		private void ButtonSetting_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Application.ShowOptionSettingsDialog("Building", "Types of fire/smoke protection compartments");


			// ListInit resets the selection to 0 while isInit is set, so no change event reaches
			// typePanel; the next line pushes that first entry explicitly.
			this.ListInit();
			this.typePanel.SetItem(this.DivisionType, this.DivisionName);

		}


		private void Height1TextBox_ValueChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				this.heightPanel.Height1 = this.height1TextBox.ValueDouble;
			}
		}

		private void Height2TextBox_ValueChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				this.heightPanel.Height2 = this.height2TextBox.ValueDouble;
			}
		}

		private void Floor1FlatComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// After storing floor 1, the floor 2 selection is reloaded from heightPanel so the
				// box shows whatever FloorName2 holds after that write.
				this.heightPanel.FloorName1 = floor1FlatComboBox.SelectedText;

				this.floor2FlatComboBox.SelectedText = this.heightPanel.FloorName2;
			}
		}

		private void Floor2FlatComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				this.heightPanel.FloorName2 = floor2FlatComboBox.SelectedText;
			}
		}

		//---------------------------------------------------------


		private void CheckBoxDisplay_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// Turning the display off only disables the protection checkboxes; their checked
				// values are left unchanged.
				this.infoPanel.DivisionDisplay = this.checkBoxDisplay.Checked;

				if (this.checkBoxDisplay.Checked)
				{
					this.checkBoxFireProtect.Enabled = true;
					this.checkBoxSemiFireProtect.Enabled = true;

				}
				else
				{
					this.checkBoxFireProtect.Enabled = false;
					this.checkBoxSemiFireProtect.Enabled = false;
				}

			}
		}

		private void CheckBoxFireProtect_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				this.infoPanel.CheckFireProtect = this.checkBoxFireProtect.Checked;
			}
		}

		private void CheckBoxSemiFireProtect_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				this.infoPanel.CheckSemiFireProtect = this.checkBoxSemiFireProtect.Checked;
			}
		}

		//---------------------------------------------------------

		private void CheckBoxDrawingToFloorHeight_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.isInit)
			{
				// Written even when the checkbox is disabled, since a disabled checkbox can still
				// be changed by code.
				this.heightPanel.IsDrawingToFloorHeight = this.checkBoxDrawingToFloorHeight.Checked;
			}
		}

	}


}
