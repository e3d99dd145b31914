using System.ComponentModel;

using ValleLia.Drawing.Text;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 開口作成のパネルです。
	/// OpeningEdit reads the drawing type (0: two points, 1: size at a point), the width and
	/// height of the opening and its anchor position; OpeningCreateContextPanel edits them.
	/// </summary>
	public class OpeningCreatePanel : ArchitectureCreatePanel, IMoveFocusByEnterKey
	{
		public OpeningCreatePanel()
		{
			AddControls(new string[] { "RectangleTwoPoints", "CubeCenter" }, 2, false, "Width", "Height");
		}

		/// <summary>位置を取得、設定します</summary>
		[DefaultValue(Alignment.LeftBottom)]
		public Alignment Position { get; set; }

		/// <summary>高さを取得、設定します</summary>
		[DefaultValue(1000.0)]
		public new double Height { get { return Box("Height").ValueDouble; } set { Box("Height").ValueDouble = value; } }

		/// <summary>幅を取得、設定します</summary>
		[DefaultValue(1000.0)]
		public new double Width { get { return Box("Width").ValueDouble; } set { Box("Width").ValueDouble = value; } }
	}
}
