/*
 * A user control that mirrors the numbering settings of a FabricateNumberingDuctPanel (systematic
 * name, number, overlap and overwrite) and the target selection of a
 * FabricateNumberingDuctTargetPanel (radio choice and entity types). InitParam copies the current
 * values from both panels into the controls and then sets bStarted. Each change handler writes
 * back to a panel only once bStarted is true, so filling the controls does not echo values back.
 * The target button opens FabricateNumberingDuctMaskDialog to edit the target panel's entity
 * types.
 */
namespace ValleLia.Commands.Drawing
{
	using static ValleLia.Application;
	using ValleLia.Drawing;
	using ValleLia.Entities.Architecture;
	using ValleLia.Forms.Controls;
	using ValleLia.Primitives;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using CheckBox = ValleLia.Forms.Controls.CheckBox;
	using RadioButton = ValleLia.Forms.Controls.RadioButton;

	public class FabricateNumberingDuctContextPanel : UserControl
	{
		private RadioButton radioButtonArea;

		private RadioButton radioButtonOne;

		private ValueBox numericUpDownNumber;

		private ValueBox comboBoxWithHeadlineName;

		private CheckBox checkBoxOverlap;

		private RadioButton radioButtonAll;

		private Button buttonPlus;

		private CheckBox checkBoxOverwrite;

		private FlatButton flatButtonTarget;

		private IContainer components;

		private FabricateNumberingDuctPanel panel;

		private FabricateNumberingDuctTargetPanel panelTarget;

		/// <summary>
		/// False until InitParam finishes; every handler except the target button's checks it
		/// before writing to a panel.
		/// </summary>
		private bool bStarted;

