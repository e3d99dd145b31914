/*
 * A command child panel for choosing a base floor and a part height. The constructor fills the
 * floor list from the command's floor height setting and preselects the current floor.
 * BaseFloorName and PartsHeight read and write the two boxes, and AcquireBaseFloor and
 * UpdateBaseFloor move the floor name in and out. Each selection change in the floor list is
 * passed on through BaseFloorChanged, and the two parameter methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCreateDesignSymbolHeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private ValueBox valueBoxBaseFloorName;

		private ValueBox valueBoxHeight;

		private System.ComponentModel.IContainer components;

		private Command command;

		public event System.EventHandler BaseFloorChanged;

		public SpotPartsCreateDesignSymbolHeightPanel(Command command)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "フロア";
			this.command = command;
			var floorHeightSetting = command.FloorHeightSetting;
			valueBoxBaseFloorName.Items.Clear();
			valueBoxBaseFloorName.Items.AddRange(floorHeightSetting.GetNamesArray());
			var currentFloorNo = floorHeightSetting.CurrentFloorNo;
			if (currentFloorNo >= 0)
			{
				// The list index counts from the end: with 5 floors and CurrentFloorNo 1, index 5
				// - 1 - 1 = 3 is selected. A negative floor number skips preselection.
				var index = floorHeightSetting.FloorCount - currentFloorNo - 1;
				valueBoxBaseFloorName.SelectedIndex = index;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDesignSymbolHeightPanel));
			valueBoxBaseFloorName = new ValueBox();
			valueBoxHeight = new ValueBox();
			SuspendLayout();
			resources.ApplyResources(valueBoxBaseFloorName, "valueBoxBaseFloorName");
			valueBoxBaseFloorName.Name = "valueBoxBaseFloorName";
			valueBoxBaseFloorName.Style = ValueBoxStyle.DropDownList;
			valueBoxBaseFloorName.SelectedIndexChanged += new System.EventHandler(ComboBoxBaseFloorName_SelectedIndexChanged);
			resources.ApplyResources(valueBoxHeight, "valueBoxHeight");
			valueBoxHeight.Name = "valueBoxHeight";
			valueBoxHeight.OwnerDropDown = true;
			valueBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(valueBoxHeight);
			Controls.Add(valueBoxBaseFloorName);
			Name = "SpotPartsCreateDesignSymbolHeightPanel";
			ResumeLayout(false);
		}

		public string BaseFloorName
		{
			get
			{
				var selectedIndex = valueBoxBaseFloorName.SelectedIndex;
				// No selection (index -1) or an index outside the list yields "" instead of
				// throwing.
				if (selectedIndex >= 0 && selectedIndex < valueBoxBaseFloorName.Items.Count)
				{
					return (string)valueBoxBaseFloorName.Items[selectedIndex];
				}
				return "";
			}
			set
			{
				// When IndexOf finds no match, the current selection is kept.
				var index = valueBoxBaseFloorName.IndexOf(value);
				if (index >= 0)
				{
					valueBoxBaseFloorName.SelectedIndex = index;
				}
			}
		}

		public double PartsHeight
		{
			get => valueBoxHeight.ValueDouble;
			set => valueBoxHeight.ValueDouble = value;
		}

		public virtual void AcquireParameters()
		{
		}

		public virtual void UpdateParameters()
		{
		}

		public virtual void AcquireBaseFloor(string baseFloor)
		{
			BaseFloorName = baseFloor;
		}

		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = BaseFloorName;
		}

		private void ComboBoxBaseFloorName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Re-raises the event with the floor list as sender, so listeners learn of each base
			// floor change.
			BaseFloorChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Disposes the designer components first, and the finally block makes sure the base
		/// control is disposed even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
