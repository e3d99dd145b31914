using System.ComponentModel;

using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 傾斜付き独立基礎作成コマンドのパネルです。
	/// Holds the values that FootingCubeLeanCreateContextPanel edits (top and bottom width, height and depth, distance down from the floor, base floor, position).
	/// </summary>
	public class FootingCubeLeanCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel
	{
		[DefaultValue(2000.0)] public double Width1 { get; set; }
		[DefaultValue(2000.0)] public double Height1 { get; set; }
		[DefaultValue(500.0)] public double Depth1 { get; set; }
		[DefaultValue(1000.0)] public double Width2 { get; set; }
		[DefaultValue(1000.0)] public double Height2 { get; set; }
		[DefaultValue(500.0)] public double Depth2 { get; set; }
		[DefaultValue(0.0)] public double IntervalFromTop { get; set; }
		[DefaultValue(Alignment.Center)] public Alignment Position { get; set; }
	}
}