		public FabricateNumberingDuctContextPanel(FabricateNumberingDuctPanel panel, FabricateNumberingDuctTargetPanel panelTarget)
		{
			bool constructed = false;
			// If InitializeComponent or InitParam throws, the finally block disposes the partly
			// built control before the exception propagates.
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.bStarted = false;
				this.panel = panel;
				this.panelTarget = panelTarget;
				this.InitParam();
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
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FabricateNumberingDuctContextPanel));
			this.radioButtonArea = new RadioButton();
			this.radioButtonOne = new RadioButton();
			this.numericUpDownNumber = new ValueBox();
			this.comboBoxWithHeadlineName = new ValueBox();
			this.checkBoxOverlap = new CheckBox();
			this.radioButtonAll = new RadioButton();
			this.buttonPlus = new Button();
			this.checkBoxOverwrite = new CheckBox();
			this.flatButtonTarget = new FlatButton();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.radioButtonArea, "radioButtonArea");
			this.radioButtonArea.Name = "radioButtonArea";
			this.radioButtonArea.TabStop = true;
			this.radioButtonArea.UseVisualStyleBackColor = true;
			this.radioButtonArea.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
			componentResourceManager.ApplyResources(this.radioButtonOne, "radioButtonOne");
			this.radioButtonOne.Name = "radioButtonOne";
			this.radioButtonOne.TabStop = true;
			this.radioButtonOne.UseVisualStyleBackColor = true;
			this.radioButtonOne.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
			componentResourceManager.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
			this.numericUpDownNumber.Name = "numericUpDownNumber";
			this.numericUpDownNumber.Style = ValueBoxStyle.UpDown;
			this.numericUpDownNumber.UpDownMinimum = 1;
			this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.numericUpDownNumber.ValueChanged += new EventHandler(this.numericUpDownNumber_ValueChanged);
			componentResourceManager.ApplyResources(this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName");
			this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
			this.comboBoxWithHeadlineName.Style = ValueBoxStyle.ComboBox;
			this.comboBoxWithHeadlineName.ValueChanged += new EventHandler(this.comboBoxWithHeadlineName_TextChanged);
			componentResourceManager.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
			this.checkBoxOverlap.Name = "checkBoxOverlap";
			this.checkBoxOverlap.CheckedChanged += new EventHandler(this.checkBoxOverlap_CheckedChanged);
			componentResourceManager.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
			componentResourceManager.ApplyResources(this.buttonPlus, "buttonPlus");
			this.buttonPlus.Name = "buttonPlus";
			this.buttonPlus.Click += new EventHandler(this.buttonPlus_Click);
			componentResourceManager.ApplyResources(this.checkBoxOverwrite, "checkBoxOverwrite");
			this.checkBoxOverwrite.Name = "checkBoxOverwrite";
			this.checkBoxOverwrite.CheckedChanged += new EventHandler(this.checkBoxOverwrite_CheckedChanged);
			componentResourceManager.ApplyResources(this.flatButtonTarget, "flatButtonTarget");
			this.flatButtonTarget.FlatStyle = false;
			this.flatButtonTarget.Name = "flatButtonTarget";
			this.flatButtonTarget.TextHorizontalAlignment = FlatButton.TextAlignment.End;
			this.flatButtonTarget.ButtonClick += new EventHandler(this.flatButtonTarget_ButtonClick);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.flatButtonTarget);
			this.Controls.Add(this.checkBoxOverwrite);
			this.Controls.Add(this.buttonPlus);
			this.Controls.Add(this.radioButtonAll);
			this.Controls.Add(this.checkBoxOverlap);
			this.Controls.Add(this.numericUpDownNumber);
			this.Controls.Add(this.comboBoxWithHeadlineName);
			this.Controls.Add(this.radioButtonArea);
			this.Controls.Add(this.radioButtonOne);
			this.Name = "FabricateNumberingDuctContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Maps the three radio buttons to 0 (one), 1 (area) or 2 (all). The setter treats any
		/// other value as 0, so setting 5 checks radioButtonOne.
		/// </summary>
		private int RadioNo
		{
			get
			{
				checked
				{
					int result;
					if (this.radioButtonArea.Checked)
					{
						result = 1;
					}
					else
					{
						result = (this.radioButtonAll.Checked ? 2 : 0);
					}
					return result;
				}
			}
			set
			{
				int radioIndex = value;
				if (radioIndex != 0)
				{
					if (radioIndex != 1)
					{
						if (radioIndex != 2)
						{
							this.radioButtonOne.Checked = true;
						}
						else
						{
							this.radioButtonAll.Checked = true;
						}
					}
					else
					{
						this.radioButtonArea.Checked = true;
					}
				}
				else
				{
					this.radioButtonOne.Checked = true;
				}
			}
		}

		private void InitParam()
		{
			// With no target panel, the radio buttons and the target button keep their designer
			// state.
			if (this.panelTarget != null)
			{
				this.RadioNo = this.panelTarget.RadioNo;
				byte b;
				if (this.RadioNo == 0)
				{
					b = 0;
				}
				else
				{
					b = 1;
				}
				// The entity-type filter button is usable only for the area and all modes, never
				// for the single mode (0).
				this.flatButtonTarget.Enabled = (b != 0);
			}
			SystematicDuct systematicDuct;
			if (this.panel != null)
			{
				this.comboBoxWithHeadlineName.Items.Clear();
				// The combo items are the SystematicDuct objects themselves, while Value is then
				// set by name.
				using (Dictionary<string, SystematicDuct>.ValueCollection.Enumerator enumerator = this.panel.SystematicsData.SystematicsDic.Values.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						systematicDuct = enumerator.Current;
						this.comboBoxWithHeadlineName.Items.Add(systematicDuct);
					}
				}
				this.comboBoxWithHeadlineName.Value = this.panel.SystematicName;
				this.numericUpDownNumber.ValueInteger = this.panel.SystematicNumber;
				this.checkBoxOverlap.Checked = this.panel.Overlap;
				this.checkBoxOverwrite.Checked = this.panel.OverWrite;
			}
			// Set last, so the value changes raised above are ignored by the handlers.
			this.bStarted = true;
		}

		/// <summary>
		/// All three radio buttons share this handler, which pushes the resulting mode to the
		/// target panel and updates the filter button.
		/// </summary>
		private void radioButtonOne_CheckedChanged(object sender, EventArgs e)
		{
			if (this.bStarted && this.panelTarget != null)
			{
				this.panelTarget.RadioNo = this.RadioNo;
				byte b;
				if (this.RadioNo == 0)
				{
					b = 0;
				}
				else
				{
					b = 1;
				}
				this.flatButtonTarget.Enabled = (b != 0);
			}
		}

		private void comboBoxWithHeadlineName_TextChanged(object sender, EventArgs e)
		{
			if (this.bStarted && this.panel != null)
			{
				this.panel.SystematicName = this.comboBoxWithHeadlineName.Value;
				// Shows the number the panel holds after the name change, so the number box
				// follows the chosen name.
				this.numericUpDownNumber.ValueInteger = this.panel.SystematicNumber;
			}
		}

		private void numericUpDownNumber_ValueChanged(object sender, EventArgs e)
		{
			if (this.bStarted && this.panel != null)
			{
				// The box allows integers from 1 upward; the value is narrowed to short.
				this.panel.SystematicNumber = (short) this.numericUpDownNumber.ValueInteger;
			}
		}

		private void checkBoxOverlap_CheckedChanged(object sender, EventArgs e)
		{
			if (this.bStarted && this.panel != null)
			{
				this.panel.Overlap = this.checkBoxOverlap.Checked;
			}
		}

		private void buttonPlus_Click(object sender, EventArgs e)
		{
			if (this.bStarted)
			{
				FabricateNumberingDuctPanel fabricateNumberingDuctPanel = this.panel;
				if (fabricateNumberingDuctPanel != null)
				{
					// Delegates to the panel's own handler, passing null sender and args, then
					// shows the panel's resulting name in the combo.
					fabricateNumberingDuctPanel.buttonPlus_Click(null, null);
					this.comboBoxWithHeadlineName.Value = this.panel.SystematicName;
				}
			}
		}

		private void flatButtonTarget_ButtonClick(object sender, EventArgs e)
		{
			FabricateNumberingDuctMaskDialog fabricateNumberingDuctMaskDialog = new FabricateNumberingDuctMaskDialog();
			// The dialog starts with the target panel's current types. They are replaced only when
			// the user confirms with OK.
			fabricateNumberingDuctMaskDialog.SetChecked(this.panelTarget.EntityTypes);
			if (ModalDialog.Show(fabricateNumberingDuctMaskDialog) == DialogResult.OK)
			{
				this.panelTarget.EntityTypes = fabricateNumberingDuctMaskDialog.GetChecked();
			}
		}

		private void checkBoxOverwrite_CheckedChanged(object sender, EventArgs e)
		{
			if (this.bStarted && this.panel != null)
			{
				this.panel.OverWrite = this.checkBoxOverwrite.Checked;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing, the owned components are released first. The finally block still
			// calls base.Dispose(true) if that throws, and the return skips the
			// base.Dispose(false) call.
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
