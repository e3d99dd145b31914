using System.ComponentModel;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 円柱作成コマンドのパネルです。
	/// Holds the values that PillarCylinderCreateContextPanel edits (radius or diameter, depth, distance from the floor, base floor).
	/// </summary>
	public class PillarCylinderCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel
	{
		/// <summary>作図タイプ: the context panel's drawing-type items, in order.</summary>
		public enum RadioMask
		{
			/// <summary>2点指定 (the radius comes from the points)</summary>
			Point,
			/// <summary>半径指定</summary>
			Radius,
		}

		[DefaultValue(300.0)] public double Radius { get; set; }
		[DefaultValue(3000.0)] public double Depth { get; set; }
		[DefaultValue(0.0)] public double IntervalFromBottom { get; set; }
		[DefaultValue(false)] public bool IsDiameter { get; set; }
	}
}
