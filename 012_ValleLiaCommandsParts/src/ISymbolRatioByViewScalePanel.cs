using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The panel of symbol sizes by drawing scale that SymbolRatioByViewScalePanel.Create makes:
	/// one size for all (SymbolRatioByViewScaleSPanel) or width and height apart
	/// (SymbolRatioByViewScaleWHPanel).
	/// </summary>
	public interface ISymbolRatioByViewScalePanel
	{
		/// <summary>The ratios of the single size.</summary>
		SymbolRatioByViewScale SymbolRatioByViewScale { get; set; }

		/// <summary>The ratios of the width.</summary>
		SymbolRatioByViewScale SymbolRatioByViewScaleW { get; set; }

		/// <summary>The ratios of the height.</summary>
		SymbolRatioByViewScale SymbolRatioByViewScaleH { get; set; }

		/// <summary>True when width and height are sized apart.</summary>
		bool IsWHMode { get; }

		/// <summary>Focuses the size box of the drawing scale; false when the scale has none.</summary>
		bool SetFocusControlSize(double viewScale);

		/// <summary>Marks the sizes that coincide, by scale index.</summary>
		void SetCoincidenceSizes(Dictionary<int, double> dictionary);

		void SetCoincidenceSizesW(Dictionary<int, double> dictionary);

		void SetCoincidenceSizesH(Dictionary<int, double> dictionary);
	}
}
