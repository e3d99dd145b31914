/*
 * A WinForms panel that collects the settings for creating a roof: the drawing method, height,
 * width, thickness, interval from bottom, alignment position and base floor. The command host
 * calls AcquireParameters to load values from the Parameters store and the static backups, and
 * UpdateParameters to write them back. Only drawing method index 1 enables the height, width and
 * position controls; changing the method also raises RadioChanged. The floor combo is filled from
 * floorHeightSetting, which AcquireBaseFloor and the floor drop-down handler use without a null
 * check, so it must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using Alignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Commands.Architecture {
	public class RoofCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey {
		private FlatComboBox flatComboBoxFL;
		private TextBoxWithHeadline textBoxIntervalFromBottom;
		private TextBoxWithHeadline textBoxWidth;
		private TextBoxWithHeadline textBoxThickness;
		private HelpIcon helpIcon2;
		private FlatComboBox radioTypeComboBox;
		private FlatButton buttonPosition;
		private TextBoxWithHeadline textBoxHeight;

		/// <summary>
		/// Static, so it is shared by every instance: UpdateParameters saves the drawing method
		/// here and AcquireParameters restores it, but it is not written to Parameters.
		/// </summary>
		private static int radioTypeBackup = 0;

		private Alignment position;
		private TextCreatePanelAlignmentDropDown positionDropDown = null;

		private string baseFloor = null;
		public FloorHeightSetting floorHeightSetting = null;

		public SettingsProvider documentSettings = null;
		/// <summary>
		/// If InitializeComponent or later setup throws, the flag stays false and the finally block
		/// disposes the half-built control before the exception propagates. Calling the selection
		/// handler directly syncs the enabled state with the default selection 0.
		/// </summary>
		public RoofCreatePanel() : base() {
			bool disposeObject = false;
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "Drawing method";
				radioTypeComboBox_SelectedChanged(null, null);
				disposeObject = true;
			}
			finally { if (!disposeObject) Dispose(); }
		}
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoofCreatePanel));
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.buttonPosition = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.DropDownSelected += new System.EventHandler(this.flatComboBoxFL_DropDownSelected);
			// 
			// textBoxIntervalFromBottom
			// 
			resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
			this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
			this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxThickness
			// 
			resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
			this.textBoxThickness.Name = "textBoxThickness";
			this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "FloorCreatePanel1";
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Default;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints",
        "PolyfaceFreePoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// buttonPosition
			// 
			resources.ApplyResources(this.buttonPosition, "buttonPosition");
			this.buttonPosition.DropDownButton = true;
			this.buttonPosition.FlatStyle = false;
			this.buttonPosition.Name = "buttonPosition";
			this.buttonPosition.ShowImage = true;
			this.buttonPosition.Click += new System.EventHandler(this.buttonPosition_Click);
			// 
			// RoofCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonPosition);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.helpIcon2);
			this.Controls.Add(this.textBoxIntervalFromBottom);
			this.Controls.Add(this.textBoxWidth);
			this.Controls.Add(this.textBoxThickness);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.flatComboBoxFL);
			this.Name = "RoofCreatePanel";
			this.ResumeLayout(false);

		}
		public event EventHandler RadioChanged;
		/// <summary>
		/// Stores the alignment and shows the matching icon on the position button; any value not
		/// listed falls through to the LeftTop icon.
		/// </summary>
		public Alignment Position {
			get { return this.position; }
			set {
				this.position = value;
				switch (value) {
					case Alignment.LeftBottom:
						buttonPosition.ButtonImageKey = "SteelAlignVLeftBottom";
						break;
					case Alignment.Bottom:
						buttonPosition.ButtonImageKey = "SteelAlignVBottom";
						break;
					case Alignment.RightBottom:
						buttonPosition.ButtonImageKey = "SteelAlignVRightBottom";
						break;
					case Alignment.Left:
						buttonPosition.ButtonImageKey = "SteelAlignVLeft";
						break;
					case Alignment.Center:
						buttonPosition.ButtonImageKey = "SteelAlignVCenter";
						break;
					case Alignment.Right:
						buttonPosition.ButtonImageKey = "SteelAlignVRight";
						break;
					default:
					case Alignment.LeftTop:
						buttonPosition.ButtonImageKey = "SteelAlignVLeftTop";
						break;
					case Alignment.Top:
						buttonPosition.ButtonImageKey = "SteelAlignVTop";
						break;
					case Alignment.RightTop:
						buttonPosition.ButtonImageKey = "SteelAlignVRightTop";
						break;
				}
			}
		}

		public double Height {
			get { return textBoxHeight.ValueDouble; }
			set { textBoxHeight.ValueDouble = value; }
		}
		public double Width {
			get { return textBoxWidth.ValueDouble; }
			set { textBoxWidth.ValueDouble = value; }
		}
		public double Thickness {
			get { return textBoxThickness.ValueDouble; }
			set { textBoxThickness.ValueDouble = value; }
		}
		public double IntervalFromBottom {
			get { return textBoxIntervalFromBottom.ValueDouble; }
			set { textBoxIntervalFromBottom.ValueDouble = value; }
		}
		public int RadioType {
			get { return radioTypeComboBox.Selected; }
			set { radioTypeComboBox.Selected = value; }
		}
		/// <summary>
		/// An index past the end falls back to 0, e.g. with 3 floors, setting 5 selects index 0;
		/// negative values are passed through unchanged.
		/// </summary>
		public int SelectedFloor {
			get { return flatComboBoxFL.Selected; }
			set {
				if (flatComboBoxFL.Items.Count <= value)
					flatComboBoxFL.Selected = 0;
				else
					flatComboBoxFL.Selected = value;
			}
		}

		/// <summary>
		/// Returns null when nothing valid is selected, for example when the list is empty.
		/// </summary>
		public string SelectedFloorName {
			get {
				if (this.SelectedFloor >= 0 && this.flatComboBoxFL.Items.Count > this.SelectedFloor) {
					return this.flatComboBoxFL.Items[this.SelectedFloor];
				}
				return null;
			}
			set {
				// If the name is not in the list, the selection falls back to the current floor
				// name from floorHeightSetting, or to the first item when there is no setting.
				this.flatComboBoxFL.SelectedText = value;
				// 見つからなかった場合の処理 SelectedFloor = -1;
				if (this.flatComboBoxFL.Selected < 0) {
					//「現在フロアを基準とするオフセット」の場合でもその文字がなかった場合の処理
					FloorHeightSetting floorHeightSetting = this.floorHeightSetting;
					if (floorHeightSetting != null) {
						this.flatComboBoxFL.SelectedText = floorHeightSetting.CurrentFloorName;
					} else if (this.flatComboBoxFL.Items.Count > 0) {
						this.flatComboBoxFL.Selected = 0;
					}
				}
			}
		}

		/// <summary>
		/// Applies the alignment picked in the drop-down, then drops the reference so the next
		/// click creates a fresh one.
		/// </summary>
		protected void OnPositionDropDownClosed(object sender, EventArgs e) {
			if (this.positionDropDown != null) {
				this.Position = this.positionDropDown.BaseAlignment;
			}
			this.positionDropDown = null;
		}
		public void SetIntervalFromBottom(double intervalFromBottom) {
			this.IntervalFromBottom = intervalFromBottom;
		}
		/// <summary>
		/// Clears the list first, so it stays empty when there is no floor setting or it has no
		/// floors.
		/// </summary>
		public void SetFloorComboBox() {
			this.flatComboBoxFL.Items.Clear();
			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0) {
				this.flatComboBoxFL.Items.AddRange(this.floorHeightSetting.GetNamesArray());
			}
		}
		#region ICommandChildPanel メンバ
		/// <summary>
		/// Static backup of Position, shared across instances like radioTypeBackup.
		/// </summary>
		static Alignment positionBak = Alignment.Center;
		/// <summary>
		/// The floor list is filled first so that later floor selection has items to match. Height
		/// and width default to 5000 and thickness to 180 when not stored. The switch repeats the
		/// enable rules of radioTypeComboBox_SelectedChanged, so the controls match the restored
		/// method.
		/// </summary>
		public virtual void AcquireParameters() {
			this.SetFloorComboBox();

			this.Position = positionBak;
			this.RadioType = radioTypeBackup;

			string prefix;
			prefix = "CmdPanel.General.RoofCreatePanel.";
			this.Height = Parameters.GetDouble(prefix + "Height", 5000);
			this.Width = Parameters.GetDouble(prefix + "Width", 5000);
			this.Thickness = Parameters.GetDouble(prefix + "Thickness", 180);
			// Unlike the lines above, no default is given here.
			this.IntervalFromBottom = Parameters.get_Double(prefix + "IntervalFromBottom");
			switch (this.RadioType) {
				case 0:
				case 2:
				case 3:
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.buttonPosition.Enabled = false;
					break;
				case 1:
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.buttonPosition.Enabled = true;
					break;
			}
		}
		public virtual void UpdateParameters() {
			positionBak = this.Position;
			radioTypeBackup = this.RadioType;

			string prefix;
			prefix = "CmdPanel.General.RoofCreatePanel.";
			Parameters.set_Double(prefix + "Height", this.Height);
			Parameters.set_Double(prefix + "Width", this.Width);
			Parameters.set_Double(prefix + "Thickness", this.Thickness);
			Parameters.set_Double(prefix + "IntervalFromBottom", this.IntervalFromBottom);
		}
		#endregion

		#region IBaseFloorOfCommandChildPanel メンバ

		/// <summary>
		/// Resolves the floor to select from the base floor plus the stored offset, which defaults
		/// to 1, and keeps the base floor for later offset calculations.
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor) {
			this.baseFloor = baseFloor;
			this.SelectedFloorName = this.floorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32("RoofCreatePanel.OffsetBaseFloor", 1));
		}

		/// <summary>
		/// Hands back the base floor stored by AcquireBaseFloor unchanged; the panel never alters
		/// it.
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor) {
			baseFloor = this.baseFloor;
		}

		#endregion

		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// Only the height, width and thickness boxes take part in Enter-key focus movement; the
		/// interval box is left out.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxWidth, 0);
			list.Add(this.textBoxThickness, 0);
		}
		#endregion

		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e) {
			switch (this.radioTypeComboBox.Selected) {
				case 0:
				case 2:
				case 3:
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.buttonPosition.Enabled = false;
					break;
				case 1:
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.buttonPosition.Enabled = true;
					break;
			}
			EventHandler radioChanged = this.RadioChanged;
			if (radioChanged != null)
				radioChanged(this, e);
		}
		/// <summary>
		/// Saves the chosen floor as an offset from the base floor, so the next AcquireBaseFloor
		/// reselects the same relative floor.
		/// </summary>
		private void flatComboBoxFL_DropDownSelected(object sender, EventArgs e) {
			Parameters.set_Int32("RoofCreatePanel.OffsetBaseFloor", this.floorHeightSetting.GetOffset(this.baseFloor, this.SelectedFloorName));
		}
		/// <summary>
		/// A new drop-down is created on each click, placed below the button in screen coordinates
		/// and seeded with the current alignment; the result is applied when it closes.
		/// </summary>
		private void buttonPosition_Click(object sender, EventArgs e) {
			this.positionDropDown = new TextCreatePanelAlignmentDropDown(false);
			this.positionDropDown.DropDownClosed += new EventHandler(OnPositionDropDownClosed);
			positionDropDown.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.buttonPosition.Bounds), this.positionDropDown.Size);
			this.positionDropDown.BaseAlignment = this.Position;
			this.positionDropDown.Show(this);
		}
	}
}
