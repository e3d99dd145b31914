using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 角柱作成コマンドのパネルです。
	/// Holds the values that PillarCubeCreateContextPanel edits (width, height, depth, distance from the floor, base floor, position); they persist in
	/// Application.Parameters between commands.
	/// </summary>
	public class PillarCubeCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private const string PARAM = "CmdPanel.Architecture.PillarCubeCreatePanel.";

		public FloorHeightSetting floorHeightSetting;

		private string selectedFloorName;

		public double Width { get; set; }
		public double Height { get; set; }
		public double Depth { get; set; }
		public double IntervalFromBottom { get; set; }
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

		public PillarCubeCreatePanel()
		{
			Text = "Drawing method";
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			RadioType = Parameters.GetInt32(PARAM + "RadioType", 0);
			Width = Parameters.GetDouble(PARAM + "Width", 600);
			Height = Parameters.GetDouble(PARAM + "Height", 600);
			Depth = Parameters.GetDouble(PARAM + "Depth", 3000);
			IntervalFromBottom = Parameters.GetDouble(PARAM + "IntervalFromBottom", 0);
			Position = Parameters.GetEnum<Alignment>(PARAM + "Position", Alignment.MiddleCenter);
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue(PARAM + "RadioType", RadioType);
			Parameters.SetValue(PARAM + "Width", Width);
			Parameters.SetValue(PARAM + "Height", Height);
			Parameters.SetValue(PARAM + "Depth", Depth);
			Parameters.SetValue(PARAM + "IntervalFromBottom", IntervalFromBottom);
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
