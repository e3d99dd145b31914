using System.ComponentModel;

using ValleLia.Drawing.Text;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 天井作成コマンドのパネルです。
	/// Holds the values CeilingCreateContextPanel shows and edits: drawing type, size (drawing type 1), thickness,
	/// distance from the floor below, base floor and anchor position.
	/// </summary>
	public class CeilingCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		public CeilingCreatePanel()
		{
			AddControls(new string[] { "RectangleTwoPoints", "CubeCenter", "RectangleFourPoints", "PolyfaceFreePoints" }, 2, true,
				"Height", "Width", "Thickness", "IntervalFromBottom");
		}

		/// <summary>位置を取得、設定します</summary>
		[DefaultValue(Alignment.Center)]
		public Alignment Position { get; set; }

		/// <summary>高さを取得、設定します</summary>
		[DefaultValue(5000.0)]
		public new double Height { get { return Box("Height").ValueDouble; } set { Box("Height").ValueDouble = value; } }

		/// <summary>幅を取得、設定します</summary>
		[DefaultValue(5000.0)]
		public new double Width { get { return Box("Width").ValueDouble; } set { Box("Width").ValueDouble = value; } }

		/// <summary>厚さを取得、設定します</summary>
		[DefaultValue(12.0)]
		public double Thickness { get { return Box("Thickness").ValueDouble; } set { Box("Thickness").ValueDouble = value; } }

		/// <summary>床からの距離を取得、設定します</summary>
		[DefaultValue(2500.0)]
		public double IntervalFromBottom { get { return Box("IntervalFromBottom").ValueDouble; } set { Box("IntervalFromBottom").ValueDouble = value; } }
	}
}
