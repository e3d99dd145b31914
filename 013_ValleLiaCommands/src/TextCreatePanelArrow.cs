/*
 * A panel for choosing a text leader line and a text decoration, which keeps its state both in its
 * controls and in a held ArrowData for the arrow sizes. AcquireParameters must run first: it fills
 * the decoration list, loads every saved value for the command id, and creates arrowData.
 * UpdateParameters writes the same values back. The arrow sizes and the first-line-base flag are
 * not edited on the panel; the size button opens a TextCreatePanelArrowDropDown, and its values
 * are copied back when it closes. Toggling the line check box or the line style raises
 * PanelChanged or ArrowChanged for the host.
 */
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using System;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
	public class TextCreatePanelArrow : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Raised with null sender and args whenever the create-line check box toggles, and also by
		/// the forced call at the end of AcquireParameters.
		/// </summary>
		public event EventHandler PanelChanged;
		/// <summary>
		/// Raised with null sender and args when the line style selection in arrowComboBox changes.
		/// </summary>
		public event EventHandler ArrowChanged;
		private System.Windows.Forms.CheckBox checkBoxCreateLine;
		private FlatButton buttonArrowSize;
		private EdgeMarkComboBox edgeMarkComboBox1;
		private ComboBoxWithHeadline comboBoxDecoration;
		private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
		private FlatComboBox arrowComboBox;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Not bound to any control on this panel; it is edited only through the drop-down's check
		/// box and is persisted with the other parameters.
		/// </summary>
		public bool IsFirstLineBase;
		/// <summary>
		/// Holds the arrow sizes, which have no control on this panel. It is null until
		/// AcquireParameters or the Arrow setter runs, and Arrow's getter, UpdateParameters and the
		/// drop-down handlers all dereference it.
		/// </summary>
		private ArrowData arrowData = null;
		/// <summary>
		/// The currently open drop-down, if there is one; it is cleared when that drop-down closes.
		/// </summary>
		private TextCreatePanelArrowDropDown dlg = null;
		private string cmdID;

		public TextCreatePanelArrow(string id)
		{
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				cmdID = id;
				Text = "引出し線と装飾";
				ValleLia.Tools.ValueList valueList = Application.ValueLists["TextCreateContext.arrowComboBox"];
				// Line style names come from the value list; if the list is missing, the combo
				// stays empty.
				if (valueList != null)
					arrowComboBox.Items.AddRange(valueList.GetNameArray());
				Application.ToolTip.Set(buttonArrowSize, "TextCreatePanelArrow.buttonArrowSize", 2);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCreatePanelArrow));
			this.checkBoxCreateLine = new System.Windows.Forms.CheckBox();
			this.buttonArrowSize = new FlatButton();
			this.edgeMarkComboBox1 = new EdgeMarkComboBox();
			this.comboBoxDecoration = new ComboBoxWithHeadline();
			this.textBoxWithHeadlineDecorationSize = new TextBoxWithHeadline();
			this.arrowComboBox = new FlatComboBox();
			this.SuspendLayout();
			// 
			// checkBoxCreateLine
			// 
			resources.ApplyResources(this.checkBoxCreateLine, "checkBoxCreateLine");
			this.checkBoxCreateLine.Checked = true;
			this.checkBoxCreateLine.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCreateLine.Name = "checkBoxCreateLine";
			this.checkBoxCreateLine.UseVisualStyleBackColor = true;
			this.checkBoxCreateLine.CheckedChanged += new System.EventHandler(this.checkBoxCreateLine_CheckedChanged);
			// 
			// buttonArrowSize
			// 
			resources.ApplyResources(this.buttonArrowSize, "buttonArrowSize");
			this.buttonArrowSize.DropDownButton = true;
			this.buttonArrowSize.Name = "buttonArrowSize";
			this.buttonArrowSize.ShowText = false;
			this.buttonArrowSize.ButtonClick += new System.EventHandler(this.buttonArrowSize_Click);
			// 
			// edgeMarkComboBox1
			// 
			resources.ApplyResources(this.edgeMarkComboBox1, "edgeMarkComboBox1");
			this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
			this.edgeMarkComboBox1.Reverse = false;
			// 
			// comboBoxDecoration
			// 
			resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
			this.comboBoxDecoration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDecoration.Name = "comboBoxDecoration";
			this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.comboBoxDecoration_SelectedIndexChanged);
			this.comboBoxDecoration.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxWithHeadlineDecorationSize
			// 
			resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
			this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
			this.textBoxWithHeadlineDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// arrowComboBox
			// 
			resources.ApplyResources(this.arrowComboBox, "arrowComboBox");
			this.arrowComboBox.ItemImageKeyArray = new string[0];
			this.arrowComboBox.ItemWidth = 60;
			this.arrowComboBox.Name = "arrowComboBox";
			this.arrowComboBox.Selected = 0;
			this.arrowComboBox.SelectedChanged += new System.EventHandler(this.arrowComboBox_SelectedChanged);
			// 
			// TextCreatePanelArrow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.arrowComboBox);
			this.Controls.Add(this.textBoxWithHeadlineDecorationSize);
			this.Controls.Add(this.comboBoxDecoration);
			this.Controls.Add(this.buttonArrowSize);
			this.Controls.Add(this.edgeMarkComboBox1);
			this.Controls.Add(this.checkBoxCreateLine);
			this.Name = "TextCreatePanelArrow";
			this.ResumeLayout(false);

		}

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
			}
		}

		public int DecorationSelectIndex
		{
			get { return comboBoxDecoration.SelectedIndex; }
			set { comboBoxDecoration.SelectedIndex = value; }
		}

		public ArrowData Arrow
		{
			get
			{
				// Copies the current control state into the held object and returns that same
				// instance, so the caller and the panel share it.
				arrowData.IsArrow = IsArrow;
				arrowData.IsPolyline = IsPolyline;
				arrowData.ArrowType = ArrowType;
				return arrowData;
			}
			set
			{
				// The value is cloned so that later edits by the caller don't reach the panel's
				// copy. The three control-backed fields are pushed into the controls, and the
				// sizes arrive through the stored clone.
				ArrowData data = value.Clone();
				this.IsArrow = data.IsArrow;
				this.IsPolyline = data.IsPolyline;
				this.ArrowType = data.ArrowType;
				arrowData = data;
			}
		}

		public DecorationType Decoration
		{
			get
			{
				ValleLia.Tools.ValueList valueList = Application.ValueLists["TextDecoration"];
				if (valueList != null)
				{
					// The combo index is mapped to the value-list entry's value, and that text is
					// parsed as a DecorationType; with no list, the result is None.
					string enumName = valueList.get_ValueOfIndex(comboBoxDecoration.SelectedIndex);
					return StringConvert.ToEnum<DecorationType>(enumName);
				}
				return DecorationType.None;
			}
			set
			{
				ValleLia.Tools.ValueList valueList = Application.ValueLists["TextDecoration"];
				if (valueList != null)
				{
					// Selects the list index whose value text equals the enum name.
					comboBoxDecoration.SelectedIndex = valueList.get_IndexOfValue(value.ToString());
				}
			}
		}

		public double DecorationSize
		{
			get { return textBoxWithHeadlineDecorationSize.ValueDouble; }
			set { textBoxWithHeadlineDecorationSize.ValueDouble = value; }
		}

		public EdgeMark.Type ArrowType
		{
			get { return StringConvert.ToEnum<EdgeMark.Type>(edgeMarkComboBox1.SelectedEdgeMarkName); }
			set { edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString(); }
		}

		public bool IsArrow
		{
			get
			{
				return this.checkBoxCreateLine.Checked;
			}
			set
			{
				this.checkBoxCreateLine.Checked = value;
			}
		}

		public bool IsPolyline
		{
			get
			{
				// Index 1 of the line style combo means polyline; any other index reads as false.
				return arrowComboBox.Selected == 1;
			}
			set
			{
				if (value)
				{
					arrowComboBox.Selected = 1;
				}
				else
				{
					arrowComboBox.Selected = 0;
				}
			}
		}

		public class ArrowData
		{
			public bool IsArrow;
			public bool IsPolyline;
			public EdgeMark.Type ArrowType;
			public double ArrowWidth;
			public double ArrowLength;
			public double ArrowDiameter;

			public ArrowData Clone()
			{
				ArrowData v = new ArrowData();
				v.IsArrow = IsArrow;
				v.IsPolyline = IsPolyline;
				v.ArrowType = ArrowType;
				v.ArrowWidth = ArrowWidth;
				v.ArrowLength = ArrowLength;
				v.ArrowDiameter = ArrowDiameter;
				return v;
			}
		}

		public virtual void AcquireParameters()
		{
			ValleLia.Tools.ValueList valueList = Application.ValueLists["TextDecoration"];
			if (valueList != null)
			{
				// The decoration items must be filled before Decoration is assigned, because its
				// setter selects an index in this list.
				comboBoxDecoration.Items.AddRange(valueList.GetNameArray());
			}
			this.Decoration = Application.Parameters.GetEnum(cmdID + ".TextCreatePanelArrow.Decoration", DecorationType.None);
			this.DecorationSize = Application.Parameters.GetDouble(cmdID + ".DecorationSize", 10.0);
			this.IsArrow = Application.Parameters.GetBoolean(cmdID + ".TextCreatePanelArrow.IsArrow", false);
			this.IsPolyline = Application.Parameters.GetBoolean(cmdID + ".TextCreatePanelArrow.IsPolyline", false);
			this.ArrowType = Application.Parameters.GetEnum(cmdID + ".TextCreatePanelArrow.ArrowType", EdgeMark.Type.Triangle);
			// A fresh ArrowData is created here. Its IsArrow, IsPolyline and ArrowType fields stay
			// at their defaults until Arrow's getter refreshes them from the controls.
			arrowData = new ArrowData();
			arrowData.ArrowWidth = Application.Parameters.GetDouble(cmdID + ".TextCreatePanelArrow.ArrowWidth", 2.0);
			arrowData.ArrowLength = Application.Parameters.GetDouble(cmdID + ".TextCreatePanelArrow.ArrowLength", 3.0);
			arrowData.ArrowDiameter = Application.Parameters.GetDouble(cmdID + ".TextCreatePanelArrow.ArrowDiameter", 1.5);
			this.IsFirstLineBase = Application.Parameters.GetBoolean(cmdID + ".TextCreatePanelArrow.IsFirstLineBase", true);
			// Assigning Checked its current value raises no CheckedChanged, so the handler is
			// called directly. This syncs the enabled state of the dependent controls and raises
			// PanelChanged.
			checkBoxCreateLine_CheckedChanged(null, null);
		}

		public virtual void UpdateParameters()
		{
			// Needs arrowData to be set, so AcquireParameters or the Arrow setter must have run
			// first.
			Application.Parameters.SetValue(cmdID + ".TextCreatePanelArrow.Decoration", this.Decoration);
			Application.Parameters.set_Boolean(cmdID + ".TextCreatePanelArrow.IsArrow", this.IsArrow);
			Application.Parameters.set_Boolean(cmdID + ".TextCreatePanelArrow.IsPolyline", this.IsPolyline);
			Application.Parameters.SetValue(cmdID + ".TextCreatePanelArrow.ArrowType", this.ArrowType);
			Application.Parameters.set_Double(cmdID + ".TextCreatePanelArrow.ArrowWidth", arrowData.ArrowWidth);
			Application.Parameters.set_Double(cmdID + ".TextCreatePanelArrow.ArrowLength", arrowData.ArrowLength);
			Application.Parameters.set_Double(cmdID + ".TextCreatePanelArrow.ArrowDiameter", arrowData.ArrowDiameter);
			Application.Parameters.set_Double(cmdID + ".DecorationSize", this.DecorationSize);
			Application.Parameters.set_Boolean(cmdID + ".TextCreatePanelArrow.IsFirstLineBase", this.IsFirstLineBase);
		}

		private void buttonArrowSize_Click(object sender, EventArgs e)
		{
			dlg = new TextCreatePanelArrowDropDown();
			// Showing the check box first lets the drop-down grow its height, so the size read
			// below already includes the check box.
			dlg.ShowFirstLineBaseCheckBox = true;
			dlg.CheckedFirstLineBaseCheckBox = IsFirstLineBase;
			// The line-base choice can be edited only when no decoration is selected.
			dlg.EnabledFirstLineBaseCheckBox = (this.Decoration == DecorationType.None);
			dlg.DropDownClosed += new EventHandler(OnDropDownClosed);
			// チェックボックス表示時のダイアログの表示位置
			Size size = dlg.Size;
			// The button bounds are in this control's coordinates and are converted to screen
			// coordinates before placement.
			Rectangle r = buttonArrowSize.Bounds;
			// Compute drop-down size and position
			Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(r), size);
			dlg.Bounds = bounds;

			dlg.ArrowWidth = arrowData.ArrowWidth;
			dlg.ArrowLength = arrowData.ArrowLength;
			dlg.ArrowDiameter = arrowData.ArrowDiameter;
			// Setting the type enables only the size boxes that this type uses.
			dlg.ArrowType = this.ArrowType;
			// Shown modeless with this panel as owner; the edited values come back through
			// OnDropDownClosed.
			dlg.Show(this);
		}

		private void OnDropDownClosed(object sender, EventArgs e)
		{
			if (dlg != null)
			{
				// Copies the edited values back whether the drop-down was closed with Enter or
				// with Escape.
				arrowData.ArrowWidth = dlg.ArrowWidth;
				arrowData.ArrowLength = dlg.ArrowLength;
				arrowData.ArrowDiameter = dlg.ArrowDiameter;
				IsFirstLineBase = dlg.CheckedFirstLineBaseCheckBox;
			}
			// Cleared so that the next button click starts with a new drop-down.
			dlg = null;
		}

		private void checkBoxCreateLine_CheckedChanged(object sender, EventArgs e)
		{
			bool createLine = this.checkBoxCreateLine.Checked;
			// The edge mark, size button and line style can be used only while a leader line will
			// be created.
			this.edgeMarkComboBox1.Enabled = createLine;
			this.buttonArrowSize.Enabled = createLine;
			this.arrowComboBox.Enabled = createLine;
			if (PanelChanged != null)
				PanelChanged(null, null);
		}

		private void comboBoxDecoration_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The size applies only to the Straight decoration; with no value list, Decoration
			// reads None and the box stays disabled.
			this.textBoxWithHeadlineDecorationSize.Enabled = (Decoration == DecorationType.Straight);
		}

		private void arrowComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (ArrowChanged != null)
				ArrowChanged(null, null);
		}
	}
}
