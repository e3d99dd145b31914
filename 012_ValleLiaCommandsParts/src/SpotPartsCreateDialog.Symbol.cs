using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCreateDialog
	{
		/// <summary>
		/// A user design symbol made from a system symbol takes over the system symbol's size
		/// ratios by drawing scale: width and height apart when the system symbol is sized so,
		/// else one ratio for both. They are written as the design symbol dialog writes them.
		/// </summary>
		public static void CopySymbolRatioByViewScaleFromSystemSymbol(PartsSheets cachePartsSheets, PartsItem userSymbolPartsItem, PartsItem systemSymbolPartsItem)
		{
			if (userSymbolPartsItem == null || systemSymbolPartsItem == null)
				return;
			if (systemSymbolPartsItem.IsDesignSymbolSizeWH())
			{
				SymbolRatioByViewScale ratioW = systemSymbolPartsItem.GetDesignSymbolRatioByViewScaleW();
				SymbolRatioByViewScale ratioH = systemSymbolPartsItem.GetDesignSymbolRatioByViewScaleH();
				if (ratioW != null && ratioH != null)
				{
					userSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScale");
					userSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScaleW", ratioW.ToString(), null, PartsDataTypes.Parts);
					userSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScaleH", ratioH.ToString(), null, PartsDataTypes.Parts);
				}
			}
			else
			{
				SymbolRatioByViewScale ratio = systemSymbolPartsItem.GetDesignSymbolRatioByViewScale();
				if (ratio != null)
				{
					userSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScale", ratio.ToString(), null, PartsDataTypes.Parts);
					userSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleW");
					userSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleH");
				}
			}
		}
	}
}
