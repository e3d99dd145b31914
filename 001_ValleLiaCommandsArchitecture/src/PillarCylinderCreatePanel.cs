using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 円柱作成コマンドのパネルです。
	/// Holds the values that PillarCylinderCreateContextPanel edits (radius or diameter, depth, distance from the floor, base floor); they persist in
	/// Application.Parameters between commands.
	/// </summary>
	public class PillarCylinderCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		/// <summary>作図タイプ: the context panel's drawing-type items, in order.</summary>
		public enum RadioMask
		{
			/// <summary>2点指定 (the radius comes from the points)</summary>
			Point,
			/// <summary>半径指定</summary>
			Radius,
		}

		private const string PARAM = "CmdPanel.Architecture.PillarCylinderCreatePanel.";

		public FloorHeightSetting floorHeightSetting;

		private string selectedFloorName;

		public double Radius { get; set; }
		public double Depth { get; set; }
		public double IntervalFromBottom { get; set; }
		public int RadioType { get; set; }
		public bool IsDiameter { get; set; }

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

		public PillarCylinderCreatePanel()
		{
			Text = "Drawing method";
		}

		/// <summary>パラメータを読み込む</summary>
		public virtual void AcquireParameters()
		{
			RadioType = Parameters.GetInt32(PARAM + "RadioType", 0);
			Radius = Parameters.GetDouble(PARAM + "Radius", 300);
			Depth = Parameters.GetDouble(PARAM + "Depth", 3000);
			IntervalFromBottom = Parameters.GetDouble(PARAM + "IntervalFromBottom", 0);
			IsDiameter = Parameters.GetBoolean(PARAM + "IsDiameter", false);
		}

		/// <summary>パラメータを書き込む</summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue(PARAM + "RadioType", RadioType);
			Parameters.SetValue(PARAM + "Radius", Radius);
			Parameters.SetValue(PARAM + "Depth", Depth);
			Parameters.SetValue(PARAM + "IntervalFromBottom", IntervalFromBottom);
			Parameters.SetValue(PARAM + "IsDiameter", IsDiameter);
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
