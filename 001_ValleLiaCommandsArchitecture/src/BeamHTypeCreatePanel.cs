/*
 * A plain settings object for creating H-beams. Its auto-properties hold the section sizes, the
 * haunch lengths and styles of both ends, the reference position and the flags. SizeAppoint maps
 * the inherited RadioType to a size appointment method. The fire-resistant cover values come from
 * its base class, and it offers the base floor through IBaseFloorOfCommandChildPanel.
 */
using System.ComponentModel;

using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// H形鋼梁作成コマンドのパネルです。
	/// Holds the values that BeamHTypeCreateContextPanel edits (size appointment, section, haunches,
	/// fire-resistant cover, base floor, reference position, rotation).
	/// </summary>
	public class BeamHTypeCreatePanel : ResistCoverCreatePanel, IBaseFloorOfCommandChildPanel
	{
		/// <summary>梁のサイズ指定方法です (the context panel's drawing types 0-3, 5, 6).</summary>
		public enum SizeAppointTypesBeamHtype
		{
			/// <summary>
			/// The enum order does not follow the drawing type index: types 5 and 6 map to the
			/// fifth and sixth values, and type 4 has no entry.
			/// </summary>
			DiagonalTwoPoints,
			BothPoints,
			BothPointsAndSize,
			FourSides,
			ContinuouslyBothPoints,
			ContinuouslyBothPointsAndSize,
		}

		/// <summary>
		/// DefaultValue is only metadata. An auto-property still starts at 0, false or the enum's
		/// zero value until something assigns it.
		/// </summary>
		[DefaultValue(200.0)] public double Breadth { get; set; }
		[DefaultValue(400.0)] public double Back { get; set; }
		[DefaultValue(8.0)] public double WebThickness { get; set; }
		[DefaultValue(13.0)] public double FlangeThickness { get; set; }
		[DefaultValue(0.0)] public double IntervalFromTop { get; set; }
		[DefaultValue(0.0)] public double HaunchLength1 { get; set; }
		[DefaultValue(0.0)] public double HaunchLength2 { get; set; }
		[DefaultValue(0.0)] public double HaunchStraightLength1 { get; set; }
		[DefaultValue(0.0)] public double HaunchStraightLength2 { get; set; }
		[DefaultValue(200.0)] public double Breadth1 { get; set; }
		[DefaultValue(200.0)] public double Breadth2 { get; set; }
		[DefaultValue(0.0)] public double LevelHaunchLength1 { get; set; }
		[DefaultValue(0.0)] public double LevelHaunchLength2 { get; set; }
		[DefaultValue(400.0)] public double Back1 { get; set; }
		[DefaultValue(400.0)] public double Back2 { get; set; }
		[DefaultValue(1)] public int Position { get; set; }
		[DefaultValue(0)] public int SelectedSizeIndex { get; set; }
		[DefaultValue(0)] public int HaunchStyleIndex1 { get; set; }
		[DefaultValue(0)] public int HaunchStyleIndex2 { get; set; }
		[DefaultValue(false)] public bool HaveBrokenLine { get; set; }
		[DefaultValue(false)] public bool IsRotate90 { get; set; }
		[DefaultValue(ResistCoverSetting.Shape.HShape)] public ResistCoverSetting.Shape ResistCoverShape { get; set; }

		/// <summary>作図タイプに対応するサイズ指定方法です (index 4 has none and reads as DiagonalTwoPoints).</summary>
		public SizeAppointTypesBeamHtype SizeAppoint
		{
			get
			{
				// For example, RadioType 5 gives ContinuouslyBothPoints, while 0, 4 and any index
				// outside 1 to 6 fall through to DiagonalTwoPoints.
				switch (RadioType)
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
	}
}
