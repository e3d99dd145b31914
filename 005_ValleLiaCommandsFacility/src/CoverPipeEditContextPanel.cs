/*
 * Edits the settings of the CoverPipeEditPanel passed in, through four mode radio buttons,
 * material and model number drop-downs and a length box. The constructor builds the controls, then
 * InitParam copies the panel's current values into them and sets bStarted. Every event handler
 * writes back to the panel only once bStarted is true, so the events raised while InitParam fills
 * the controls are not echoed into the panel. Choosing a material rebuilds the model list from the
 * panel. Dispose releases the designer components through ik.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using Size = System.Drawing.Size;

namespace ValleLia.Commands.Facility
{
	public class CoverPipeEditContextPanel : UserControl
	{
		private System.Windows.Forms.RadioButton radioButtonMove;
		private System.Windows.Forms.RadioButton radioButtonAdd;
		private System.Windows.Forms.RadioButton radioButtonDelete;
		private System.Windows.Forms.RadioButton radioButtonChange;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineModelNo;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineMaterial;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLength;
		private System.ComponentModel.IContainer components;
		private CoverPipeEditPanel panel;
		/// <summary>
		/// Stays false until InitParam has loaded the panel's values; the handlers ignore changes
		/// while it is false.
		/// </summary>
		private bool bStarted;

		public CoverPipeEditContextPanel(CoverPipeEditPanel panel1)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				bStarted = false;
				panel = panel1;
				// Elbow and Reducer covers take no length, so the length box is hidden and the
				// control shrinks to a DPI-scaled 240x66.
				if (panel1.CoverType == CoverArea.CoverAreaType.Elbow || panel.CoverType == CoverArea.CoverAreaType.Reducer)
				{
					this.SuspendLayout();
					this.textBoxWithHeadlineLength.Visible = false;
					this.Size = Application.DpiHelper.ToDevice(new Size(240, 66));
					this.ResumeLayout(false);
				}
				InitParam();
				initialized = true;
			}
			finally
			{
				// If any step above throws, the control is disposed before the exception leaves
				// the constructor.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Disposes the designer component container, if one exists, and keeps this instance alive
		/// until that has finished.
		/// </summary>
		private void ik()
		{
			IContainer obj = components;
			if (obj != null)
			{
				obj.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager a = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.CoverPipeEditContextPanel));
			radioButtonMove = new System.Windows.Forms.RadioButton();
			radioButtonAdd = new System.Windows.Forms.RadioButton();
			radioButtonDelete = new System.Windows.Forms.RadioButton();
			radioButtonChange = new System.Windows.Forms.RadioButton();
			comboBoxWithHeadlineModelNo = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// radioButtonMove
			// 
			a.ApplyResources((object)this.radioButtonMove, "radioButtonMove");
			this.radioButtonMove.Name = "radioButtonMove";
			this.radioButtonMove.TabStop = true;
			this.radioButtonMove.UseVisualStyleBackColor = true;
			this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
			// 
			// radioButtonAdd
			// 
			a.ApplyResources((object)this.radioButtonAdd, "radioButtonAdd");
			this.radioButtonAdd.Name = "radioButtonAdd";
			this.radioButtonAdd.TabStop = true;
			this.radioButtonAdd.UseVisualStyleBackColor = true;
			this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
			// 
			// radioButtonDelete
			// 
			a.ApplyResources((object)this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.TabStop = true;
			this.radioButtonDelete.UseVisualStyleBackColor = true;
			this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
			// 
			// radioButtonChange
			// 
			a.ApplyResources((object)this.radioButtonChange, "radioButtonChange");
			this.radioButtonChange.Name = "radioButtonChange";
			this.radioButtonChange.TabStop = true;
			this.radioButtonChange.UseVisualStyleBackColor = true;
			this.radioButtonChange.CheckedChanged += new System.EventHandler(this.radioButtonChange_CheckedChanged);
			// 
			// comboBoxWithHeadlineModelNo
			// 
			a.ApplyResources((object)this.comboBoxWithHeadlineModelNo, "comboBoxWithHeadlineModelNo");
			this.comboBoxWithHeadlineModelNo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineModelNo.Name = "comboBoxWithHeadlineModelNo";
			this.comboBoxWithHeadlineModelNo.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineModelNo_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlineMaterial
			// 
			a.ApplyResources((object)this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
			this.comboBoxWithHeadlineMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
			this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineMaterial_SelectedIndexChanged);
			// 
			// textBoxWithHeadlineLength
			// 
			a.ApplyResources((object)this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
			// 
			// $this
			// 
			a.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.comboBoxWithHeadlineModelNo);
			this.Controls.Add(this.comboBoxWithHeadlineMaterial);
			this.Controls.Add(this.radioButtonChange);
			this.Controls.Add(this.radioButtonDelete);
			this.Controls.Add(this.radioButtonMove);
			this.Controls.Add(this.radioButtonAdd);
			this.Name = "CoverPipeEditContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Copies the panel's mode flags, lists, current values and length into the controls.
		/// bStarted is set even when panel is null.
		/// </summary>
		private void InitParam()
		{
			if (panel != null)
			{
				radioButtonAdd.Checked = panel.Add;
				radioButtonMove.Checked = panel.Move;
				radioButtonDelete.Checked = panel.Delete;
				radioButtonChange.Checked = panel.Change;
				List<string> material = panel.GetMaterial();
				// A drop-down is filled and given the panel's current value only when its list is
				// non-null and non-empty; otherwise it stays empty.
				if (material != null && 0 < material.Count)
				{
					comboBoxWithHeadlineMaterial.Items.AddRange(material.ToArray());
					comboBoxWithHeadlineMaterial.Text = panel.Material;
				}
				List<string> modelNo = panel.GetModelNo();
				if (modelNo != null && 0 < modelNo.Count)
				{
					comboBoxWithHeadlineModelNo.Items.AddRange(modelNo.ToArray());
					comboBoxWithHeadlineModelNo.Text = panel.ModelNo;
				}
				textBoxWithHeadlineLength.ValueDouble = panel.Length;
				SetEnable();
			}
			bStarted = true;
		}
		/// <summary>
		/// Turns the three value inputs on or off together, following panel.Enabled. It is called
		/// again after each mode change, so the inputs follow the flag's current value.
		/// </summary>
		private void SetEnable()
		{
			this.comboBoxWithHeadlineMaterial.Enabled = this.panel.Enabled;
			this.comboBoxWithHeadlineModelNo.Enabled = this.panel.Enabled;
			this.textBoxWithHeadlineLength.Enabled = this.panel.Enabled;

			GC.KeepAlive(this);
		}

		private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.Add = radioButtonAdd.Checked;
				SetEnable();
			}
		}

		private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.Move = radioButtonMove.Checked;
				SetEnable();
			}
		}

		private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.Delete = radioButtonDelete.Checked;
				SetEnable();
			}
		}

		private void radioButtonChange_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.Change = radioButtonChange.Checked;
				SetEnable();
			}
		}

		/// <summary>
		/// Stores the material, then rebuilds the model list from scratch. If GetModelNo returns
		/// null or an empty list, the model drop-down is left empty.
		/// </summary>
		private void comboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.Material = comboBoxWithHeadlineMaterial.Text;
				comboBoxWithHeadlineModelNo.Items.Clear();
				List<string> modelNo = panel.GetModelNo();
				if (modelNo != null && 0 < modelNo.Count)
				{
					comboBoxWithHeadlineModelNo.Items.AddRange(modelNo.ToArray());
					comboBoxWithHeadlineModelNo.Text = panel.ModelNo;
				}
				GC.KeepAlive(this);
			}
		}

		private void comboBoxWithHeadlineModelNo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				panel.ModelNo = comboBoxWithHeadlineModelNo.Text;
				GC.KeepAlive(this);
			}
		}

		private void textBoxWithHeadlineLength_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				// Writes the parsed number to panel.Length on every keystroke, not just when
				// editing ends.
				panel.Length = this.textBoxWithHeadlineLength.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The finally block ensures base disposal runs even if disposing the components throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ik();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
