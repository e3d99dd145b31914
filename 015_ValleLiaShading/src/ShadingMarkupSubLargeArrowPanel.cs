/*
 * A WinForms panel that holds the settings of a large-arrow shading markup: pen and back colors,
 * fill, pen width, arrow length, arrow width, line width and an angle-revision option. It works in
 * two modes. In drawing mode, StartDrawingMode loads values from Application.Parameters under
 * "ShadingMarkup.*" keys and EndDrawingMode writes them back under the same keys. In edit mode,
 * StartEditMode fills the controls from the given markup items, and each later control change
 * raises ParameterChanged with a name and a string value. The shared editMode flag decides whether
 * the change handlers report at all, and each Start call shows the panel while its matching End
 * call hides it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Shading
{
	public class ShadingMarkupSubLargeArrowPanel : UserControl, IMarkupSubPanel
	{
		/// <summary>
		/// Raised only while editMode is true, with one of the names "Color", "BackColor", "Fill",
		/// "PenWidth", "ArrowWidth", "ArrowLength" or "LineWidth" and the control's current value
		/// as a string; the revise controls never raise it.
		/// </summary>
		public event MarkupItemParameterChangedEventHandler ParameterChanged;

		// variables
		private ValleLia.Forms.Controls.ValueBox penWidthComboBox;
		private ValleLia.Forms.Controls.RGBColorButton penBackColorButton;
		private ValleLia.Forms.Controls.RGBColorButton penColorButton;
		private CheckBox fillCheckBox;
		private ValleLia.Forms.Controls.ValueBox lineWidthTextBox;
		private ValleLia.Forms.Controls.ValueBox arrowLengthTextBox;
		private ValleLia.Forms.Controls.ValueBox arrowWidthTextBox;
		private GroupBox reviseGroupBox;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private ValleLia.Forms.Controls.ValueBox reviseAngleComboBox;
		private ValleLia.Forms.Controls.FlatComboBox reviseModeComboBox;
		private CheckBox reviseCheckBox;
		private ToolTip toolTip1;
		private IContainer components = null;

		/// <summary>
		/// True from the end of StartEditMode until EndEditMode and gates every ParameterChanged
		/// raise; setting it through EditMode does not show or hide the revise controls the way the
		/// Start and End methods do.
		/// </summary>
		private bool editMode;

		// properties
		public bool EditMode
		{
			get { return editMode; }
			set { editMode = value; }
		}

		public uint PenColor
		{
			get { return penColorButton.SelectedColor; }
			set { penColorButton.SelectedColor = value; }
		}

		public uint PenBackColor
		{
			get { return penBackColorButton.SelectedColor; }
			set { penBackColorButton.SelectedColor = value; }
		}

		public bool FillMode
		{
			// In WinForms, Checked is true for the Indeterminate state as well as for Checked, so
			// a mixed state reads as true here.
			get { return fillCheckBox.Checked; }
			set
			{
				// Only Checked or Unchecked is set from here; Indeterminate comes only from
				// StartEditMode.
				CheckState checkState = value == false ? CheckState.Unchecked : CheckState.Checked;
				fillCheckBox.CheckState = checkState;
			}
		}

		public float PenWidth
		{
			get { return penWidthComboBox.ValueSingle; }
			set { penWidthComboBox.ValueSingle = value; }
		}

		public float LargeArrowLength
		{
			get { return arrowLengthTextBox.ValueSingle; }
			set { arrowLengthTextBox.ValueSingle = value; }
		}

		public float LargeArrowWidth
		{
			get { return arrowWidthTextBox.ValueSingle; }
			set { arrowWidthTextBox.ValueSingle = value; }
		}

		public float LargeArrowLineWidth
		{
			get { return lineWidthTextBox.ValueSingle; }
			set { lineWidthTextBox.ValueSingle = value; }
		}

		public bool Revise
		{
			get { return reviseCheckBox.Checked; }
			set { reviseCheckBox.Checked = value; }
		}

		public float ReviseAngle
		{
			get { return reviseAngleComboBox.ValueSingle; }
			set { reviseAngleComboBox.ValueSingle = value; }
		}

		public int ReviseMode
		{
			get { return reviseModeComboBox.Selected; }
			set { reviseModeComboBox.Selected = value; }
		}

		// constructors
		public ShadingMarkupSubLargeArrowPanel()
		{
			InitializeComponent();

			// Runs after InitializeComponent so every child control already exists when the font
			// is applied.
			Application.DpiHelper.SetupDefaultFont(this);

			ValueList valueList;
			const string revieValueKey = "ReviseAngle";
			// When the named list is missing, the drop-down keeps no preset items and still
			// accepts typed values.
			valueList = Application.ValueLists[revieValueKey];
			if (valueList != null) reviseAngleComboBox.Items.AddRange(valueList.GetValueArray());

			const string penWidthValueKey = "PenWidthShadingMarkup";
			valueList = Application.ValueLists[penWidthValueKey];
			if (valueList != null) penWidthComboBox.Items.AddRange(valueList.GetValueArray());

			// Starts hidden and fills its parent; only the Start methods make it visible.
			Visible = false;
			Dock = DockStyle.Fill;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components owns toolTip1, so disposing it releases the tooltip.
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		// initialization (required by .NET)
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ShadingMarkupSubLargeArrowPanel ) );
			this.penWidthComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.penBackColorButton = new ValleLia.Forms.Controls.RGBColorButton();
			this.penColorButton = new ValleLia.Forms.Controls.RGBColorButton();
			this.fillCheckBox = new System.Windows.Forms.CheckBox();
			this.lineWidthTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.arrowLengthTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.arrowWidthTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.reviseGroupBox = new System.Windows.Forms.GroupBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.reviseAngleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.reviseModeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.reviseCheckBox = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
			this.reviseGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// penWidthComboBox
			// 
			resources.ApplyResources( this.penWidthComboBox, "penWidthComboBox" );
			this.penWidthComboBox.Name = "penWidthComboBox";
			this.penWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			this.penWidthComboBox.TextChanged += new System.EventHandler( this.PenWidthComboBox_TextChanged );
			// 
			// penBackColorButton
			// 
			resources.ApplyResources( this.penBackColorButton, "penBackColorButton" );
			this.penBackColorButton.Name = "penBackColorButton";
			this.penBackColorButton.RecentKey = "ShadingMarkup";
			this.penBackColorButton.SelectedColor = ((uint)(0u));
			this.toolTip1.SetToolTip( this.penBackColorButton, resources.GetString( "penBackColorButton.ToolTip" ) );
			this.penBackColorButton.SelectedColorChanged += new System.EventHandler( this.PenBackColorButton_SelectedColorChanged );
			// 
			// penColorButton
			// 
			this.penColorButton.EnabledZeroColor = false;
			resources.ApplyResources( this.penColorButton, "penColorButton" );
			this.penColorButton.Name = "penColorButton";
			this.penColorButton.RecentKey = "ShadingMarkup";
			this.penColorButton.SelectedColor = ((uint)(0u));
			this.toolTip1.SetToolTip( this.penColorButton, resources.GetString( "penColorButton.ToolTip" ) );
			this.penColorButton.SelectedColorChanged += new System.EventHandler( this.PenColorButton_SelectedColorChanged );
			// 
			// fillCheckBox
			// 
			resources.ApplyResources( this.fillCheckBox, "fillCheckBox" );
			this.fillCheckBox.Name = "fillCheckBox";
			this.fillCheckBox.UseVisualStyleBackColor = true;
			this.fillCheckBox.CheckedChanged += new System.EventHandler( this.FillCheckBox_CheckedChanged );
			// 
			// lineWidthTextBox
			// 
			resources.ApplyResources( this.lineWidthTextBox, "lineWidthTextBox" );
			this.lineWidthTextBox.Name = "lineWidthTextBox";
			this.lineWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			this.lineWidthTextBox.TextChanged += new System.EventHandler( this.LineWidthTextBox_TextChanged );
			// 
			// arrowLengthTextBox
			// 
			resources.ApplyResources( this.arrowLengthTextBox, "arrowLengthTextBox" );
			this.arrowLengthTextBox.Name = "arrowLengthTextBox";
			this.arrowLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			this.arrowLengthTextBox.TextChanged += new System.EventHandler( this.ArrowLengthTextBox_TextChanged );
			// 
			// arrowWidthTextBox
			// 
			resources.ApplyResources( this.arrowWidthTextBox, "arrowWidthTextBox" );
			this.arrowWidthTextBox.Name = "arrowWidthTextBox";
			this.arrowWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			this.arrowWidthTextBox.TextChanged += new System.EventHandler( this.ArrowWidthTextBox_TextChanged );
			// 
			// reviseGroupBox
			// 
			this.reviseGroupBox.Controls.Add( this.helpIcon1 );
			this.reviseGroupBox.Controls.Add( this.reviseAngleComboBox );
			this.reviseGroupBox.Controls.Add( this.reviseModeComboBox );
			resources.ApplyResources( this.reviseGroupBox, "reviseGroupBox" );
			this.reviseGroupBox.Name = "reviseGroupBox";
			this.reviseGroupBox.TabStop = false;
			// 
			// helpIcon1
			// 
			resources.ApplyResources( this.helpIcon1, "helpIcon1" );
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "ShadingMarkupPanel1";
			// 
			// reviseAngleComboBox
			// 
			resources.ApplyResources( this.reviseAngleComboBox, "reviseAngleComboBox" );
			this.reviseAngleComboBox.Name = "reviseAngleComboBox";
			this.reviseAngleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.reviseAngleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			// 
			// reviseModeComboBox
			// 
			resources.ApplyResources( this.reviseModeComboBox, "reviseModeComboBox" );
			this.reviseModeComboBox.ItemImageKeyArray = new string[0];
			this.reviseModeComboBox.ItemWidth = 60;
			this.reviseModeComboBox.Name = "reviseModeComboBox";
			this.reviseModeComboBox.Selected = 0;
			// 
			// reviseCheckBox
			// 
			resources.ApplyResources( this.reviseCheckBox, "reviseCheckBox" );
			this.reviseCheckBox.Checked = true;
			this.reviseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.reviseCheckBox.Name = "reviseCheckBox";
			this.reviseCheckBox.UseVisualStyleBackColor = true;
			this.reviseCheckBox.CheckedChanged += new System.EventHandler( this.ReviseCheckBox_CheckedChanged );
			// 
			// $this
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add( this.reviseCheckBox );
			this.Controls.Add( this.lineWidthTextBox );
			this.Controls.Add( this.arrowLengthTextBox );
			this.Controls.Add( this.arrowWidthTextBox );
			this.Controls.Add( this.penWidthComboBox );
			this.Controls.Add( this.penBackColorButton );
			this.Controls.Add( this.penColorButton );
			this.Controls.Add( this.fillCheckBox );
			this.Controls.Add( this.reviseGroupBox );
			this.Name = "ShadingMarkupSubLargeArrowPanel";
			this.reviseGroupBox.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		// public virtual functions
		public virtual void StartDrawingMode()
		{
			// Each value falls back to the given default when its key is absent; editMode is false
			// here outside edit mode, so these assignments raise no ParameterChanged.
			const string penColorKey = "ShadingMarkup.PenColor";
			PenColor = Application.Parameters.GetUInt32(penColorKey, 0xffff0000);
			const string penBackColorKey = "ShadingMarkup.PenBackColor";
			PenBackColor = Application.Parameters.GetUInt32(penBackColorKey, 0xffffffff);
			const string modeKey = "ShadingMarkup.FillMode";
			FillMode = Application.Parameters.GetBoolean(modeKey, false);
			const string penWidthKey = "ShadingMarkup.PenWidth";
			PenWidth = Application.Parameters.GetSingle(penWidthKey, 1.5f);
			const string LargeArrowLengthKey = "ShadingMarkup.LargeArrowLength";
			LargeArrowLength = Application.Parameters.GetSingle(LargeArrowLengthKey, 10.0f);
			const string LargeArrowWidthKey = "ShadingMarkup.LargeArrowWidth";
			LargeArrowWidth = Application.Parameters.GetSingle(LargeArrowWidthKey, 10.0f);
			const string LargeArrowLineWidthKey = "ShadingMarkup.LargeArrowLineWidth";
			LargeArrowLineWidth = Application.Parameters.GetSingle(LargeArrowLineWidthKey, 5.0f);
			const string reviseKey = "ShadingMarkup.Revise";
			// Setting Revise to false fires ReviseCheckBox_CheckedChanged, because the box starts
			// checked, and that handler disables the angle and mode boxes.
			Revise = Application.Parameters.GetBoolean(reviseKey, true);
			const string reviseAngleKey = "ShadingMarkup.ReviseAngle";
			ReviseAngle = Application.Parameters.GetSingle(reviseAngleKey, 15.0f);
			const string reviseModeKey = "ShadingMarkup.ReviseMode";
			ReviseMode = Application.Parameters.GetInt32(reviseModeKey, 0);
			Visible = true;
		}

		public virtual void EndDrawingMode()
		{
			// Uses the same keys StartDrawingMode reads, so the next drawing session restores
			// these values.
			const string penColorKey = "ShadingMarkup.PenColor";
			Application.Parameters.set_UInt32(penColorKey, PenColor);
			const string penBackColorKey = "ShadingMarkup.PenBackColor";
			Application.Parameters.set_UInt32(penBackColorKey, PenBackColor);
			const string fillModeKey = "ShadingMarkup.FillMode";
			Application.Parameters.set_Boolean(fillModeKey, FillMode);
			const string penWidthKey = "ShadingMarkup.PenWidth";
			Application.Parameters.set_Single(penWidthKey, PenWidth);
			var LargeArrowLengthKey = "ShadingMarkup.LargeArrowLength";
			Application.Parameters.set_Single(LargeArrowLengthKey, LargeArrowLength);
			var LargeArrowWidthKey = "ShadingMarkup.LargeArrowWidth";
			Application.Parameters.set_Single(LargeArrowWidthKey, LargeArrowWidth);
			var LargeArrowLineWidthKey = "ShadingMarkup.LargeArrowLineWidth";
			Application.Parameters.set_Single(LargeArrowLineWidthKey, LargeArrowLineWidth);
			const string reviseKey = "ShadingMarkup.Revise";
			Application.Parameters.set_Boolean(reviseKey, Revise);
			const string reviseAngleKey = "ShadingMarkup.ReviseAngle";
			Application.Parameters.set_Single(reviseAngleKey, ReviseAngle);
			const string reviseModeKey = "ShadingMarkup.ReviseMode";
			Application.Parameters.set_Int32(reviseModeKey, ReviseMode);
			Visible = false;
		}

		/// <summary>
		/// A null from GetParameter leaves the matching control blank: an empty color selection,
		/// empty text, or Indeterminate for the fill box.
		/// </summary>
		public virtual void StartEditMode(MarkupItems markupItems)
		{
			string parameter;
			parameter = markupItems.GetParameter("Color");
			if (parameter == null)
			{
				penColorButton.SelectedEmpty = true;
			}
			else
			{
				penColorButton.SelectedColor = Math.StringConvert.ToUInt32(parameter);
			}
			parameter = markupItems.GetParameter("BackColor");
			if (parameter == null)
			{
				penBackColorButton.SelectedEmpty = true;
			}
			else
			{
				penBackColorButton.SelectedColor = Math.StringConvert.ToUInt32(parameter);
			}
			parameter = markupItems.GetParameter("PenWidth");
			if (parameter == null)
			{
				penWidthComboBox.Text = string.Empty;
			}
			else
			{
				penWidthComboBox.ValueSingle = Math.StringConvert.ToSingle(parameter);
			}
			parameter = markupItems.GetParameter("Fill");
			if (parameter == null)
			{
				fillCheckBox.CheckState = CheckState.Indeterminate;
			}
			else
			{
				CheckState checkState = Math.StringConvert.ToBoolean(parameter) == false ? CheckState.Unchecked : CheckState.Checked;
				fillCheckBox.CheckState = checkState;
			}
			parameter = markupItems.GetParameter("ArrowLength");
			if (parameter == null)
			{
				arrowLengthTextBox.Text = string.Empty;
			}
			else
			{
				arrowLengthTextBox.ValueSingle = Math.StringConvert.ToSingle(parameter);
			}
			parameter = markupItems.GetParameter("ArrowWidth");
			if (parameter == null)
			{
				arrowWidthTextBox.Text = string.Empty;
			}
			else
			{
				arrowWidthTextBox.ValueSingle = Math.StringConvert.ToSingle(parameter);
			}
			parameter = markupItems.GetParameter("LineWidth");
			if (parameter == null)
			{
				lineWidthTextBox.Text = string.Empty;
			}
			else
			{
				lineWidthTextBox.ValueSingle = Math.StringConvert.ToSingle(parameter);
			}
			// The revise controls are hidden because edit mode neither reads them from the items
			// nor reports them.
			reviseGroupBox.Visible = false;
			reviseCheckBox.Visible = false;
			// Set only after all controls are filled, so the change events fired while filling do
			// not report through ParameterChanged, assuming editMode was false on entry.
			editMode = true;
			Visible = true;
		}

		public virtual void EndEditMode()
		{
			// Restores the revise controls for drawing mode; nothing is written to
			// Application.Parameters here.
			reviseGroupBox.Visible = true;
			reviseCheckBox.Visible = true;
			editMode = false;
			Visible = false;
		}

		// events
		private void PenColorButton_SelectedColorChanged(object sender, System.EventArgs e)
		{
			if (editMode)
			{
				var propertyName = "Color";
				// The color goes out as the decimal string of the uint.
				if (ParameterChanged != null) ParameterChanged(propertyName, penColorButton.SelectedColor.ToString());
			}
		}

		private void PenBackColorButton_SelectedColorChanged(object sender, System.EventArgs e)
		{
			// The ternary applies to the whole && expression, so the fill box is disabled only
			// when a back color is chosen and equals 0. For example, with SelectedEmpty true it
			// stays enabled; with a non-empty color 0 it is disabled. This runs in every mode, not
			// only in edit mode.
			fillCheckBox.Enabled = !penBackColorButton.SelectedEmpty && penBackColorButton.SelectedColor == 0 ? false : true;
			if (editMode)
			{
				var propertyName = "BackColor";
				if (ParameterChanged != null) ParameterChanged(propertyName, penBackColorButton.SelectedColor.ToString());
			}
		}

		private void FillCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (editMode)
			{
				var propertyName = "Fill";
				// bool.ToString yields "True" or "False".
				if (ParameterChanged != null) ParameterChanged(propertyName, fillCheckBox.Checked.ToString());
			}
		}

		private void PenWidthComboBox_TextChanged(object sender, System.EventArgs e)
		{

			if (editMode)
			{
				var propertyName = "PenWidth";
				// TextChanged fires on every keystroke, so each partial entry reports whatever
				// ValueSingle gives at that moment, formatted with the current culture.
				if (ParameterChanged != null) ParameterChanged(propertyName, penWidthComboBox.ValueSingle.ToString());
			}
		}

		private void ArrowWidthTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (editMode)
			{
				var propertyName = "ArrowWidth";
				if (ParameterChanged != null) ParameterChanged(propertyName, arrowWidthTextBox.ValueSingle.ToString());
			}
		}

		private void ArrowLengthTextBox_TextChanged(object sender, System.EventArgs e)
		{

			if (editMode)
			{
				var propertyName = "ArrowLength";
				if (ParameterChanged != null) ParameterChanged(propertyName, arrowLengthTextBox.ValueSingle.ToString());
			}
		}

		private void LineWidthTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (editMode)
			{
				var propertyName = "LineWidth";
				if (ParameterChanged != null) ParameterChanged(propertyName, lineWidthTextBox.ValueSingle.ToString());
			}
		}

		private void ReviseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Both revise boxes simply follow the check box; no parameter change is reported for
			// them.
			reviseAngleComboBox.Enabled = reviseCheckBox.Checked;
			reviseModeComboBox.Enabled = reviseCheckBox.Checked;
		}
	}
}
