/*
 * A WinForms sub-panel for editing arrow markup settings: pen color, background color, pen width,
 * start and end arrow styles, arrow length, width and diameter, and angle revise options. It has
 * two modes. In drawing mode, StartDrawingMode loads the settings from Application.Parameters and
 * EndDrawingMode writes them back. In edit mode, StartEditMode loads the values from a MarkupItems
 * and hides the revise controls. While editMode is true, the pen and arrow controls report each
 * change through ParameterChanged. The panel is visible only between a Start call and its matching
 * End call, so each Start must be paired with its End.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Shading
{
	/// <summary>
	/// Implements IMarkupSubPanel; it fills its parent and stays hidden until one of the Start
	/// methods shows it.
	/// </summary>
	public class ShadingMarkupSubArrowPanel : System.Windows.Forms.UserControl, IMarkupSubPanel
	{
		private ComboBox endArrowComboBox;
		private ComboBox startArrowComboBox;
		private ValueBox penWidthComboBox;
		private RGBColorButton penBackColorButton;
		private RGBColorButton penColorButton;
		private ValueBox arrowDiameterTextBox;
		private ValueBox arrowLengthTextBox;
		private ValueBox arrowWidthTextBox;
		private GroupBox reviseGroupBox;
		private HelpIcon helpIcon1;
		private ValueBox reviseAngleComboBox;
		private FlatComboBox reviseModeComboBox;
		private CheckBox reviseCheckBox;
		private ToolTip toolTip1;
		private IContainer components;
		/// <summary>
		/// Controls whether control changes are forwarded through ParameterChanged; StartEditMode
		/// sets it and EndEditMode clears it.
		/// </summary>
		private bool editMode;
		
		public ShadingMarkupSubArrowPanel()
		{

			// If any step of construction throws, the partially built controls are disposed before
			// the exception is rethrown.
			try
			{
				//Init of default
				InitializeComponent();	// Required for Windows Form Designer support
				// Runs after InitializeComponent so that the font setup reaches the controls it
				// has just created.
				Application.DpiHelper.SetupDefaultFont(this);
				{
					ValueList array;
					string key;

					key = "ReviseAngle";
					// A missing value list (null) is skipped, leaving that drop-down without
					// preset items instead of failing construction.
					array = Application.ValueLists[key];
					if (array != null)
					{
						this.reviseAngleComboBox.Items.AddRange(array.GetValueArray());
					}

					key = "PenWidthShadingMarkup";
					array = Application.ValueLists[key];
					if (array != null)
					{
						this.penWidthComboBox.Items.AddRange(array.GetValueArray());
					}
				}

				
				// Starts hidden; StartDrawingMode or StartEditMode makes it visible.
				this.Visible = false;
				this.Dock = System.Windows.Forms.DockStyle.Fill;

			}
			catch
			{
				this.Dispose( true );
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components owns toolTip1, so disposing it also releases the tooltip.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingMarkupSubArrowPanel));
			this.endArrowComboBox = new System.Windows.Forms.ComboBox();
			this.startArrowComboBox = new System.Windows.Forms.ComboBox();
			this.penWidthComboBox = new ValueBox();
			this.penBackColorButton = new RGBColorButton();
			this.penColorButton = new RGBColorButton();
			this.arrowDiameterTextBox = new ValueBox();
			this.arrowLengthTextBox = new ValueBox();
			this.arrowWidthTextBox = new ValueBox();
			this.reviseGroupBox = new System.Windows.Forms.GroupBox();
			this.helpIcon1 = new HelpIcon();
			this.reviseAngleComboBox = new ValueBox();
			this.reviseModeComboBox = new FlatComboBox();
			this.reviseCheckBox = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.reviseGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// endArrowComboBox
			// 
			this.endArrowComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.endArrowComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.endArrowComboBox.FormattingEnabled = true;
			this.endArrowComboBox.Items.AddRange(new object[] {
            resources.GetString("endArrowComboBox.Items"),
            resources.GetString("endArrowComboBox.Items1"),
            resources.GetString("endArrowComboBox.Items2"),
            resources.GetString("endArrowComboBox.Items3"),
            resources.GetString("endArrowComboBox.Items4")});
			resources.ApplyResources(this.endArrowComboBox, "endArrowComboBox");
			this.endArrowComboBox.Name = "endArrowComboBox";
			this.endArrowComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ArrowComboBox_DrawItem);
			this.endArrowComboBox.SelectedIndexChanged += new System.EventHandler(this.EndArrowComboBox_SelectedIndexChanged);
			// 
			// startArrowComboBox
			// 
			this.startArrowComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.startArrowComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startArrowComboBox.FormattingEnabled = true;
			this.startArrowComboBox.Items.AddRange(new object[] {
            resources.GetString("startArrowComboBox.Items"),
            resources.GetString("startArrowComboBox.Items1"),
            resources.GetString("startArrowComboBox.Items2"),
            resources.GetString("startArrowComboBox.Items3"),
            resources.GetString("startArrowComboBox.Items4")});
			resources.ApplyResources(this.startArrowComboBox, "startArrowComboBox");
			this.startArrowComboBox.Name = "startArrowComboBox";
			this.startArrowComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ArrowComboBox_DrawItem);
			this.startArrowComboBox.SelectedIndexChanged += new System.EventHandler(this.StartArrowComboBox_SelectedIndexChanged);
			// 
			// penWidthComboBox
			// 
			resources.ApplyResources(this.penWidthComboBox, "penWidthComboBox");
			this.penWidthComboBox.Name = "penWidthComboBox";
			this.penWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			this.penWidthComboBox.TextChanged += new System.EventHandler(this.PenWidthComboBox_TextChanged);
			// 
			// penBackColorButton
			// 
			resources.ApplyResources(this.penBackColorButton, "penBackColorButton");
			this.penBackColorButton.Name = "penBackColorButton";
			this.penBackColorButton.RecentKey = "ShadingMarkup";
			this.penBackColorButton.SelectedColor = ((uint)(0u));
			this.toolTip1.SetToolTip(this.penBackColorButton, resources.GetString("penBackColorButton.ToolTip"));
			this.penBackColorButton.SelectedColorChanged += new System.EventHandler(this.PenBackColorButton_SelectedColorChanged);
			// 
			// penColorButton
			// 
			this.penColorButton.EnabledZeroColor = false;
			resources.ApplyResources(this.penColorButton, "penColorButton");
			this.penColorButton.Name = "penColorButton";
			this.penColorButton.RecentKey = "ShadingMarkup";
			this.penColorButton.SelectedColor = ((uint)(0u));
			this.toolTip1.SetToolTip(this.penColorButton, resources.GetString("penColorButton.ToolTip"));
			this.penColorButton.SelectedColorChanged += new System.EventHandler(this.PenColorButton_SelectedColorChanged);
			// 
			// arrowDiameterTextBox
			// 
			resources.ApplyResources(this.arrowDiameterTextBox, "arrowDiameterTextBox");
			this.arrowDiameterTextBox.Name = "arrowDiameterTextBox";
			this.arrowDiameterTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			this.arrowDiameterTextBox.TextChanged += new System.EventHandler(this.ArrowDiameterTextBox_TextChanged);
			// 
			// arrowLengthTextBox
			// 
			resources.ApplyResources(this.arrowLengthTextBox, "arrowLengthTextBox");
			this.arrowLengthTextBox.Name = "arrowLengthTextBox";
			this.arrowLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			this.arrowLengthTextBox.TextChanged += new System.EventHandler(this.ArrowLengthTextBox_TextChanged);
			// 
			// arrowWidthTextBox
			// 
			resources.ApplyResources(this.arrowWidthTextBox, "arrowWidthTextBox");
			this.arrowWidthTextBox.Name = "arrowWidthTextBox";
			this.arrowWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			this.arrowWidthTextBox.TextChanged += new System.EventHandler(this.ArrowWidthTextBox_TextChanged);
			// 
			// reviseGroupBox
			// 
			this.reviseGroupBox.Controls.Add(this.helpIcon1);
			this.reviseGroupBox.Controls.Add(this.reviseAngleComboBox);
			this.reviseGroupBox.Controls.Add(this.reviseModeComboBox);
			resources.ApplyResources(this.reviseGroupBox, "reviseGroupBox");
			this.reviseGroupBox.Name = "reviseGroupBox";
			this.reviseGroupBox.TabStop = false;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "ShadingMarkupPanel1";
			// 
			// reviseAngleComboBox
			// 
			resources.ApplyResources(this.reviseAngleComboBox, "reviseAngleComboBox");
			this.reviseAngleComboBox.Name = "reviseAngleComboBox";
			this.reviseAngleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.reviseAngleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			// 
			// reviseModeComboBox
			// 
			resources.ApplyResources(this.reviseModeComboBox, "reviseModeComboBox");
			this.reviseModeComboBox.ItemImageKeyArray = new string[0];
			this.reviseModeComboBox.ItemWidth = 60;
			this.reviseModeComboBox.Name = "reviseModeComboBox";
			this.reviseModeComboBox.Selected = 0;
			// 
			// reviseCheckBox
			// 
			resources.ApplyResources(this.reviseCheckBox, "reviseCheckBox");
			this.reviseCheckBox.Checked = true;
			this.reviseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.reviseCheckBox.Name = "reviseCheckBox";
			this.reviseCheckBox.UseVisualStyleBackColor = true;
			this.reviseCheckBox.CheckedChanged += new System.EventHandler(this.ReviseCheckBox_CheckedChanged);
			// 
			// ShadingMarkupSubArrowPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.reviseCheckBox);
			this.Controls.Add(this.arrowDiameterTextBox);
			this.Controls.Add(this.arrowLengthTextBox);
			this.Controls.Add(this.arrowWidthTextBox);
			this.Controls.Add(this.endArrowComboBox);
			this.Controls.Add(this.startArrowComboBox);
			this.Controls.Add(this.penWidthComboBox);
			this.Controls.Add(this.penBackColorButton);
			this.Controls.Add(this.penColorButton);
			this.Controls.Add(this.reviseGroupBox);
			this.Name = "ShadingMarkupSubArrowPanel";
			this.reviseGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Raised with the same keys StartEditMode reads (Color, BackColor, PenWidth,
		/// StartArrowIndex, EndArrowIndex, ArrowLength, ArrowWidth, ArrowDiameter), with values as
		/// strings.
		/// </summary>
		public event MarkupItemParameterChangedEventHandler ParameterChanged;

		private void RaiseParameterChanged(string key, string value)
		{
			// The delegate is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			MarkupItemParameterChangedEventHandler handler = this.ParameterChanged;
			if (handler != null)
			{
				handler(key, value);
			}
		}

		public bool EditMode
		{
			get
			{
				return editMode;
			}
			set
			{
				editMode = value;
			}
		}
		public uint PenColor
		{
			get
			{
				uint value = this.penColorButton.SelectedColor;
				return value;
			}
			set
			{
				this.penColorButton.SelectedColor = value;
			}
		}
		public uint PenBackColor
		{
			get
			{
				uint value = this.penBackColorButton.SelectedColor;
				return value;
			}
			set
			{
				this.penBackColorButton.SelectedColor = value;
			}
		}
		public Single PenWidth
		{
			get
			{
				Single value = this.penWidthComboBox.ValueSingle;
				return value;
			}
			set
			{
				this.penWidthComboBox.ValueSingle = value;
			}
		}
		/// <summary>
		/// An index into the five resource-defined items of startArrowComboBox; -1 means no
		/// selection.
		/// </summary>
		public int StartArrow
		{
			get
			{
				int value = this.startArrowComboBox.SelectedIndex;
				return value;
			}
			set
			{
				this.startArrowComboBox.SelectedIndex = value;
			}
		}
		public int EndArrow
		{
			get
			{
				int value = this.endArrowComboBox.SelectedIndex;
				return value;
			}
			set
			{
				this.endArrowComboBox.SelectedIndex = value;
			}
		}
		public Single ArrowLength
		{
			get
			{
				Single value = this.arrowLengthTextBox.ValueSingle;
				return value;
			}
			set
			{
				this.arrowLengthTextBox.ValueSingle = value;
			}
		}
		public Single ArrowWidth
		{
			get
			{
				Single value = this.arrowWidthTextBox.ValueSingle;
				return value;
			}
			set
			{
				this.arrowWidthTextBox.ValueSingle = value;
			}
		}
		public Single ArrowDiameter
		{
			get
			{
				Single value = this.arrowDiameterTextBox.ValueSingle;
				return value;
			}
			set
			{
				this.arrowDiameterTextBox.ValueSingle = value;
			}
		}
		public bool Revise
		{
			get
			{
				bool value = this.reviseCheckBox.Checked;
				return value;
			}
			set
			{
				this.reviseCheckBox.Checked = value;
			}
		}
		public Single ReviseAngle
		{
			get
			{
				Single value = this.reviseAngleComboBox.ValueSingle;
				return value;
			}
			set
			{
				this.reviseAngleComboBox.ValueSingle = value;
			}
		}
		public int ReviseMode
		{
			get
			{
				int value = this.reviseModeComboBox.Selected;
				return value;
			}
			set
			{
				this.reviseModeComboBox.Selected = value;
			}
		}

		

		/// <summary>
		/// Each setting is read with a fallback default. For example, a missing PenWidth gives 1.5,
		/// StartArrow 1, EndArrow 0, ArrowLength 5, ArrowWidth 4, ArrowDiameter 3, Revise true,
		/// ReviseAngle 15 and ReviseMode 0. Setting the arrow indexes also fires their
		/// SelectedIndexChanged handlers, which update which size boxes are enabled.
		/// </summary>
		public virtual void StartDrawingMode()
		{
			string key;
			key = "ShadingMarkup.PenColor";
			this.PenColor = Application.Parameters.GetUInt32( key, 0xFFFF0000 );
			key = "ShadingMarkup.PenBackColor";
			this.PenBackColor = Application.Parameters.GetUInt32( key, 0xFFFFFFFF );
			key = "ShadingMarkup.PenWidth";
			this.PenWidth = Application.Parameters.GetSingle( key,1.5f );
			key = "ShadingMarkup.StartArrow";
			this.StartArrow = Application.Parameters.GetInt32( key, 1 );
			key = "ShadingMarkup.EndArrow";
			this.EndArrow = Application.Parameters.GetInt32( key, 0 );
			key = "ShadingMarkup.ArrowLength";
			this.ArrowLength = Application.Parameters.GetSingle( key, 5 );
			key = "ShadingMarkup.ArrowWidth";
			this.ArrowWidth = Application.Parameters.GetSingle( key, 4 );
			key = "ShadingMarkup.ArrowDiameter";
			this.ArrowDiameter = Application.Parameters.GetSingle( key, 3 );
			key = "ShadingMarkup.Revise";
			// Assigning Revise fires ReviseCheckBox_CheckedChanged when the value changes, which
			// syncs the enabled state of the angle and mode controls.
			this.Revise = Application.Parameters.GetBoolean( key, true );
			key = "ShadingMarkup.ReviseAngle";
			this.ReviseAngle = Application.Parameters.GetSingle( key,15 );
			key = "ShadingMarkup.ReviseMode";
			this.ReviseMode = Application.Parameters.GetInt32( key,0 );

			this.Visible = true;
		}
		/// <summary>
		/// Writes every value back under the same keys StartDrawingMode reads, so the next drawing
		/// session starts from them; a key added to one method must be added to the other.
		/// </summary>
		public virtual void EndDrawingMode()
		{
			string key;
			key = "ShadingMarkup.PenColor";
			Application.Parameters.set_UInt32( key, this.PenColor );
			key = "ShadingMarkup.PenBackColor";
			Application.Parameters.set_UInt32( key, this.PenBackColor );
			key = "ShadingMarkup.PenWidth";
			Application.Parameters.set_Single( key, this.PenWidth );
			key = "ShadingMarkup.StartArrow";
			Application.Parameters.set_Int32( key, this.StartArrow );
			key = "ShadingMarkup.EndArrow";
			Application.Parameters.set_Int32( key, this.EndArrow );
			key = "ShadingMarkup.ArrowLength";
			Application.Parameters.set_Single( key, this.ArrowLength );
			key = "ShadingMarkup.ArrowWidth";
			Application.Parameters.set_Single( key, this.ArrowWidth );
			key = "ShadingMarkup.ArrowDiameter";
			Application.Parameters.set_Single( key, this.ArrowDiameter );
			key = "ShadingMarkup.Revise";
			Application.Parameters.set_Boolean( key, this.Revise );
			key = "ShadingMarkup.ReviseAngle";
			Application.Parameters.set_Single( key, this.ReviseAngle );
			key = "ShadingMarkup.ReviseMode";
			Application.Parameters.set_Int32( key, this.ReviseMode );

			this.Visible = false;
		}

		/// <summary>
		/// A parameter that comes back null is shown as an empty state rather than a default: the
		/// color button is set to SelectedEmpty, a value box gets empty text, and an arrow combo
		/// gets index -1.
		/// </summary>
		public virtual void StartEditMode(MarkupItems markupItems)
		{
			
			string color			= markupItems.GetParameter("Color");
			string backColor		= markupItems.GetParameter("BackColor");
			string penWidth			= markupItems.GetParameter("PenWidth");
			string startArrowIndex	= markupItems.GetParameter("StartArrowIndex");
			string endArrowIndex	= markupItems.GetParameter("EndArrowIndex");
			string arrowLength		= markupItems.GetParameter("ArrowLength");
			string arrowWidth		= markupItems.GetParameter("ArrowWidth");
			string arrowDiameter	= markupItems.GetParameter("ArrowDiameter");


			// All values are loaded while editMode is still false, so the change events these
			// assignments trigger do not echo back through ParameterChanged.
			if( color==null )	penColorButton.SelectedEmpty = true;
			else penColorButton.SelectedColor = StringConvert.ToUInt32( color );
			if( backColor==null )	penBackColorButton.SelectedEmpty = true;
			else penBackColorButton.SelectedColor = StringConvert.ToUInt32( backColor );

			if (penWidth == null) this.penWidthComboBox.Text = string.Empty;
			else this.PenWidth = StringConvert.ToSingle( penWidth );

			if (startArrowIndex == null) this.startArrowComboBox.SelectedIndex = -1;
			else this.StartArrow = StringConvert.ToInt32( startArrowIndex );
			if (endArrowIndex == null) this.endArrowComboBox.SelectedIndex = -1;
			else this.EndArrow = StringConvert.ToInt32( endArrowIndex );

			if (arrowLength == null) this.arrowLengthTextBox.Text = string.Empty;
			else this.ArrowLength = StringConvert.ToSingle( arrowLength );
			if (arrowWidth == null) this.arrowWidthTextBox.Text = string.Empty;
			else this.ArrowWidth = StringConvert.ToSingle( arrowWidth );
			if (arrowDiameter == null) this.arrowDiameterTextBox.Text = string.Empty;
			else this.ArrowDiameter = StringConvert.ToSingle( arrowDiameter );

			// The revise options are hidden in edit mode, and none of them raises
			// ParameterChanged.
			this.reviseGroupBox.Visible = false;
			this.reviseCheckBox.Visible = false;
			// Set only after all values are loaded; from this point user changes are forwarded.
			this.EditMode = true;
			this.Visible = true;
		}
		/// <summary>
		/// Restores the revise controls hidden by StartEditMode and stops change forwarding.
		/// </summary>
		public virtual void EndEditMode()
		{
			this.reviseGroupBox.Visible = true;
			this.reviseCheckBox.Visible = true;
			this.EditMode = false;
			this.Visible = false;
		}

		/// <summary>
		/// Length and width are enabled when either end has index 1, 3 or 4, or has no selection;
		/// diameter is enabled when either end has index 2 or no selection. For example, start 0
		/// and end 2 disable length and width but enable diameter. An index of -1, as set by
		/// StartEditMode when the parameter is missing, keeps every size box enabled.
		/// </summary>
		private void UpdateEnabledArrowSize()
		{
			int startValue = this.startArrowComboBox.SelectedIndex;
			int endValue = this.endArrowComboBox.SelectedIndex;

			bool enabled = (startValue == -1 || startValue == 1 || startValue == 3 || startValue == 4 ||
					endValue == -1 || endValue == 1 || endValue == 3 || endValue == 4);
			this.arrowWidthTextBox.Enabled = enabled;
			this.arrowLengthTextBox.Enabled = this.arrowWidthTextBox.Enabled;

			bool enabled2 = (startValue == -1 || startValue == 2 ||
					endValue == -1 || endValue == 2);
			this.arrowDiameterTextBox.Enabled = enabled2;
		}

		// Owner draw of the arrow combo boxes
		private void ArrowComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Both arrow combos share this drawer; the flag tells it whether it is painting the
			// end combo or the start combo.
			ValleLia.Forms.ControlPaint.DrawShadingMarkupArrowItem(e, sender == this.endArrowComboBox);
		}

		#region Control events

		/// <summary>
		/// Only forwards the change in edit mode; in drawing mode the value is saved later by
		/// EndDrawingMode.
		/// </summary>
		private void PenColorButton_SelectedColorChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "Color";
				uint value = this.penColorButton.SelectedColor;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}
		private void PenBackColorButton_SelectedColorChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "BackColor";
				uint value = this.penBackColorButton.SelectedColor;
				this.RaiseParameterChanged(key, value.ToString());
			}

		}

		/// <summary>
		/// TextChanged fires on every text change, so each edit sends the current parsed
		/// ValueSingle, not only the final one.
		/// </summary>
		private void PenWidthComboBox_TextChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "PenWidth";
				Single value = this.penWidthComboBox.ValueSingle;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}

		private void StartArrowComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Runs before the edit-mode check, so the size boxes are re-enabled in both modes.
			this.UpdateEnabledArrowSize();
			if (editMode == true)
			{
				string key;
				key = "StartArrowIndex";
				int value = this.startArrowComboBox.SelectedIndex;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}

		private void EndArrowComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Like the start combo, the enabled state depends on both ends, so it is recomputed
			// from both selections.
			this.UpdateEnabledArrowSize();
			if (editMode == true)
			{
				string key;
				key = "EndArrowIndex";
				int value = this.endArrowComboBox.SelectedIndex;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}
		/// <summary>
		/// Sends the parsed width as a string on every text change while in edit mode.
		/// </summary>
		private void ArrowWidthTextBox_TextChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "ArrowWidth";
				Single value = this.arrowWidthTextBox.ValueSingle;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}

		/// <summary>
		/// Sends the parsed length as a string on every text change while in edit mode.
		/// </summary>
		private void ArrowLengthTextBox_TextChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "ArrowLength";
				Single value = this.arrowLengthTextBox.ValueSingle;
				this.RaiseParameterChanged(key, value.ToString());
			}
		}


		/// <summary>
		/// Sends the parsed diameter as a string on every text change while in edit mode.
		/// </summary>
		private void ArrowDiameterTextBox_TextChanged(object sender, EventArgs e)
		{
			if (editMode == true)
			{
				string key;
				key = "ArrowDiameter";
				Single value = this.arrowDiameterTextBox.ValueSingle;
				this.RaiseParameterChanged(key, value.ToString());
			}

		}
		/// <summary>
		/// Only toggles whether the angle and mode controls are enabled; it never raises
		/// ParameterChanged.
		/// </summary>
		private void ReviseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.reviseAngleComboBox.Enabled = this.reviseCheckBox.Checked;
			this.reviseModeComboBox.Enabled = this.reviseCheckBox.Checked;
		}
		#endregion
	}
}
