/*
 * Handles a piping-creation panel's control events by copying each control's value into a linked
 * sub-panel (updnPanel, sizePanel, heightPanel, insulationAndFlowPanel) or into DuctJoint
 * defaults, then raising the panel's own events so listeners can react. Most handlers are gated on
 * eventStarted, and the base-floor combo on its own suppression flag, so value changes made while
 * those flags block do nothing. The wiring-material box opens a tree-view popup and draws its text
 * as two stacked lines. The file also defines small data carriers for creation steps; only
 * PipingCreateBackInfo has behaviour, tracking the entity IDs that one step created.
 */
namespace ValleLia.Commands.Facility {
	using Math;
	using Drawing;
	using Forms;
	using Forms.Controls;
	using Tools;
	using Entities.Facility;
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Collections.Generic;
	using ValleLia.Entities.FacilityItems;
	using System.Collections.Specialized;
	using Point = ValleLia.Math.Point;
	using Viewport = ValleLia.Drawing.Viewport;
	using ControlPaint = ValleLia.Forms.ControlPaint;
	using Rectangle = System.Drawing.Rectangle;
	using StringCollection = System.Collections.Specialized.StringCollection;

	public partial class PipingCreateContextPanel2 : UserControl, IMoveFocusByEnterKey {
		/// <summary>
		/// Members take consecutive values from None = 0, so each value names one kind rather than
		/// combining with others as bits.
		/// </summary>
		public enum ParamTypeFlags {
			None,
			Height,
			Hopper,
			Curvature,
			Scurve,
			BumpeHopper,
			Branch,
			SilentElbow,
			Edge,
			CubeCylinderHopper,
			Branch2,
			Branch2_SR,
			Separater3,
			Separater2,
			Branch3,
			Scurve2,
			CircleElbow,
			CircleHopper,
			Canvas,
			CurvatureCanvas,
			SilentElbowCanvas,
			CircleElbowCanvas,
			CardboardRectElbow, 
			CardboardRectHopper, 
			CardboardRectScurve,
			CardboardRectBranch,
			CardboardBox
		}

		private void textBoxWithUnitPitch_TextChanged(object sender, EventArgs e) {
			// While eventStarted is false the pitch is neither pushed to updnPanel nor announced,
			// so setting the text from code before that point has no side effects.
			if (this.eventStarted) {
				if (this.updnPanel != null) {
					this.updnPanel.Pitch = (this.textBoxWithUnitPitch).ValueDouble;
				}
				this.raise_UpDownChanged(this, e);
			}
		}

