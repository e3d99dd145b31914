/*
 * Holds a cell's symbol ratios for each view scale and clears the purpose names of its chained
 * items. Each setter copies the given values into the cell's own object. It calls Backup first,
 * and only when the value differs, so assigning an unchanged value does nothing. The width ratio
 * is the overall ratio under another name, and the height ratio stays null until it is first set.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 桝の記号表示比率（ビュー縮尺ごと、全体・幅・高さ）と接続口の用途名の整理。
	/// 比率の持ち方は Header と同じ：幅は全体と同じ、高さは設定されたときだけ持つ。
	/// 桝の記号の大きさは今も単線の用途記号の設定で決まり（FacilityEntity.GetSymbolRatioByViewScale）、
	/// ここの比率は図面を前の版に書き出すときに持たせて保存するだけ。
	/// </summary>
	public partial class Cell
	{
		private SymbolRatioByViewScale symbolRatioByViewScale = new SymbolRatioByViewScale();
		private SymbolRatioByViewScale symbolRatioByViewScaleH;

		/// <summary>記号表示比率（値は写される）</summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScale
		{
			get { return symbolRatioByViewScale; }
			set
			{
				if (symbolRatioByViewScale.Equals(value))
				{
					return;
				}
				Backup();
				symbolRatioByViewScale.Copy(value);
			}
		}

		/// <summary>記号表示比率（幅）：全体と同じ</summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
		{
			get { return SymbolRatioByViewScale; }
			set { SymbolRatioByViewScale = value; }
		}

		/// <summary>記号表示比率（高さ）：設定されるまでは既定</summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
		{
			// While the height ratio is unset, each get returns a new default object, so changes
			// made to it in place are not kept; assign it back instead.
			get { return symbolRatioByViewScaleH ?? new SymbolRatioByViewScale(); }
			set
			{
				if (symbolRatioByViewScaleH != null && symbolRatioByViewScaleH.Equals(value))
				{
					return;
				}
				Backup();
				if (symbolRatioByViewScaleH == null)
				{
					symbolRatioByViewScaleH = new SymbolRatioByViewScale();
				}
				symbolRatioByViewScaleH.Copy(value);
			}
		}

		/// <summary>
		/// 接続口の用途名を消す（用途名を持たない版に合わせる）。
		/// </summary>
		public void ResetChainedItemPurposeName()
		{
			if (this.ChainedItems == null)
			{
				return;
			}
			// Backup runs once, before the first name is cleared, and not at all if every name is
			// already empty.
			bool backedUp = false;
			foreach (ChainedItem item in this.ChainedItems.Dictionary.Values)
			{
				if (!string.IsNullOrEmpty(item.PurposeName))
				{
					if (!backedUp)
					{
						Backup();
						backedUp = true;
					}
					item.PurposeName = "";
				}
			}
			GC.KeepAlive(this);
		}
	}
}
