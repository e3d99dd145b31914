using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// H形鋼梁作成コマンドのパネルです。
	/// Holds the values that BeamHTypeCreateContextPanel edits (size appointment, section, haunches,
	/// fire-resistant cover, base floor, reference position, rotation); the values persist in
	/// Application.Parameters between commands.
	/// </summary>
	public class BeamHTypeCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		/// <summary>梁のサイズ指定方法です (the context panel's drawing types 0-3, 5, 6).</summary>
		public enum SizeAppointTypesBeamHtype
		{
			DiagonalTwoPoints,
			BothPoints,
			BothPointsAndSize,
			FourSides,
			ContinuouslyBothPoints,
			ContinuouslyBothPointsAndSize,
		}

		private const string PARAM = "CmdPanel.Architecture.BeamHTypeCreatePanel.";

		public FloorHeightSetting floorHeightSetting;
		public SettingsProvider documentSettings;

		/// <summary>作図タイプが変わったときに発生するイベントです</summary>
		public event EventHandler RadioChanged;

		private int radioType;
		private string selectedFloorName;
		public double Breadth { get; set; }
		public double Back { get; set; }
		public double WebThickness { get; set; }
		public double FlangeThickness { get; set; }
		public double IntervalFromTop { get; set; }
		public double HaunchLength1 { get; set; }
		public double HaunchLength2 { get; set; }
		public double HaunchStraightLength1 { get; set; }
		public double HaunchStraightLength2 { get; set; }
		public double Breadth1 { get; set; }
		public double Breadth2 { get; set; }
		public double LevelHaunchLength1 { get; set; }
		public double LevelHaunchLength2 { get; set; }
		public double Back1 { get; set; }
		public double Back2 { get; set; }
		public int Position { get; set; }
		public int SelectedSizeIndex { get; set; }
		public int HaunchStyleIndex1 { get; set; }
		public int HaunchStyleIndex2 { get; set; }
		public int ResistCoverThickness { get; set; }
		public bool HaveBrokenLine { get; set; }
		public bool IsResistCover { get; set; }
		public bool IsRotate90 { get; set; }
		public ResistCoverSetting.Shape ResistCoverShape { get; set; }

		/// <summary>作図タイプを取得、設定します</summary>
		public int RadioType
		{
			get { return radioType; }
			set
			{
				if (radioType == value)
					return;
				radioType = value;
				if (RadioChanged != null)
					RadioChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>作図タイプに対応するサイズ指定方法です (index 4 has none and reads as DiagonalTwoPoints).</summary>
		public SizeAppointTypesBeamHtype SizeAppoint
		{
			get
			{
				switch (radioType)
				{
				case 1: return SizeAppointTypesBeamHtype.BothPoints;
				case 2: return SizeAppointTypesBeamHtype.BothPointsAndSize;
				case 3: return SizeAppointTypesBeamHtype.FourSides;
				case 5: return SizeAppointTypesBeamHtype.ContinuouslyBothPoints;
				case 6: return SizeAppointTypesBeamHtype.ContinuouslyBothPointsAndSize;
				}
				return SizeAppointTypesBeamHtype.DiagonalTwoPoints;
			}
		}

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

		public BeamHTypeCreatePanel()
		{
			Text = "Drawing method";
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			radioType = Parameters.GetInt32(PARAM + "RadioType", 0);
			Breadth = Parameters.GetDouble(PARAM + "Breadth", 200);
			Back = Parameters.GetDouble(PARAM + "Back", 400);
			WebThickness = Parameters.GetDouble(PARAM + "WebThickness", 8);
			FlangeThickness = Parameters.GetDouble(PARAM + "FlangeThickness", 13);
			IntervalFromTop = Parameters.GetDouble(PARAM + "IntervalFromTop", 0);
			HaunchLength1 = Parameters.GetDouble(PARAM + "HaunchLength1", 0);
			HaunchLength2 = Parameters.GetDouble(PARAM + "HaunchLength2", 0);
			HaunchStraightLength1 = Parameters.GetDouble(PARAM + "HaunchStraightLength1", 0);
			HaunchStraightLength2 = Parameters.GetDouble(PARAM + "HaunchStraightLength2", 0);
			Breadth1 = Parameters.GetDouble(PARAM + "Breadth1", 200);
			Breadth2 = Parameters.GetDouble(PARAM + "Breadth2", 200);
			LevelHaunchLength1 = Parameters.GetDouble(PARAM + "LevelHaunchLength1", 0);
			LevelHaunchLength2 = Parameters.GetDouble(PARAM + "LevelHaunchLength2", 0);
			Back1 = Parameters.GetDouble(PARAM + "Back1", 400);
			Back2 = Parameters.GetDouble(PARAM + "Back2", 400);
			Position = Parameters.GetInt32(PARAM + "Position", 1);
			SelectedSizeIndex = Parameters.GetInt32(PARAM + "SelectedSizeIndex", 0);
			HaunchStyleIndex1 = Parameters.GetInt32(PARAM + "HaunchStyleIndex1", 0);
			HaunchStyleIndex2 = Parameters.GetInt32(PARAM + "HaunchStyleIndex2", 0);
			ResistCoverThickness = Parameters.GetInt32(PARAM + "ResistCoverThickness", 20);
			HaveBrokenLine = Parameters.GetBoolean(PARAM + "HaveBrokenLine", false);
			IsResistCover = Parameters.GetBoolean(PARAM + "IsResistCover", false);
			IsRotate90 = Parameters.GetBoolean(PARAM + "IsRotate90", false);
			ResistCoverShape = Parameters.GetEnum<ResistCoverSetting.Shape>(PARAM + "ResistCoverShape", default(ResistCoverSetting.Shape));
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue(PARAM + "RadioType", radioType);
			Parameters.SetValue(PARAM + "Breadth", Breadth);
			Parameters.SetValue(PARAM + "Back", Back);
			Parameters.SetValue(PARAM + "WebThickness", WebThickness);
			Parameters.SetValue(PARAM + "FlangeThickness", FlangeThickness);
			Parameters.SetValue(PARAM + "IntervalFromTop", IntervalFromTop);
			Parameters.SetValue(PARAM + "HaunchLength1", HaunchLength1);
			Parameters.SetValue(PARAM + "HaunchLength2", HaunchLength2);
			Parameters.SetValue(PARAM + "HaunchStraightLength1", HaunchStraightLength1);
			Parameters.SetValue(PARAM + "HaunchStraightLength2", HaunchStraightLength2);
			Parameters.SetValue(PARAM + "Breadth1", Breadth1);
			Parameters.SetValue(PARAM + "Breadth2", Breadth2);
			Parameters.SetValue(PARAM + "LevelHaunchLength1", LevelHaunchLength1);
			Parameters.SetValue(PARAM + "LevelHaunchLength2", LevelHaunchLength2);
			Parameters.SetValue(PARAM + "Back1", Back1);
			Parameters.SetValue(PARAM + "Back2", Back2);
			Parameters.SetValue(PARAM + "Position", Position);
			Parameters.SetValue(PARAM + "SelectedSizeIndex", SelectedSizeIndex);
			Parameters.SetValue(PARAM + "HaunchStyleIndex1", HaunchStyleIndex1);
			Parameters.SetValue(PARAM + "HaunchStyleIndex2", HaunchStyleIndex2);
			Parameters.SetValue(PARAM + "ResistCoverThickness", ResistCoverThickness);
			Parameters.SetValue(PARAM + "HaveBrokenLine", HaveBrokenLine);
			Parameters.SetValue(PARAM + "IsResistCover", IsResistCover);
			Parameters.SetValue(PARAM + "IsRotate90", IsRotate90);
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
