using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 傾斜付き独立基礎作成コマンドのパネルです。
	/// Holds the values that FootingCubeLeanCreateContextPanel edits (top and bottom width, height and depth, distance down from the floor, base floor, position); they persist in
	/// Application.Parameters between commands.
	/// </summary>
	public class FootingCubeLeanCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private const string PARAM = "CmdPanel.Architecture.FootingCubeLeanCreatePanel.";

		public FloorHeightSetting floorHeightSetting;

		private string selectedFloorName;

		public double Width1 { get; set; }
		public double Height1 { get; set; }
		public double Depth1 { get; set; }
		public double Width2 { get; set; }
		public double Height2 { get; set; }
		public double Depth2 { get; set; }
		public double IntervalFromTop { get; set; }
		public int RadioType { get; set; }
		public Alignment Position { get; set; }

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

		public FootingCubeLeanCreatePanel()
		{
			Text = "Drawing method";
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			RadioType = Parameters.GetInt32(PARAM + "RadioType", 0);
			Width1 = Parameters.GetDouble(PARAM + "Width1", 2000);
			Height1 = Parameters.GetDouble(PARAM + "Height1", 2000);
			Depth1 = Parameters.GetDouble(PARAM + "Depth1", 500);
			Width2 = Parameters.GetDouble(PARAM + "Width2", 1000);
			Height2 = Parameters.GetDouble(PARAM + "Height2", 1000);
			Depth2 = Parameters.GetDouble(PARAM + "Depth2", 500);
			IntervalFromTop = Parameters.GetDouble(PARAM + "IntervalFromTop", 0);
			Position = Parameters.GetEnum<Alignment>(PARAM + "Position", Alignment.MiddleCenter);
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue(PARAM + "RadioType", RadioType);
			Parameters.SetValue(PARAM + "Width1", Width1);
			Parameters.SetValue(PARAM + "Height1", Height1);
			Parameters.SetValue(PARAM + "Depth1", Depth1);
			Parameters.SetValue(PARAM + "Width2", Width2);
			Parameters.SetValue(PARAM + "Height2", Height2);
			Parameters.SetValue(PARAM + "Depth2", Depth2);
			Parameters.SetValue(PARAM + "IntervalFromTop", IntervalFromTop);
			Parameters.SetValue(PARAM + "Position", Position);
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
