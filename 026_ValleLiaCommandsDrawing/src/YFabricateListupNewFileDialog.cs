/*
 * Modal dialog for starting a new file from a template: the user types a name and picks a template
 * from a drop-down list. The constructor stores the mode and the caller's custom templates.
 * SetComboBox then fills the list with that mode's built-in templates followed by the custom ones,
 * and selects an item using a stored index kept per mode. On OK the name must be non-empty and
 * differ from the ToString text of every listed template, otherwise the dialog stays open. Callers
 * may preselect an item with TemplateName and read NewName and CurrentTemplate after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateListupNewFileDialog : System.Windows.Forms.Form
	{
		public YFabricateListupNewFileDialog(System.Collections.Generic.List<YFabricateTemplate> customTemplates, YFabricateListupNewFileDialog.TemplateMode mode)
		{
			this.InitializeComponent();
			this.MinimumSize = this.Size;
			this.MaximumSize = new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280), this.Height);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// templateMode and customTemplates must be assigned before SetComboBox runs, because
			// it reads both to build the list.
			this.templateMode = mode;
			this.customTemplates = customTemplates;
			this.SetComboBox();
		}
		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateListupNewFileDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			base.SuspendLayout();
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
			this.textBoxWithHeadline1.MaxLength = 32766;
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
			this.comboBoxWithHeadline1.MaxLength = 32766;
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			base.Controls.Add(this.comboBoxWithHeadline1);
			base.Controls.Add(this.textBoxWithHeadline1);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "YFabricateListupNewFileDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}
		/// <summary>
		/// Write-only; selects the first item whose ToString equals the value exactly. If nothing
		/// matches, the current selection stays as it was, for example the one SetComboBox chose.
		/// </summary>
		public string TemplateName
		{
			set
			{
				for (int num = 0; num < this.comboBoxWithHeadline1.Items.Count; num++)
				{
					if (this.comboBoxWithHeadline1.Items[num].ToString() == value)
					{
						this.comboBoxWithHeadline1.SelectedIndex = num;
						break;
					}
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Null when no item is selected; otherwise the selected item cast to YFabricateTemplate,
		/// which holds because SetComboBox adds only YFabricateTemplate objects.
		/// </summary>
		public YFabricateTemplate CurrentTemplate
		{
			get
			{
				YFabricateTemplate result;
				if (this.comboBoxWithHeadline1.SelectedIndex >= 0)
				{
					result = (YFabricateTemplate)this.comboBoxWithHeadline1.Items[this.comboBoxWithHeadline1.SelectedIndex];
					GC.KeepAlive(this);
				}
				else
				{
					result = null;
					GC.KeepAlive(this);
				}
				return result;
			}
		}
		public string NewName
		{
			get
			{
				string text = this.textBoxWithHeadline1.Text;
				GC.KeepAlive(this);
				return text;
			}
		}
		/// <summary>
		/// Built-in templates come first in a fixed order per mode, so their indexes are stable,
		/// and the custom templates follow in the caller's list order.
		/// </summary>
		private void SetComboBox()
		{
			this.comboBoxWithHeadline1.Items.Clear();
			switch (this.templateMode)
			{
			case YFabricateListupNewFileDialog.TemplateMode.FablicateList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXlsx1());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXlsx2());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXls1());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXls2());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.UnitChart:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate1());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate2());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate3());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate4());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.DuctUnitChart:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemDuctUnitTemplate());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.SpiralDuctUnitChart:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemPrefabListTemplate1ForSpiralDuct());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemPrefabListTemplate2ForSpiralDuct());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.SpiralDuctFablicateList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemStraightListTemplateForSpiralDuctXlsx());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemStraightListTemplateForSpiralDuctXls());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.SpiralDuctJointList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemJointListTemplateForSpiralDuctXlsx());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.SpiralDuctFlexibleList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemFlexibleDuctListTemplateForSpiralDuctXlsx());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.FabricateDuctChart:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemFabricateDuctTemplate1());
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemFabricateDuctTemplate2());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.FabricateDuctStraightList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemFabricateDuctStraightListTemplate());
				break;
			case YFabricateListupNewFileDialog.TemplateMode.FabricateDuctFlangeList:
				this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemFabricateDuctFlangeListTemplate());
				break;
			}
			System.Collections.Generic.List<YFabricateTemplate>.Enumerator enumerator = this.customTemplates.GetEnumerator();
			while (enumerator.MoveNext())
			{
				YFabricateTemplate current = enumerator.Current;
				this.comboBoxWithHeadline1.Items.Add(current);
			}
			// The key ends in the enum member's name, e.g.
			// "StaticSettings.Drawing.FabricateListupDialog.TemplateNo.UnitChart", so each mode
			// keeps its own index; 0 is passed as the fallback value.
			string name = "StaticSettings.Drawing.FabricateListupDialog.TemplateNo." + this.templateMode.ToString();
			int templateNo = ValleLia.Application.Parameters.GetInt32(name, 0);
			// Only stored values from 1 to Count-1 are used; anything else selects index 0.
			// Example: UnitChart has 4 built-in items, so with 2 custom templates Count is 6. A
			// stored 5 then selects the second custom template, while 6 or -1 falls back to the
			// first built-in one.
			if (templateNo > 0 && templateNo < this.comboBoxWithHeadline1.Items.Count)
			{
				this.comboBoxWithHeadline1.SelectedIndex = templateNo;
			}
			else
			{
				this.comboBoxWithHeadline1.SelectedIndex = 0;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Setting DialogResult to None cancels the close that the OK button would otherwise cause.
		/// The name is compared case-sensitively with each item's ToString, so it may not equal the
		/// text of any listed built-in or custom template.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.textBoxWithHeadline1.Text))
			{
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				ValleLia.Application.MessageBox.ShowError("テンプレート名を入力してください。");
				GC.KeepAlive(this);
			}
			else
			{
				System.Collections.IEnumerator enumerator = this.comboBoxWithHeadline1.Items.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object current = enumerator.Current;
						if (current.ToString() == this.textBoxWithHeadline1.Text)
						{
							base.DialogResult = System.Windows.Forms.DialogResult.None;
							ValleLia.Application.MessageBox.ShowError("すでに、このテンプレート名は使用されています。");
							GC.KeepAlive(this);
							return;
						}
					}
				}
				finally
				{
					// The non-generic IEnumerator does not itself extend IDisposable, so it is
					// disposed only when the runtime object implements IDisposable.
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				GC.KeepAlive(this);
			}
		}
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
		private System.ComponentModel.Container components;
		private YFabricateListupNewFileDialog.TemplateMode templateMode;
		private System.Collections.Generic.List<YFabricateTemplate> customTemplates;
		/// <summary>
		/// Member names become part of the stored-parameter key in SetComboBox, so renaming one
		/// leaves a previously stored index unreachable for that mode.
		/// </summary>
		public enum TemplateMode
		{
			FablicateList,
			UnitChart,
			DuctUnitChart,
			SpiralDuctUnitChart,
			SpiralDuctFablicateList,
			SpiralDuctJointList,
			SpiralDuctFlexibleList,
			FabricateDuctChart,
			FabricateDuctStraightList,
			FabricateDuctFlangeList
		}
	}
}
