/*
 * A modal Windows Forms dialog for adding or editing one rectangular-duct fabrication rule: target
 * conditions (purpose, material, pressure, method, T16, size, length) paired with output settings
 * (thickness mode and value, seam, rib, seal, horizontal and vertical reinforcement). The caller
 * builds it with the rule set and, when editing, the original item, then calls Initialize to fill
 * the drop-downs from application value lists and load an item's values. Typed properties convert
 * between the boxes' display text and enums, booleans or doubles, and GetItem gathers them into a
 * new item. When the dialog closes with OK, the FormClosing handler cancels the close for negative
 * numbers or a duplicate target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey through MoveFocusByEnterKey below. The GC.KeepAlive calls
	/// throughout only keep the form reachable up to that point and change no state.
	/// </summary>
	public class OptionRectDuctMethodAddDialog : Form, IMoveFocusByEnterKey
	{
		private Button buttonOK;

		private Button buttonCancel;

		private GroupBox groupBox1;

		private ValleLia.Forms.Controls.ValueBox targetPurposeComboBox;

		private ValleLia.Forms.Controls.ValueBox targetSizeTextBox;

		private ValleLia.Forms.Controls.ValueBox targetLengthTextBox;

		private ValleLia.Forms.Controls.ValueBox targetT16ComboBox;

		private ValleLia.Forms.Controls.ValueBox targetMethodComboBox;

		private ValleLia.Forms.Controls.ValueBox targetPressureComboBox;

		private ValleLia.Forms.Controls.ValueBox targetMaterialComboBox;

		private GroupBox groupBox2;

		private ValleLia.Forms.Controls.ValueBox outputReinforcingVerticalComboBox;

		private ValleLia.Forms.Controls.ValueBox outputSealComboBox;

		private ValleLia.Forms.Controls.ValueBox outputReinforcingRibComboBox;

		private ValleLia.Forms.Controls.ValueBox outputSeamComboBox;

		private ValleLia.Forms.Controls.ValueBox outputReinforcingHorizontalComboBox;

		private ValleLia.Forms.Controls.ValueBox outputThicknessModeComboBox;

		private ValleLia.Forms.Controls.ValueBox outputThicknessTextBox;

		/// <summary>
		/// Component container that DisposeComponents releases when it is non-null.
		/// </summary>
		private Container components;

		/// <summary>
		/// Rule set supplied by the constructor, read only by the closing handler to find another
		/// rule with the same target.
		/// </summary>
		private FabricateDuctMethodSet fabricateDuctMethodSet;

		/// <summary>
		/// Original item when the dialog edits, null when it adds. It lets an edited rule keep its
		/// own target without failing the duplicate check, and it disables the target group when it
		/// matches the default item.
		/// </summary>
		private FabricateDuctMethodItem bfEditItem;

		/// <summary>
		/// Exposes the purpose by its internal name while the combo box shows display names. The
		/// getter returns the fixed すべて entry unchanged, otherwise resolves the selected display
		/// name to that item's Name, or to an empty string when no category knows it. The setter
		/// maps a name to its display name through each category's indexer; if no category yields
		/// an item, the selection is left as is.
		/// </summary>
		public string TargetPurpose
		{
			get
			{
				string str = "すべて";
				if (this.targetPurposeComboBox.Value == str)
				{
					GC.KeepAlive(this);
					return "すべて";
				}
				// Searches every category, not only the ダクト ones listed in the box, and stops at
				// the first category that resolves the display name.
				foreach (ValleLia.Tools.PurposeCategory category in ValleLia.Application.PurposeList)
				{
					PurposeItem purposeItemToDisplayName = category.GetPurposeItemToDisplayName(this.targetPurposeComboBox.Value);
					if (purposeItemToDisplayName != null)
					{
						GC.KeepAlive(this);
						var result= purposeItemToDisplayName.Name;
						return result;
					}
				}
				GC.KeepAlive(this);
				return "";
			}
			set
			{
				if (value == "すべて")
				{
					this.targetPurposeComboBox.Value = "すべて";
				}
				foreach (ValleLia.Tools.PurposeCategory category in ValleLia.Application.PurposeList)
				{
					ValleLia.Tools.PurposeItem item = category[value];
					if (item != null)
					{
						this.targetPurposeComboBox.Value = item.DisplayName;
						GC.KeepAlive(this);
						return;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Like the other enum properties below, the setter writes the enum name into the box as
		/// text and the getter parses the box text back with StringConvert.ToEnum, so both
		/// directions go through the text alone.
		/// </summary>
		public ValleLia.Tools.FabricateDuctMethodItem.TargetMaterials TargetMaterial
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.TargetMaterials result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.TargetMaterials>(this.targetMaterialComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.targetMaterialComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.TargetPressures TargetPressure
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.TargetPressures result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.TargetPressures>(this.targetPressureComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.targetPressureComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.TargetMethods TargetMethod
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.TargetMethods result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.TargetMethods>(this.targetMethodComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.targetMethodComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.TargetT16s TargetT16
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.TargetT16s result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.TargetT16s>(this.targetT16ComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.targetT16ComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Numeric properties pass straight through the boxes' ValueDouble; InitializeComponent
		/// gives these boxes the Double value type.
		/// </summary>
		public double TargetSize
		{
			get
			{
				double valueDouble = this.targetSizeTextBox.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.targetSizeTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public double TargetLength
		{
			get
			{
				double valueDouble = this.targetLengthTextBox.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.targetLengthTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stored as the bool's ToString text and read back with StringConvert.ToBoolean. The
		/// thickness-mode change handler reads it to enable or disable the thickness box.
		/// </summary>
		public bool OutputThicknessAutoMode
		{
			get
			{
				bool result = StringConvert.ToBoolean(this.outputThicknessModeComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputThicknessModeComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.OutputSeams OutputSeam
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.OutputSeams result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.OutputSeams>(this.outputSeamComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputSeamComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.OutputReinforcingRibs OutputReinforcingRib
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.OutputReinforcingRibs result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.OutputReinforcingRibs>(this.outputReinforcingRibComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputReinforcingRibComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.FabricateDuctMethodItem.OutputSeals OutputSeal
		{
			get
			{
				ValleLia.Tools.FabricateDuctMethodItem.OutputSeals result = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodItem.OutputSeals>(this.outputSealComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputSealComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Both reinforcement flags use the same bool-as-text conversion, over drop-downs filled
		/// from the BooleanFewOrNo2 list.
		/// </summary>
		public bool OutputReinforcingHorizontal
		{
			get
			{
				bool result = StringConvert.ToBoolean(this.outputReinforcingHorizontalComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputReinforcingHorizontalComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public bool OutputReinforcingVertical
		{
			get
			{
				bool result = StringConvert.ToBoolean(this.outputReinforcingVerticalComboBox.Value);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.outputReinforcingVerticalComboBox.Value = value.ToString();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Set to 0 by the mode box's change handler whenever auto mode is chosen.
		/// </summary>
		public double OutputThickness
		{
			get
			{
				double valueDouble = this.outputThicknessTextBox.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.outputThicknessTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Builds the controls, then replaces the borderless style from InitializeComponent with a
		/// fixed single border and applies the DPI helper's default font. The editItem argument
		/// only picks the title and is kept for validation. The boxes stay empty until Initialize
		/// is called, and Initialize takes its own item argument.
		/// </summary>
		public OptionRectDuctMethodAddDialog(FabricateDuctMethodSet set, FabricateDuctMethodItem editItem)
		{
			// Stays false until the last step succeeds, so the finally block disposes the
			// half-built form if any call throws before that; the exception still propagates.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				base.FormBorderStyle = FormBorderStyle.FixedSingle;
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// The size and length boxes show their number through a format string, with the
				// value at {0} followed by a mm unit.
				this.targetLengthTextBox.FormatString = "{0} mmを超えるサイズ";
				this.targetSizeTextBox.FormatString = "{0} mmを超えるサイズ";
				this.fabricateDuctMethodSet = set;
				// Null means adding and gives the add title; otherwise the edit title is used and
				// the item is remembered.
				if (editItem == null)
				{
					base.Text = "加工方法の追加";
					constructed = true;
				}
				else
				{
					base.Text = "加工方法の編集";
					this.bfEditItem = editItem;
					constructed = true;
				}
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
			GC.KeepAlive(this);
		}

		/// <summary>
		/// On explicit disposal the components go first, and the finally block disposes the base
		/// form even if that throws. Finalizer calls go straight to the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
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

		/// <summary>
		/// Lays out the buttons and the two group boxes, loading text and positions from the form's
		/// resources. OK and Cancel carry their DialogResult and Cancel is the CancelButton, so
		/// Escape closes with Cancel. It wires the thickness-mode ValueChanged and FormClosing
		/// handlers and leaves the form borderless, which the constructor then changes.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionRectDuctMethodAddDialog));
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.groupBox1 = new GroupBox();
			this.targetLengthTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetT16ComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetMethodComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetPressureComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetMaterialComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetPurposeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.targetSizeTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox2 = new GroupBox();
			this.outputReinforcingVerticalComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputSealComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputReinforcingRibComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputSeamComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputReinforcingHorizontalComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputThicknessModeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.outputThicknessTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.targetLengthTextBox);
			this.groupBox1.Controls.Add(this.targetT16ComboBox);
			this.groupBox1.Controls.Add(this.targetMethodComboBox);
			this.groupBox1.Controls.Add(this.targetPressureComboBox);
			this.groupBox1.Controls.Add(this.targetMaterialComboBox);
			this.groupBox1.Controls.Add(this.targetPurposeComboBox);
			this.groupBox1.Controls.Add(this.targetSizeTextBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			resources.ApplyResources(this.targetLengthTextBox, "targetLengthTextBox");
			this.targetLengthTextBox.Name = "targetLengthTextBox";
			this.targetLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.targetT16ComboBox, "targetT16ComboBox");
			this.targetT16ComboBox.Name = "targetT16ComboBox";
			this.targetT16ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.targetMethodComboBox, "targetMethodComboBox");
			this.targetMethodComboBox.Name = "targetMethodComboBox";
			this.targetMethodComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.targetPressureComboBox, "targetPressureComboBox");
			this.targetPressureComboBox.Name = "targetPressureComboBox";
			this.targetPressureComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.targetMaterialComboBox, "targetMaterialComboBox");
			this.targetMaterialComboBox.Name = "targetMaterialComboBox";
			this.targetMaterialComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.targetPurposeComboBox, "targetPurposeComboBox");
			this.targetPurposeComboBox.Name = "targetPurposeComboBox";
			this.targetPurposeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.targetSizeTextBox, "targetSizeTextBox");
			this.targetSizeTextBox.Name = "targetSizeTextBox";
			this.targetSizeTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.outputReinforcingVerticalComboBox);
			this.groupBox2.Controls.Add(this.outputSealComboBox);
			this.groupBox2.Controls.Add(this.outputReinforcingRibComboBox);
			this.groupBox2.Controls.Add(this.outputSeamComboBox);
			this.groupBox2.Controls.Add(this.outputReinforcingHorizontalComboBox);
			this.groupBox2.Controls.Add(this.outputThicknessModeComboBox);
			this.groupBox2.Controls.Add(this.outputThicknessTextBox);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			resources.ApplyResources(this.outputReinforcingVerticalComboBox, "outputReinforcingVerticalComboBox");
			this.outputReinforcingVerticalComboBox.Name = "outputReinforcingVerticalComboBox";
			this.outputReinforcingVerticalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.outputSealComboBox, "outputSealComboBox");
			this.outputSealComboBox.Name = "outputSealComboBox";
			this.outputSealComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.outputReinforcingRibComboBox, "outputReinforcingRibComboBox");
			this.outputReinforcingRibComboBox.Name = "outputReinforcingRibComboBox";
			this.outputReinforcingRibComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.outputSeamComboBox, "outputSeamComboBox");
			this.outputSeamComboBox.Name = "outputSeamComboBox";
			this.outputSeamComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.outputReinforcingHorizontalComboBox, "outputReinforcingHorizontalComboBox");
			this.outputReinforcingHorizontalComboBox.Name = "outputReinforcingHorizontalComboBox";
			this.outputReinforcingHorizontalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			resources.ApplyResources(this.outputThicknessModeComboBox, "outputThicknessModeComboBox");
			this.outputThicknessModeComboBox.Name = "outputThicknessModeComboBox";
			this.outputThicknessModeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.outputThicknessModeComboBox.ValueChanged += new EventHandler(this.OutputThicknessModeComboBox_ValueChanged);
			resources.ApplyResources(this.outputThicknessTextBox, "outputThicknessTextBox");
			this.outputThicknessTextBox.Name = "outputThicknessTextBox";
			this.outputThicknessTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = this.buttonCancel;
			base.Controls.Add(this.groupBox2);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.FormBorderStyle = FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "OptionRectDuctMethodAddDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.FormClosing += new FormClosingEventHandler(this.OptionFabricateDuctMethodAddDialog_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Must run after construction and before the dialog is shown. Each fill method clears and
		/// refills its drop-down and selects the first entry, so with a null item the dialog opens
		/// on those entries. With an item, its values overwrite the defaults, thickness mode before
		/// thickness, so if setting the mode raises ValueChanged, the handler's reset to 0 is
		/// replaced by the stored thickness.
		/// </summary>
		public void Initialize(FabricateDuctMethodItem item)
		{
			this.SetTargetPurposeValueBox();
			this.SetTargetMaterialValueBox();
			this.SetTargetPressureValueBox();
			this.SetTargetMethodValueBox();
			this.SetTargetT16ValueBox();
			this.SetOutputThicknessModeValueBox();
			this.SetOutputSeamValueBox();
			this.SetOutputReinforcingRibValueBox();
			this.SetOutputSealValueBox();
			this.SetOutputReinforcingHorizontalValueBox();
			this.SetOutputReinforcingVerticalValueBox();
			if (item != null)
			{
				this.TargetPurpose = item.Target.TargetPurpose;
				this.TargetMaterial = item.Target.TargetMaterial;
				this.TargetPressure = item.Target.TargetPressure;
				this.TargetMethod = item.Target.TargetMethod;
				this.TargetT16 = item.Target.TargetT16;
				this.TargetSize = item.Target.TargetSize;
				this.TargetLength = item.Target.TargetLength;
				this.OutputThicknessAutoMode = item.Output.OutputThicknessAutoMode;
				this.OutputSeam = item.Output.OutputSeam;
				this.OutputReinforcingRib = item.Output.OutputReinforcingRib;
				this.OutputSeal = item.Output.OutputSeal;
				this.OutputReinforcingHorizontal = item.Output.OutputReinforcingHorizontal;
				this.OutputReinforcingVertical = item.Output.OutputReinforcingVertical;
				this.OutputThickness = item.Output.OutputThickness;
				// When editing the rule whose target equals the default item's target, the whole
				// target group is disabled and only the outputs stay editable. The check uses the
				// item given to the constructor, not this method's argument.
				if (this.bfEditItem != null)
				{
					FabricateDuctMethodItem defaultItem = FabricateDuctMethodItem.GetDefaultItem();
					if (this.bfEditItem.IsSameTarget(defaultItem))
					{
						this.groupBox1.Enabled = false;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Builds a fresh item from the current box values on each call. The nested initializers
		/// assign into the Target and Output objects that the new item already holds instead of
		/// replacing them, so FabricateDuctMethodItem's constructor must create both.
		/// </summary>
		public FabricateDuctMethodItem GetItem()
		{
			return new FabricateDuctMethodItem
			{
				Target =
				{
					TargetPurpose = this.TargetPurpose,
					TargetMaterial = this.TargetMaterial,
					TargetPressure = this.TargetPressure,
					TargetMethod = this.TargetMethod,
					TargetT16 = this.TargetT16,
					TargetSize = this.TargetSize,
					TargetLength = this.TargetLength
				},
				Output =
				{
					OutputThicknessAutoMode = this.OutputThicknessAutoMode,
					OutputSeam = this.OutputSeam,
					OutputReinforcingRib = this.OutputReinforcingRib,
					OutputSeal = this.OutputSeal,
					OutputReinforcingHorizontal = this.OutputReinforcingHorizontal,
					OutputReinforcingVertical = this.OutputReinforcingVertical,
					OutputThickness = this.OutputThickness
				}
			};
		}

		/// <summary>
		/// Registers all fourteen input boxes under group 0: the targets from purpose to length,
		/// then thickness mode, thickness and the remaining output choices. The buttons and group
		/// boxes are not registered.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.targetPurposeComboBox, 0);
			list.Add(this.targetMaterialComboBox, 0);
			list.Add(this.targetPressureComboBox, 0);
			list.Add(this.targetMethodComboBox, 0);
			list.Add(this.targetT16ComboBox, 0);
			list.Add(this.targetSizeTextBox, 0);
			list.Add(this.targetLengthTextBox, 0);
			list.Add(this.outputThicknessModeComboBox, 0);
			list.Add(this.outputThicknessTextBox, 0);
			list.Add(this.outputSeamComboBox, 0);
			list.Add(this.outputReinforcingRibComboBox, 0);
			list.Add(this.outputSealComboBox, 0);
			list.Add(this.outputReinforcingHorizontalComboBox, 0);
			list.Add(this.outputReinforcingVerticalComboBox, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Puts the すべて entry first, then the display name of each item in every category whose
		/// Kind is ダクト, and selects index 0, so a new rule starts on すべて. The TargetPurpose getter
		/// depends on that entry's exact text.
		/// </summary>
		private void SetTargetPurposeValueBox()
		{
			this.targetPurposeComboBox.Items.Clear();
			string item = "すべて";
			this.targetPurposeComboBox.Items.Add(item);
			foreach (ValleLia.Tools.PurposeCategory category in ValleLia.Application.PurposeList)
			{
				if (category.Kind == "ダクト")
				{
					foreach (PurposeItem item2 in category)
					{
						string displayName = item2.DisplayName;
						this.targetPurposeComboBox.Items.Add(displayName);
					}
				}
			}
			this.targetPurposeComboBox.SelectedIndex = 0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// This and the following list-based fill methods share one pattern: clear the box, look up
		/// a value list by key in the application's ValueLists, add its entries and select index 0.
		/// When the key yields null, the box is left empty with nothing selected.
		/// </summary>
		private void SetTargetMaterialValueBox()
		{
			this.targetMaterialComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodTargetMaterials";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.targetMaterialComboBox.Items.AddRange(list);
				this.targetMaterialComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetTargetPressureValueBox()
		{
			this.targetPressureComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodTargetPressures";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.targetPressureComboBox.Items.AddRange(list);
				this.targetPressureComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetTargetMethodValueBox()
		{
			this.targetMethodComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodTargetMethods";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.targetMethodComboBox.Items.AddRange(list);
				this.targetMethodComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetTargetT16ValueBox()
		{
			this.targetT16ComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodTargetT16s";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.targetT16ComboBox.Items.AddRange(list);
				this.targetT16ComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetOutputThicknessModeValueBox()
		{
			this.outputThicknessModeComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodOutputThicknessAutoMode";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputThicknessModeComboBox.Items.AddRange(list);
				this.outputThicknessModeComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetOutputSeamValueBox()
		{
			this.outputSeamComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodOutputSeams";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputSeamComboBox.Items.AddRange(list);
				this.outputSeamComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetOutputReinforcingRibValueBox()
		{
			this.outputReinforcingRibComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodOutputReinforcingRibs";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputReinforcingRibComboBox.Items.AddRange(list);
				this.outputReinforcingRibComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetOutputSealValueBox()
		{
			this.outputSealComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "FabricateDuctMethodOutputSeals";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputSealComboBox.Items.AddRange(list);
				this.outputSealComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The horizontal and vertical reinforcement boxes are both filled from the same
		/// BooleanFewOrNo2 list, and their properties read the entries as booleans.
		/// </summary>
		private void SetOutputReinforcingHorizontalValueBox()
		{
			this.outputReinforcingHorizontalComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "BooleanFewOrNo2";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputReinforcingHorizontalComboBox.Items.AddRange(list);
				this.outputReinforcingHorizontalComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void SetOutputReinforcingVerticalValueBox()
		{
			this.outputReinforcingVerticalComboBox.Items.Clear();
			ValleLia.Tools.ValueList list;
			string identifyString = "BooleanFewOrNo2";
			list = ValleLia.Application.ValueLists[identifyString];
			if (list != null)
			{
				this.outputReinforcingVerticalComboBox.Items.AddRange(list);
				this.outputReinforcingVerticalComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Reads the newly chosen mode through the property. Auto mode disables the thickness box
		/// and zeroes it; manual mode enables it and keeps whatever value is there. For example,
		/// switching to auto with 1.2 entered leaves 0 in the box, and switching back does not
		/// restore 1.2.
		/// </summary>
		private void OutputThicknessModeComboBox_ValueChanged(object sender, EventArgs e)
		{
			bool outputThicknessAutoMode = this.OutputThicknessAutoMode;
			this.outputThicknessTextBox.Enabled = !outputThicknessAutoMode;
			if (outputThicknessAutoMode)
			{
				this.OutputThickness = 0.0;
			}
		}

		/// <summary>
		/// Validation runs only when the result is OK; any other result closes without checks. The
		/// checks run in the order size, length, thickness, duplicate target. The first failure
		/// shows an error captioned with the dialog's title and sets e.Cancel, so the dialog stays
		/// open with the entries intact.
		/// </summary>
		private void OptionFabricateDuctMethodAddDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The item is built before the result check, though only the duplicate test uses it.
			FabricateDuctMethodItem item = this.GetItem();
			if (base.DialogResult == DialogResult.OK)
			{
				// Zero is accepted; only strictly negative numbers are rejected.
				if (this.targetSizeTextBox.ValueDouble < 0.0)
				{
					ValleLia.Forms.Controls.ValueBox targetSizeTextBox = this.targetSizeTextBox;
					ValleLia.Application.MessageBox.ShowError($"{targetSizeTextBox.Title}に0未満の値が設定されています。", base.Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if (this.targetLengthTextBox.ValueDouble < 0.0)
				{
					ValleLia.Forms.Controls.ValueBox targetLengthTextBox = this.targetLengthTextBox;
					ValleLia.Application.MessageBox.ShowError($"{targetLengthTextBox.Title}に0未満の値が設定されています。", base.Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if (this.outputThicknessTextBox.ValueDouble < 0.0)
				{
					ValleLia.Forms.Controls.ValueBox outputThicknessModeComboBox = this.outputThicknessModeComboBox;
					ValleLia.Application.MessageBox.ShowError($"{outputThicknessModeComboBox.Title}に0未満の値が設定されています。", base.Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if (this.fabricateDuctMethodSet.ContainsSameTarget(item) && (this.bfEditItem == null || !this.bfEditItem.IsSameTarget(item)))
				{
					ValleLia.Application.MessageBox.ShowError("すでに同じ条件の加工方法が存在します。", base.Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
			}
		}
	}
}
