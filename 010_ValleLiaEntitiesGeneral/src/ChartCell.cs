/*
 * Represents one cell of a ChartForm grid. It holds local text, formula, number format, string
 * format, an optional own style and optional merge ("joint") data, plus display metrics computed
 * for drawing. When the parent form has a workbook, Text, CreateDisplayText and GetTextByExcel
 * read the workbook range instead of the local text. CreateDisplayText turns the text and the
 * style's text Setting into displayText and the Display* values, and it hands wrapping and
 * distributed alignment to CreateDisplayText_AutoBreak. Read/Write and ReadCSV/WriteCSV key every
 * value by the current row and column, and the data-link methods map the cell onto the parent's
 * DataLinkSetting ranges and electric board IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;




namespace ValleLia.Entities.General
{
	/// <summary>
	/// 帳票セル
	/// </summary>
	[Serializable]
	public class ChartCell
	{
		#region フィールド
		/// <summary>
		/// Owning form; many members test it for null, and Width and Height return 0 without it.
		/// </summary>
		private ChartForm parent;						// 親シート
		private ChartCellAddress address;				// セルアドレス
		private ChartCellStyle style;					// セルスタイル
		private string text;							// 文字列
		private string formula;							// 計算式
		/// <summary>
		/// Merge data shared by every cell of a merged block: a cell is the main cell when the
		/// joint's address equals its own, and hidden otherwise.
		/// </summary>
		private ChartCellJoint joint;					// 結合している場合
		private string format;							// プロパティ参照の書式
		/// <summary>
		/// Set by the Text setter, by CreateDisplayText and by CreateDisplayText_AutoBreak; it can
		/// hold line breaks that wrapping inserted.
		/// </summary>
		private string displayText;						// 整形された表示用文字列
		/// <summary>
		/// This field and the next four are derived in CreateDisplayText from the style's text
		/// Setting and the cell size; Read, ReadCSV and Copy can also restore them directly.
		/// </summary>
		private double displayMagnification;			// 倍率
		private double displayTopBottomMargin;			// 上下余白
		private double displayLeftRightMargin;			// 左右余白
		private double displaySpace;					// 印字間隔
		private double displayLineSpace;				// 印字行間隔
		/// <summary>
		/// Selection flags are excluded from binary serialization and are not written by Write or
		/// WriteCSV, though Copy does carry them over.
		/// </summary>
		[field: NonSerialized()]
		private bool selecting;							// 選択状態
		[field: NonSerialized()]
		private bool selectingtmp;						// 選択状態（一時的）
		/// <summary>
		/// 書式設定状態の表示用文字フォーマット
		/// </summary> 
		private System.String stringFormat = null;

		#endregion

		#region コンストラクタ
		/// <summary>
		/// ChartCell 格納クラスを初期化
		/// </summary>
		/// <param name="parent">Chart</param>
		/// <param name="row">行位置</param>
		/// <param name="column">列位置</param>
		public ChartCell(ChartForm parent, int row, int column)
		{
			// Only the address and parent are set here; format, formula and displayText stay null
			// and all display metrics are zero until set or computed.
			this.parent = parent;
			this.address.RowIndex = row;
			this.address.ColumnIndex = column;

			// Text and stringFormat start as empty strings, so string comparisons in their setters
			// see "" rather than null.
			this.stringFormat = "";
			this.text = "";
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 文字列を取得・設定する
		/// </summary>
		public string Text {
			get {
				// Excelデータに連動している場合
				if ( this.parent != null && this.parent.WorkBook != null ) {
					return this.parent.WorkBookRange[ this.address.RowIndex, this.address.ColumnIndex ].Text;
				}

				return text;
			}
			set {
				// The comparison is against the local field, not the workbook text.
				if ( text == value ) {
					return;
				}

				// Excelデータに連動している場合
				if ( this.parent != null
				 && ( this.parent.WorkBook != null ) ) {
					// If the workbook rejects the value, the setter returns before any local field
					// changes, so text, displayText and formula stay as they were.
					try {
						this.parent.WorkBookRange[ this.address.RowIndex, this.address.ColumnIndex ].Value = value;
					}
					catch ( Exception ) {
						// Excelへ設定できない場合は何もしない
						return;
					}
				}
				// A successful set also resets displayText to the raw value and clears the
				// formula, so text and formula never both stay set through this setter.
				text = value;
				this.displayText = value;
				this.formula = "";
			}
		}

		/// <summary>
		/// 計算式を取得・設定する
		/// </summary>
		public string Formula {
			get {
				return this.formula;
			}
			set {
				if ( this.formula == value ) {
					return;
				}
				// Setting a formula clears the local text, the mirror image of the Text setter
				// clearing the formula.
				this.text = "";
				this.formula = value;
			}
		}

		/// <summary>
		/// スタイルを取得する
		/// </summary>
		public ChartCellStyle Style {
			get {
				// Fallback order: own style, then the parent's default style (returned but not
				// stored), then a new style with no parent that is stored.
				if ( this.style != null ) {
					return this.style;
				}
				if ( this.parent != null ) {
					return this.parent.DefaultCellStyle;
				}

				// 特例
				ChartCellStyle style1 = new ChartCellStyle( this.parent, false );
				// Storing the style here means later calls return the same instance and SetBorder
				// will not create another.
				this.style = style1;
				return style1;

			}
		}

		/// <summary>
		/// 書式文字列を取得・設定する
		/// </summary>
		public string Format {
			get {
				return this.format;
			}
			set {
				this.format = value;
			}
		}

		/// <summary>
		/// 表示文字列を取得する
		/// </summary>
		public string DisplayText {
			get {
				return this.displayText;
			}
		}

		/// <summary>
		/// 表示倍率を取得する
		/// </summary>
		public double DisplayMagnification {
			get {
				return this.displayMagnification;
			}
		}

		/// <summary>
		/// 上下余白を取得する
		/// </summary>
		public double DisplayTopBottomMargin {
			get {
				return this.displayTopBottomMargin;
			}
		}

		/// <summary>
		/// 左右余白を取得する
		/// </summary>
		public double DisplayLeftRightMargin {
			get {
				return this.displayLeftRightMargin;
			}
		}

		/// <summary>
		/// 複数行の印字間隔を取得する
		/// </summary>
		public double DisplaySpace {
			get {
				return displaySpace;
			}
		}

		/// <summary>
		/// 複数行の印字行間隔を取得する
		/// </summary>
		public double DisplayLineSpace {
			get {
				return displayLineSpace;
			}
		}
	
		/// <summary>
		/// 結合状態を取得・設定する
		/// </summary>
		public ChartCellJoint Joint {
			get {
				if ( this.joint == null ) {
					return null;
				}
				// The getter hands out a clone so callers cannot change this cell's merge data
				// through it; the setter stores the given instance as is.
				return this.joint.Clone();
			}
			set {
				this.joint = value;
			}
		}

		/// <summary>
		/// 行番号を取得・設定する
		/// </summary>
		public int RowIndex {
			get {
				return this.address.RowIndex;
			}
			set {
				if ( address.RowIndex == value ) {
					return;
				}
				// Moving the main cell of a merged block also moves the block: a new joint
				// anchored at the new row is cloned into each collected cell.
				if ( this.IsJointMainCell() ) {
					ChartCellAddress add = joint.Address;
					add.RowIndex = value;
					int offset = value - this.address.RowIndex;
					int org = this.address.RowIndex;
					// The address is set to the target row only long enough for
					// GetJointCellsForMainCell to enumerate the cells at the destination, then
					// restored.
					this.address.RowIndex = value;
					List<ChartCell> cells = this.GetJointCellsForMainCell();

					this.address.RowIndex = org;
					if ( cells != null && cells.Count != 0 ) {
						ChartCellJoint j = joint;
						ChartCellJoint cnt_joint = new ChartCellJoint(add, j.RowCount, j.ColumnCount);
						foreach ( ChartCell cell in cells ) {
							cell.joint = cnt_joint.Clone();
							// Each collected cell shifts by the same offset; e.g. main row 3 moved
							// to 5 with a 2-row joint collects rows 5 and 6 and adds 2 to each.
							cell.address.RowIndex = cell.address.RowIndex + offset;
						}
					}
				} else {
					// Unmerged cells and hidden cells of a merge only change their own address.
					this.address.RowIndex = value;
				}
			}
		}

		/// <summary>
		/// 列番号を取得・設定する
		/// </summary>
		public int ColumnIndex {
			get {
				return this.address.ColumnIndex;
			}
			set {
				if ( address.ColumnIndex == value ) {
					return;
				}

				// Same as the RowIndex setter but along columns: the joint is re-anchored at the
				// new column and every collected cell shifts by the column offset.
				if ( this.IsJointMainCell() ) {
					ChartCellAddress add = joint.Address;
					add.ColumnIndex = value;
					int offset = value - this.address.ColumnIndex;
					int org = this.address.ColumnIndex;
					this.address.ColumnIndex = value;
					List<ChartCell> cells = this.GetJointCellsForMainCell();

					this.address.ColumnIndex = org;
					if ( cells != null && cells.Count != 0 ) {
						ChartCellJoint j = joint;
						ChartCellJoint cnt_joint = new ChartCellJoint(add, j.RowCount, j.ColumnCount);
						foreach ( ChartCell cell in cells ) {
							cell.joint = cnt_joint.Clone();
							cell.address.ColumnIndex = cell.address.ColumnIndex + offset;
						}
					}
				} else {
					this.address.ColumnIndex = value;
				}
			}
		}

		/// <summary>
		/// 幅を取得する
		/// </summary>
		public double Width {
			get {
				if ( this.parent == null ) {
					return 0;
				}
				// The size comes from the parent's column table, not from the cell, so every cell
				// in a column reports the same width.
				return this.parent.Columns.get_Width( this.address.ColumnIndex );
			}
		}

		/// <summary>
		/// 高さを取得する
		/// </summary>
		public double Height {
			get {
				if ( this.parent == null ) {
					return 0;
				}
				return this.parent.Rows.get_Height( this.address.RowIndex );
			}
		}

		/// <summary>
		/// 結合による幅を取得する
		/// </summary>
		public double JointedWidth {
			get {
				// Hidden cells of a merge report 0 so the merged area is measured only once,
				// through the main cell.
				if ( this.IsHide() ) {
					return 0;
				}
				if ( this.parent != null && this.IsJointMainCell() ) {
					double width = 0;

					// Sums the widths of ColumnCount columns from this column, skipping any beyond
					// the parent's column count; e.g. widths 10, 20 and 30 give 60.
					for ( int i = 0 ; i < joint.ColumnCount ; i++ ) {
						if ( this.address.ColumnIndex + i < parent.Columns.Count ) {
							width += parent.Columns.get_Width( this.address.ColumnIndex + i );
						}
					}
					return width;
				}
				return this.Width;
			}
		}

		/// <summary>
		/// 結合による高さを取得する
		/// </summary>
		public double JointedHeight {
			get {
				if ( this.IsHide() ) {
					return 0;
				}
				if ( this.parent != null && this.IsJointMainCell() ) {
					double height = 0;

					// Same summation over RowCount rows, again ignoring rows past the parent's row
					// count.
					for ( int i = 0 ; i < joint.RowCount ; i++ ) {
						if ( this.address.RowIndex + i < this.parent.Rows.Count ) {
							height += parent.Rows.get_Height( this.address.RowIndex + i );
						}
					}
					return height;
				}
				return this.Height;
			}
		}

		/// <summary>
		/// 選択状態を取得・設定する
		/// </summary>
		public bool Selecting {
			get { return this.selecting; }
			set { this.selecting = value; }
		}

		/// <summary>
		/// 選択状態(一時的)を取得・設定する
		/// </summary>
		public bool SelectingTmp {
			get { return selectingtmp; }
			set { selectingtmp = value; }
		}

		/// <summary>
		/// 選択状態(全体)を取得する
		/// </summary>
		public bool SelectingAll {
			// True when either the normal or the temporary selection flag is set.
			get { return (this.selecting || this.selectingtmp) ? true : false; }
		}

		public string StringFormat {
			get { return this.stringFormat; }
			set {
				if ( this.stringFormat == value ) {
					return;
				}

				this.stringFormat = value;
			}
		}
		/// <summary>
		/// アドレスを取得する
		/// </summary>
		public ChartCellAddress Address {
			get {
				return this.address;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 先頭位置ではない場合、真
		/// </summary>
		public bool IsHide()
		{
			// A cell without merge data is never hidden.
			if ( this.joint == null ) {
				return false;
			}

			// Hidden means the cell belongs to a merge but is not at the merge's anchor address.
			if ( ChartCellAddress.Equals( this.joint.Address, this.address ) ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// 結合セルの先頭位置の場合、真
		/// </summary>
		public bool IsJointMainCell()
		{
			// Exact complement of IsHide for merged cells; both return false when there is no
			// joint.
			if ( this.joint == null ) {
				return false;
			}

			if ( ChartCellAddress.Equals( this.joint.Address, this.address ) ) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定した位置の罫線を取得する
		/// </summary>
		/// <param name="btype">罫線位置種類</param>
		public ChartLineStyle GetBorder( ChartBorderType btype )
		{
			// The joint decides per side whether a border shows inside the merged block; sides it
			// suppresses return null before any style is consulted.
			if ( this.joint != null ) {
				// 結合している
				if ( !this.joint.IsDisplayBorder( btype, this.address ) ) {
					// 表示しないものは罫線無し
					return null;
				}
			}

			// Hidden cells take their border from the main cell's style, looked up in the parent
			// by the joint address.
			if ( this.IsHide() && this.parent != null ) {
				if ( this.parent[ this.joint.Address ].Style != null ) {

					return ( this.parent[ this.joint.Address ].Style[ btype ] );
				}
				return null;
			} else {
				// Through the Style property this can be the parent's default style when the cell
				// has none of its own.
				if ( this.Style != null ) {
					// スタイルがある場合はそれを返す
					return ( this.Style[ btype ] );
				}
			}
			return null;
		}

		/// <summary>
		/// 指定した位置の罫線を設定する
		/// </summary>
		/// <param name="btype">罫線位置種類</param>
		/// <param name="lineStyle">罫線スタイル</param>
		public void SetBorder( ChartBorderType btype, ChartLineStyle lineStyle )
		{
			// Before the first border is set, a new own style copies the parent default's borders
			// so the other sides keep their default look.
			if ( this.style == null ) {
				// スタイルが無い場合は生成
				this.style = new ChartCellStyle( this.parent, false );
				if ( this.parent != null ) {
					this.style.CopyBorders( this.parent.DefaultCellStyle );
				}
			}
			this.style.SetBorder( btype, lineStyle );
		}

		/// <summary>
		/// 結合しているセルの一覧を取得する
		/// </summary>
		public List<ChartCell> GetJointCells()
		{
			List<ChartCell> cells = new List<ChartCell>();

			if ( this.parent != null ) {
				if ( this.joint != null ) {
					// Enumerates from the joint's anchor, so any cell of the block returns the
					// whole block, itself included; without a parent or joint the list is empty.
					for ( int r = this.joint.Address.RowIndex ; r < this.joint.Address.RowIndex + this.joint.RowCount ; r++ ) {
						for ( int c = this.joint.Address.ColumnIndex ; c < this.joint.Address.ColumnIndex + this.joint.ColumnCount ; c++ ) {
							cells.Add( this.parent[ r, c ] );
						}
					}
				}
			}

			return cells;
		}

		/// <summary>
		/// Dictionaryオブジェクトから復元する
		/// </summary>
		public void Read( DictionaryReader reader )
		{
			// Keys are built from the current address, so the cell must be at the same row and
			// column it had when Write ran.
			string key = "Cell." + this.address.RowIndex + "." + this.address.ColumnIndex + ".";

			// スタイル
			bool styileExist = false;
			reader.ReadBoolean( key + "StyleExist", ref styileExist );
			if ( styileExist ) {
				// The style is created with this cell's parent before it reads its own keys under
				// the same prefix.
				ChartCellStyle cs = new ChartCellStyle( this.parent, false );
				this.style = cs;
				cs.Read( key, reader );
			} else {
				this.style = null;
			}

			// 文字列
			reader.ReadString( key + "Text", ref this.text );

			// 計算式
			reader.ReadString( key + "Formula", ref this.formula );

			//書式付き文字列
			reader.ReadString( key + "Format", ref this.format );

			//文字列フォーマット
			reader.ReadString( key + "StringFormat", ref this.stringFormat );

			//表示文字列
			reader.ReadString( key + "DisplayText", ref this.displayText );

			//表示倍率
			reader.ReadDouble( key + "DisplayMagnification", ref this.displayMagnification );

			//上下余白
			reader.ReadDouble( key + "DisplayTopBottomMargin", ref this.displayTopBottomMargin );

			//左右余白
			reader.ReadDouble( key + "DisplayLeftRightMargin", ref this.displayLeftRightMargin );

			//複数行の印字間隔
			reader.ReadDouble( key + "DisplaySpace", ref this.displaySpace );

			//複数行の印字行間隔
			reader.ReadDouble( key + "DisplayLineSpace", ref this.displayLineSpace );

			// 結合状態
			bool jointExist = false;
			reader.ReadBoolean( key + "JointEnabled", ref jointExist );
			if ( jointExist ) {
				// A 1x1 joint anchored at this cell is a placeholder; cj.Read replaces its
				// contents from the stored keys.
				ChartCellJoint cj = new ChartCellJoint( this.address, 1, 1 );
				this.joint = cj;
				cj.Read( key, reader );
			} else {
				this.joint = null;
			}
		}

		/// <summary>
		/// Dictionaryオブジェクトに保存する
		/// </summary>
		public void Write( DictionaryWriter writer )
		{
			// Uses the same "Cell.row.col." prefix and key names that Read expects; the style and
			// joint flags are written before their blocks.
			string key = "Cell." + this.address.RowIndex + "." + this.address.ColumnIndex + ".";

			// スタイル
			writer.WriteBoolean( key + "StyleExist", ( this.style == null ) ? false : true );
			if ( this.style != null ) {
				this.style.Write( key, writer );
			}

			// 文字列
			writer.WriteString( key + "Text", this.text );

			// 計算式
			writer.WriteString( key + "Formula", this.formula );

			// 書式付き文字列
			writer.WriteString( key + "Format", this.format );

			// 文字列フォーマット
			writer.WriteString( key + "StringFormat", this.stringFormat );

			// 表示文字列
			writer.WriteString( key + "DisplayText", this.displayText );

			// 表示倍率
			writer.WriteDouble( key + "DisplayMagnification", this.displayMagnification );

			// 上下余白
			writer.WriteDouble( key + "DisplayTopBottomMargin", this.displayTopBottomMargin );

			// 左右余白
			writer.WriteDouble( key + "DisplayLeftRightMargin", this.displayLeftRightMargin );

			// 複数行の印字間隔
			writer.WriteDouble( key + "DisplaySpace", displaySpace );

			// 複数行印字間隔
			writer.WriteDouble( key + "DisplayLineSpace", displayLineSpace );

			// 結合状態
			if ( this.joint != null ) {
				// The flag tells Read whether to rebuild a joint or set it to null.
				writer.WriteBoolean( key + "JointEnabled", true );
				this.joint.Write( key, writer );
			} else {
				writer.WriteBoolean( key + "JointEnabled", false );
			}

		}

		/// <summary>
		/// Dictionaryオブジェクトから復元する（CSV用に短いキー）
		/// </summary>
		public void ReadCSV( DictionaryReader reader )
		{
			List<string> values;

			// The CSV form packs all scalar fields into one value under "C.row.col"; the joint and
			// style go under the same key plus ".J" and ".S".
			string key = "C." + this.address.RowIndex + "." + this.address.ColumnIndex;

			string value = null;

			// スタイル
			value = "";

			// If the key is absent the method returns and leaves every field unchanged.
			if ( reader.ReadString( key, ref value ) == false ) {
				return;
			}

			// Indexes 0 to 11 follow WriteCSV's order: five strings, five doubles, then the joint
			// flag and the style flag.
			values = StringConvert.SplitCsvString( value );

			// 文字列
			this.text = values[ 0 ];

			// 計算式
			this.formula = values[ 1 ];

			// 書式付き文字列
			this.format = values[ 2 ];

			//文字列フォーマット
			this.stringFormat = values[ 3 ];

			// 表示文字列
			this.displayText = values[ 4 ];

			// 表示倍率
			this.displayMagnification = StringConvert.ToDouble( values[ 5 ] );

			// 上下余白
			this.displayTopBottomMargin = StringConvert.ToDouble( values[ 6 ] );

			// 左右余白
			this.displayLeftRightMargin = StringConvert.ToDouble( values[ 7 ] );

			// 複数行の印字間隔
			this.displaySpace = StringConvert.ToDouble( values[ 8 ] );

			// 複数行の印字行間隔
			this.displayLineSpace = StringConvert.ToDouble( values[ 9 ] );

			// 結合状態
			bool jointExist = StringConvert.ToBoolean( values[ 10 ] );

			// As in Read, a 1x1 joint anchored here is filled in by cj.ReadCSV.
			if ( jointExist ) {
				ChartCellJoint cj = new ChartCellJoint( this.address, 1, 1 );
				this.joint = cj;
				cj.ReadCSV( key + ".J", reader );
			} else {
				this.joint = null;
			}

			// スタイル
			bool styileExist = StringConvert.ToBoolean( values[ 11 ] );
			// The style is rebuilt with this cell's parent, or cleared so Style falls back to the
			// parent default.
			if ( styileExist ) {
				ChartCellStyle cs = new ChartCellStyle( this.parent, false );
				this.style = cs;
				cs.ReadCSV( key + ".S", reader );
			} else {
				this.style = null;
			}
		}

		/// <summary>
		/// Dictionaryオブジェクトに保存する（CSV用に短いキー）
		/// </summary>
		/// <param name="writer">書込み先</param>
		public void WriteCSV( DictionaryWriter writer )
		{
			// Same key ReadCSV uses, with no trailing dot.
			string key = "C." + this.address.RowIndex + "." + this.address.ColumnIndex;

			List<string> dif1 = new List<string>();

			// 文字列
			dif1.Add( this.text );

			// 計算式
			dif1.Add( this.formula );

			// 書式付き文字列
			dif1.Add( this.format );

			// 文字列フォーマット
			dif1.Add( this.stringFormat );

			// 表示文字列
			dif1.Add( this.displayText );

			// 表示倍率
			dif1.Add( this.displayMagnification.ToString() );

			// 上下余白
			dif1.Add( this.displayTopBottomMargin.ToString() );

			// 左右余白
			dif1.Add( this.displayLeftRightMargin.ToString() );

			// 複数行の印字間隔
			dif1.Add( displaySpace.ToString() );

			// 複数行の印字行間隔
			dif1.Add( displayLineSpace.ToString() );

			// 結合状態
			if ( this.joint != null ) {
				// "True"/"False" are the strings ReadCSV turns back into flags with
				// StringConvert.ToBoolean.
				dif1.Add( "True" );
				this.joint.WriteCSV( key + ".J", writer );
			} else {
				dif1.Add( "False" );
			}

			// スタイル
			if ( this.style != null ) {
				dif1.Add( "True" );
				// The style writes its own entry under ".S" before this cell's combined CSV entry
				// is written.
				this.style.WriteCSV( key + ".S", writer );
			} else {
				dif1.Add( "False" );
			}

			// The whole field list is written last as one CSV string.
			writer.WriteString( key, StringConvert.GetCsvString( dif1.ToArray() ) );

		}

		/// <summary>
		/// 自身に値をコピーする。
		/// </summary>
		/// <param name="sourceCell">コピー元</param>
		public void Copy( ChartCell sourceCell )
		{
			// The style is deep-cloned and reparented to this cell's form, so edits to either
			// cell's style do not affect the other.
			if ( sourceCell.style != null ) {
				// スタイル
				this.style = sourceCell.style.Clone();
				this.style.SetParent( this.parent );
			} else {
				this.style = null;
			}
			// 文字列
			this.text = sourceCell.text;

			// 計算式
			this.formula = sourceCell.formula;

			// 書式付き文字列
			this.format = sourceCell.format;

			// 表示文字列
			this.displayText = sourceCell.displayText;

			// 表示倍率
			this.displayMagnification = sourceCell.displayMagnification;

			// 上下余白
			this.displayTopBottomMargin = sourceCell.displayTopBottomMargin;

			// 左右余白
			this.displayLeftRightMargin = sourceCell.displayLeftRightMargin;

			// 複数行の印字間隔
			this.displaySpace = sourceCell.displaySpace;

			// 複数行の印字行間隔
			this.displayLineSpace = sourceCell.displayLineSpace;

			// 選択状態
			this.selecting = sourceCell.selecting;

			// 選択状態(一時的)
			this.selectingtmp = sourceCell.selectingtmp;

			this.stringFormat = sourceCell.stringFormat;

			// 結合状態
			if ( sourceCell.joint != null ) {
				// The joint is cloned only when the source has one; otherwise this cell's joint is
				// left as it was.
				this.joint = sourceCell.joint.Clone();
			}
		}

		/// <summary>
		/// 表示文字列を作成する。
		/// </summary>
		public void CreateDisplayText()
		{
			// A string format containing "{#Link#}" turns off numeric formatting below.
			bool OLE = false;

			if ( !string.IsNullOrEmpty( this.stringFormat ) ) {
				if ( this.stringFormat.IndexOf( "{#Link#}" ) >= 0 ) {
					OLE = true;
				}
			}

			// Excelデータに連動していれば、そのままの形式で設定する
			if ( this.parent != null && this.parent.WorkBook != null ) {
				// Workbook-linked cells show the workbook's own formatted text and skip the local
				// format.
				this.displayText = this.parent.WorkBookRange[ this.address.RowIndex, this.address.ColumnIndex ].Text;
			} else {
				// The format is applied to the text parsed as a double; e.g. format "{0:F2}" with
				// text "3.14159" gives "3.14".
				if ( !string.IsNullOrEmpty( this.format ) && !OLE ) {
					if ( string.IsNullOrEmpty( this.text ) ) {
						// Empty text with a format returns at once, keeping the previous
						// displayText and metrics.
						return;
					}
					try {
						double val = StringConvert.ToDouble( this.text );
						this.displayText = string.Format( this.format, val );
					} catch ( Exception ) {
						// Text that does not parse, or a format that fails, shows the raw text.
						this.displayText = this.text;
					}
				} else {
					this.displayText = this.text;
				}
			}

			// Nothing to measure: the previous display metrics stay as they were.
			if ( string.IsNullOrEmpty( this.displayText ) ) {
				return;
			}

			// The style's text Setting is given the display string and produces DrawingData with
			// per-line widths; its base spacing and margins become the starting metrics.
			Setting setting = this.Style.TextSetting;
			setting.String = this.displayText;
			DrawingData ddata = setting.CreateDrawingData();
			this.displaySpace = setting.Space;
			this.displayLineSpace = setting.LineSpace;
			this.displayTopBottomMargin = setting.TopBottomMargin;
			this.displayLeftRightMargin = setting.LeftRightMargin;

			float cellWidth = 0;
			// cellWidth is the usable length along the writing direction: jointed height minus top
			// and bottom margins for vertical text, jointed width minus left and right margins
			// otherwise.
			if ( setting.Vertical ) {
				double magH = this.JointedHeight - this.Style.MarginTop;

				cellWidth = (float)( magH - this.Style.MarginBottom );
			} else {
				double magW = this.JointedWidth - this.Style.MarginLeft;

				cellWidth = (float)( magW - this.Style.MarginRight );
			}

			// Wrapping or distributed alignment goes to CreateDisplayText_AutoBreak; otherwise the
			// text is fitted by decoration size or by the total text length.
			if ( this.Style.AutoBreak == false && !this.Style.IsDistributed() ) {
				// 縮小して全体表示を行わず、デコレーションで幅に合わせない場合
				if ( this.Style.ShrinkToFit == false
				 && !( this.Style.DecorationToFit == true && this.Style.Decoration == Primitives.Text.DecorationType.None ) ) {
					// プロパティ値のデコレーションに合わせない場合は何もしない
					if ( this.Style.DecorationToFit == false ) {
						// Neither shrink nor decoration fitting applies, so displayMagnification
						// is not assigned on this path and keeps its previous value.
						return;
					}

					#region デコレーションに合わせて拡大
					float size = 0;
					float maxSize = 0;
					float fitSize = (float)setting.Size;
					for ( int i = 0 ; i < ddata.LineWidths.Count ; i++ ) {
						LineWidth lineWidth = ddata.LineWidths[ i ];

						// Line widths are in thousandths of the font size; e.g. width 2500 at size
						// 10 gives 25, and a magnification of 0.8 makes it 20.
						size = (float)( lineWidth.Width * 0.001f * (float)setting.Size ); // 幅を求める。

						double doubleMagnification = setting.Magnification;
						if ( doubleMagnification != 0f ) {
							size = (float)( (float)doubleMagnification * size );    // 倍率を適用
						}
						if ( maxSize < size ) {
							maxSize = size;
						}
					}

					// 倍率
					displayMagnification = setting.Magnification;

					// 印字開始位置
					displayTopBottomMargin = setting.TopBottomMargin;
					displayLeftRightMargin = setting.LeftRightMargin;

					// Three cases: wider than the cell while the cell is no larger than
					// setting.Size scales to the cell; wider than setting.Size scales to that
					// size; otherwise the text is centred.
					if ( ( maxSize > cellWidth ) && ( cellWidth <= fitSize ) && maxSize != 0 ) {
						// 縮小
						double ratio = (double)cellWidth / maxSize;

						displayMagnification = ratio * setting.Magnification;

						// 印字開始位置
						displayLeftRightMargin = ratio * setting.LeftRightMargin;

						// 印字間隔
						displaySpace = setting.Space * ratio;
					} else if ( maxSize > fitSize && maxSize != 0 ) {
						// 縮小
						double ratio = (double)fitSize / maxSize;

						displayMagnification = ratio * setting.Magnification;

						// 印字開始位置
						displayLeftRightMargin = ratio * setting.LeftRightMargin;
						// 印字間隔
						displaySpace = setting.Space * ratio;
					} else {
						Double offset = ( (double)fitSize - maxSize );

						offset /= 2d;

						// 印字開始位置
						displayLeftRightMargin = offset + setting.LeftRightMargin;
					}

					return;
					#endregion デコレーションに合わせて拡大
				}

				#region 文字列の総長に合わせて拡大
				// tmpCellWidth ends as the longest line along the writing direction; the loop
				// variable named cellHeight holds one line's length.
				float tmpCellWidth = 0;

				// 文字列の合計を求める
				for ( int i = 0 ; i < ddata.LineWidths.Count ; i++ ) {
					LineWidth lineWidth = ddata.LineWidths[ i ];

					float cellHeight = (float)( lineWidth.Width * 0.001f * (float)setting.Size );  // 幅を求める。

					double doubleMagnification = setting.Magnification;
					if ( doubleMagnification != 0f ) {
						cellHeight = (float)( (float)doubleMagnification * cellHeight );    // 倍率を適用
					}

					if ( tmpCellWidth < cellHeight ) {
						tmpCellWidth = cellHeight;
					}
				}

				double mergin = setting.Vertical ? setting.TopBottomMargin : setting.LeftRightMargin;
				tmpCellWidth = tmpCellWidth + (float)( mergin * 2 );

				// Only shrinking happens; e.g. 44 in a 33 cell gives ratio 0.75, scaling the
				// magnification and spacing, and the margin becomes 1.5.
				if ( tmpCellWidth > cellWidth && tmpCellWidth != 0 ) {
					// 縮小
					double ratio = (double)cellWidth / tmpCellWidth;

					// 倍率
					displayMagnification = setting.Magnification * ratio;

					// 印字開始位置
					displayLeftRightMargin = ratio * mergin;

					// 印字間隔
					displaySpace = setting.Space * ratio;
				} else {
					// Text that fits keeps the setting's magnification and the margins and spacing
					// copied earlier.
					displayMagnification = setting.Magnification;
				}
				#endregion
			} else {
				CreateDisplayText_AutoBreak( setting, ddata, cellWidth );
			}
		}

		/// <summary>
		/// 行の最低必要高さを取得する
		/// </summary>
		/// <returns>行の最低必要高さ</returns>
		public double GetMinimumHeight()
		{
			// Empty display text or a hidden merge cell only needs room for the scaled cell
			// margins.
			if ( !string.IsNullOrEmpty( this.displayText ) ) {
				if ( this.IsHide() == false ) {
					Setting setting = this.Style.TextSetting;

					if ( setting.Vertical == false ) {
						// 縦書きではない場合
						char[] r = new char[ 1 ] { '\n' };
						// For horizontal text the height is one font size per line plus line
						// spacing between lines, both text margins and the scaled cell margins.
						string[] strs = this.displayText.Split( r );
						Setting s = this.Style.TextSetting;
						Setting s1 = this.Style.TextSetting;
						double d = this.Style.MarginTop + this.Style.MarginBottom;
						double d1 = this.parent.ScaleByCommand + d;
						double d2 = this.parent.GetDisplayScaleY() * d1;
						int length = strs.Length;
						// E.g. 3 lines, font 10, line space 2, text margin 1 and scaled cell
						// margins 2 give 30 + 4 + 2 + 2 = 38.
						double d3 = this.Style.FontSize * length + s.LineSpace * ( length - 1 ) + ( s1.TopBottomMargin * 2d ) + d2;

						return d3;
					} else {
						// 縦書きの場合

						DrawingData ddata;

						// Vertical text is measured from the drawing data: the longest column,
						// magnified, is the needed height.
						setting.String = this.displayText;
						ddata = setting.CreateDrawingData();

						// 文字の高さを求める
						double cellHeight = 0;
						// With ShrinkToFit set the text length is not counted, because the text
						// can shrink; only the margins are required.
						if ( !string.IsNullOrEmpty( this.displayText ) && this.Style.ShrinkToFit == false ) {
							for ( int i = 0 ; i < ddata.LineWidths.Count ; i++ ) {
								LineWidth lineWidth = ddata.LineWidths[ i ];

								double h = lineWidth.Width * 0.001 * setting.Size; // 幅を求める。

								double doubleMagnification = setting.Magnification;
								if ( doubleMagnification != 0d ) {
									h = doubleMagnification * h; // 倍率を適用
								}
								if ( cellHeight < h ) {
									cellHeight = h;
								}
							}

							double d1 = this.Style.MarginTop + this.Style.MarginBottom;
							double d2 = this.parent.ScaleByCommand + d1;
							double d3 = this.parent.GetDisplayScaleY() * d2;

							cellHeight = setting.TopBottomMargin * 2 + d3 + cellHeight;

							return cellHeight;
						}

						double org_top_margin = this.Style.MarginTop + this.Style.MarginBottom;
						double org_left_margin = this.parent.ScaleByCommand + org_top_margin;
						double pixel_h = this.parent.GetDisplayScaleY() * org_left_margin;
						double minHeight = setting.TopBottomMargin * 2 + pixel_h;

						return minHeight;
					}
				}
			}
			// Fallback: scaled cell margins only, using ScaleByCommand and the form's vertical
			// display scale.
			double org = this.Style.MarginTop + this.Style.MarginBottom;
			double scale = this.parent.ScaleByCommand + org;
			return this.parent.GetDisplayScaleY() * scale;
		}

		/// <summary>
		/// 列の最低必要幅を取得する
		/// </summary>
		/// <returns>列の最低必要幅</returns>
		public double GetMinimumWidth()
		{
			if ( !string.IsNullOrEmpty( this.displayText ) ) {
				if ( this.IsHide() == false ) {
					Setting setting = this.Style.TextSetting;

					if ( setting.Vertical == true ) {
						// 縦書きの場合
						char[] r = new char[ 1 ] { '\n' };
						// Vertical text needs one font size per column plus spacing between
						// columns, both text margins and the scaled cell margins.
						string[] strs = this.displayText.Split( r );
						Setting s = this.Style.TextSetting;
						Setting s1 = this.Style.TextSetting;
						double d = this.Style.MarginLeft + this.Style.MarginRight;
						double d1 = this.parent.ScaleByCommand + d;
						double d2 = this.parent.GetDisplayScaleX() * d1;
						int length = strs.Length;
						double d3 = this.Style.FontSize * length + s.LineSpace * ( length - 1 ) + ( s1.LeftRightMargin * 2d ) + d2;

						return d3;
					} else {
						// 縦書きではない場合
						string str = null;
						bool conv_enable = false;

						// The string is derived again from text and format, as CreateDisplayText
						// does, so line breaks added by wrapping in displayText do not narrow the
						// result.
						if ( !string.IsNullOrEmpty( this.stringFormat ) ) {
							if ( this.stringFormat.IndexOf( "{#Link#}" ) >= 0 )
								conv_enable = true;

						}

						if ( !string.IsNullOrEmpty( this.format )
						&& !conv_enable ) {

							if ( !string.IsNullOrEmpty( this.text ) ) {
								try {
									double val = StringConvert.ToDouble( this.text );
									str = string.Format( this.format, val );
								} catch ( Exception ) {
									str = this.text;
								}
							}
						} else {
							str = this.text;
						}

						Setting st = this.Style.TextSetting;

						st.String = str;

						DrawingData data = st.CreateDrawingData();

						// When no string results, for example empty text with a format set, only
						// the margins are needed.
						if ( string.IsNullOrEmpty( str ) ) {
							double d = this.Style.MarginLeft + this.Style.MarginRight;
							double d1 = this.parent.ScaleByCommand + d;
							double d2 = this.parent.GetDisplayScaleX() * d1;
							double d3 = st.LeftRightMargin * 2d + d2;

							return d3;
						}

						double set_width = 0;
						// The widest line, magnified, is found the same way CreateDisplayText
						// measures lines.
						for ( int i = 0 ; i < data.LineWidths.Count ; i++ ) {
							LineWidth lineWidth = data.LineWidths[ i ];

							double setWidth = lineWidth.Width * 0.001 * st.Size; // 幅を求める。

							double doubleMagnification = st.Magnification;
							if ( doubleMagnification != 0d ) {
								setWidth = doubleMagnification * setWidth; // 倍率を適用
							}
							if ( set_width < setWidth ) {
								set_width = setWidth;
							}
						}

						double marginH = this.Style.MarginLeft + this.Style.MarginRight;
						double scaleX = this.parent.GetDisplayScaleX() * marginH;
						// Result: both text margins, the cell margins times the horizontal display
						// scale, and the widest line.
						double retWidth = st.LeftRightMargin * 2 + scaleX + set_width;

						return retWidth;
					}
				}
			}
			double mr = this.Style.MarginLeft + this.Style.MarginRight;
			double r1 = this.parent.ScaleByCommand + mr;
			double r2 = this.parent.GetDisplayScaleX() * r1;

			return r2;
		}

		/// <summary>
		/// 矩形を取得する
		/// </summary>
		/// <param name="drawingSurface">ビュー</param>
		/// <returns>矩形</returns>
		public Math.Rectangle GetRectangle( IDrawingSurface drawingSurface )
		{
			// zoomDiff converts drawing units back to form units by dividing by the surface's
			// scale; without a surface it stays 1.
			double zoomDiff = 1.0;

			if ( drawingSurface != null ) {

				// Detail ledger surfaces use the base viewport's scale, shading surfaces use the
				// shading scale when one is available, and all others use their own scale; e.g.
				// scale 2 gives 0.5.
				if ( drawingSurface.Type == DrawingSurfaceType.DetailLedger ) {
					// 詳細台帳の場合
					zoomDiff = 1.0 / drawingSurface.BaseViewport.TransformScale;
				} else if ( drawingSurface.Type == DrawingSurfaceType.Shading ) {
					double scale = 0;
					ShadingDrawingSurface shadingSurface = drawingSurface as ShadingDrawingSurface;
					if ( ChartForm.TryGetShadingScale( shadingSurface, ref scale ) ) {
						zoomDiff = 1.0 / scale;
					} else {
						zoomDiff = 1.0 / drawingSurface.TransformScale;
					}

				} else {
					zoomDiff = 1.0 / drawingSurface.TransformScale;
				}
			}

			// Starts at the form's base point and walks down by the heights of the rows above,
			// against YVector, and right by the widths of the columns before, along Vector.
			Math.Point point = this.parent.BasePoint;

			for ( int i = 0 ; i < address.RowIndex ; i++ ) {
				double height = parent.Rows.get_Height( i ) * zoomDiff;
				Math.Point vector = parent.YVector * height;
				point -= vector;
			}

			for ( int i = 0 ; i < address.ColumnIndex ; i++ ) {
				double width = parent.Columns.get_Width( i ) * zoomDiff;
				Math.Point vector = parent.Vector * width;

				point += vector;
			}

			// Merged size is used, so hidden merge cells get a zero-size rectangle.
			double w = this.JointedWidth * zoomDiff;
			double h = this.JointedHeight * zoomDiff;
			Math.Rectangle rectangle = new Math.Rectangle();
			Math.Point v = parent.Vector;

			rectangle.Vector = v;

			Math.Point n = parent.Normal;

			rectangle.Normal = n;

			rectangle.Width = w;
			rectangle.Height = h;

			// The centre is the top-left corner plus half the width along Vector minus half the
			// height along YVector; e.g. corner (0,0), width 10, height 4, axis-aligned, gives
			// (5,-2).
			Math.Point hv = rectangle.YVector * h * 0.5;
			Math.Point vv = rectangle.Vector * w * 0.5;

			Math.Point cc = point + vv - hv;
			rectangle.Center = cc;
			return rectangle;
		}

		/// <summary>
		/// スタイルを新規に作成する
		/// </summary>
		public void CreateStyle()
		{
			// Replaces any existing own style with a fresh one that copies only the parent
			// default's borders.
			this.style = new ChartCellStyle( this.parent, false );

			if ( this.parent != null ) {
				this.style.CopyBorders( this.parent.DefaultCellStyle );
			}
		}

		/// <summary>
		/// スタイルを解除する
		/// </summary>
		public void ClearStyle()
		{
			// Afterwards Style returns the parent's default style again.
			this.style = null;
		}

		/// <summary>
		/// セルに設定されたスタイルが存在するか
		/// </summary>
		public bool IsCurrentStyle()
		{
			if ( this.style == null )
				return false;

			return true;
		}

		/// <summary>
		/// セルのテキストマージン値をセルのマージン値へ変換する
		/// </summary>
		public void ConvertTextMarginToCellMargin()
		{
			// Does nothing for cells that rely on the default style.
			if ( this.style != null ) {
				this.style.ConvertTextMarginToCellMargin();
			}
		}

		/// <summary>
		/// 			使用する文字列の取得
		/// </summary>
		/// <returns>
		/// Excel連動の場合、Excel文字列を取得、
		/// それ以外は空文字列を返す。
		/// </returns>
		public string GetTextByExcel()
		{
			// Outside workbook mode the result is always an empty string.
			if ( this.parent == null || this.parent.WorkBook == null ) {
				return "";
			}
			string value;
			// Text here reads the workbook range's text, which is then trimmed.
			string st = this.Text;
			if ( string.IsNullOrEmpty( st ) ) {
				value = "";
			} else {
				value = st.Trim();
			}
			string result = value;

			// For numeric cells, text that parses as a double is printed again with
			// double.ToString; e.g. "3.50" gives "3.5" in a culture using a dot as the decimal
			// separator.
			if ( this.parent.WorkBookRange[ this.address.RowIndex, this.address.ColumnIndex ].ValueType == SpreadsheetGear.ValueType.Number ) {
				double number;

				if ( double.TryParse( value, out number ) ) {
					double getTmp = number;
					result = getTmp.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// 対象セルに属性属性値が含まれているか判定する
		/// </summary>
		/// <returns> 参照しているかどうかのフラグ </returns>
		public bool IsLinkedPropertyInEntity()
		{
			bool contain = false;

			// An empty string format never counts as linked.
			if ( string.IsNullOrEmpty( this.stringFormat ) ) {
				return contain;
			}

			List<StringConvert.FormatComponent> formatList = StringConvert.DivStringFormat(this.stringFormat);
			foreach ( StringConvert.FormatComponent item in formatList ) {
				// Every parsed component must name both an entity and a property; a single
				// incomplete component makes the whole result false.
				if ( string.IsNullOrEmpty( item.EntityID ) || string.IsNullOrEmpty( item.PropertyID ) ) {
					return false;
				}
				contain = true;
			}
			// An empty component list leaves the result false.
			return contain;
		}

		/// <summary>
		/// 表示書式を直接設定します。
		/// </summary>
		public bool SetNumberFormat( string format )
		{
			// Only workbook-linked cells accept a number format, and it is stored only in the
			// workbook range.
			if ( this.parent != null && this.parent.WorkBook != null ) {
				try {
					this.parent.WorkBookRange[ this.address.RowIndex, this.address.ColumnIndex ].NumberFormat = format;
					return true;
				}
				catch ( Exception ) {
					// exceptionが出ても無視する。← 元々書式付け出来ない物が設定された時
				}
			}
			// Returns false both without a workbook and when the workbook rejects the format.
			return false;
		}

		/// <summary>
		/// このセルを含むデータリンクのセル範囲の番号を取得する。見つからないと -1
		/// </summary>
		public int GetIndexOfDataLinkCellRange()
		{
			if ( this.parent.WorkBook == null ) {
				return -1;
			}

			DataLinkExcelSetting excelSetting = this.parent.DataLinkSetting.ExcelSetting;
			if ( excelSetting == null ) {
				return -1;
			}

			// Each data-link range is mapped from workbook addresses to chart cells; ranges whose
			// corners cannot be resolved are skipped.
			DataLinkTargetCellRange cellRangeList = excelSetting.CellRange;
			int Count = cellRangeList.Count;
			int i;
			for ( i = 0 ; i < Count ; ++i ) {

				DataLinkCellRange cellRange = cellRangeList.GetRange( i );

				ChartCell leftTopCell = this.parent.GetCellByWorkBookAddress( cellRange.LeftTopCell );
				ChartCell rightBottomCell = this.parent.GetCellByWorkBookAddress( cellRange.RightBottomCell );

				if ( rightBottomCell == null ||leftTopCell == null ) {
					continue;
				}

				// FromLTRB with +1 on right and bottom makes the bottom-right cell inclusive; e.g.
				// corners row 2 column 1 and row 4 column 3 cover columns 1 to 3 and rows 2 to 4.
				System.Drawing.Rectangle rectangle = System.Drawing.Rectangle.FromLTRB( leftTopCell.address.ColumnIndex	// 左
														, leftTopCell.address.RowIndex		// 上
														, rightBottomCell.address.ColumnIndex + 1	// 右
														, rightBottomCell.address.RowIndex + 1		// 下
														);

				int rowIndex = this.address.RowIndex;
				int columnIndex = this.address.ColumnIndex;

				// Rectangle X is the column and Y is the row, matching the argument order of
				// Contains.
				if ( rectangle.Contains( columnIndex, rowIndex ) ) {
					break;
				}


			}

			// The loop ends with i equal to Count only when no range contains the cell, which maps
			// to -1.
			if( i != Count ){
				return i;
			}

			return -1;
		}

		/// <summary>
		/// このセルが属する属性値の参照セル一覧を取得する
		/// </summary>
		/// <param name="o_findPropertyID">見つかった属性値名</param>
		/// <returns>参照セル一覧</returns>
		public ChartCell[] GetDataLinkAttrItemChartCells( ref string o_findPropertyID )
		{
			// Cleared first so callers can use an empty property ID to detect that nothing was
			// found.
			o_findPropertyID = "";

			//被参照属性値名配列
			if ( this.parent == null || parent.WorkBook == null || this.parent.DataLinkSetting == null || this.parent.DataLinkSetting.ExcelSetting == null ) {
				return new ChartCell[ 0 ];
			}
			DataLinkExcelSetting excelSetting = this.parent.DataLinkSetting.ExcelSetting;

			//対象外
			int index = GetIndexOfDataLinkCellRange();
			if ( index < 0 ) {
				return new ChartCell[ 0 ];
			}

			//属性値設定取得
			Dictionary<string, DataLinkCellAddress> result = excelSetting.GetAttrItemsInRange( index );
			if ( 0 == result.Count ) {
				return new ChartCell[ 0 ];
			}

			DataLinkCellAddress cell = null;
			int requestCount = 0;


			//探す　　ある属性値名からある座標を探す
			foreach ( string propertyId in result.Keys ) {
				DataLinkCellAddress tmp_cell = result[ propertyId ];

				// For each property, i + 1 slots are tested from its start address, stepping by
				// the merged size of each slot.
				int i = excelSetting.GetRequestCountExcelValues( propertyId );

				DataLinkCellAddress tmpSTCell = tmp_cell.Clone();

				for ( int j = 0 ; j <= i ; j++ ) {

					ChartCell tmpSTChartCell = this.parent.GetCellByWorkBookAddress( tmpSTCell );
					if ( tmpSTChartCell == null ) {
						break;
					}

					//結合セル対応
					ChartCellJoint joint = tmpSTChartCell.Joint;
					int width, height;
					// Merged slots count as one slot; their width and height decide how far the
					// next slot is.
					if ( joint != null ) {
						width = joint.ColumnCount;
					} else {
						width = 1;
					}
					if ( joint != null ) {
						height = joint.RowCount;
					} else {
						height = 1;
					}

					int stRow = tmpSTChartCell.address.RowIndex;
					int stColumn = tmpSTChartCell.address.ColumnIndex;

					System.Drawing.Rectangle rect = new System.Drawing.Rectangle( stColumn, stRow, width, height );
					int searchRow = this.address.RowIndex;
					int searchColumn = this.address.ColumnIndex;

					// The first property whose slot covers this cell wins; it records the
					// property's start address and a count of at least 1.
					if ( rect.Contains( searchColumn, searchRow ) ) {
						//参照数値名を退避
						o_findPropertyID = propertyId;
						cell = tmp_cell;

						int tmpJushin = i;
						if ( tmpJushin < 1 ) {
							tmpJushin = 1;
						}
						requestCount = tmpJushin;
						break;
					}

					//属性値配列を貯める 分のカウントを上げる
					if ( excelSetting.IsDirLeftRight ) {//左から右
						tmpSTCell.Row += height;
					} else {
						tmpSTCell.Column += width;
					}

				}

				if ( !String.IsNullOrEmpty( o_findPropertyID ) ) {
					break;
				}
			}

			if ( String.IsNullOrEmpty( o_findPropertyID ) ) {
				return new ChartCell[ 0 ];
			}



			//戻り用chartCell配列
			List<ChartCell> retCell = new List<ChartCell>();

			// Cells are then gathered from the start of the found property, not from this cell,
			// stepping the same way.
			DataLinkCellAddress workSTCell = cell.Clone();

			//見つかった位置から参照セルを集める
			for ( int j = 0 ; j < requestCount ; j++ ) {

				// Any slot that cannot be resolved to a chart cell makes the whole result empty.
				ChartCell tmpSTChartCell = this.parent.GetCellByWorkBookAddress( workSTCell );
				if ( tmpSTChartCell == null ) {
					//情報取得失敗
					return new ChartCell[ 0 ];
				}



				retCell.Add( tmpSTChartCell );

				//結合セル対応
				ChartCellJoint joint = tmpSTChartCell.Joint;

				if ( !excelSetting.IsDirLeftRight ) {
					int width;
					if ( joint != null )
						width = joint.ColumnCount;
					else
						width = 1;

					//属性値配列を貯める 分のカウントを上げる
					workSTCell.Column += width;
				} else {
					int height;
					if ( joint != null )
						height = joint.RowCount;
					else
						height = 1;

					//属性値配列を貯める 分のカウントを上げる
					workSTCell.Row += height;
				}
			}

			// E.g. a property at row 5 with count 3, advancing by rows and unmerged, returns the
			// cells at rows 5, 6 and 7.
			return retCell.ToArray();
		}


		/// <summary>
		/// 電気盤のリンク範囲にセルが
		/// 含まれているか否かを判定する。
		/// </summary>
		/// <returns>含まれているかどうか</returns>
		public bool ContainsElBoardLinkRange()
		{
			ChartForm chart = this.parent;
			if ( chart == null ||
				chart.DataLinkSetting == null ||
				chart.DataLinkSetting.ExcelSetting == null ) {
				return false;
			}
			DataLinkExcelSetting excelSetting = chart.DataLinkSetting.ExcelSetting;

			// The cell address is turned into a data-link address before the board ranges are
			// tested.
			DataLinkCellAddress cell = this.parent.GetDataLinkCellAddress( this.address );
			if ( cell == null ) {
				return false;
			}

			// Each index below the range count is asked for a board range; null ranges are skipped
			// and the first containing range gives true.
			for ( int i = 0 ; i < excelSetting.CellRange.Count ; ++i ) {
				DataLinkCellRange range = excelSetting.GetElBoardRange( i );
				if ( range != null ) {
					if ( range.Contains( cell ) ) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 電気盤管理の属性値を編集できるかどうかを判定する
		/// </summary>
		/// <param name="database">データベース</param>
		/// <param name="propertyID">属性値名</param>
		/// <returns>編集できるかどうか</returns>
		public bool CanEditElBoardManagement( Database database, string propertyID )
		{
			if ( this.parent == null ||
				this.parent.DataLinkSetting == null ||
				this.parent.DataLinkSetting.ExcelSetting == null ) {
				return false;
			}

			string findPropertyId = null;

			// Editing requires this cell to be one of a property's reference cells.
			ChartCell[] cell = this.GetDataLinkAttrItemChartCells( ref findPropertyId );

			if ( cell.Length == 0 || String.IsNullOrEmpty( findPropertyId ) ) {
				return false;
			}

			// The found property must be editable and must be the property the caller asked about.
			if ( Chart.IsEditableElBoardPropertyID( findPropertyId ) == false ) {
				return false;
			}

			if ( findPropertyId != propertyID ) {
				return false;
			}

			List<ElectricBoardManagementInfoBoardItem> items = new List<ElectricBoardManagementInfoBoardItem>();
			// Reference cells are tried in order; the first cell whose every board ID resolves to
			// an item supplies the items, and partial matches are discarded.
			for ( int i = 0 ; i < cell.Length ; ++i ) {
				uint[] tmp = cell[ i ].GetElBoardIDs( database );
				int count = tmp.Length;
				if ( count > 0 ) {
					int j;
					for ( j = 0 ; j < count ; ++j ) {
						uint id = tmp[ j ];
						ElectricBoardManagementInfoBoardItem info = null;
						database.ElectricBoardManagementInfo.TryGetBoardItem( id, ref info );
						if ( info != null ) {
							items.Add( info );
						}
					}
					// When the IDs of a cell resolve only in part, the collected items are cleared
					// and the next cell is tried.
					if ( tmp.Length == items.Count ) {
						break;
					} else {
						items.Clear();
					}
				}
			}

			if ( items.Count == 0 ) {
				return false;
			}

			bool editEnable = false;
			foreach ( ElectricBoardManagementInfoBoardItem eachInfo in items ) {
				// Items without a type setting cannot make the property editable.
				ElectricBoardTypeSettingTypeInfo setting = eachInfo.BoardTypeSettingTypeInfo;
				if ( setting == null )
					continue;


				string title = null;
				// Properties with a primary table title are editable only where the board type
				// lists that title; other properties pass only for the three fixed parent property
				// names.
				if ( ElectricBoardManagementInfo.TryGetPrimaryTableItemTitle( propertyID, ref title ) ) {
					if ( !setting.ContainsPrimaryItem( title ) )
						continue;
				} else {
					if ( propertyID != "ElBoardManagementPrimaryTable.ElParentPowerSupplyType" &&
						 propertyID != "ElBoardManagementPrimaryTable.ElParentPhase" &&
						 propertyID != "ElBoardManagementPrimaryTable.ElParentVoltage" ) {
						continue;
					}
				}


				// One qualifying item is enough to allow editing.
				editEnable = true;
			}

			return editEnable;
		}

		/// <summary>
		/// 対応する電気盤管理のＩＤを返す
		/// </summary>
		/// <param name="database">データベース</param>
		/// <returns>電気盤管理のＩＤ一覧</returns>
		public uint[] GetElBoardIDs( Database database )
		{
			// All data-link parts and the workbook must exist; otherwise no IDs are returned.
			if ( this.parent != null &&
				this.parent.DataLinkSetting != null &&
				this.parent.DataLinkSetting.ExcelSetting != null &&
				this.parent.WorkBook != null ) {

				// First try: a component of the string format with a link name and a non-zero
				// numeric entity ID that maps to a board item gives a single ID.
				if ( !string.IsNullOrEmpty( this.stringFormat ) ) {
					List<StringConvert.FormatComponent> formatList = StringConvert.DivStringFormat(this.stringFormat);
					ElectricBoardManagementInfoBoardItem item = null;
					foreach ( StringConvert.FormatComponent fc in formatList ) {
						if ( fc.LinkName != null && !string.IsNullOrEmpty( fc.EntityID ) ) {

							//文字列のIDを数値に変換する
							uint id = StringConvert.ToUInt32( fc.EntityID );
							if ( id != 0 ) {
								item = null;
								ValleLia.Tools.EntityKey eKey = new ValleLia.Tools.EntityKey( id );

								database.ElectricBoardManagementInfo.TryGetBoardItemFromLinkedBoapelreBex( eKey, ref item );

								if (item != null ) {
									break;
								}
							}
						}
					}

					//見つかったid
					if (item != null ) {
						return new uint[] { item.ID };
					}
				}


				// Otherwise the cell's data-link address selects the first range that contains it,
				// and its index is used for the lookup below.
				DataLinkExcelSetting excelSetting = this.parent.DataLinkSetting.ExcelSetting;

				DataLinkCellAddress address = this.parent.GetDataLinkCellAddress( this.address );
				if ( address == null ) {
					return new uint[ 0 ];
				}

				DataLinkCellRange range = null;
				int index = -1;
				for ( int i = 0 ; i < excelSetting.CellRange.Count ; ++i ) {
					DataLinkCellRange rengeTmp = excelSetting.CellRange.GetRange( i );
					if ( rengeTmp != null ) {
						if ( rengeTmp.Contains( address ) ) {
							range = rengeTmp;
							index = i;
							break;
						}
					}
				}

				if ( range == null ) {
					return new uint[ 0 ];
				}

				int rowOffset = address.Row - range.Row;
				Chart.GetRowCountForMergeCell( this.parent.WorkBook, range, rowOffset );

				//行数取得
				int rowCount = range.RowCount;
				Chart.GetRowCountForMergeCell( this.parent.WorkBook, range, rowCount );


				List<uint> ret = new List<uint>();

				// The map groups IDs by entity; only entities of the electric board management
				// info type contribute.
				Dictionary<uint, List<uint>> dic = this.parent.GetDataLinkElBoapelreBex( database, index, true );

				foreach ( uint entityId in dic.Keys ) {

					DbEntity entity = database.FindEntity( entityId );
					if ( entity != null && entity.EntityType == "Facility.ElectricBoardManagementInfo.ElectricBoardManagementInfo" ) {

						foreach ( uint id in dic[ entityId ] ) {
							// Only IDs known to the board info are kept, each once, in first-seen
							// order.
							if ( database.ElectricBoardManagementInfo.ContainsBoardItem( id ) ) {
								if ( ret.Contains( id ) == false ) {
									ret.Add( id );
								}
							}
						}
					}
				}

				return ret.ToArray();
			}

			return new uint[ 0 ];
		}

		#endregion

		#region 内部メソッド
		/// <summary>
		/// 結合しているセルの一覧を取得する
		/// </summary>
		private List<ChartCell> GetJointCellsForMainCell()
		{
			// Unlike GetJointCells this starts from the cell's own address, which the RowIndex and
			// ColumnIndex setters change for a moment to collect the destination block.
			List<ChartCell> cells = new List<ChartCell>();

			if ( parent != null ) {
				if ( this.joint != null ) {
					for ( int r = this.address.RowIndex ; r < this.address.RowIndex + this.joint.RowCount ; r++ ) {
						for ( int c = this.address.ColumnIndex ; c < this.address.ColumnIndex + this.joint.ColumnCount ; c++ ) {
							cells.Add( this.parent[ r, c ] );
						}
					}
				}
			}
			return cells;
		}

		/// <summary>
		/// 表示文字列を自動改行有りの状態で作成する
		/// </summary>
		private void CreateDisplayText_AutoBreak( Setting setting, DrawingData ddata, float cellWidth )
		{
			// Usable length is reduced by the text margin at both ends along the writing
			// direction.
			if ( setting.Vertical ) {
				cellWidth -= (float)( setting.TopBottomMargin * 2 );
			} else {
				cellWidth -= (float)( setting.LeftRightMargin * 2 );
			}

			FontStyle fontStyle = FontStyle.Regular;

			if ( setting.Bold ) {
				fontStyle = FontStyle.Bold;
			}

			if ( setting.Italic ) {
				fontStyle |= FontStyle.Italic;
			}

			// If the setting's family cannot be created, a fixed fallback family is used; the font
			// is disposed before the method returns.
			Font font = null;
			try {
				font = new Font( setting.FamilyName, 1000, fontStyle, GraphicsUnit.World );
			} catch ( Exception ) {
				font = new Font( "Microsoft Sans Serif", 1000, fontStyle, GraphicsUnit.World );
			}

			bool isset = false;

			// The wrapped text is rebuilt from scratch, one character at a time.
			displayText = "";

			float curWidth = 0;
			float minWidth = cellWidth;
			float charSpace = 0;

			// vertical holds the alignment along a line and horizontal the alignment across lines;
			// which style property fills each depends on the writing direction.
			ChartAlignmentType vertical;
			ChartAlignmentType horizontal;

			if ( setting.Vertical ) {
				vertical = this.Style.AlignmentVertical;
				horizontal = this.Style.AlignmentHorizontal;
			} else {
				vertical = this.Style.AlignmentHorizontal;
				horizontal = this.Style.AlignmentVertical;
			}

			// Character spacing only counts when a magnification is set.
			if ( setting.Magnification != 0 ) {
				charSpace = (float)setting.Space;
			}

			// テキストの幅を決定する。
			int count = 0;
			for ( int charCount = 0 ; charCount < ddata.String.Length ; charCount++ ) {

				// 改行の場合はセル幅を考慮する。
				if ( ddata.String[ charCount ] == '\n' ) {
					// At each line break the spare length is split into gaps: Distributed uses
					// count - 1 gaps, JustifyDistributed count + 1; minWidth keeps the smallest
					// over all lines.
					if ( count > 1 && vertical == ChartAlignmentType.Distributed ) {
						// 単語揃え
						float tmpWid = (float)( cellWidth - curWidth ) / (float)( count - 1 );

						if ( tmpWid < minWidth ) {
							minWidth = tmpWid;
						}
					} else if ( count > 0 && vertical == ChartAlignmentType.JustifyDistributed ) {
						// 均等割り付け
						float tmpWid = (float)( cellWidth - curWidth ) / (float)( count + 1 );

						if ( tmpWid < minWidth ) {
							minWidth = tmpWid;
						}
					}
					curWidth = 0;
					count = 0;
				} else {

					// Spacing is added before every character except the first one of a line.
					if ( charCount > 0 ) {
						// 文字間隔を加算する。
						if ( ddata.String[ charCount - 1 ] != '\n' ) {
							curWidth += charSpace;
						}
					}
					count++;

					// 文字の幅を求める。
					float width;

					if ( setting.Vertical ) {
						// Vertical text measures glyph heights without magnification; horizontal
						// text uses glyph widths scaled by the magnification.
						width = (float)( ddata.Ranges[ charCount ].Height * 0.001f * (float)setting.Size );
					} else {
						width = (float)( ddata.Ranges[ charCount ].Width * 0.001f * (float)setting.Size );

						// 倍率を適用
						if ( setting.Magnification != 0 ) {
							width = (float)( (float)setting.Magnification * width );
						}
					}

					// 1文字でセルからはみ出ている場合は表示しない
					if ( width > cellWidth ) {
						isset = true;
						break;
					}

					curWidth += width;

					// セルからはみ出ていると改行コードを入れる。
					// 右寄せ対応で、0.001mmの誤差を回避するため加算微量部分を足しこみ
					if ( curWidth > ( cellWidth + 0.001f ) ) {
						// A break is inserted before the current character, the new line starts
						// with its width, and minWidth drops to 0 so wrapped text gets no extra
						// spacing.
						displayText += '\n';
						curWidth = width;

						// 現在の設定分を縮める為の補正
						minWidth = 0;
					}
				}

				displayText += setting.String[ charCount ];
			}

			// 最終行に文字列がある場合はその処理を行う
			if ( count > 1 && vertical == ChartAlignmentType.Distributed ) {
				// 単語揃え
				float tmpWid = (float)( cellWidth - curWidth ) / (float)( count - 1 );

				if ( tmpWid < minWidth ) {
					minWidth = tmpWid;
				}
			} else if ( count > 0 && vertical == ChartAlignmentType.JustifyDistributed ) {
				// 均等割り付け
				float tmpWid = (float)( cellWidth - curWidth ) / (float)( count + 1 );

				if ( tmpWid < minWidth ) {
					minWidth = tmpWid;
				}
			}

			if ( isset ) {
				displayText = "";
			}

			// 作業用のフォント解放
			if ( font != null ) {
				font.Dispose();
			}
			displayMagnification = setting.Magnification;

			// Except for left alignment or a blanked text, the smallest gap becomes the character
			// spacing; a gap as large as the cell means none.
			if ( isset == false && vertical != ChartAlignmentType.Left ) {
				// 文字間隔
				if ( minWidth < cellWidth ) {
					displaySpace = minWidth;
				} else {
					displaySpace = 0f;
				}

				// 開始位置
				if ( minWidth < cellWidth ) {
					// 均等割り付け
					if ( vertical == ChartAlignmentType.JustifyDistributed ) {
						// JustifyDistributed also shifts the start by one gap, adding to the
						// margin CreateDisplayText copied from the setting.
						displayLeftRightMargin += ( minWidth );
					}
				}

			}


			// Except for top alignment, the across-lines room is the jointed size minus the cell
			// margins and twice the text margin.
			if ( horizontal != ChartAlignmentType.Top ) {
				// 文字行間
				double height;
				if ( !setting.Vertical ) {
					double sizeLine = JointedHeight - this.Style.MarginTop;
					height = sizeLine - this.Style.MarginBottom - ( setting.TopBottomMargin * 2 );
				} else {
					double sizeLine = JointedWidth - this.Style.MarginLeft;
					height = sizeLine - this.Style.MarginRight - ( setting.LeftRightMargin * 2 );
				}
				string[] values = displayText.Split( '\n' );

				int Lines = values.Length;
				// Every line is assumed to take one font size; e.g. room 60, size 10 and 3 lines
				// leave 30 to share.
				double all = setting.Size * (float)Lines;

				double space = 0;

				// Distributed shares it between lines (15 each here) and JustifyDistributed also
				// before and after (7.5); any other alignment gives 0.
				if ( Lines > 1 && horizontal == ChartAlignmentType.Distributed ) {
					// 均等割り付け
					space = ( height - all ) / ( Lines - 1 );
				} else if ( Lines > 0 && horizontal == ChartAlignmentType.JustifyDistributed ) {
					// 均等割り付け
					space = ( height - all ) / ( Lines + 1 );
				}
				// Negative spacing is clamped to 0 when the lines overflow the room.
				if ( space < 0 ) {
					space = 0;
				}

				displayLineSpace = space;

				if ( horizontal == ChartAlignmentType.JustifyDistributed ) {
					// JustifyDistributed moves the first line down by one spacing unit.
					displayTopBottomMargin = displayTopBottomMargin + space;
				}
			}
		}
		#endregion
  	}
}
