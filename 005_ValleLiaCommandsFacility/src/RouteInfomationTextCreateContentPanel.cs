using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The contents child panel of the route information text commands (and of
	/// RouteInfomationTextEdit): the format the text is written with, picked from the formats the
	/// settings hold for the format type or typed, and the base floor its heights are measured from.
	/// RouteInfomationTextCreateContextPanel mirrors it.
	/// </summary>
	public class RouteInfomationTextCreateContentPanel : FacilityChildPanel
	{
		private readonly string formatType;

		private readonly FloorHeightSetting floorHeightSetting;

		private ComboBox comboBoxFormat;

		private ComboBox comboBoxBaseFloor;

		private List<string> formats = new List<string>();

		private bool updating;

		/// <summary>The drawing the format edit dialog shows its samples from.</summary>
		public ValleLia.Drawing.Document Document { get; set; }

		/// <summary>When true the choices are not written back to Parameters.</summary>
		public bool NoUpdateParameters { get; set; }

		/// <summary>Editing one existing text: Enter in the format box ends the command.</summary>
		public bool EditMode { get; set; }

		/// <summary>The text edited belongs to a stand pipe mark.</summary>
		public bool ForStandPipe { get; set; }

		/// <summary>Raised in edit mode when the format is confirmed with Enter.</summary>
		public event Action CommandEnd;

		public RouteInfomationTextCreateContentPanel(string formatType, FloorHeightSetting floorHeightSetting,
			SettingsProvider settings, Dictionary<string, List<string>> customPropertyNames) : base("記入内容")
		{
			this.formatType = formatType;
			this.floorHeightSetting = floorHeightSetting;
			comboBoxFormat = AddRow(new ComboBox { Width = 168, DropDownStyle = ComboBoxStyle.DropDown });
			comboBoxBaseFloor = AddCombo("基準階");
			comboBoxBaseFloor.DropDownStyle = ComboBoxStyle.DropDown;
			comboBoxBaseFloor.Items.Add("");
			comboBoxBaseFloor.Items.AddRange(GetFloorNames().ToArray());
			SetFlatComboBox();
			comboBoxFormat.TextChanged += (sender, e) =>
			{
				if (!updating)
				{
					comboBoxBaseFloor.Enabled = BaseFloorEnabled();
					OnTextChanged(EventArgs.Empty);
				}
			};
			comboBoxFormat.KeyDown += (sender, e) =>
			{
				if (EditMode && e.KeyCode == Keys.Enter)
				{
					CommandEnd?.Invoke();
				}
			};
		}

		/// <summary>The kind of route information the formats belong to ("Pipe", "Duct", ...).</summary>
		public string FormatType
		{
			get { return formatType; }
		}

		/// <summary>The format written into the texts.</summary>
		public string StringFormat
		{
			get { return comboBoxFormat.Text; }
			set
			{
				comboBoxFormat.Text = value ?? "";
				comboBoxBaseFloor.Enabled = BaseFloorEnabled();
			}
		}

		/// <summary>The index of the format in GetComboBoxItems(), or -1 for a format of its own.</summary>
		public int FormatNo
		{
			get { return formats.IndexOf(StringFormat); }
			set
			{
				if (0 <= value && value < formats.Count)
				{
					StringFormat = formats[value];
				}
			}
		}

		/// <summary>The customized base floor ("" = the base floor of the linked entity).</summary>
		public string BaseFloorName
		{
			get { return comboBoxBaseFloor.Text; }
			set { comboBoxBaseFloor.Text = value ?? ""; }
		}

		/// <summary>The formats the settings hold for this format type.</summary>
		public List<string> GetComboBoxItems()
		{
			return formats;
		}

		/// <summary>The format as the pattern list shows it when it is none of the list's.</summary>
		public string GetDisplayFormatString(string format)
		{
			return format ?? "";
		}

		public List<string> GetFloorNames()
		{
			return floorHeightSetting == null ? new List<string>() : new List<string>(floorHeightSetting.GetNamesArray());
		}

		/// <summary>A base floor means something only for a format that writes heights.</summary>
		public bool BaseFloorEnabled()
		{
			return ValleLia.Entities.Facility.RouteInfomationText.HaveHeightFormat(StringFormat);
		}

		/// <summary>Reads the format list of the format type again (after the format edit dialog).</summary>
		public void SetFlatComboBox()
		{
			updating = true;
			string format = StringFormat;
			formats = RouteInformationSettings.GetFormatList(formatType) ?? new List<string>();
			comboBoxFormat.Items.Clear();
			comboBoxFormat.Items.AddRange(formats.ToArray());
			comboBoxFormat.Text = format;
			updating = false;
		}

		/// <summary>The option settings changed: the list follows them and the format stays.</summary>
		public void OnOptionSettingsChanged()
		{
			SetFlatComboBox();
			comboBoxBaseFloor.Enabled = BaseFloorEnabled();
		}

		public override void AcquireParameters()
		{
			string format = Parameters.GetString(ParameterKey + formatType + ".Format", null);
			if (string.IsNullOrEmpty(format) && formats.Count > 0)
			{
				format = formats[0];
			}
			StringFormat = format;
			BaseFloorName = Parameters.GetString(ParameterKey + formatType + ".BaseFloorName", "");
		}

		public override void UpdateParameters()
		{
			if (!NoUpdateParameters && SaveParameters)
			{
				Parameters.set_String(ParameterKey + formatType + ".Format", StringFormat);
				Parameters.set_String(ParameterKey + formatType + ".BaseFloorName", BaseFloorName);
			}
		}
	}
}
