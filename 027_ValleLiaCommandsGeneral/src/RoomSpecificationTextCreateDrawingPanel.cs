/*
 * Builds a panel of drawing options for room specification text: vertical or other direction, X
 * and Y pitch, whether to skip entities when the text is empty, and an optional rectangle with
 * width and height. AcquireParameters loads each option from the shared Parameters store, passing
 * a fallback value, and UpdateParameters writes the current control values back under the same
 * keys. Read-only properties expose the live control values to callers. Checking the rectangle box
 * enables or disables the two rectangle size boxes.
 */
namespace ValleLia.Commands.General
{
	using ValleLia.Forms.Controls;

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ValleLia.Forms;
	using static ValleLia.Application;
	using CheckBox = System.Windows.Forms.CheckBox;
	using RadioButton = System.Windows.Forms.RadioButton;

	public class RoomSpecificationTextCreateDrawingPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		public RoomSpecificationTextCreateDrawingPanel()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Set after InitializeComponent, so this caption replaces any Text applied to the
			// panel from resources there.
			this.Text = "作図";
		}

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private ValueBox xPitchValueBox;
		private ValueBox yPitchValueBox;
		private System.Windows.Forms.RadioButton directionRadioButton;
		private System.Windows.Forms.RadioButton verticalDirectionRadioButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox rectangleCheckBox;
		private ValueBox rectangleWidthValueBox;
		private ValueBox rectangleHeightValueBox;
		private System.Windows.Forms.CheckBox notCreateEntityWhenTextIsEmptyCheckBox;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationTextCreateDrawingPanel));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.xPitchValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.yPitchValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.directionRadioButton = new System.Windows.Forms.RadioButton();
            this.verticalDirectionRadioButton = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.rectangleCheckBox = new System.Windows.Forms.CheckBox();
            this.rectangleWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.rectangleHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.notCreateEntityWhenTextIsEmptyCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // xPitchValueBox
            // 
            resources.ApplyResources(this.xPitchValueBox, "xPitchValueBox");
            this.xPitchValueBox.Name = "xPitchValueBox";
            this.xPitchValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // yPitchValueBox
            // 
            resources.ApplyResources(this.yPitchValueBox, "yPitchValueBox");
            this.yPitchValueBox.Name = "yPitchValueBox";
            this.yPitchValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // directionRadioButton
            // 
            resources.ApplyResources(this.directionRadioButton, "directionRadioButton");
            this.directionRadioButton.Checked = true;
            this.directionRadioButton.Name = "directionRadioButton";
            this.directionRadioButton.TabStop = true;
            this.directionRadioButton.UseVisualStyleBackColor = true;
            // 
            // verticalDirectionRadioButton
            // 
            resources.ApplyResources(this.verticalDirectionRadioButton, "verticalDirectionRadioButton");
            this.verticalDirectionRadioButton.Name = "verticalDirectionRadioButton";
            this.verticalDirectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.SystemColors.ControlText;
            this.label4.Name = "label4";
            // 
            // rectangleCheckBox
            // 
            resources.ApplyResources(this.rectangleCheckBox, "rectangleCheckBox");
            this.rectangleCheckBox.Name = "rectangleCheckBox";
            this.rectangleCheckBox.UseVisualStyleBackColor = true;
            this.rectangleCheckBox.CheckedChanged += new System.EventHandler(this.RectangleCheckBox_CheckedChanged);
            // 
            // rectangleWidthValueBox
            // 
            resources.ApplyResources(this.rectangleWidthValueBox, "rectangleWidthValueBox");
            this.rectangleWidthValueBox.Name = "rectangleWidthValueBox";
            this.rectangleWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // rectangleHeightValueBox
            // 
            resources.ApplyResources(this.rectangleHeightValueBox, "rectangleHeightValueBox");
            this.rectangleHeightValueBox.Name = "rectangleHeightValueBox";
            this.rectangleHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // notCreateEntityWhenTextIsEmptyCheckBox
            // 
            resources.ApplyResources(this.notCreateEntityWhenTextIsEmptyCheckBox, "notCreateEntityWhenTextIsEmptyCheckBox");
            this.notCreateEntityWhenTextIsEmptyCheckBox.Name = "notCreateEntityWhenTextIsEmptyCheckBox";
            this.notCreateEntityWhenTextIsEmptyCheckBox.UseVisualStyleBackColor = true;
            // 
            // RoomSpecificationTextCreateDrawingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.notCreateEntityWhenTextIsEmptyCheckBox);
            this.Controls.Add(this.rectangleCheckBox);
            this.Controls.Add(this.verticalDirectionRadioButton);
            this.Controls.Add(this.directionRadioButton);
            this.Controls.Add(this.rectangleHeightValueBox);
            this.Controls.Add(this.yPitchValueBox);
            this.Controls.Add(this.rectangleWidthValueBox);
            this.Controls.Add(this.xPitchValueBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Name = "RoomSpecificationTextCreateDrawingPanel";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only the vertical button is read, so a checked directionRadioButton, the one the
		/// designer checks, yields false.
		/// </summary>
		public bool Vertical => verticalDirectionRadioButton.Checked;
        public double XPitch => xPitchValueBox.ValueDouble;
        public double YPitch => yPitchValueBox.ValueDouble;
        public bool CreateRectangle => rectangleCheckBox.Checked;
        public double RectangleWidth => rectangleWidthValueBox.ValueDouble;
        public double RectangleHeight => rectangleHeightValueBox.ValueDouble;
        public bool NotCreateEntityWhenTextIsEmpty => notCreateEntityWhenTextIsEmptyCheckBox.Checked;

        public virtual void AcquireParameters()
		{
			const string idVertical = "RoomSpecificationTextCreateDrawingPanel.Vertical";
			// Fallback is true, so with no stored value the vertical button ends up selected even
			// though the designer checks the other one. Setting it true unchecks its sibling radio
			// button.
			verticalDirectionRadioButton.Checked = Parameters.GetBoolean(idVertical, true);

			const string idXPitch = "RoomSpecificationTextCreateDrawingPanel.XPitch";
			// Fallback pitches are 30 for X and 20 for Y, matching the rectangle size fallbacks
			// below.
			xPitchValueBox.ValueDouble = Parameters.GetDouble(idXPitch, 30d);

			const string idYPitch = "RoomSpecificationTextCreateDrawingPanel.YPitch";
			yPitchValueBox.ValueDouble = Parameters.GetDouble(idYPitch, 20d);

			const string idNotCreateEntityWhenTextIsEmpty = "RoomSpecificationTextCreateDrawingPanel.NotCreateEntityWhenTextIsEmpty";
			notCreateEntityWhenTextIsEmptyCheckBox.Checked = Parameters.GetBoolean(idNotCreateEntityWhenTextIsEmpty, false);

			const string idCreateRectangle = "RoomSpecificationTextCreateDrawingPanel.CreateRectangle";
			// Changing Checked here raises CheckedChanged, which enables or disables the size
			// boxes to match. If the value is unchanged, the handler does not run.
			rectangleCheckBox.Checked = Parameters.GetBoolean(idCreateRectangle, false);

			const string idRectangleWidth = "RoomSpecificationTextCreateDrawingPanel.RectangleWidth";
			rectangleWidthValueBox.ValueDouble = Parameters.GetDouble(idRectangleWidth, 30d);

			const string idRectangleHeight = "RoomSpecificationTextCreateDrawingPanel.RectangleHeight";
			rectangleHeightValueBox.ValueDouble = Parameters.GetDouble(idRectangleHeight, 20d);
        }

		/// <summary>
		/// Keys must stay identical to those in AcquireParameters, or saved values will not be read
		/// back.
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_Boolean("RoomSpecificationTextCreateDrawingPanel.Vertical", (verticalDirectionRadioButton as RadioButton).Checked);
			Parameters.set_Double("RoomSpecificationTextCreateDrawingPanel.XPitch", (xPitchValueBox as ValueBox).ValueDouble);
			Parameters.set_Double("RoomSpecificationTextCreateDrawingPanel.YPitch", (yPitchValueBox as ValueBox).ValueDouble);
			Parameters.set_Boolean("RoomSpecificationTextCreateDrawingPanel.NotCreateEntityWhenTextIsEmpty", (notCreateEntityWhenTextIsEmptyCheckBox as CheckBox).Checked);
			Parameters.set_Boolean("RoomSpecificationTextCreateDrawingPanel.CreateRectangle", (rectangleCheckBox as CheckBox).Checked);
			Parameters.set_Double("RoomSpecificationTextCreateDrawingPanel.RectangleWidth", (rectangleWidthValueBox as ValueBox).ValueDouble);
			Parameters.set_Double("RoomSpecificationTextCreateDrawingPanel.RectangleHeight", (rectangleHeightValueBox as ValueBox).ValueDouble);
		}

        /// <summary>
        /// Only the four numeric boxes are registered, all in group 0. The radio buttons and check
        /// boxes are left out of Enter-key focus movement.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
			list.Add(this.xPitchValueBox, 0);
			list.Add(this.yPitchValueBox, 0);
			list.Add(this.rectangleWidthValueBox, 0);
			list.Add(this.rectangleHeightValueBox, 0);
        }

        /// <summary>
        /// Keeps the width and height boxes usable only while a rectangle is requested.
        /// </summary>
        private void RectangleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
			rectangleWidthValueBox.Enabled = rectangleCheckBox.Checked;
			rectangleHeightValueBox.Enabled = rectangleCheckBox.Checked;
        }
	}
}
