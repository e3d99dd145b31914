/*
 * Lets the user enter or edit one refrigerant pipe size entry: either a pair of gas and liquid
 * sizes or a triple of two gas sizes and a liquid size, plus a symbol when auto sort is off. Up to
 * three drop-down lists are filled from the "Pipe_Gas" value list. Which list holds which size
 * depends on the setting's SizeViewType, and the size properties hide that mapping. A caller sets
 * RefrigerantSizeInfo and EditIndex and then shows the dialog. On OK, the closing handler rejects
 * zero sizes and a missing symbol, adjusts each size, and then rejects duplicates in the setting.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using RefrigerantSizeSetting = ValleLia.Tools.RefrigerantSizeSetting;

namespace ValleLia.Commands.Facility
{
	public class RefrigerantSizeSettingAddDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel nameTypePanel;
		private System.Windows.Forms.RadioButton dualRadio;
		private System.Windows.Forms.RadioButton tripleRadio;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size1ComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size2ComboBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size3ComboBox;
		private System.Windows.Forms.Label sizeLabel1;
		private System.Windows.Forms.Label sizeLabel2;
		private System.Windows.Forms.Label sizeLabel3;
		private ValleLia.Forms.Controls.TextBoxWithHeadline symbolTextBoxWithHeadline;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Kept so that OnFormClosing builds its diameter list from the same values the combos were
		/// filled with; it may be null.
		/// </summary>
		private ValueList valueList;
		private RefrigerantSizeSetting refrigerantSizeSetting;
		private RefrigerantSizeInfo refrigerantSizeInfo;
		/// <summary>
		/// Index in the setting of the entry being edited, or -1 for a new entry; the duplicate
		/// checks ignore a match at this index.
		/// </summary>
		private int editIndex;
		public RefrigerantSizeSettingAddDialog(
			RefrigerantSizeSetting setting)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			refrigerantSizeSetting = setting;
			editIndex = -1;

			// This local shadows the field and is copied into it on the next line; when the list
			// is missing, the combos stay empty.
			ValueList valueList = Application.ValueLists["Pipe_Gas"];
			this.valueList = valueList;
			if (valueList != null)
			{
				size1ComboBox.Items.AddRange((ICollection)valueList.GetValueArray());
				size2ComboBox.Items.AddRange((ICollection)valueList.GetValueArray());
				size3ComboBox.Items.AddRange((ICollection)valueList.GetValueArray());
			}
			// Hiding the symbol box and shrinking the form by its height closes the gap;
			// SizeSymbol then reads as empty.
			if (IsAutoSort)
			{
				symbolTextBoxWithHeadline.Visible = false;
				int height = symbolTextBoxWithHeadline.Height;
				Height -= height;
			}

			refrigerantSizeInfo = new RefrigerantSizeInfo();
			// The designer already checks dualRadio, so this assignment changes no radio and
			// raises no CheckedChanged. The handler is therefore called directly so that
			// SetControls still sets the labels and hides the third combo.
			IsTriple = false;
			DualTripleRadio_CheckedChanged(this, null);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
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

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.RefrigerantSizeSettingAddDialog));
			this.nameTypePanel = new System.Windows.Forms.Panel();
			this.dualRadio = new System.Windows.Forms.RadioButton();
			this.tripleRadio = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.sizeLabel1 = new System.Windows.Forms.Label();
			this.sizeLabel2 = new System.Windows.Forms.Label();
			this.sizeLabel3 = new System.Windows.Forms.Label();
			this.symbolTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.size3ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.size2ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.size1ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.nameTypePanel.SuspendLayout();
			this.SuspendLayout();
			//
			// nameTypePanel
			//
			resources.ApplyResources(this.nameTypePanel, "nameTypePanel");
			this.nameTypePanel.Controls.Add(this.dualRadio);
			this.nameTypePanel.Controls.Add(this.tripleRadio);
			this.nameTypePanel.Name = "nameTypePanel";
			//
			// dualRadio
			//
			resources.ApplyResources(this.dualRadio, "dualRadio");
			this.dualRadio.Checked = true;
			this.dualRadio.Name = "dualRadio";
			this.dualRadio.TabStop = true;
			this.dualRadio.UseVisualStyleBackColor = true;
			this.dualRadio.CheckedChanged += new System.EventHandler(this.DualTripleRadio_CheckedChanged);
			//
			// tripleRadio
			//
			resources.ApplyResources(this.tripleRadio, "tripleRadio");
			this.tripleRadio.Name = "tripleRadio";
			this.tripleRadio.UseVisualStyleBackColor = true;
			this.tripleRadio.CheckedChanged += new System.EventHandler(this.DualTripleRadio_CheckedChanged);
			//
			// cancelButton
			//
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			//
			// okButton
			//
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			//
			// sizeLabel1
			//
			resources.ApplyResources(this.sizeLabel1, "sizeLabel1");
			this.sizeLabel1.Name = "sizeLabel1";
			//
			// sizeLabel2
			//
			resources.ApplyResources(this.sizeLabel2, "sizeLabel2");
			this.sizeLabel2.Name = "sizeLabel2";
			//
			// sizeLabel3
			//
			resources.ApplyResources(this.sizeLabel3, "sizeLabel3");
			this.sizeLabel3.Name = "sizeLabel3";
			//
			// symbolTextBoxWithHeadline
			//
			resources.ApplyResources(this.symbolTextBoxWithHeadline, "symbolTextBoxWithHeadline");
			this.symbolTextBoxWithHeadline.Name = "symbolTextBoxWithHeadline";
			//
			// size3ComboBox
			//
			resources.ApplyResources(this.size3ComboBox, "size3ComboBox");
			this.size3ComboBox.Name = "size3ComboBox";
			this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			//
			// size2ComboBox
			//
			resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
			this.size2ComboBox.Name = "size2ComboBox";
			this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			//
			// size1ComboBox
			//
			resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
			this.size1ComboBox.Name = "size1ComboBox";
			this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			//
			// RefrigerantSizeSettingAddDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.symbolTextBoxWithHeadline);
			this.Controls.Add(this.sizeLabel3);
			this.Controls.Add(this.sizeLabel2);
			this.Controls.Add(this.sizeLabel1);
			this.Controls.Add(this.size3ComboBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.size2ComboBox);
			this.Controls.Add(this.size1ComboBox);
			this.Controls.Add(this.nameTypePanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RefrigerantSizeSettingAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.nameTypePanel.ResumeLayout(false);
			this.nameTypePanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private bool IsAutoSort
		{
			get
			{
				// A null setting counts as auto sort.
				RefrigerantSizeSetting setting = refrigerantSizeSetting;
				if (setting == null)
				{
					return true;
				}
				else
				{
					return setting.IsAutoSort;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public RefrigerantSizeInfo RefrigerantSizeInfo
		{
			get
			{
				return refrigerantSizeInfo;
			}
			set
			{
				// A null value is ignored. The fields are copied into the dialog's own instance,
				// so the caller's object is not kept.
				if (value != null)
				{
					refrigerantSizeInfo.Copy(value);
					// The mode is set before any size because LiquidSize chooses size3 or size2
					// from IsTriple. Under GasFirst, setting the sizes first would put the liquid
					// size in the wrong combo.
					if (value.IsTriple)
					{
						IsTriple = true;
					}
					else
					{
						IsTriple = false;
					}
					if (IsTriple)
					{
						InGasSize = refrigerantSizeInfo.InGasSize;
						OutGasSize = refrigerantSizeInfo.OutGasSize;
						LiquidSize = refrigerantSizeInfo.LiquidSize;
					}
					else
					{
						GasSize = refrigerantSizeInfo.GasSize;
						LiquidSize = refrigerantSizeInfo.LiquidSize;
					}
					SizeSymbol = refrigerantSizeInfo.SizeSymbol;
					// Runs last, so it sees the new mode and only resets combos that are still
					// empty or "0".
					SetControls();
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public bool IsTriple
		{
			get
			{
				return tripleRadio.Checked;
			}
			set
			{
				// Both radios are set explicitly, so IsPair always reads as the opposite of
				// IsTriple.
				tripleRadio.Checked = value;
				dualRadio.Checked = !value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public bool IsPair
		{
			get
			{
				return dualRadio.Checked;
			}
			set
			{
				tripleRadio.Checked = !value;
				dualRadio.Checked = value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public double GasSize
		{
			// Under GasFirst, size1 holds the gas (or in-gas) size; size2 holds the liquid size in
			// pair mode or the out-gas size in triple mode; and size3 holds the liquid size.
			// Otherwise, size1 holds the liquid size, size2 the gas (or in-gas) size, and size3
			// the out-gas size. For example, in pair mode without GasFirst, GasSize reads size2
			// and LiquidSize reads size1.
			get
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					return size1ComboBox.ValueDouble;
				}
				else
				{
					return size2ComboBox.ValueDouble;
				}
			}
			set
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					size1ComboBox.ValueDouble = value;
				}
				else
				{
					size2ComboBox.ValueDouble = value;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public double InGasSize
		{
			// Maps to the same combo as GasSize; pair mode uses GasSize and triple mode uses this.
			get
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					return size1ComboBox.ValueDouble;
				}
				else
				{
					return size2ComboBox.ValueDouble;
				}
			}
			set
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					size1ComboBox.ValueDouble = value;
				}
				else
				{
					size2ComboBox.ValueDouble = value;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public double OutGasSize
		{
			// Outside triple mode this maps to size2 under GasFirst, which is the liquid combo, or
			// otherwise to the hidden size3.
			get
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					return size2ComboBox.ValueDouble;
				}
				else
				{
					return size3ComboBox.ValueDouble;
				}
			}
			set
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					size2ComboBox.ValueDouble = value;
				}
				else
				{
					size3ComboBox.ValueDouble = value;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public double LiquidSize
		{
			get
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					// Only the liquid size depends on the mode, because under GasFirst it follows
					// the gas columns and moves from size2 to size3.
					if (IsTriple)
					{
						return size3ComboBox.ValueDouble;
					}
					else
					{
						return size2ComboBox.ValueDouble;
					}
				}
				else
				{
					return size1ComboBox.ValueDouble;
				}
			}
			set
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					if (IsTriple)
					{
						size3ComboBox.ValueDouble = value;
					}
					else
					{
						size2ComboBox.ValueDouble = value;
					}
				}
				else
				{
					size1ComboBox.ValueDouble = value;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public string SizeSymbol
		{
			get
			{
				// In auto sort the symbol box is hidden, so the getter returns an empty string and
				// the setter drops the value.
				if (refrigerantSizeSetting.IsAutoSort)
				{
					return "";
				}
				else
				{
					return symbolTextBoxWithHeadline.Text;
				}
			}
			set
			{
				if (refrigerantSizeSetting.IsAutoSort)
				{
				}
				else
				{
					symbolTextBoxWithHeadline.Text = value;
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public int EditIndex
		{
			get
			{
				return editIndex;
			}
			set
			{
				editIndex = value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		private void SetControls()
		{
			// A combo whose text is empty or "0" is moved to the first list value, so a new entry
			// starts on a list value while sizes that were loaded are kept.
			size3ComboBox.Visible = IsTriple;
			sizeLabel3.Visible = IsTriple;
			if (string.IsNullOrEmpty(size1ComboBox.Text) ||
				size1ComboBox.Text == "0")
			{
				size1ComboBox.SelectedIndex = 0;
			}
			if (string.IsNullOrEmpty(size2ComboBox.Text) ||
				size2ComboBox.Text == "0")
			{
				size2ComboBox.SelectedIndex = 0;
			}
			if (IsTriple)
			{
				if (string.IsNullOrEmpty(size3ComboBox.Text) ||
					size3ComboBox.Text == "0")
				{
					size3ComboBox.SelectedIndex = 0;
				}
				// The label order follows the same column mapping as the size properties.
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					sizeLabel1.Text = "ガス管";
					sizeLabel2.Text = "高低圧ガス管";
					sizeLabel3.Text = "液管";
				}
				else
				{
					sizeLabel1.Text = "液管";
					sizeLabel2.Text = "ガス管";
					sizeLabel3.Text = "高低圧ガス管";
				}
			}
			else
			{
				if (refrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
				{
					sizeLabel1.Text = "ガス管";
					sizeLabel2.Text = "液管";
				}
				else
				{
					sizeLabel1.Text = "液管";
					sizeLabel2.Text = "ガス管";
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Checks run only for OK, so Cancel closes without validation. Each failing check
			// shows a warning and sets e.Cancel to keep the dialog open.
			base.OnFormClosing(e);
			if (DialogResult == DialogResult.OK)
			{
				// Only the sizes that the current mode uses are checked for zero.
				if ((IsTriple &&
					(InGasSize == 0 || OutGasSize == 0 || LiquidSize == 0)) ||
					(IsPair && (GasSize == 0 || LiquidSize == 0)))
				{
					Application.MessageBox.ShowWarning(
						"サイズに0を指定できません。",
						Text);
					e.Cancel = true;
				}
				else if (!IsAutoSort && string.IsNullOrEmpty(SizeSymbol))
				{
					Application.MessageBox.ShowWarning(
						"記号を入力してください。",
						Text);
					e.Cancel = true;
				}
				else
				{
					// Built from the same value list as the combos; if that list is null, the list
					// stays empty and is still passed on.
					List<double> diameterList = new List<double>();
					{
						ValueList list = this.valueList;
						if (list != null)
						{
							diameterList.AddRange(StringConvert.ToDoubleArray(list.GetValueArray()));
						}
					}
					// Each size is passed with the diameters to GetRefrigerantPipe3Size, and the
					// result is written back to its combo before the duplicate lookups, so those
					// lookups compare the adjusted values. Because properties share combos, some
					// combos pass through twice, for example size1 through both InGasSize and
					// GasSize.
					InGasSize =
						PartsSubSet.GetRefrigerantPipe3Size(diameterList, InGasSize);
					OutGasSize =
						PartsSubSet.GetRefrigerantPipe3Size(diameterList, OutGasSize);
					LiquidSize =
						PartsSubSet.GetRefrigerantPipe3Size(diameterList, LiquidSize);
					GasSize =
						PartsSubSet.GetRefrigerantPipe3Size(diameterList, GasSize);

///////////////////////////////////////////////////////////////////////////
					int symbolIndex = refrigerantSizeSetting.IndexOf(SizeSymbol);
					// All three lookups run whatever the mode; -1 is treated as no match.
					int tripleIndex = refrigerantSizeSetting.IndexOf(InGasSize, OutGasSize, LiquidSize);
					int pairIndex = refrigerantSizeSetting.IndexOf(GasSize, LiquidSize);

					bool showSymbol;
					// A symbol clash counts only when auto sort is off and the match is not the
					// entry being edited. For example, when editing entry 2, a match at 2 is the
					// entry itself and passes, while a match at 5 is a clash. With editIndex -1,
					// any match is a clash.
					if (!IsAutoSort && symbolIndex != editIndex && symbolIndex != -1)
					{
						showSymbol = true;
					}
					else
					{
						showSymbol = false;
					}
					// A size clash gets one warning, which also names the symbol when that clashes
					// too; a symbol clash on its own gets a separate warning.
					if ((IsTriple && tripleIndex != editIndex && tripleIndex != -1) ||
						(IsPair && pairIndex != editIndex && pairIndex != -1))
					{
						if (showSymbol)
						{
							Application.MessageBox.ShowWarning(
								"同じ記号、サイズがあります。",
								Text);
						}
						else
						{
							Application.MessageBox.ShowWarning(
								"同じサイズがあります。",
								Text);
						}
						e.Cancel = true;
					}
					else if (showSymbol)
					{
						Application.MessageBox.ShowWarning(
							"同じ記号があります。",
							Text);
						e.Cancel = true;
					}
				}
			}
		}

		private void DualTripleRadio_CheckedChanged(object sender, EventArgs e)
		{
			// Both radios are wired to this handler, so switching mode can run SetControls once
			// for each radio.
			SetControls();
		}
///////////////////////////////////////////////////////////////////////////////
	}
}
