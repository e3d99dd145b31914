using System.ComponentModel;

using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 角柱作成コマンドのパネルです。
	/// Holds the values that PillarCubeCreateContextPanel edits (width, height, depth, distance from the floor, base floor, position).
	/// </summary>
	public class PillarCubeCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel
	{
		[DefaultValue(600.0)] public new double Width { get; set; }
		[DefaultValue(600.0)] public new double Height { get; set; }
		[DefaultValue(3000.0)] public double Depth { get; set; }
		[DefaultValue(0.0)] public double IntervalFromBottom { get; set; }
		[DefaultValue(Alignment.Center)] public Alignment Position { get; set; }
	}
}
