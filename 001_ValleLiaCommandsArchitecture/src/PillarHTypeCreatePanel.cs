using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// H形鋼柱作成コマンドのパネルです。
	/// Holds the values that PillarHTypeCreateContextPanel edits (section, web and flange thickness, depth, rotation, fire-resistant cover, base floor, position); they persist in
	/// Application.Parameters between commands.
	/// </summary>
	public class PillarHTypeCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private const string PARAM = "CmdPanel.Architecture.PillarHTypeCreatePanel.";

		public FloorHeightSetting floorHeightSetting;

		private string selectedFloorName;

		public double Width { get; set; }
		public double Height { get; set; }
		public double WebThickness { get; set; }
		public double FlangeThickness { get; set; }
		public double Depth { get; set; }
		public double IntervalFromBottom { get; set; }
		public int RadioType { get; set; }
		public int ResistCoverThickness { get; set; }
		public bool HaveBrokenLine { get; set; }
		public bool IsResistCover { get; set; }
		public bool IsRotate90 { get; set; }
		public Alignment Position { get; set; }
		public ResistCoverSetting.Shape ResistCoverShape { get; set; }

		/// <summary>基準階のインデックスを取得、設定します (into floorHeightSetting's name list).</summary>
		public int SelectedFloor
		{
			get
			{
				if (floorHeightSetting == null || selectedFloorName == null)
					return 0;
				int index = Array.IndexOf(floorHeightSetting.GetNamesArray(), selectedFloorName);
				return index < 0 ? 0 : index;
			}
			set
			{
				string[] names = floorHeightSetting != null ? floorHeightSetting.GetNamesArray() : new string[0];
				selectedFloorName = (value >= 0 && value < names.Length) ? names[value] : (names.Length > 0 ? names[0] : null);
			}
		}

		public PillarHTypeCreatePanel()
		{
			Text = "Drawing method";
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			RadioType = Parameters.GetInt32(PARAM + "RadioType", 0);
			Width = Parameters.GetDouble(PARAM + "Width", 300);
			Height = Parameters.GetDouble(PARAM + "Height", 300);
			WebThickness = Parameters.GetDouble(PARAM + "WebThickness", 10);
			FlangeThickness = Parameters.GetDouble(PARAM + "FlangeThickness", 15);
			Depth = Parameters.GetDouble(PARAM + "Depth", 3000);
			IntervalFromBottom = Parameters.GetDouble(PARAM + "IntervalFromBottom", 0);
			ResistCoverThickness = Parameters.GetInt32(PARAM + "ResistCoverThickness", 20);
			HaveBrokenLine = Parameters.GetBoolean(PARAM + "HaveBrokenLine", false);
			IsResistCover = Parameters.GetBoolean(PARAM + "IsResistCover", false);
			IsRotate90 = Parameters.GetBoolean(PARAM + "IsRotate90", false);
			Position = Parameters.GetEnum<Alignment>(PARAM + "Position", Alignment.MiddleCenter);
			ResistCoverShape = Parameters.GetEnum<ResistCoverSetting.Shape>(PARAM + "ResistCoverShape", default(ResistCoverSetting.Shape));
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue(PARAM + "RadioType", RadioType);
			Parameters.SetValue(PARAM + "Width", Width);
			Parameters.SetValue(PARAM + "Height", Height);
			Parameters.SetValue(PARAM + "WebThickness", WebThickness);
			Parameters.SetValue(PARAM + "FlangeThickness", FlangeThickness);
			Parameters.SetValue(PARAM + "Depth", Depth);
			Parameters.SetValue(PARAM + "IntervalFromBottom", IntervalFromBottom);
			Parameters.SetValue(PARAM + "ResistCoverThickness", ResistCoverThickness);
			Parameters.SetValue(PARAM + "HaveBrokenLine", HaveBrokenLine);
			Parameters.SetValue(PARAM + "IsResistCover", IsResistCover);
			Parameters.SetValue(PARAM + "IsRotate90", IsRotate90);
			Parameters.SetValue(PARAM + "Position", Position);
			Parameters.SetValue(PARAM + "ResistCoverShape", ResistCoverShape);
		}

		public virtual void AcquireBaseFloor(string baseFloor)
		{
			selectedFloorName = baseFloor;
			if (selectedFloorName == null && floorHeightSetting != null)
				selectedFloorName = floorHeightSetting.CurrentFloorName;
		}

		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = selectedFloorName;
		}
	}
}