		private void ComboBoxBaseFloorNameOnDesign_SelectedIndexChanged(object sender, EventArgs e) {
			// Uses its own suppression flag instead of eventStarted, so the combo can be filled
			// from code without updnPanel switching floors or BaseFloorChanged firing.
			if ((this.updnPanel != null) && !this.noEventBaseFloorNameOnDesignSelectedChanged) {
				this.updnPanel.SelectBaseFloorName(this.comboBoxBaseFloorNameOnDesign.Text);
				this.raise_BaseFloorChanged(this, e);
			}
		}
		private void checkBoxPurposeMark_CheckedChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				if (this.sizePanel != null) {
					// The checkbox states "show", while the panel stores the opposite "hide",
					// hence the negation.
					this.sizePanel.PurposeMarkHide = !this.checkBoxPurposeMark.Checked;
				}
				GC.KeepAlive(this);
			}
		}

		private void vflatButton1_ButtonClick(object sender, EventArgs e) {
			// The three vertical-route buttons act as one exclusive group: clicking the already
			// checked button does nothing, otherwise it becomes the only checked one and sets
			// verticalRouteShapeType before the event is raised.
			if (!this.vflatButton1.Checked) {
				this.verticalRouteShapeType = "T";
				this.vflatButton1.Checked = true;
				// Only the "T" shape enables flatButton1 and flatButton2; the other two shapes
				// disable them.
				this.flatButton1.Enabled = true;
				this.flatButton2.Enabled = true;
				this.vflatButton2.Checked = false;
				this.vflatButton3.Checked = false;
				this.raise_VerticalRouteButtonClicked(this, e);
			}
		}
		
		private void vflatButton2_ButtonClick(object sender, EventArgs e) {
			if (!this.vflatButton2.Checked) {
				this.verticalRouteShapeType = "DnL";
				this.vflatButton2.Checked = true;
				this.flatButton1.Enabled = false;
				this.flatButton2.Enabled = false;
				this.vflatButton1.Checked = false;
				this.vflatButton3.Checked = false;
				this.raise_VerticalRouteButtonClicked(this, e);
			}
		}
		
		private void vflatButton3_ButtonClick(object sender, EventArgs e) {
			if (!this.vflatButton3.Checked) {
				this.verticalRouteShapeType = "UpL";
				this.vflatButton3.Checked = true;
				this.flatButton1.Enabled = false;
				this.flatButton2.Enabled = false;
				this.vflatButton1.Checked = false;
				this.vflatButton2.Checked = false;
				this.raise_VerticalRouteButtonClicked(this, e);
			}
		}
		
		private void FlatButtonUpper_ButtonClick(object sender, EventArgs e) {
			// The event is raised first, and the height-control refresh is queued with
			// BeginInvoke. It runs after this click handler, and whatever it triggered, has
			// returned, so it sees the changed interval.
			this.raise_IntervalButtonUpper(null, null);
			this.BeginInvoke(new InvokeDelegate(this.SetupHeightControlsNoChangeLocation));
		}
		private void FlatButtonDown_ButtonClick(object sender, EventArgs e) {
			this.raise_IntervalButtonDown(null, null);
			this.BeginInvoke(new InvokeDelegate(this.SetupHeightControlsNoChangeLocation));
		}

		private void IntervalComboBox_TextChanged(object sender, EventArgs e) {
			PipingCreateSettingPanel prsp = this.heightPanel;
			if (prsp != null) {
				double height = prsp.Interval;
				// The exact comparison is followed by a tolerance check, so values that differ
				// only within Calc.IsNearValue's tolerance are not written back to heightPanel.
				if (height != this.Interval) {
					if (!Calc.IsNearValue(this.heightPanel.Interval, this.Interval)) {
						this.heightPanel.Interval = this.Interval;
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}

		private void cardboardRectElbowCurvatureTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				// Each cardboard text box writes straight into the matching DuctJoint default and
				// then raises SettingChanged. The new value therefore applies to whatever reads
				// that default afterwards, not only to this panel.
				DuctJoint.DefaultCardboardRectElbowCurvature = this.cardboardRectElbowCurvatureTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		void cardboardRectHopperLengthTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				DuctJoint.DefaultCardboardRectHopperLength = this.cardboardRectHopperLengthTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		void cardboardRectScurveLengthTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				DuctJoint.DefaultCardboardRectScurveLength = this.cardboardRectScurveLengthTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		void cardboardRectBranchLengthTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				DuctJoint.DefaultCardboardRectBranchLength = this.cardboardRectBranchLengthTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		void cardboardBoxHeightTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				DuctJoint.DefaultCardboardBoxHeight = this.cardboardBoxHeightTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		void cardboardBoxWidthTextBox_TextChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				DuctJoint.DefaultCardboardBoxWidth = this.cardboardBoxWidthTextBox.ValueDouble;
				raise_SettingChanged(this, e);
			}
		}

		private void flatButtonElCalc_ButtonClick(object sender, EventArgs e) {
			// The calculation runs inside sizePanel, so sizePanel must already be set. Its
			// resulting Size1 and Size2 are then copied back into this panel's combo boxes so both
			// show the same numbers.
			this.sizePanel.flatButtonCableCalc_ButtonClick(sender, e);
			this.size1ComboBox.ValueDouble = this.sizePanel.Size1;
			this.size2ComboBox.ValueDouble = this.sizePanel.Size2;
			GC.KeepAlive(this);
		}

		private void sizeBusductComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.eventStarted) {
				// The text is stored on sizePanel before its handler is forwarded, so that handler
				// reads the new size. The same event as the W/H button is then raised, letting
				// listeners treat a size change and an orientation change alike.
				this.sizePanel.SizeBusdust = this.sizeBusductComboBox.Text;
				this.sizePanel.sizeBusductComboBox_SelectedIndexChanged(sender, e);
				raise_BusDuctWhSelectButtonClicked(this, e);
			}
		}

		private void checkBoxT16_CheckedChanged(object sender, EventArgs e) {
			this.raise_T16CheckedChanged(this, e);
		}

		private void whSelectButton_ButtonClick(object sender, EventArgs e) {
			if (this.eventStarted) {
				// Each click flips the orientation flag on sizePanel, and the button image is
				// re-read from sizePanel so it matches the new state.
				this.sizePanel.IsHSelectBusduct = !this.sizePanel.IsHSelectBusduct;
				this.whSelectButton.ButtonImageKey = this.sizePanel.WhSelectButtonImageKey;

				raise_BusDuctWhSelectButtonClicked(this, e);
			}
		}
		
		private void rackCoverTypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			raise_RackCoverTypeChanged(this, e);
		}

		private void wiringMaterialValueBox_DrawTitle(object sender, DrawItemEventArgs e) {
			ValueBox valueBox;

			Rectangle rect = e.Bounds;
			Rectangle bounds = e.Bounds;
			// Only the top half of the item bounds is used, so the title occupies the upper line
			// of the two-line box.
			rect.Height = bounds.Height / 2;
			Color foreColor = this.wiringMaterialValueBox.ForeColor;
			valueBox = this.wiringMaterialValueBox;
			ControlPaint.DrawTextItem(e.Graphics, valueBox.Title, e.Font, rect, foreColor);
			GC.KeepAlive(this);
		}
		
		private void wiringMaterialValueBox_DropDown(object sender, EventArgs e) {
			// OwnerDropDown stays true while the popup is open and is reset only by
			// DropDownFormTreeView_Closed.
			this.wiringMaterialValueBox.OwnerDropDown = true;

			StringCollection mats = new StringCollection();
			for (int i = 0; i < this.wiringMaterialValueBox.Items.Count; i++) {
				if (this.wiringMaterialValueBox.Items[i] is WiringMaterialInfo) {
					var info = this.wiringMaterialValueBox.Items[i] as WiringMaterialInfo;
					mats.Add(info.GetCableValueBoxDropDownName());
				}
			}

			// ownerID stays 0 when nothing, or a non-WiringMaterialInfo item, is selected, and
			// that value is what the tree view receives.
			int ownerID = 0;
			if (this.wiringMaterialValueBox.SelectedItem is WiringMaterialInfo) {
				var info = this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
				ownerID = (int)info.ID;
			}

			var dropDownViewer = new DropDownFormTreeView();
			var boxBounds = this.wiringMaterialValueBox.BoxBounds;
			// BoxBounds is in the box's client coordinates; converting it to screen coordinates
			// lets the popup form position itself under the box.
			var bouns = this.wiringMaterialValueBox.RectangleToScreen(boxBounds);
			dropDownViewer.CalcBounds(bouns);
			dropDownViewer.SetTreeViewNodes(this.sizePanel.ArticleMarkSetting.MaterialCandidate, ownerID);
			// New handlers are attached on every drop-down because a new DropDownFormTreeView is
			// created each time.
			dropDownViewer.Selected += this.DropDownFormTreeView_Selected;
			dropDownViewer.Closed += this.DropDownFormTreeView_Closed;
			dropDownViewer.Show(this);
		}
		
		private void wiringMaterialValueBox_DrawItem(object sender, DrawItemEventArgs e) {
			var title = this.wiringMaterialValueBox.Text;
			var val = "";
			// The text is split on a backslash into an upper and a lower line. For example
			// "Copper\2.0" draws "Copper" on top and "2.0" below. With no backslash, the whole
			// text is the title and the lower line stays empty; any part after a second backslash
			// is not drawn.
			string[] itms = this.wiringMaterialValueBox.Text.Split('\\');
			if (itms != null && itms.Length > 1) {
				title = itms[0];
				val = itms[1];
			}
			ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
			var titleRect = e.Bounds;
			var bds = e.Bounds;
			titleRect.Height = bds.Height / 2;
			if (!string.IsNullOrEmpty(title)) {
				var c = wiringMaterialValueBox.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, title, e.Font, titleRect, c);
			}
			// The same rectangle is moved down by its own height, so the value fills the lower
			// half of the bounds.
			titleRect.Y = bds.Y + titleRect.Height;
			if (!string.IsNullOrEmpty(val)) {
				var c = wiringMaterialValueBox.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, val, e.Font, titleRect, c);
			}
			GC.KeepAlive(this);
		}

		private void DropDownFormTreeView_Selected(object sender, string name) {
			// The chosen name is shown in the box first and then forwarded to sizePanel, which
			// keeps its own copy of the selection.
			this.wiringMaterialValueBox.Text = name;
			this.sizePanel.DropDownFormTreeView_Selected(sender, name);
			GC.KeepAlive(this);
		}
		private void DropDownFormTreeView_Closed(object sender, EventArgs e) {
			this.wiringMaterialValueBox.OwnerDropDown = false;
			GC.KeepAlive(this);
		}

		private void FlowDisplayCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				// Reversing the flow direction only makes sense while flow is shown, so the
				// reverse checkbox follows the display checkbox.
				this.flowReverseCheckBox.Enabled = this.flowDisplayCheckBox.Checked;
				this.insulationAndFlowPanel.FlowDisplay = this.flowDisplayCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}
		private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				this.insulationAndFlowPanel.InsulationAttach = this.insulationCheckBox.Checked;
				// Type and display controls need insulation to be both available and attached.
				// Thickness additionally requires manual mode, since IsAutoInsulation supplies it
				// otherwise. InsulationTypeValueBox_SelectedIndexChanged repeats the thickness
				// rule so both paths agree.
				this.insulationTypeValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
				this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
				this.insulationDisplayCheckBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach;
				GC.KeepAlive(this);
			}
		}
		private void InsulationTypeValueBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				// The selected item's stored value, not its display text, is converted to a
				// boolean that decides whether insulation is automatic.
				this.insulationAndFlowPanel.IsAutoInsulation = StringConvert.ToBoolean(this.insulationTypeValueBox.get_ItemValue(this.insulationTypeValueBox.SelectedIndex));
				this.insulationThicknessValueBox.Enabled = this.insulationAndFlowPanel.InsulationEnable && this.insulationAndFlowPanel.InsulationAttach && !this.insulationAndFlowPanel.IsAutoInsulation;
				GC.KeepAlive(this);
			}
		}
		private void InsulationThicknessValueBox_ValueChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				this.insulationAndFlowPanel.InsulationThickness = this.insulationThicknessValueBox.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void InsulationDisplayCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				this.insulationAndFlowPanel.InsulationDisplay = this.insulationDisplayCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}
		private void flowReverseCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (this.eventStarted && this.insulationAndFlowPanel != null) {
				this.insulationAndFlowPanel.FlowReverse = this.flowReverseCheckBox.Checked;
				GC.KeepAlive(this);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// DestroyFormContext runs inside try so that base.Dispose(true) in finally still
				// releases the control even if teardown throws. Without disposing, only the base
				// class cleanup runs.
				try {
					DestroyFormContext();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
	}

	/// <summary>
	/// Records one step that can be taken back: the connection point it started from (ID, No,
	/// Point, Vector, Viewport, Normal) and the IDs of entities it created.
	/// </summary>
	public class PipingCreateBackInfo {
		private UInt32Collection createdEntityIDs;

		public PipingCreateBackMode BackMode;
		public UInt32 ID;
		public Int16 No;
		public Point Point;
		public Point Vector;
		public Viewport Viewport;
		public Point Normal;

		public PipingCreateBackInfo(UInt32 id, Int16 no, Point point, Point vector, Viewport viewport, Point normal) {
			this.createdEntityIDs = new UInt32Collection();

			// The full constructor always uses UndoRubber. The parameterless one uses UndoOnly,
			// and the mode-only one takes the caller's mode; both of those leave the connection
			// fields empty.
			this.BackMode = PipingCreateBackMode.UndoRubber;
			this.ID = id;
			this.No = no;
			this.Point = point;
			this.Vector = vector;
			this.Viewport = viewport;
			this.Normal = normal;
		}
		public PipingCreateBackInfo(PipingCreateBackMode backmode) {
			this.createdEntityIDs = new UInt32Collection();

			this.BackMode = backmode;
			this.ID = 0;
			this.No = 0;
			this.Point = Point.Empty;
			this.Vector = Point.Empty;
			this.Viewport = null;
			this.Normal = Point.Empty;
			GC.KeepAlive(this);
		}
		public PipingCreateBackInfo() {
			this.createdEntityIDs = new UInt32Collection();

			this.BackMode = PipingCreateBackMode.UndoOnly;
			this.ID = 0;
			this.No = 0;
			this.Point = Point.Empty;
			this.Vector = Point.Empty;
			this.Viewport = null;
			this.Normal = Point.Empty;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the same collection instance that SetCreatedNodes clears and refills, so callers
		/// see later changes.
		/// </summary>
		public UInt32Collection CreatedEntityIDs {
			get {
				return createdEntityIDs;
			}
		}
		
		public void SetCreatedNodes(List<ContainerNode> nodes) {
			// The list is replaced, not merged. Nodes with ID 0 are skipped and repeats are
			// dropped while first-seen order is kept: node IDs 5, 0, 5, 7 give [5, 7]. A null list
			// throws at the foreach.
			this.createdEntityIDs.Clear();
			foreach (var node in nodes) {
				if (node.ID != 0 && !this.createdEntityIDs.Contains(node.ID)) {
					this.createdEntityIDs.Add(node.ID);
				}
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Holds the current shape (ShapePath, ShapeType) next to the shape to change to
	/// (ChangeShapeType, ChangeShapePath, ChangeSubsetID, ChangeChainedItems). Unset fields keep
	/// the language defaults: false, null or 0.
	/// </summary>
	public class PipingCreateTypeChangeInfo {
		public Boolean Enabled;
		public Boolean Reverse;
		public Boolean UseSaddle; 
		public String ShapePath;
		public String ShapeType;
		public SettingsProvider DuctJointData;
		public String ChangeShapeType;
		public String ChangeShapePath;
		public UInt32 ChangeSubsetID;
		public ChainedItems ChangeChainedItems;
	}

	/// <summary>
	/// Plain field container linking a parts subset and key to a shape; Enabled is false until a
	/// caller sets it.
	/// </summary>
	public class PipingCreateTypePathInfo {
		public Boolean Enabled;
		public UInt32 PartsSubSetID; 
		public String KeyType;
		public String KeyPath; 
		public String ShapePath;
		public String ShapeType;
		public SettingsProvider DuctJointData;
	}

	/// <summary>
	/// Plain field container for a named destination with its path, shape type, height and angle.
	/// </summary>
	public class PipingCreateDestinationInfo {
		public Boolean Enabled;
		public String Name;
		public String Path;
		public String ShapeType;
		public Double Height;
		public Double Angle;
	}

	/// <summary>
	/// Holds the container, base point and direction, and connection ID and number needed to cancel
	/// a step, plus the route text entity and its flags.
	/// </summary>
	public class PipingCreateCancelInfo {
		public Boolean Enabled;
		public Container Container;
		public Point BasePoint;
		public Point BaseVector;
		public UInt32 ConnectID;
		public Int16 ConnectNo;
		public RouteInfomationText TextEntity;
		public Boolean TextFlag;
		public Boolean PlaneView;
	}
}
