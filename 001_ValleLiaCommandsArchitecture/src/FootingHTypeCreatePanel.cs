using System.ComponentModel;

using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// H形鋼基礎作成コマンドのパネルです。
	/// Holds the values that FootingHTypeCreateContextPanel edits (section, web and flange thickness, rotation, distance down from the floor, base floor, position).
	/// </summary>
	public class FootingHTypeCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel
	{
		[DefaultValue(300.0)] public double Width1 { get; set; }
		[DefaultValue(300.0)] public double Height1 { get; set; }
		[DefaultValue(1000.0)] public double Depth1 { get; set; }
		[DefaultValue(10.0)] public double WebThickness { get; set; }
		[DefaultValue(15.0)] public double FlangeThickness { get; set; }
		[DefaultValue(0.0)] public double IntervalFromTop { get; set; }
		[DefaultValue(false)] public bool HaveBrokenLine { get; set; }
		[DefaultValue(false)] public bool IsRotate90 { get; set; }
		[DefaultValue(Alignment.Center)] public Alignment Position { get; set; }
	}
}
