/*
 * User control for choosing the numbering classification (unit, fabricate, individual) and the
 * mode (numbering or delete). It raises ModeChanged or ClassificationChanged when a button
 * changes, with this control as sender. The constructor's cmdKind selects the parameter key used
 * by AcquireParameters and UpdateParameters, and the value "RectDuct" fixes the classification to
 * Fabricate. SetContorol must be called separately to set the mode and the button images for the
 * entity kind.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Fabricate
{
	public class NumberingCreateClassificationPanel : UserControl, ICommandChildPanel
	{
		private FlatRadioButton unitRadioButton;

		private FlatRadioButton fabricateRadioButton;

		private FlatRadioButton individualRadioButton;

		private RadioButton numberingRadioButton;

		private RadioButton deleteRadioButton;

		private Container components;

		private string cmdKind;

		public event EventHandler ModeChanged;

		public event EventHandler ClassificationChanged;

		/// <summary>
		/// When cmdKind is "RectDuct", the getter always returns Fabricate and the setter does
		/// nothing. Otherwise the getter reports the first checked button in the order unit,
		/// fabricate, individual, or Unknown when none is checked.
		/// </summary>
		public ValleLia.Commands.Fabricate.NumberingClassification Classification
		{
			get
			{
				if (this.cmdKind == "RectDuct")
				{
					return ValleLia.Commands.Fabricate.NumberingClassification.Fabricate;
				}
				if (this.unitRadioButton.Checked)
				{
					return ValleLia.Commands.Fabricate.NumberingClassification.Unit;
				}
				if (this.fabricateRadioButton.Checked)
				{
					return ValleLia.Commands.Fabricate.NumberingClassification.Fabricate;
				}
				if (this.individualRadioButton.Checked)
				{
					return ValleLia.Commands.Fabricate.NumberingClassification.Individual;
				}
				return ValleLia.Commands.Fabricate.NumberingClassification.Unknown;
			}
			set
			{
				if (this.cmdKind == "RectDuct")
				{
					return;
				}
				// All three buttons are cleared first, so setting Unknown or any other unhandled
				// value leaves none checked.
				this.unitRadioButton.Checked = false;
				this.fabricateRadioButton.Checked = false;
				this.individualRadioButton.Checked = false;
				switch (value)
				{
				case ValleLia.Commands.Fabricate.NumberingClassification.Individual:
					this.individualRadioButton.Checked = true;
					return;
				case ValleLia.Commands.Fabricate.NumberingClassification.Fabricate:
					this.fabricateRadioButton.Checked = true;
					return;
				}
				if (value != ValleLia.Commands.Fabricate.NumberingClassification.Unit)
				{
					return;
				}
				this.unitRadioButton.Checked = true;
			}
		}

		public bool IsNumeringMode
		{
			get
			{
				return this.numberingRadioButton.Checked;
			}
			// The delete button is set to the inverse of value, so that button pair always ends in
			// opposite states after a set.
			set
			{
				this.numberingRadioButton.Checked = value;
				byte checkedState = (byte)((!value) ? 1 : 0);
				this.deleteRadioButton.Checked = (checkedState != 0);
			}
		}

		public NumberingCreateClassificationPanel(string cmdKind)
		{
			// If InitializeComponent or the later setup throws, the finally block disposes the
			// partly built control before the exception propagates.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.cmdKind = cmdKind;
				base.Text = "種別";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		/// <summary>
		/// Creates the five buttons and applies the layouts and texts from the resources. The three
		/// classification buttons are wired to Classification_CheckedChanged and the two mode
		/// buttons to Mode_CheckedChanged. The numbering button starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(NumberingCreateClassificationPanel));
			this.unitRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.fabricateRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.individualRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.numberingRadioButton = new System.Windows.Forms.RadioButton();
			this.deleteRadioButton = new System.Windows.Forms.RadioButton();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.unitRadioButton, "unitRadioButton");
			this.unitRadioButton.LargeImage = true;
			this.unitRadioButton.Name = "unitRadioButton";
			this.unitRadioButton.ShowImage = true;
			this.unitRadioButton.TabStop = true;
			this.unitRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
			componentResourceManager.ApplyResources(this.fabricateRadioButton, "fabricateRadioButton");
			this.fabricateRadioButton.LargeImage = true;
			this.fabricateRadioButton.Name = "fabricateRadioButton";
			this.fabricateRadioButton.ShowImage = true;
			this.fabricateRadioButton.TabStop = true;
			this.fabricateRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
			componentResourceManager.ApplyResources(this.individualRadioButton, "individualRadioButton");
			this.individualRadioButton.LargeImage = true;
			this.individualRadioButton.Name = "individualRadioButton";
			this.individualRadioButton.ShowImage = true;
			this.individualRadioButton.TabStop = true;
			this.individualRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
			componentResourceManager.ApplyResources(this.numberingRadioButton, "numberingRadioButton");
			this.numberingRadioButton.Checked = true;
			this.numberingRadioButton.Name = "numberingRadioButton";
			this.numberingRadioButton.TabStop = true;
			this.numberingRadioButton.UseVisualStyleBackColor = true;
			this.numberingRadioButton.CheckedChanged += new System.EventHandler(this.Mode_CheckedChanged);
			componentResourceManager.ApplyResources(this.deleteRadioButton, "deleteRadioButton");
			this.deleteRadioButton.Name = "deleteRadioButton";
			this.deleteRadioButton.UseVisualStyleBackColor = true;
			this.deleteRadioButton.CheckedChanged += new System.EventHandler(this.Mode_CheckedChanged);
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.deleteRadioButton);
			base.Controls.Add(this.numberingRadioButton);
			base.Controls.Add(this.individualRadioButton);
			base.Controls.Add(this.fabricateRadioButton);
			base.Controls.Add(this.unitRadioButton);
			base.Name = "NumberingCreateClassificationPanel";
			base.ResumeLayout(false);
		}

		protected void raise_ModeChanged(object value0, EventArgs value1)
		{
			this.ModeChanged?.Invoke(value0, value1);
		}

		protected void raise_ClassificationChanged(object value0, EventArgs value1)
		{
			this.ClassificationChanged?.Invoke(value0, value1);
		}

		/// <summary>
		/// Sets numbering mode when cmdMode is "Create" and delete mode for any other value, then
		/// configures the buttons for the entity kind. "Pipe" and any kind other than "RectDuct"
		/// show the unit button with their own caption and image keys. This uses cmdEntKind, not
		/// the cmdKind given to the constructor.
		/// </summary>
		public void SetContorol(string cmdMode, string cmdEntKind)
		{
			this.numberingRadioButton.Checked = (cmdMode == "Create");
			byte checkedState = (byte)((!this.numberingRadioButton.Checked) ? 1 : 0);
			this.deleteRadioButton.Checked = (checkedState != 0);
			if (cmdEntKind == "Pipe")
			{
				this.unitRadioButton.Visible = true;
				this.unitRadioButton.Text = "ユニット";
				this.individualRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Individual";
				this.fabricateRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Fabricate";
				this.unitRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Unit";
			}
			else if (cmdEntKind == "RectDuct")
			{
				// For "RectDuct" the classification buttons are hidden and the delete button is
				// moved directly below the numbering button. For example, with numbering at Y 10
				// and height 20, delete moves to Y 30 at the same X.
				this.fabricateRadioButton.Visible = false;
				this.unitRadioButton.Visible = false;
				this.individualRadioButton.Visible = false;
				Point location = this.numberingRadioButton.Location;
				Size size = this.numberingRadioButton.Size;
				Point location2 = this.numberingRadioButton.Location;
				int y = size.Height + location.Y;
				this.deleteRadioButton.Location = new Point(location2.X, y);
			}
			else
			{
				this.unitRadioButton.Visible = true;
				this.unitRadioButton.Text = "プレハブ";
				this.individualRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Individual";
				this.fabricateRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Fabricate";
				this.unitRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Prefab";
			}
		}

		/// <summary>
		/// Reads the stored classification under a key ending in cmdKind and uses Individual when
		/// none is stored. Under "RectDuct" the Classification setter ignores the value.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string pathFromCommandName = "Cmd.Fabricate.NumberingCreateClassificationPanel.NumberingClassification." + this.cmdKind;
			this.Classification = Parameters.GetEnum(pathFromCommandName, NumberingClassification.Individual);
		}

		public virtual void UpdateParameters()
		{
			string pathFromCommandName = "Cmd.Fabricate.NumberingCreateClassificationPanel.NumberingClassification." + this.cmdKind;
			Parameters.SetValue(pathFromCommandName, this.Classification);
		}

		/// <summary>
		/// Both events are raised with null EventArgs, so handlers must not read e.
		/// </summary>
		private void Mode_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_ModeChanged(this, null);
		}

		private void Classification_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_ClassificationChanged(this, null);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, the base disposal in the finally block still runs even though the
			// try block returns early.
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
