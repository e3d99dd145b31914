using System.ComponentModel;

using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// H形鋼柱作成コマンドのパネルです。
	/// Holds the values that PillarHTypeCreateContextPanel edits (section, web and flange thickness, depth, rotation, fire-resistant cover, base floor, position).
	/// </summary>
	public class PillarHTypeCreatePanel : ResistCoverCreatePanel, IBaseFloorOfCommandChildPanel
	{
		[DefaultValue(300.0)] public new double Width { get; set; }
		[DefaultValue(300.0)] public new double Height { get; set; }
		[DefaultValue(10.0)] public double WebThickness { get; set; }
		[DefaultValue(15.0)] public double FlangeThickness { get; set; }
		[DefaultValue(3000.0)] public double Depth { get; set; }
		[DefaultValue(0.0)] public double IntervalFromBottom { get; set; }
		[DefaultValue(false)] public bool HaveBrokenLine { get; set; }
		[DefaultValue(false)] public bool IsRotate90 { get; set; }
		[DefaultValue(Alignment.Center)] public Alignment Position { get; set; }
		[DefaultValue(ResistCoverSetting.Shape.HShape)] public ResistCoverSetting.Shape ResistCoverShape { get; set; }
	}
}
