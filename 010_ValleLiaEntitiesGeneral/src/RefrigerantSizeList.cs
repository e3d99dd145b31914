/*
 * Builds and maintains a table listing refrigerant pipe sizes: a header row of column titles, then
 * one row per entry of RefrigerantSizeSetting that passes the list-type filter. Create sets the
 * column count from the list type, sizes and styles the header, registers a linkage to a source
 * entity and calls UpdateData, which rebuilds every row below the header. A later notification
 * through that linkage reruns UpdateData and deletes the table once no data row is left. The three
 * title fields reach header cells through UpdateTitle, and OnChangedText writes edited header text
 * back into them, both using the column order chosen by SizeViewType.
 */
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Entities.General
{
	[Serializable]
	public class RefrigerantSizeList : Chart
	{
		/// <summary>
		/// Key for the single linkage made in Create; NotifyLinkage matches it exactly,
		/// NotifyDeletedLinkage matches it as a prefix.
		/// </summary>
		public const string LinkageName = "RefrigerantSizeListLink";

		/// <summary>
		/// Chooses columns and rows: All gives 2 columns (mark plus one size text) and keeps every
		/// entry; DoubleOnly gives 3 and keeps entries whose IsPair is true; TripleOnly gives 4 and
		/// keeps entries whose IsTriple is true.
		/// </summary>
		public enum ListTypeFlags
		{
			All,
			DoubleOnly,
			TripleOnly,
		}

		/// <summary>
		/// These two widths are persisted, copied and compared in IsNearShapeForOverlapEntity;
		/// MarkColumnWidth and SizeColumnWidth read and write the chart columns themselves.
		/// </summary>
		private double markColumnWidth = 0;
		private double sizeColumnWidth = 0;
		/// <summary>
		/// Set by Create and by the RowHeight setter, then persisted and compared like the width
		/// fields.
		/// </summary>
		private double defaultRowHeight = 0;
		private ListTypeFlags listType = ListTypeFlags.All;
		/// <summary>
		/// Header texts; which header column each lands in depends on the list type and
		/// SizeViewType, see UpdateTitle.
		/// </summary>
		private string inGasSizeColumnTitle;
		private string outGasSizeColumnTitle;
		private string liquidSizeColumnTitle;

		///--------------------------------------------------------------
		/// <summary>
		/// RefrigerantSizeListクラスの初期化
		/// </summary>
		///--------------------------------------------------------------
		public RefrigerantSizeList()
			: base()
		{
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 行の高さ
		/// </summary>
		///--------------------------------------------------------------
		public new double RowHeight
		{
			get
			{
				return base.RowHeight;
			}
			set
			{
				// Only a real change calls Backup, and the new height is also kept in
				// defaultRowHeight.
				if (RowHeight != value)
				{
					Backup();
					base.RowHeight = value;
					this.defaultRowHeight = value;
				}
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// チェック欄の列幅
		/// </summary>
		///--------------------------------------------------------------
		public double MarkColumnWidth
		{
			get
			{
				// Column 0 is the mark column holding each entry's name text.
				return this.get_ColumnWidth(0);
			}
			set
			{
				if (this.get_ColumnWidth(0) != value)
				{
					Backup();
					this.chartForm.Columns.set_Width(0, value);
					UpdateSize();
				}
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 寸法欄の列幅
		/// </summary>
		///--------------------------------------------------------------
		public double SizeColumnWidth
		{
			get
			{
				// Reports column 1 only; when the size columns differ, GetParameter returns an
				// empty string instead of this value.
				return this.get_ColumnWidth(1);
			}
			set
			{
				// Scans the size columns; at the first one whose width differs it calls Backup
				// once, sets every column from 1 onward to value and stops. Example: widths 10 and
				// 12 with value 10, column 1 matches, column 2 differs, so both become 10. If all
				// already equal value, nothing is done.
				for (int  i = 1; i < this.ColumnCount; i++)
				{
					if (this.get_ColumnWidth(i) != value)
					{

						Backup();
						for (int j = 1; j < this.chartForm.Columns.Count; j++)
						{
							this.chartForm.Columns.set_Width(j, value);
						}
						UpdateSize();
						break;
					}
				}
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 一覧表のリスト種類
		/// </summary>
		///--------------------------------------------------------------
		public ListTypeFlags ListType
		{
			get
			{
				return this.listType;
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 気ガス管径タイトル
		/// </summary>
		///--------------------------------------------------------------
		public string GasSizeColumnTitle
		{
			get
			{
				// Alias of InGasSizeColumnTitle, so setting it takes the same Backup and
				// UpdateTitle path.
				return this.InGasSizeColumnTitle;
			}
			set
			{
				this.InGasSizeColumnTitle = value;
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 吐出ガス管径タイトル
		/// </summary>
		///--------------------------------------------------------------
		public string InGasSizeColumnTitle
		{
			get
			{
				return this.inGasSizeColumnTitle;
			}
			set
			{
				// Returning on an unchanged value keeps Backup from being called for a no-op.
				if (this.InGasSizeColumnTitle == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();
				this.inGasSizeColumnTitle = value;
				// Pushes the new text into the header; in an All list UpdateTitle writes no header
				// cell.
				UpdateTitle();
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 吸着ガス管径タイトル
		/// </summary>
		///--------------------------------------------------------------
		public string OutGasSizeColumnTitle
		{
			get
			{
				return this.outGasSizeColumnTitle;
			}
			set
			{
				if (this.OutGasSizeColumnTitle == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();
				this.outGasSizeColumnTitle = value;
				UpdateTitle();
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 液管径タイトル
		/// </summary>
		///--------------------------------------------------------------
		public string LiquidSizeColumnTitle
		{
			get
			{
				return this.liquidSizeColumnTitle;
			}
			set
			{
				if (this.LiquidSizeColumnTitle == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();
				this.liquidSizeColumnTitle = value;
				UpdateTitle();
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// フォント名
		/// </summary>
		///--------------------------------------------------------------
		public new string FontName
		{
			get
			{
				return base.FontName;
			}
			set
			{
				if (base.FontName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();
				base.FontName = value;
				UpdateSize();
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// フォントサイズ
		/// </summary>
		///--------------------------------------------------------------
		public double FontSize
		{
			get
			{
				// Header cell (0,0) is read as the size of the whole table.
				double ret = this.chartForm[0, 0].Style.FontSize;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (this.chartForm[0, 0].Style.FontSize == value)
				{
					GC.KeepAlive(this);
					return;
				}

				Backup();
				for (int i = 0; i < this.chartForm.Rows.Count; i++)
				{
					for (int j = 0; j < this.chartForm.Columns.Count; j++)
					{
						// Data rows' mark cells get 80 percent of the size, matching the detail
						// setting in UpdateData; a value of 10 gives them 8, every other cell 10.
						if (i != 0 && j == 0)
						{
							this.chartForm[i, 0].Style.FontSize = value * 0.8;
						}
						else
						{
							this.chartForm[i, j].Style.FontSize = value;
						}
					}
				}
				UpdateSize();
				// Row heights are recalculated after the text size changes.
				this.chartForm.UpdateRowsHeight(false);
				GC.KeepAlive(this);
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 一覧表を編集可能
		/// </summary>
		///--------------------------------------------------------------
		public override bool CanToChart
		{
			get
			{
				return true;
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 作成
		/// </summary>
		/// <param name="listType">一覧表のリスト種類</param>
		/// <param name="entity">リンケージ</param>
		/// <param name="textFormatSetting">テキストのフォーマット設定</param>
		/// <param name="markColumnWidth">チェック欄の列幅</param>
		/// <param name="sizeColumnWidth">寸法欄の列幅</param>
		/// <param name="rowHeight">行の高さ</param>
		///--------------------------------------------------------------
		public void Create(ListTypeFlags listType, DbEntity entity,
			Setting textFormatSetting, double markColumnWidth,
			double sizeColumnWidth, double rowHeight)
		{
			Backup();

			this.defaultRowHeight = rowHeight;
			this.listType = listType;
			// Deleting before adding keeps one linkage under this name when Create is called
			// again.
			DeleteLinkageItem(LinkageName);
			AddLinkageItem(LinkageName, entity, null, null);

			base.FontSize = textFormatSetting.Size;
			int columnCount;
			// Column 0 is the mark column; the rest are size columns, 1, 2 or 3 of them.
			switch (this.listType)
			{
				case ListTypeFlags.DoubleOnly:
					columnCount = 3;
					break;

				case ListTypeFlags.TripleOnly:
					columnCount = 4;
					break;

				default:
					columnCount = 2;
					break;
			}
			// Only the header row is made here; data rows come from UpdateData.
			this.chartForm.CreateChart(1, columnCount);

			this.chartForm.Columns.set_Width(0, markColumnWidth);
			this.chartForm.Rows.set_Height(0, rowHeight);
			for (int j = 1; j < this.chartForm.Columns.Count; j++)
			{
				this.chartForm.Columns.set_Width(j, sizeColumnWidth);
			}

			// UpdateData later takes cell (0,0)'s text setting as the template for data rows, so
			// these styles must be set before it runs.
			for (int j = 0; j < this.chartForm.Columns.Count; j++)
			{
				this.chartForm[0, j].CreateStyle();
				this.chartForm[0, j].Style.ShrinkToFit = true;
				this.chartForm[0, j].Style.TextSetting = textFormatSetting;
			}

			UpdateData();
		}

		///--------------------------------------------------------------
		/// <summary>
		/// セルを編集可能かどうか
		/// </summary>
		/// <param name="address">セルのアドレス</param>
		///--------------------------------------------------------------
		public override bool CanEdit(ChartCellAddress address)
		{
			// Only header cells are editable; data rows are regenerated from the settings on each
			// update.
			bool ret = address.RowIndex == 0;
			GC.KeepAlive(this);
			return ret;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 行を削除できない
		/// </summary>
		/// <param name="rowIndex">行番号</param>
		///--------------------------------------------------------------
		public override bool CanDeleteRow(int rowIndex)
		{
			return false;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// Chartのテキストの変更イベント
		/// </summary>
		/// <param name="address">変更されたセルのアドレス</param>
		///--------------------------------------------------------------
		public override void OnChangedText(ChartCellAddress address)
		{
			// Header column 0 is ignored, and the All list has no case, so only size titles of
			// Double and Triple lists are stored. The mapping mirrors UpdateTitle: with DoubleOnly
			// and a view type other than In, an edit in column 1 goes to the liquid title. Fields
			// are set directly without Backup or UpdateTitle, because the cell already holds the
			// edited text.
			if (address.RowIndex == 0 && address.ColumnIndex != 0)
			{
				switch (this.ListType)
				{
					case ListTypeFlags.DoubleOnly:
						if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
						{
							if (address.ColumnIndex == 1)
							{
								this.inGasSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 2)
							{
								this.liquidSizeColumnTitle = this.get_Text(address);
							}
						}
						else
						{
							if (address.ColumnIndex == 1)
							{
								this.liquidSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 2)
							{
								this.inGasSizeColumnTitle = this.get_Text(address);
							}
						}
						break;

					case ListTypeFlags.TripleOnly:
						if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
						{
							if (address.ColumnIndex == 1)
							{
								this.inGasSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 2)
							{
								this.outGasSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 3)
							{
								this.liquidSizeColumnTitle = this.get_Text(address);
							}
						}
						else
						{
							if (address.ColumnIndex == 1)
							{
								this.liquidSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 2)
							{
								this.inGasSizeColumnTitle = this.get_Text(address);
							}
							else if (address.ColumnIndex == 3)
							{
								this.outGasSizeColumnTitle = this.get_Text(address);
							}
						}
						break;
				}
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 行を削除
		/// </summary>
		/// <param name="rowIndex">行番号</param>
		///--------------------------------------------------------------
		public override void DeleteRow(int rowIndex)
		{
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 列を削除
		/// </summary>
		/// <param name="columnIndex">列番号</param>
		///--------------------------------------------------------------
		public override void DeleteColumn(int columnIndex)
		{
		}

		///--------------------------------------------------------------
		/// <summary>
		/// データを更新
		/// </summary>
		///--------------------------------------------------------------
		private void UpdateData()
		{
			// Heights are saved before rows are removed so rebuilt rows can reuse them by index.
			List<double> rowHeights = new List<double>();
			for (int i = 0; i < this.chartForm.Rows.Count; i++)
			{
				rowHeights.Add(this.chartForm.Rows.get_Height(i));
			}

			// Removes every row but the header.
			while (this.chartForm.Rows.Count > 1)
			{
				this.chartForm.RemoveRow(this.chartForm.Rows.Count - 1);
			}

			// Titles are refreshed before the header style is read as the template below.
			UpdateTitle();

			Setting titleTextSetting = this.chartForm[0, 0].Style.TextSetting;
			string[] sizeTexts = new string[this.ColumnCount - 1];

			Setting detailTextSetting = titleTextSetting;
			// Detail text for the mark column is 80 percent of the title size, for example 10
			// becomes 8.
			detailTextSetting.Size *= 0.8;

			// i stays the index into RefrigerantSizeSetting even when entries are skipped, so
			// get_Item, get_NameText and get_SizeText all refer to the same entry while n counts
			// only rows added.
			for (int i = 0; i < this.RefrigerantSizeSetting.Count; i++)
			{
				RefrigerantSizeInfo refrigerantSizeInfo = this.RefrigerantSizeSetting.get_Item(i);

				if (this.ListType == ListTypeFlags.TripleOnly && !refrigerantSizeInfo.IsTriple)
				{
					continue;
				}

				if (this.ListType == ListTypeFlags.DoubleOnly && !refrigerantSizeInfo.IsPair)
				{
					continue;
				}

				int n = this.chartForm.AddRow();
				// Example: with old heights h0, h1, h2, new rows 1 and 2 get h1 and h2, and rows 3
				// and later all get h2, the last old height.
				if (n < rowHeights.Count)
				{
					this.chartForm.Rows.set_Height(n, rowHeights[n]);
				}
				else
				{
					int lastOldRow = rowHeights.Count - 1;
					this.chartForm.Rows.set_Height(n, rowHeights[lastOldRow]);
				}

				for (int j = 0; j < this.chartForm.Columns.Count; j++)
				{
					this.chartForm[n, j].CreateStyle();
					if (j == 0)
					{
						this.chartForm[n, 0].Style.TextSetting = detailTextSetting;
					}
					else
					{
						this.chartForm[n, j].Style.TextSetting = titleTextSetting;
					}
				}

				// Mark cells are underlined and kept on one line without shrinking, unlike the
				// size cells below.
				this.chartForm[n, 0].Style.Decoration = DecorationType.Underline;
				this.chartForm[n, 0].Style.AutoBreak = false;
				this.chartForm[n, 0].Style.ShrinkToFit = false;
				this.chartForm[n, 0].Style.DecorationToFit = true;
				this.chartForm[n, 0].Text = this.RefrigerantSizeSetting.get_NameText(i);

				// Size texts are listed in the same column order UpdateTitle uses for the headers;
				// each is the number joined with "φ", so 9.52 gives "9.52φ".
				switch (this.ListType)
				{
					case ListTypeFlags.DoubleOnly:
						if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
						{
			                double size = this.RefrigerantSizeSetting.get_Item(i).GasSize;
							sizeTexts[0] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).LiquidSize;
							sizeTexts[1] = size + "φ";
						}
						else
						{
			                double size = this.RefrigerantSizeSetting.get_Item(i).LiquidSize;
							sizeTexts[0] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).GasSize;
							sizeTexts[1] = size + "φ";
						}
						break;

					case ListTypeFlags.TripleOnly:
						if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
						{
			                double size = this.RefrigerantSizeSetting.get_Item(i).InGasSize;
							sizeTexts[0] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).OutGasSize;
							sizeTexts[1] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).LiquidSize;
							sizeTexts[2] = size + "φ";
						}
						else
						{
			                double size = this.RefrigerantSizeSetting.get_Item(i).LiquidSize;
							sizeTexts[0] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).InGasSize;
							sizeTexts[1] = size + "φ";
			                size = this.RefrigerantSizeSetting.get_Item(i).OutGasSize;
							sizeTexts[2] = size + "φ";
						}
						break;

					default:
						// An All list has one size column, filled with the entry's prepared size
						// text.
						sizeTexts[0] = this.RefrigerantSizeSetting.get_SizeText(i);
						break;
				}

				// sizeTexts is offset by one because column 0 holds the name; its length is
				// ColumnCount minus one.
				for (int j = 1; j < this.chartForm.Columns.Count; j++)
				{
					this.chartForm[n, j].Style.ShrinkToFit = true;
					string sizeText = sizeTexts[j - 1];
					this.chartForm[n, j].Text = sizeText;
				}
			}

			// Display text and row heights are updated once after all rows are filled.
			UpdateDisplayText();
			UpdateRowsHeight(false);
		}

		///--------------------------------------------------------------
		/// <summary>
		/// タイトル部を更新
		/// </summary>
		///--------------------------------------------------------------
		private void UpdateTitle()
		{
			// With view type In the order is gas then liquid (in gas, out gas, liquid for triple);
			// otherwise liquid comes first. The All list writes no header cell.
			switch (this.ListType)
			{
				case ListTypeFlags.DoubleOnly:
					if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
					{
						this.chartForm[0, 1].Text = this.inGasSizeColumnTitle;
						this.chartForm[0, 2].Text = this.liquidSizeColumnTitle;
					}
					else
					{
						this.chartForm[0, 1].Text = this.liquidSizeColumnTitle;
						this.chartForm[0, 2].Text = this.inGasSizeColumnTitle;
					}
					break;

				case ListTypeFlags.TripleOnly:
					if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.In)
					{
						this.chartForm[0, 1].Text = this.inGasSizeColumnTitle;
						this.chartForm[0, 2].Text = this.outGasSizeColumnTitle;
						this.chartForm[0, 3].Text = this.liquidSizeColumnTitle;
					}
					else
					{
						this.chartForm[0, 1].Text = this.liquidSizeColumnTitle;
						this.chartForm[0, 2].Text = this.inGasSizeColumnTitle;
						this.chartForm[0, 3].Text = this.outGasSizeColumnTitle;
					}
					break;
			}

			GC.KeepAlive(this);
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 列幅を更新
		/// </summary>
		///--------------------------------------------------------------
		private void UpdateSize()
		{
			// Width and font setters both come here, so they share one refresh of the display
			// text.
			UpdateDisplayText();
		}

		///--------------------------------------------------------------
		/// <summary>
		/// エンティティタイプ
		/// </summary>
		///--------------------------------------------------------------
		public override string EntityType
		{
			get
			{
				// Identifier reported for this entity type.
				return "General.RefrigerantSizeList.RefrigerantSizeList";
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// コピーの先作成
		/// </summary>
		/// <returns>コピーされたDbEntityオブジェクト</returns>
		///--------------------------------------------------------------
		public override DbEntity Clone()
		{
			// A new empty table takes its whole state from Copy.
			RefrigerantSizeList ret = new RefrigerantSizeList();
			ret.Copy(this);
			return ret;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 他のエンティティをコピー
		/// </summary>
		/// <param name="sourceEntity">コピー元DbEntityオブジェクト</param>
		///--------------------------------------------------------------
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// A source of another type copies only base state; the seven fields of this class keep
			// their values.
			RefrigerantSizeList source = sourceEntity as RefrigerantSizeList;
			if (source != null)
			{
				this.markColumnWidth = source.markColumnWidth;
				this.sizeColumnWidth = source.sizeColumnWidth;
				this.defaultRowHeight = source.defaultRowHeight;
				this.listType = source.listType;
				this.inGasSizeColumnTitle = source.inGasSizeColumnTitle;
				this.outGasSizeColumnTitle = source.outGasSizeColumnTitle;
				this.liquidSizeColumnTitle = source.liquidSizeColumnTitle;
			}
		}

		///--------------------------------------------------------------
		/// <summary>
		/// リソースの読み込み
		/// </summary>
		/// <param name="reader">リソースの読み込みクラス</param>
		///--------------------------------------------------------------
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Keys must match those in Write, or saved values are not read back.
			reader.ReadDouble("MarkColumnWidth", ref this.markColumnWidth);
			reader.ReadDouble("SizeColumnWidth", ref this.sizeColumnWidth);
			reader.ReadDouble("DefaultRowHeight", ref this.defaultRowHeight);
			reader.ReadEnum<ListTypeFlags>("ListType", ref this.listType);
			reader.ReadString("InGasSizeColumnTitle", ref this.inGasSizeColumnTitle);
			reader.ReadString("OutGasSizeColumnTitle", ref this.outGasSizeColumnTitle);
			reader.ReadString("LiquidSizeColumnTitle", ref this.liquidSizeColumnTitle);
			GC.KeepAlive(this);
		}

		///--------------------------------------------------------------
		/// <summary>
		/// リソースの書き込み
		/// </summary>
		/// <param name="writer">リソースの書き込みクラス</param>
		///--------------------------------------------------------------
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// Same keys as in Read.
			writer.WriteDouble("MarkColumnWidth", this.markColumnWidth);
			writer.WriteDouble("SizeColumnWidth", this.sizeColumnWidth);
			writer.WriteDouble("DefaultRowHeight", this.defaultRowHeight);
			writer.WriteEnum<ListTypeFlags>("ListType", this.listType);
			writer.WriteString("InGasSizeColumnTitle", this.inGasSizeColumnTitle);
			writer.WriteString("OutGasSizeColumnTitle", this.outGasSizeColumnTitle);
			writer.WriteString("LiquidSizeColumnTitle", this.liquidSizeColumnTitle);
			GC.KeepAlive(this);
		}

		///--------------------------------------------------------------
		/// <summary>
		/// リンケージから通知された
		/// </summary>
		/// <param name="linkageName">リンケージ名</param>
		/// <param name="senderEntity">エンティティ</param>
		/// <param name="parameter1">パラーメータ１</param>
		/// <param name="parameter2">パラーメータ２</param>
		/// <returns>この処理を行ったとき
		/// true : 通知を取り消す
		/// false : さらに他の通知を行う</returns>
		///--------------------------------------------------------------
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity,
			string parameter1, string parameter2)
		{
			// When the base handles the notice, it returns true and the rest is skipped.
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				return true;
			}

			if (linkageName == RefrigerantSizeList.LinkageName)
			{
				// The table is rebuilt from the current settings; RowCount of 1 or less means only
				// the header is left, since no entry passed the filter, so the table deletes
				// itself. Returning true ends this notice here.
				Backup();
				this.UpdateData();
				if (this.RowCount <= 1)
				{
					base.Delete();
				}
				return true;
			}

			return false;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// リンクしているエンティティが消去された
		/// </summary>
		/// <param name="linkageName">リンケージ名</param>
		/// <param name="senderEntity">通知を受けるエンティティDbEntity</param>
		/// <param name="parameter1">パラーメータ情報１</param>
		/// <param name="parameter2">パラーメータ情報２</param>
		/// <returns>trueのとき、その呼びだしを終わらせる</returns>
		///--------------------------------------------------------------
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity,
			string parameter1, string parameter2)
		{
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				return true;
			}

			// Any linkage name starting with LinkageName is claimed and true is returned; the
			// table's contents are left unchanged.
			if (linkageName.StartsWith(LinkageName))
			{
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 置き換え情報が来た
		/// </summary>
		/// <param name="info">置き換え情報を得る情報オブジェクト</param>
		///--------------------------------------------------------------
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
		}

		///--------------------------------------------------------------
		/// <summary>
		/// パラメータ文字列の取得
		/// </summary>
		/// <param name="name">パラメータ名前</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>trueのとき、その呼びだしを終わらせる</returns>
		///--------------------------------------------------------------
		public override bool GetParameter(string name, ref string value)
		{
			// FontName, FontSize and Size are tested before the base, so this class's properties
			// answer them; the other names come after the base, so the base answers first.
			if (name == "FontName")
			{
				value = this.FontName;
			}
			else if (name == "FontSize")
			{
				value = this.FontSize.ToString();
			}
			else if (name == "Size")
			{
				value = this.FontSize.ToString();
			}
			else if (base.GetParameter(name, ref value))
			{
			}
			else if (name == "MarkColumnWidth")
			{
				value = this.MarkColumnWidth.ToString();
			}
			else if (name == "SizeColumnWidth")
			{
				// An empty string means the size columns differ. For All the width is always
				// returned; for DoubleOnly "" when columns 1 and 2 differ; for TripleOnly "" when
				// column 2 or 3 differs from column 1, such as widths 10, 10, 12.
				if (ListType != ListTypeFlags.All &&
					(ListType != ListTypeFlags.DoubleOnly || this.get_ColumnWidth(1) != this.get_ColumnWidth(2)) &&
					(ListType != ListTypeFlags.TripleOnly || this.get_ColumnWidth(1) != this.get_ColumnWidth(2) || this.get_ColumnWidth(1) != this.get_ColumnWidth(3)))
				{
					value = "";
				}
				else
				{
					value = this.SizeColumnWidth.ToString();
				}
			}
			else if (name == "RowHeight")
			{
				value = this.RowHeight.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// パラメータ文字列の設定
		/// </summary>
		/// <param name="name">パラメータ名前</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>trueのとき、その呼びだしを終わらせる</returns>
		///--------------------------------------------------------------
		public override bool SetParameter(string name, string value)
		{
			// Same order as GetParameter, so font changes go through this class's setters with
			// their per-cell resizing.
			if (name == "FontName")
			{
				this.FontName = value;
			}
			else if (name == "FontSize")
			{
				this.FontSize = StringConvert.ToDouble(value);
			}
			else if (name == "Size")
			{
				this.FontSize = StringConvert.ToDouble(value);
			}
			else if (base.SetParameter(name, value))
			{
			}
			else if (name == "MarkColumnWidth")
			{
				this.MarkColumnWidth = StringConvert.ToDouble(value);
			}
			else if (name == "SizeColumnWidth")
			{
				// Sets every size column to one width, see the SizeColumnWidth setter.
				this.SizeColumnWidth = StringConvert.ToDouble(value);
			}
			else if (name == "RowHeight")
			{
				this.RowHeight = StringConvert.ToDouble(value);
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// プロパティー名の一覧を返す
		/// </summary>
		/// <param name="arg">取得target</param>
		/// <returns>プロパティー名のID一覧</returns>
		///--------------------------------------------------------------
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The generic column width property is replaced by separate mark and size column
			// properties.
			System.Collections.Specialized.StringCollection ret = base.GetPropertyIDs(arg);
			ret.Add("Chart.MarkColumnWidth");
			ret.Add("Chart.SizeColumnWidth");
			ret.Remove("Chart.ColumnWidth");
			GC.KeepAlive(this);
			return ret;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// プロパティーの状態を返す
		/// </summary>
		/// <param name="propertyID">プロパティーID</param>
		/// <returns>プロパティーの状態</returns>
		///--------------------------------------------------------------
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState ret = base.GetPropertyState(propertyID);

			// Only when the base reports None are the two width properties given ReadOnly state;
			// any other base state is left unchanged.
			if (ret == DbEntity.PropertyState.None)
			{
				if (propertyID == "Chart.MarkColumnWidth")
				{
					ret = DbEntity.PropertyState.None | DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Chart.SizeColumnWidth")
				{
					ret = DbEntity.PropertyState.None | DbEntity.PropertyState.ReadOnly;
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		///--------------------------------------------------------------
		/// <summary>
		/// 他の近い図形かどうか
		/// </summary>
		/// <param name="dbEntity">エンティティ</param>
		/// <returns>trueのとき、他の近い図形</returns>
		///--------------------------------------------------------------
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Widths and default height are compared with Calc.IsNearValue, the list type and
			// titles exactly; the base comparison runs only when all of them match.
			RefrigerantSizeList target = dbEntity as RefrigerantSizeList;
			if (target is null)
			{
				return false;
			}

			if (!Calc.IsNearValue(this.markColumnWidth, target.markColumnWidth))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(this.sizeColumnWidth, target.sizeColumnWidth))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(this.defaultRowHeight, target.defaultRowHeight))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.listType != target.listType)
			{
				return false;
			}
			if (this.inGasSizeColumnTitle != target.inGasSizeColumnTitle)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.outGasSizeColumnTitle != target.outGasSizeColumnTitle)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.liquidSizeColumnTitle != target.liquidSizeColumnTitle)
			{
				GC.KeepAlive(this);
				return false;
			}

			return base.IsNearShapeForOverlapEntity(target);
		}
	}
}
