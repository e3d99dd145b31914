using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// The content panel of the light gauge steel command: the member kind (1 single bar, 2 double
	/// bar, 3 C channel, 4 runner, 5 stud joint, 6 square stud joint, 7 sway bracing), its size from
	/// the program's light gauge steel size table, and whether the member is drawn with a broken
	/// line. The context panel sets these; the command reads the section sizes of the chosen item.
	/// </summary>
	public class LightGaugeSteelCreatePanel : UserControl, ICommandChildPanel
	{
		private const string ParameterKey = "CmdPanel.Architecture.LightGaugeSteelCreatePanel.";

		private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
		private readonly ComboBox comboBoxSize = new ComboBox();
		private readonly CheckBox checkBoxHaveBrokenLine = new CheckBox();
		private int lightGaugeSteelType = 1;
		private int selectedSize;
		private bool updating;

		/// <summary>The member kind changed (SetLightGaugeSteelType).</summary>
		public event EventHandler LightGaugeSteelTypeChanged;
		/// <summary>The size or the broken line changed.</summary>
		public event EventHandler LightGaugeSteelSizeChanged;

		public LightGaugeSteelCreatePanel()
		{
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowPanel.AutoSize = true;
			this.flowPanel.WrapContents = false;
			this.flowPanel.Dock = DockStyle.Fill;
			this.comboBoxSize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSize.Width = 160;
			this.checkBoxHaveBrokenLine.Text = "破線";
			this.checkBoxHaveBrokenLine.AutoSize = true;
			this.comboBoxSize.SelectedIndexChanged += (s, e) => { if (!this.updating) this.SelectedSize = this.comboBoxSize.SelectedIndex; };
			this.checkBoxHaveBrokenLine.CheckedChanged += (s, e) => { if (!this.updating) this.Checked = this.checkBoxHaveBrokenLine.Checked; };
			this.flowPanel.Controls.AddRange(new Control[] { this.comboBoxSize, this.checkBoxHaveBrokenLine });
			this.Controls.Add(this.flowPanel);
		}

		/// <summary>The running command (set when it starts).</summary>
		public LightGaugeSteelCreate LightGaugeSteelCreateCommond { get; set; }

		/// <summary>The member kind, 1 to 7.</summary>
		public int LightGaugeSteelType
		{
			get { return this.lightGaugeSteelType; }
		}

		/// <summary>Whether the member is drawn with a broken line.</summary>
		public bool Checked
		{
			get { return this.checkBoxHaveBrokenLine.Checked; }
			set
			{
				if (this.checkBoxHaveBrokenLine.Checked != value)
				{
					this.updating = true;
					this.checkBoxHaveBrokenLine.Checked = value;
					this.updating = false;
				}
				this.LightGaugeSteelSizeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>The index of the chosen size in the kind's size list.</summary>
		public int SelectedSize
		{
			get { return this.selectedSize; }
			set
			{
				this.selectedSize = value;
				if (value >= 0 && value < this.comboBoxSize.Items.Count && this.comboBoxSize.SelectedIndex != value)
				{
					this.updating = true;
					this.comboBoxSize.SelectedIndex = value;
					this.updating = false;
				}
				this.LightGaugeSteelSizeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>The chosen size item; null when the kind has no sizes.</summary>
		private LightGaugeSteelSizeTable.Item SelectedItem
		{
			get
			{
				List<LightGaugeSteelSizeTable.Item> items = GetItems(this.lightGaugeSteelType);
				if (items == null || items.Count == 0)
					return null;
				int index = this.selectedSize >= 0 && this.selectedSize < items.Count ? this.selectedSize : 0;
				return items[index];
			}
		}

		/// <summary>The section height H (A side) of the chosen size.</summary>
		public double HeightA { get { LightGaugeSteelSizeTable.Item item = this.SelectedItem; return item != null ? item.H : 0; } }
		/// <summary>The flange width B of the chosen size.</summary>
		public double HeightB { get { LightGaugeSteelSizeTable.Item item = this.SelectedItem; return item != null ? item.B : 0; } }
		/// <summary>The lip length of the chosen size.</summary>
		public double HeightLip { get { LightGaugeSteelSizeTable.Item item = this.SelectedItem; return item != null ? item.Lip : 0; } }
		/// <summary>The plate thickness of the chosen size.</summary>
		public double Thickness { get { LightGaugeSteelSizeTable.Item item = this.SelectedItem; return item != null ? item.T : 0; } }

		/// <summary>The size list of a member kind in the program's size table.</summary>
		private static List<LightGaugeSteelSizeTable.Item> GetItems(int type)
		{
			LightGaugeSteelSizeTable table = ValleLia.Application.LightGaugeSteelSizeTable;
			if (table == null)
				return null;
			switch (type)
			{
				case 1: return table.SBarTypeItems;
				case 2: return table.WBarTypeItems;
				case 3: return table.CChannelTypeItems;
				case 4: return table.RunnerTypeItems;
				case 5: return table.StudTypeItems;
				case 6: return table.SStudTypeItems;
				case 7: return table.AntiVibrarionTypeItems;
				default: return null;
			}
		}

		/// <summary>The display names of the current kind's sizes, as the size lists show them.</summary>
		public StringCollection GetLightGaugeSteelSizeItems()
		{
			StringCollection names = new StringCollection();
			List<LightGaugeSteelSizeTable.Item> items = GetItems(this.lightGaugeSteelType);
			if (items != null)
			{
				foreach (LightGaugeSteelSizeTable.Item item in items)
					names.Add(item.ToDisplayString());
			}
			return names;
		}

		/// <summary>
		/// Changes the member kind: the size is the one last chosen for that kind, and the command is
		/// told of the new kind.
		/// </summary>
		public void SetLightGaugeSteelType(int type)
		{
			if (type < 1 || type > 7)
				return;
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "SelectedSize." + this.lightGaugeSteelType, this.selectedSize);
			this.lightGaugeSteelType = type;
			SetDropDownItems();
			SetData();
			this.LightGaugeSteelTypeChanged?.Invoke(this, EventArgs.Empty);
		}

		public void SetCheckBoxEnable(bool enable)
		{
			this.checkBoxHaveBrokenLine.Enabled = enable;
		}

		/// <summary>Fills the size list with the current kind's sizes.</summary>
		public void SetDropDownItems()
		{
			this.updating = true;
			this.comboBoxSize.Items.Clear();
			foreach (string name in GetLightGaugeSteelSizeItems())
				this.comboBoxSize.Items.Add(name);
			this.updating = false;
		}

		/// <summary>Shows the size last chosen for the current kind (the first when it is gone).</summary>
		public void SetData()
		{
			int index = ValleLia.Application.Parameters.GetInt32(ParameterKey + "SelectedSize." + this.lightGaugeSteelType, 0);
			if (index < 0 || index >= this.comboBoxSize.Items.Count)
				index = 0;
			this.selectedSize = index;
			this.updating = true;
			if (index < this.comboBoxSize.Items.Count)
				this.comboBoxSize.SelectedIndex = index;
			this.updating = false;
		}

		public void AcquireParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			int type = parameters.GetInt32(ParameterKey + "LightGaugeSteelType", 1);
			this.lightGaugeSteelType = type >= 1 && type <= 7 ? type : 1;
			this.updating = true;
			this.checkBoxHaveBrokenLine.Checked = parameters.GetBoolean(ParameterKey + "HaveBrokenLine", false);
			this.updating = false;
			SetDropDownItems();
			SetData();
		}

		public void UpdateParameters()
		{
			SettingsProvider parameters = ValleLia.Application.Parameters;
			parameters.set_Int32(ParameterKey + "LightGaugeSteelType", this.lightGaugeSteelType);
			parameters.set_Int32(ParameterKey + "SelectedSize." + this.lightGaugeSteelType, this.selectedSize);
			parameters.set_Boolean(ParameterKey + "HaveBrokenLine", this.checkBoxHaveBrokenLine.Checked);
		}
	}
}
