using System.ComponentModel;

using ValleLia.Drawing.Text;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 独立基礎作成コマンドのパネルです。
	/// Holds the values FootingCubeCreateContextPanel shows and edits: drawing type, size (drawing type 1), depth,
	/// distance down from the floor, base floor and anchor position.
	/// </summary>
	public class FootingCubeCreatePanel : ArchitectureCreatePanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		public FootingCubeCreatePanel()
		{
			AddControls(new string[] { "RectangleTwoPoints", "CubeCenter", "RectangleFourPoints", "PolyfaceFreePoints" }, 2, true,
				"Height1", "Width1", "Depth1", "IntervalFromTop");
		}

		/// <summary>位置を取得、設定します</summary>
		[DefaultValue(Alignment.Center)]
		public Alignment Position { get; set; }

		/// <summary>高さを取得、設定します</summary>
		[DefaultValue(1000.0)]
		public double Height1 { get { return Box("Height1").ValueDouble; } set { Box("Height1").ValueDouble = value; } }

		/// <summary>幅を取得、設定します</summary>
		[DefaultValue(2000.0)]
		public double Width1 { get { return Box("Width1").ValueDouble; } set { Box("Width1").ValueDouble = value; } }

		/// <summary>奥行きを取得、設定します</summary>
		[DefaultValue(2000.0)]
		public double Depth1 { get { return Box("Depth1").ValueDouble; } set { Box("Depth1").ValueDouble = value; } }

		/// <summary>床上からの距離を取得、設定します</summary>
		[DefaultValue(0.0)]
		public double IntervalFromTop { get { return Box("IntervalFromTop").ValueDouble; } set { Box("IntervalFromTop").ValueDouble = value; } }
	}
}
