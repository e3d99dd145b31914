using System.ComponentModel;

using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 角形鋼管柱作成コマンドのパネルです。
	/// Holds the values that PillarOTypeCreateContextPanel edits (section, thickness, depth, fire-resistant cover, base floor, position).
	/// </summary>
	public class PillarOTypeCreatePanel : ResistCoverCreatePanel, IBaseFloorOfCommandChildPanel
	{
		[DefaultValue(300.0)] public new double Width { get; set; }
		[DefaultValue(300.0)] public new double Height { get; set; }
		[DefaultValue(12.0)] public double Thickness { get; set; }
		[DefaultValue(3000.0)] public double Depth { get; set; }
		[DefaultValue(0.0)] public double IntervalFromBottom { get; set; }
		[DefaultValue(false)] public bool HaveBrokenLine { get; set; }
		[DefaultValue(Alignment.Center)] public Alignment Position { get; set; }
	}
}
