/*
 * A factory picks the symbol size panel by its arguments. The overload with separate width and
 * height builds a SymbolRatioByViewScaleWHPanel, and the overload with a single size builds a
 * SymbolRatioByViewScaleSPanel. Callers get either one through the ISymbolRatioByViewScalePanel
 * interface.
 */
using System.Windows.Forms;

using ValleLia.Shading;
using static ValleLia.Application;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;


using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Commands.Parts
{
	#region Panel

	#region SymbolRatioByViewScalePanel
	/// <summary>
	/// 図面縮尺毎の大小選択パネルファクトリクラス
	/// </summary>
	public class SymbolRatioByViewScalePanel
	{
		/// <summary>
		/// Each overload passes its arguments to the matching panel constructor unchanged.
		/// </summary>
		public static ISymbolRatioByViewScalePanel Create(bool isEnterFocusRight, double symbolSizeW, double symbolSizeH)
		{
			return new SymbolRatioByViewScaleWHPanel(isEnterFocusRight, symbolSizeW, symbolSizeH);
		}
		public static ISymbolRatioByViewScalePanel Create(bool isEnterFocusRight, double symbolSize)
		{
			return new SymbolRatioByViewScaleSPanel(isEnterFocusRight, symbolSize);
		}
	}
	#endregion

	#endregion


}
