using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using PropertyInfo = System.Reflection.PropertyInfo;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 建築要素作成パネルの基底クラスです。
	/// The ceiling, footing, pillar, H-type beam and opening creation panels hold the values that their context panels
	/// edit and their commands read. Every public property of a panel that carries a [DefaultValue] (RadioType here, the
	/// sizes and choices in each panel) persists in Application.Parameters under "CmdPanel.Architecture.(panel class).(property)".
	/// The base floor is kept by name and given by index into floorHeightSetting's list. A panel that shows its values on
	/// the command bar calls AddControls: the drawing type combo, one ValueBox a value and the base floor combo.
	/// </summary>
	public class ArchitectureCreatePanel : UserControl, ICommandChildPanel
	{
		public FloorHeightSetting floorHeightSetting;
		public SettingsProvider documentSettings;

		/// <summary>作図タイプが変わったときに発生するイベントです</summary>
		public event EventHandler RadioChanged;

		private FlatComboBox radioTypeComboBox;
		private FlatComboBox flatComboBoxFL;
		private ValueBox[] valueBoxes = new ValueBox[0];
		private int sizedBoxCount;
		private int radioType;
		private string selectedFloorName;

		protected ArchitectureCreatePanel()
		{
			Name = GetType().Name;
			Text = "Drawing method";
		}

		/// <summary>作図タイプを取得、設定します (a change raises RadioChanged)</summary>
		[DefaultValue(0)]
		public int RadioType
		{
			get { return radioTypeComboBox != null ? radioTypeComboBox.Selected : radioType; }
			set
			{
				if (radioTypeComboBox != null)
					radioTypeComboBox.Selected = value;	// SelectedChanged raises RadioChanged
				else if (radioType != value)
				{
					radioType = value;
					OnRadioChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>基準階のインデックスを取得、設定します (into floorHeightSetting's names; past the end, the first floor).</summary>
		public int SelectedFloor
		{
			get
			{
				int index = Array.IndexOf(FloorNames, selectedFloorName);
				return index < 0 ? 0 : index;
			}
			set
			{
				string[] names = FloorNames;
				SelectedFloorName = (value >= 0 && value < names.Length) ? names[value] : (names.Length > 0 ? names[0] : null);
			}
		}

		/// <summary>基準階名を取得、設定します; a name the floor list lacks falls back to the current floor.</summary>
		public string SelectedFloorName
		{
			get { return selectedFloorName; }
			set
			{
				string[] names = FloorNames;
				selectedFloorName = (names.Length > 0 && Array.IndexOf(names, value) < 0) ? floorHeightSetting.CurrentFloorName : value;
				if (flatComboBoxFL != null)
					flatComboBoxFL.SelectedText = selectedFloorName;
			}
		}

		private string[] FloorNames
		{
			get { return floorHeightSetting != null && floorHeightSetting.FloorCount > 0 ? floorHeightSetting.GetNamesArray() : new string[0]; }
		}

		/// <summary>Parameters のキーの頭です</summary>
		protected string ParameterPrefix
		{
			get { return "CmdPanel.Architecture." + GetType().Name + "."; }
		}

		/// <summary>
		/// Shows the values on the bar: the drawing type combo with the given images, a ValueBox for each named value (in
		/// Enter-key order; the first sizedCount only drawing type 1, the size given at a point, uses) and, with baseFloor,
		/// the base floor combo. A shown value's property reads and writes Box(name).
		/// </summary>
		protected void AddControls(string[] radioImageKeys, int sizedCount, bool baseFloor, params string[] valueNames)
		{
			SuspendLayout();
			radioTypeComboBox = new FlatComboBox();
			radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			radioTypeComboBox.FlatStyle = false;
			radioTypeComboBox.ItemImageKeyArray = radioImageKeys;
			radioTypeComboBox.ItemWidth = 60;
			radioTypeComboBox.Location = new Point(3, 3);
			radioTypeComboBox.Size = new Size(60, 22);
			radioTypeComboBox.Name = "radioTypeComboBox";
			radioTypeComboBox.Selected = 0;
			radioTypeComboBox.ShowImage = true;
			radioTypeComboBox.SelectedChanged += new EventHandler(RadioTypeComboBox_SelectedChanged);
			Controls.Add(radioTypeComboBox);
			int x = 66;
			valueBoxes = new ValueBox[valueNames.Length];
			for (int i = 0; i < valueNames.Length; i++)
			{
				valueBoxes[i] = new ValueBox();
				valueBoxes[i].ValueType = ValleLia.Forms.Controls.ValueType.Double;
				valueBoxes[i].Location = new Point(x, 3);
				valueBoxes[i].Size = new Size(70, 22);
				valueBoxes[i].Name = "textBox" + valueNames[i];
				Controls.Add(valueBoxes[i]);
				x += 73;
			}
			sizedBoxCount = sizedCount;
			if (baseFloor)
			{
				flatComboBoxFL = new FlatComboBox();
				flatComboBoxFL.ItemImageKeyArray = new string[0];
				flatComboBoxFL.ItemWidth = 60;
				flatComboBoxFL.Location = new Point(x, 3);
				flatComboBoxFL.Size = new Size(60, 22);
				flatComboBoxFL.Name = "flatComboBoxFL";
				flatComboBoxFL.SelectedChanged += new EventHandler(FlatComboBoxFL_SelectedChanged);
				Controls.Add(flatComboBoxFL);
				x += 63;
			}
			AutoScaleMode = AutoScaleMode.Dpi;
			Size = new Size(x, 28);
			ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
			SetControlEnabled();
		}

		/// <summary>AddControls が作った値の入力欄です</summary>
		protected ValueBox Box(string valueName)
		{
			return (ValueBox)Controls["textBox" + valueName];
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			if (flatComboBoxFL != null)
			{
				flatComboBoxFL.Items.Clear();
				flatComboBoxFL.Items.AddRange(FloorNames);
				flatComboBoxFL.SelectedText = selectedFloorName;
			}
			foreach (PropertyInfo info in KeptProperties())
			{
				object defaultValue = ((DefaultValueAttribute)Attribute.GetCustomAttribute(info, typeof(DefaultValueAttribute))).Value;
				info.SetValue(this, GetParameter(ParameterPrefix + info.Name, info.PropertyType, defaultValue), null);
			}
			SetControlEnabled();
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			foreach (PropertyInfo info in KeptProperties())
				Parameters.SetValue(ParameterPrefix + info.Name, info.GetValue(this, null));
		}

		public virtual void AcquireBaseFloor(string baseFloor)
		{
			SelectedFloorName = baseFloor;
		}

		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = SelectedFloorName;
		}

		/// <summary>Enterキーによるフォーカス移動の対象を登録します</summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			foreach (ValueBox box in valueBoxes)
				list.Add(box);
		}

		protected virtual void OnRadioChanged(EventArgs e)
		{
			if (RadioChanged != null)
				RadioChanged(this, e);
		}

		/// <summary>The panel's public properties with a [DefaultValue], the ones WinForms declares left out.</summary>
		private List<PropertyInfo> KeptProperties()
		{
			List<PropertyInfo> kept = new List<PropertyInfo>();
			foreach (PropertyInfo info in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (typeof(ArchitectureCreatePanel).IsAssignableFrom(info.DeclaringType) && info.CanWrite && info.IsDefined(typeof(DefaultValueAttribute), false))
					kept.Add(info);
			}
			return kept;
		}

		private static object GetParameter(string key, Type type, object defaultValue)
		{
			if (type == typeof(double))
				return Parameters.GetDouble(key, Convert.ToDouble(defaultValue));
			if (type == typeof(int))
				return Parameters.GetInt32(key, Convert.ToInt32(defaultValue));
			if (type == typeof(bool))
				return Parameters.GetBoolean(key, (bool)defaultValue);
			string text = Parameters.GetString(key, null);
			return text != null ? Enum.Parse(type, text) : defaultValue;
		}

		/// <summary>Only drawing type 1 takes the sizes typed in the first sizedBoxCount boxes.</summary>
		private void SetControlEnabled()
		{
			for (int i = 0; i < sizedBoxCount; i++)
				valueBoxes[i].Enabled = RadioType == 1;
		}

		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			SetControlEnabled();
			OnRadioChanged(e);
		}

		private void FlatComboBoxFL_SelectedChanged(object sender, EventArgs e)
		{
			selectedFloorName = flatComboBoxFL.SelectedText;
		}
	}

	/// <summary>
	/// 耐火被覆を持つ鉄骨 (H-type beam, H-type and O-type pillar) の作成パネルです: whether the cover is drawn and its
	/// thickness; a change of IsResistCover raises ResistCoverChanged.
	/// </summary>
	public class ResistCoverCreatePanel : ArchitectureCreatePanel
	{
		private bool isResistCover;

		/// <summary>耐火被覆の有無が変わったときに発生するイベントです</summary>
		public event EventHandler ResistCoverChanged;

		[DefaultValue(false)]
		public bool IsResistCover
		{
			get { return isResistCover; }
			set
			{
				if (isResistCover == value)
					return;
				isResistCover = value;
				if (ResistCoverChanged != null)
					ResistCoverChanged(this, EventArgs.Empty);
			}
		}

		[DefaultValue(20)]
		public int ResistCoverThickness { get; set; }
	}
}
