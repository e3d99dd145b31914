/*
 * Lets the user edit the settings of a ViewportCreateOfSectionPanel: view name, scale, mark flag,
 * viewing direction and fit-view-angle, plus mark detail values in a pop-up. The constructor
 * builds the controls, and then InitParam copies the panel's values into them. After that, each
 * change handler writes its edit straight back to the panel. The bStarted flag keeps the handlers
 * from writing back while InitParam is still filling the controls. Mark detail edits go through a
 * ViewportCreateOfSectionMarkDropDown, and only those edits raise this control's ParamChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

// vallelia
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
	public class ViewportCreateOfSectionContextPanel : UserControl
	{
		private ValleLia.Forms.Controls.FlatComboBox    flatComboBox1;
		private TextBoxWithUnit       textBoxWithUnitHeight2;
		private CheckBox              markCheckBox;

		private ComboBoxWithHeadline  scaleComboBox;
		private TextBoxWithHeadline   nameTextBox;
		private GroupBox              directionGroupBox;
		private RadioButton           backRadioButton;
		private RadioButton           leftRadioButton;
		private RadioButton           rightRadioButton;
		private RadioButton           frontRadioButton;
		private CheckBox              checkBoxFitViewAngle;
		private ValleLia.Forms.Controls.FlatButton              markDetailButton;

		private System.ComponentModel.IContainer components;

		private ViewportCreateOfSectionPanel panel = null;

		/// <summary>
		/// False until InitParam ends. Every handler except the mark-detail ones returns early
		/// while it is false, so filling the controls does not echo values back to the panel.
		/// </summary>
		private bool   bStarted = false;

		public ViewportCreateOfSectionContextPanel( ViewportCreateOfSectionPanel panel)
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			bStarted = false;

			this.panel = panel;

			InitParam();
		}

		protected override void Dispose( bool disposing)
		{
			if( disposing)
			{
				if( components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing);
		}



		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportCreateOfSectionContextPanel));
			this.markCheckBox = new System.Windows.Forms.CheckBox();
			this.scaleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.directionGroupBox = new System.Windows.Forms.GroupBox();
			this.backRadioButton = new System.Windows.Forms.RadioButton();
			this.leftRadioButton = new System.Windows.Forms.RadioButton();
			this.rightRadioButton = new System.Windows.Forms.RadioButton();
			this.frontRadioButton = new System.Windows.Forms.RadioButton();
			this.checkBoxFitViewAngle = new System.Windows.Forms.CheckBox();
			this.markDetailButton = new ValleLia.Forms.Controls.FlatButton();
			this.directionGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// markCheckBox
			// 
			resources.ApplyResources(this.markCheckBox, "markCheckBox");
			this.markCheckBox.Name = "markCheckBox";
			this.markCheckBox.UseVisualStyleBackColor = true;
			this.markCheckBox.CheckedChanged += new System.EventHandler(this.MarkCheckBox_CheckedChanged);
			// 
			// scaleComboBox
			// 
			resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
			this.scaleComboBox.Name = "scaleComboBox";
			this.scaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
			this.scaleComboBox.TextChanged += new System.EventHandler(this.ScaleComboBox_TextChanged);
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
			// 
			// directionGroupBox
			// 
			resources.ApplyResources(this.directionGroupBox, "directionGroupBox");
			this.directionGroupBox.Controls.Add(this.backRadioButton);
			this.directionGroupBox.Controls.Add(this.leftRadioButton);
			this.directionGroupBox.Controls.Add(this.rightRadioButton);
			this.directionGroupBox.Controls.Add(this.frontRadioButton);
			this.directionGroupBox.Name = "directionGroupBox";
			this.directionGroupBox.TabStop = false;
			// 
			// backRadioButton
			// 
			resources.ApplyResources(this.backRadioButton, "backRadioButton");
			this.backRadioButton.Name = "backRadioButton";
			this.backRadioButton.UseVisualStyleBackColor = true;
			this.backRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// leftRadioButton
			// 
			resources.ApplyResources(this.leftRadioButton, "leftRadioButton");
			this.leftRadioButton.Name = "leftRadioButton";
			this.leftRadioButton.UseVisualStyleBackColor = true;
			this.leftRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rightRadioButton
			// 
			resources.ApplyResources(this.rightRadioButton, "rightRadioButton");
			this.rightRadioButton.Name = "rightRadioButton";
			this.rightRadioButton.UseVisualStyleBackColor = true;
			this.rightRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// frontRadioButton
			// 
			resources.ApplyResources(this.frontRadioButton, "frontRadioButton");
			this.frontRadioButton.Checked = true;
			this.frontRadioButton.Name = "frontRadioButton";
			this.frontRadioButton.TabStop = true;
			this.frontRadioButton.UseVisualStyleBackColor = true;
			this.frontRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// checkBoxFitViewAngle
			// 
			resources.ApplyResources(this.checkBoxFitViewAngle, "checkBoxFitViewAngle");
			this.checkBoxFitViewAngle.Name = "checkBoxFitViewAngle";
			this.checkBoxFitViewAngle.UseVisualStyleBackColor = true;
			this.checkBoxFitViewAngle.CheckedChanged += new System.EventHandler(this.FitViewAngle_CheckedChanged);
			// 
			// markDetailButton
			// 
			resources.ApplyResources(this.markDetailButton, "markDetailButton");
			this.markDetailButton.DropDownButton = true;
			this.markDetailButton.FlatStyle = false;
			this.markDetailButton.Name = "markDetailButton";
			this.markDetailButton.ButtonClick += new System.EventHandler(this.MarkDetailButton_ButtonClick);
			// 
			// ViewportCreateOfSectionContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.markDetailButton);
			this.Controls.Add(this.directionGroupBox);
			this.Controls.Add(this.checkBoxFitViewAngle);
			this.Controls.Add(this.markCheckBox);
			this.Controls.Add(this.scaleComboBox);
			this.Controls.Add(this.nameTextBox);
			this.Name = "ViewportCreateOfSectionContextPanel";
			this.directionGroupBox.ResumeLayout(false);
			this.directionGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Raised only from OnParamChanged, after the mark detail values are copied to the panel.
		/// Name, scale, mark, direction and fit-angle edits do not raise it.
		/// </summary>
		public event EventHandler ParamChanged;

		private void InitParam()
		{
			if( panel != null)
			{
				this.nameTextBox.Text = panel.ViewName;
				
				const string key = "ScaleDenominator";
				ValueList list = Application.ValueLists[ key] as ValueList;
				if( list != null)
				{
					this.scaleComboBox.Items.AddRange( list.GetValueArray());
				}

				double scale;

				// The panel keeps the scale as a ratio, and the box shows its denominator, so a
				// panel scale of 0.01 shows as 100. A zero scale is shown as zero rather than
				// divided by.
				if( this.panel.Scale != 0)
				{
					scale = 1.0 / this.panel.Scale;
				
					this.scaleComboBox.ValueDouble = scale;
				}
				else
				{
					this.scaleComboBox.ValueDouble = 0;
				}

				this.markCheckBox.Checked = this.panel.Mark;

				// direction
				double direction = this.panel.Direction;
				// Only exactly 90, -90 and 180 select a side button. Any other angle, such as 45,
				// shows as front, and picking front later stores 0.
				if( direction == 90.0)
				{
					this.rightRadioButton.Checked = true;
				}
				else if( direction == -90.0)
				{
					this.leftRadioButton.Checked = true;
				}
				else if( direction == 180.0)
				{
					this.backRadioButton.Checked = true;
				}
				else
				{
					this.frontRadioButton.Checked = true;
				}

				this.checkBoxFitViewAngle.Checked = panel.FitViewAngle;
			}

			// Set even when panel is null; each handler still checks panel itself.
			bStarted = true;
		}

		private void NameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if(bStarted == false)
			{
				return;
			}

			if( panel != null)
			{
				panel.ViewName = this.nameTextBox.Text;
			}
		}

		private void ScaleComboBox_TextChanged(object sender, System.EventArgs e)
		{
			if(bStarted == false)
			{
				return;
			}

			if( panel != null)
			{
				double scale = 0.0;
				// This is the inverse of InitParam: a denominator of 50 stores 0.02, and a zero
				// denominator stores 0 instead of dividing.
				if( this.scaleComboBox.ValueDouble != 0)
				{
					scale = 1.0 / this.scaleComboBox.ValueDouble;
				}
				panel.Scale = scale;
			}
		}

		private void MarkCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(bStarted == false)
			{
				return;
			}

			if( panel != null)
			{
				panel.Mark = this.markCheckBox.Checked;
			}
		}

		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if( bStarted == false)
			{
				return;
			}

				if( panel != null)
				{
					// The angle comes from whichever button is checked, not from sender. It stays
					// 0 (front) when none of right, left or back is checked.
					double direction = 0.0;
					if( this.rightRadioButton.Checked)
					{
						direction = 90.0;
					}
					else if( this.leftRadioButton.Checked) 
					{
						direction = -90.0;
					}
					else if( this.backRadioButton.Checked)
					{
						direction = 180.0;
					}

					panel.Direction = direction;
				}
		}

		private void FitViewAngle_CheckedChanged(object sender, EventArgs e)
		{
			if( bStarted == false)
			{
				return;
			}

				if( panel != null)
				{
					panel.FitViewAngle = this.checkBoxFitViewAngle.Checked;
				}
		}

		private void MarkDetailButton_ButtonClick(object sender, System.EventArgs e)
		{
			ViewportCreateOfSectionMarkDropDown dropDown = new ViewportCreateOfSectionMarkDropDown();
			dropDown.MarkLength = this.panel.MarkLength;
			dropDown.MarkArrowW = this.panel.MarkArrowW;
			dropDown.MarkArrowL = this.panel.MarkArrowL;
			dropDown.TextFormatSetting = this.panel.TextFormatSetting;
			dropDown.TextBillboard = this.panel.TextBillboard;
			dropDown.TextBackground = this.panel.TextBackground;
				
			// The button's bounds are in this control's client coordinates, so they are converted
			// to screen coordinates before the pop-up is placed against them.
			dropDown.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( this.RectangleToScreen( this.markDetailButton.Bounds), dropDown.Size);

			// A new drop-down is made on each click. Subscribing here lets its edits reach the
			// panel while it stays open.
			dropDown.ParamChanged += new EventHandler( OnParamChanged);
			dropDown.Show( this);
		}

		private void OnParamChanged(object sender, System.EventArgs e)
		{
				ViewportCreateOfSectionMarkDropDown dropDown = sender as ViewportCreateOfSectionMarkDropDown;
				if( dropDown != null)
				{
					// All six values are copied on every change, not only the one that changed, so
					// the panel always matches the pop-up's current state.
					panel.MarkLength        = dropDown.MarkLength;
					panel.MarkArrowW        = dropDown.MarkArrowW;
					panel.MarkArrowL        = dropDown.MarkArrowL;
					panel.TextFormatSetting = dropDown.TextFormatSetting;
					panel.TextBillboard     = dropDown.TextBillboard;
					panel.TextBackground    = dropDown.TextBackground;
				
					if( this.ParamChanged != null)
					{
						this.ParamChanged( this, null);
					}
				}
		}

	}
}
