/*
 * Shows a dialog that gathers layouts from drawing files into a grid, filters and ticks them, and
 * prints each ticked, visible layout as one page on the chosen printer. AddDataGridViewPlanRow
 * reads the layout entries from each file's settings and builds the rows. SortChange hides rows by
 * paper name and print mark, and SetPlanNum counts the rows that will print. Choosing a printer
 * builds or reuses a per-printer buffer, shared through
 * PrintProcessingDialog.PrinterSettingsBuffers, which feeds the paper size and tray lists and the
 * offset that PrintPage applies. The OK handler opens each file once, sets the document and layout
 * fields, and calls Print; its PrintPage callback draws that layout and reports the outcome
 * through printSuccess. The Load handler must run first, because it creates printDocument and the
 * print-mark value list before restoring saved settings, which SaveSettings writes back when the
 * form closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Commands.Drawing;
using ProtectedClassManager = ValleLia.Databases.ProtectedClassManager;

namespace ValleLia
{
		public partial class PrintMultipleProcessingDialog : Form, IHelpTopic, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Grid column indexes. They must match the order in which AddDataGridViewPlanRow adds
		/// cells. The check column keeps its state as a bool in the cell Tag, not in Value.
		/// </summary>
		private const int colCheck = 0;		// 処理チェック用の列インデックス
		private const int colLayout = 1;	// レイアウト用の列インデックス
		private const int colPath = 2;		// ファイルパス用の列インデックス
		private const int colLayoutName = 4;// レイアウト名用の列インデックス
		private const int colState = 7;		// 処理状態用の列インデックス
		private const int colIndex = 8;		// インデックス用の列インデックス

		/// <summary>
		/// Passed to Document.BatchOpen when each file is opened for printing.
		/// </summary>
		private MainForm mainForm;
		/// <summary>
		/// Print-mark value list set in the Load handler. AddDataGridViewPlanRow uses it to turn a
		/// layout's PrintMark number into display text, so rows can only be added after Load has
		/// set it.
		/// </summary>
		private ValueList valueList;
		/// <summary>
		/// Created in the Load handler. The PrinterSettings and DefaultPageSettings properties read
		/// through it and fail before then.
		/// </summary>
		private PrintDocument printDocument = null;
		/// <summary>
		/// The open file and the layout that PrintPage draws. The OK handler sets both before each
		/// Print call, and closes and clears document when the run ends.
		/// </summary>
		private Document document = null;
		private Layout layout = null;
		/// <summary>
		/// Set false before each Print call and set true by PrintPage only when drawing finishes
		/// without an exception. The OK handler reads it after Print returns.
		/// </summary>
		private bool printSuccess = false;
		/// <summary>
		/// Only the clear button resets this to 0, so deleting rows leaves gaps in the numbers; the
		/// ascending sort in the OK handler is unaffected by gaps.
		/// </summary>
		private int printIndex = 0;		// 印刷順序を格納し並び替える列(非表示)に設定するための通し番号
		
		// プリンタ設定用バッファ
		private PrintProcessingDialog.PrinterSettingsBuffer printerSettingsBuffer = null;

		/// <summary>
		/// 色指定オプションの印刷色
		/// </summary>
		public enum PrintColorTypes
		{
			/// <summary>
			/// モノクロ
			/// </summary>
			Black,
			/// <summary>
			/// カラー
			/// </summary>
			Color,
			/// <summary>
			/// グレースケール
			/// </summary>
			GrayScale
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public PrintMultipleProcessingDialog( MainForm mainForm )
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont( this );

			this.mainForm = mainForm;

			// DataGridViewPlanの行の高さを一時的に設定する
			dataGridViewPlan.RowTemplate.Height = 21;
			// GC.KeepAlive(this), repeated at the end of most members, only keeps the form
			// reachable up to that point; it changes no value.
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 印刷ドキュメント
		/// </summary>
		private PrintDocument PrintDocument
		{
			get
			{
				return printDocument;
			}
		}

		/// <summary>
		/// プリンタ設定
		/// </summary>
		private PrinterSettings PrinterSettings
		{
			get
			{
				// Reads from printDocument, which exists only after the Load handler has run. The
				// printer combo handler assigns PrinterName through this property, so later reads
				// describe the selected printer.
				PrinterSettings settings = printDocument.PrinterSettings;
				System.GC.KeepAlive( this );
				return settings;
			}
		}

		/// <summary>
		/// プリンタの既定のページ設定
		/// </summary>
		private PageSettings DefaultPageSettings
		{
			get
			{
				// Default page settings of the selected printer. They are read only when a
				// printer's buffer is first built, to seed its paper source, paper size and hard
				// margins.
				PageSettings settings = printDocument.PrinterSettings.DefaultPageSettings;
				System.GC.KeepAlive( this );
				return settings;
			}
		}

		/// <summary>
		/// 選択されている給紙段
		/// </summary>
		private PaperSource PaperSource
		{
			get
			{
				// Direct cast of the selected item. It is null when nothing is selected, because
				// the tray list holds only PaperSource objects.
				PaperSource source = ( PaperSource ) comboBoxTray.SelectedItem;
				System.GC.KeepAlive( this );
				return source;
			}
			set
			{
				// Selects the first tray whose Kind and SourceName both match. With no match, the
				// current selection stays as it is.
				for( int i = 0; i < comboBoxTray.Items.Count; i++ )
				{
					PaperSource source = ( PaperSource ) comboBoxTray.Items[i];
					if( ( source.Kind == value.Kind ) && ( source.SourceName == value.SourceName ) )
					{
						comboBoxTray.SelectedIndex = i;
						break;
					}
				}
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 選択されている用紙サイズ
		/// </summary>
		private PaperSize PaperSize
		{
			get
			{
				PaperSize size = ( PaperSize ) comboBoxSize.SelectedItem;
				System.GC.KeepAlive( this );
				return size;
			}
			set
			{
				// Same matching as the PaperSource setter, but on Kind and PaperName. No match
				// leaves the selection unchanged.
				for( int i = 0; i < comboBoxSize.Items.Count; i++ )
				{
					PaperSize size = ( PaperSize ) comboBoxSize.Items[i];
					if( ( size.Kind == value.Kind ) && ( size.PaperName == value.PaperName ) )
					{
						comboBoxSize.SelectedIndex = i;
						break;
					}
				}
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 用紙の大きさ(mm)
		/// </summary>
		private SizeF PaperBounds
		{
			get
			{
				PaperSize size = PaperSize;
				double width = 0.0;
				double height = 0.0;
				if( size != null )
				{
					// PaperSize is measured in hundredths of an inch, so multiplying by 0.254
					// gives whole millimetres after rounding, and width and height swap in
					// landscape. Example: a size of 827 by 1169 in landscape gives width
					// 1169*0.254=296.9→297 and height 827*0.254=210.06→210. With no size selected,
					// both stay 0.
					width = IsLandscape ? size.Height : size.Width;
					height = IsLandscape ? size.Width : size.Height;
					width = Math.Calc.Round( width * 0.254, 0 );
					height = Math.Calc.Round( height * 0.254, 0 );
				}
				SizeF bounds = new SizeF( ( float ) width, ( float ) height );
				System.GC.KeepAlive( this );
				return bounds;
			}
		}

		/// <summary>
		/// 印刷色
		/// </summary>
		private PrintColorTypes PrintColor
		{
			get
			{
				// Colour takes precedence over gray scale. Anything else, including no radio
				// button checked, counts as black.
				if( radioButtonColor.Checked )
				{
					System.GC.KeepAlive( this );
					return PrintColorTypes.Color;
				}
				if( radioButtonGrayScale.Checked )
				{
					System.GC.KeepAlive( this );
					return PrintColorTypes.GrayScale;
				}
				return PrintColorTypes.Black;
			}
			set
			{
				// Any value other than Color or GrayScale checks black. The three radio buttons
				// share groupBox5, so checking one unchecks the others.
				if( value == PrintColorTypes.Color )
				{
					radioButtonColor.Checked = true;
				}
				else if( value == PrintColorTypes.GrayScale )
				{
					radioButtonGrayScale.Checked = true;
				}
				else
				{
					radioButtonBlack.Checked = true;
				}
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 出力データを色付きにするかどうか
		/// </summary>
		private bool IsColorForOutputData
		{
			get
			{
				// True for both colour and gray scale. PrintPage uses it to choose between the
				// colour fill value and the monochrome fill value.
				bool isColor = !radioButtonBlack.Checked;
				System.GC.KeepAlive( this );
				return isColor;
			}
		}

		/// <summary>
		/// プリンタドライバにカラーを指定するかどうか
		/// </summary>
		private bool IsColorForPrintDriver
		{
			get
			{
				// Unlike IsColorForOutputData, gray scale counts as false here.
				bool isColor = radioButtonColor.Checked;
				System.GC.KeepAlive( this );
				return isColor;
			}
			set
			{
				// Acts only on a change, so setting false while gray scale is checked keeps gray
				// scale, because the getter already returns false.
				if( IsColorForPrintDriver != value )
				{
					if( value )
					{
						radioButtonColor.Checked = true;
					}
					else
					{
						radioButtonBlack.Checked = true;
					}
					System.GC.KeepAlive( this );
				}
			}
		}

		/// <summary>
		/// 印刷枚数
		/// </summary>
		private int PrintNum
		{
			get
			{
				// The value box is set in the designer to integers from 1 to 999 in its up-down
				// style.
				int printCount = numericUpDownNum.ValueInteger;
				System.GC.KeepAlive( this );
				return printCount;
			}
			set
			{
				numericUpDownNum.ValueInteger = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 用紙サイズに合わせて印刷するかどうか
		/// </summary>
		private bool IsFit
		{
			get
			{
				// Setting false only unchecks radioButtonScale3; it does not check
				// radioButtonScale0.
				bool isFit = radioButtonScale3.Checked;
				System.GC.KeepAlive( this );
				return isFit;
			}
			set
			{
				radioButtonScale3.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 塗りつぶすかどうか
		/// </summary>
		private bool IsPaint
		{
			get
			{
				bool isPaint = checkBoxPaint.Checked;
				System.GC.KeepAlive( this );
				return isPaint;
			}
			set
			{
				checkBoxPaint.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 流れ方向を描画するかどうか
		/// </summary>
		private bool IsDrawFlowDirection
		{
			get
			{
				bool isDraw = checkBoxFlowDirection.Checked;
				System.GC.KeepAlive( this );
				return isDraw;
			}
			set
			{
				checkBoxFlowDirection.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 縮尺を変更するかどうか
		/// </summary>
		private bool IsChangePenScale
		{
			get
			{
				bool isChange = checkBoxChangeScale.Checked;
				System.GC.KeepAlive( this );
				return isChange;
			}
			set
			{
				checkBoxChangeScale.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// キャラクタ、実線を元の図面の色で印刷するかどうか
		/// </summary>
		private bool IsPrintOriginalColorNonSearchLayer
		{
			get
			{
				// In black printing this always reports true, whatever the checkbox shows.
				// RadioButtonPrintColor_CheckedChanged disables the checkbox in that mode, and
				// SaveSettings stores this reported value.
				if( radioButtonBlack.Checked )
				{
					System.GC.KeepAlive( this );
					return true;
				}
				bool isOriginal = checkBoxPrintOriginalColor.Checked;
				System.GC.KeepAlive( this );
				return isOriginal;
			}
			set
			{
				checkBoxPrintOriginalColor.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 外部参照、ブロックを元の図面の色で印刷するかどうか
		/// </summary>
		private bool IsPrintOriginalColorExternalLayer
		{
			get
			{
				bool isOriginal = checkBoxExternalColor.Checked;
				System.GC.KeepAlive( this );
				return isOriginal;
			}
			set
			{
				checkBoxExternalColor.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// フローティングビューポートを印刷するかどうか
		/// </summary>
		private bool IsPrintFloating
		{
			get
			{
				bool isPrint = checkBoxPrintFloating.Checked;
				System.GC.KeepAlive( this );
				return isPrint;
			}
			set
			{
				checkBoxPrintFloating.Checked = value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 用紙が横向きかどうか
		/// </summary>
		private bool IsLandscape
		{
			get
			{
				bool isLandscape = radioButtonYoko.Checked;
				System.GC.KeepAlive( this );
				return isLandscape;
			}
			set
			{
				// Both radio buttons are set explicitly, so either value leaves exactly one of
				// them checked.
				radioButtonYoko.Checked = value;
				radioButtonTate.Checked = !value;
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// IHelpTopicインターフェースの実装
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return "Main.PrintMultipleProcessing";
		}

		/// <summary>
		/// EnterKeyによるフォーカスの移動順を指定します。
		/// </summary>
		/// <param name="list">グループ化されたコントロールリスト</param>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			list.SetEndFocusControl( buttonOK );
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// データグリッドビューに行を追加する
		/// </summary>
		/// <param name="filepath">ファイルフルパス</param>
		/// <param name="filename">ファイル名</param>
		/// <param name="layout">レイアウト</param>
		private void AddDataGridViewPlanRow( string filepath, string filename, Layout layout )
		{
			// Builds the row cell by cell, so the cell order here fixes the column indexes that
			// the constants refer to. Every new row starts ticked.
			DataGridViewRow row = new DataGridViewRow();

			//チェック
			DataGridViewImageCell cell0 = new DataGridViewImageCell();
			// The tick state lives in Tag. SetPlanNum, SaveSettings, the OK handler and the custom
			// cell painter all read it from there.
			cell0.Tag = true;
			row.Cells.Add( cell0 );

			//レイアウト
			DataGridViewTextBoxCell cell1 = new DataGridViewTextBoxCell();
			// The Layout object itself is kept in the row for filtering, painting and printing.
			cell1.Value = layout;
			row.Cells.Add( cell1 );

			// ファイルフルパス
			DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
			cell2.Value = filepath;
			row.Cells.Add( cell2 );

			//ファイル名 
			DataGridViewTextBoxCell cell3 = new DataGridViewTextBoxCell();
			cell3.Value = filename;
			row.Cells.Add( cell3 );

			//レイアウトフルネーム 
			DataGridViewTextBoxCell cell4 = new DataGridViewTextBoxCell();
			cell4.Value = layout.FullName;
			row.Cells.Add( cell4 );

			//用紙名 
			DataGridViewTextBoxCell cell5 = new DataGridViewTextBoxCell();
			cell5.Value = layout.PaperName;
			row.Cells.Add( cell5 );

			//枠文字列
			DataGridViewTextBoxCell cell6 = new DataGridViewTextBoxCell();
			// Needs valueList, which the Load handler sets. The mark number is looked up by its
			// decimal string, e.g. 2 as "2".
			cell6.Value = valueList.get_NameOfValue( layout.PrintMark.ToString() );
			row.Cells.Add( cell6 );

			//印刷状態
			DataGridViewTextBoxCell cell7 = new DataGridViewTextBoxCell();
			// An empty state means not yet printed. The OK handler writes its printing, printed
			// and error strings into this cell.
			cell7.Value = "";
			row.Cells.Add( cell7 );

			// インデックス
			DataGridViewTextBoxCell cell8 = new DataGridViewTextBoxCell();
			// Post-increment: the first row added after start or after a clear gets 0, the next
			// gets 1, and so on.
			int tmp = printIndex;
			printIndex++;		//次に追加されるレイアウトの印刷順序値を増やす
			cell8.Value = tmp;
			row.Cells.Add( cell8 );
			dataGridViewPlan.Rows.Add( row );

			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// ファイル名配列からデータグリッドビューに行を追加する
		/// </summary>
		/// <param name="filenames">ファイル名配列</param>
		private void AddDataGridViewPlanRow( string[] filenames )
		{
			// Null or empty input does nothing, not even the list refresh at the end.
			if( ( filenames != null ) && ( filenames.Length != 0 ) )
			{
				DatabaseFile dbf;
				string filepath;
				Layout pl;

				List<string> notLayoutfilePathList = new List<string>();
				List<string> notMultiLanguagefilePathList = new List<string>();
				foreach( string filename in filenames )
				{
					filepath = filename;

					// The extension is compared upper-cased, so .reb and .Reb are both accepted.
					// Other extensions, missing files and paths already in the grid are skipped
					// without any message.
					string extension = Path.GetExtension( filepath ).ToUpperInvariant();

					// 図面
					if( extension.Equals( ".REB" ) )
					{
						// The duplicate check compares the full path string exactly, so a file
						// appears only once however many layouts it holds.
						if( File.Exists( filepath ) )
						{
							// リストに含まれていない場合
							if(
								!dataGridViewPlan.Rows.Cast<DataGridViewRow>()
								.Any( row => row.Cells[colPath].Value as String == filepath )
							)
							{
								// Only the file's settings block is read here. The drawing itself
								// is opened later, during printing.
								dbf = ( DatabaseFile )( ( ProtectedClassManager ) Application.ProtectedClassManager ).NewDatabaseFile();
								if( !dbf.SettingsRead( filepath ) )
								{
									// 図面ファイルを開けなかった
									notLayoutfilePathList.Add( filepath );
								}
								else if( !DatabaseFile.IsReadFileLanguageVersion( dbf.Settings ) )
								{
									// マルチランゲージ未対応
									notMultiLanguagefilePathList.Add( filepath );
								}
								else
								{
									// A value of -1 means the count key is missing and sends the
									// file to the unsupported list. A count of 0 adds no rows and
									// raises no message.
									int layoutCount = dbf.Settings.GetInt32( "PrintLayout.Num", -1 );
									if( layoutCount < 0 )
									{
										// レイアウトが含まれていない
										notLayoutfilePathList.Add( filepath );
									}
									else
									{
										// Files flagged by IsOldLayerVersion are reported under
										// the same unsupported-version message as files without
										// layouts.
										if( DatabaseFile.IsOldLayerVersion( dbf.Settings ) )
										{
											// 追加しない
											notLayoutfilePathList.Add( filepath );
										}
										else
										{
											// Each layout's keys are indexed 0..layoutCount-1. Missing
											// keys fall back to 0 or an empty string rather than
											// failing.
											for( int i = 0; i < layoutCount; i++ )
											{
												// Each Layout is built from the settings keys alone.
												// The OK handler later uses its ID to find the
												// matching layout in the opened document.
												pl = new Layout
												{
													ID = dbf.Settings.GetUInt32( $"PrintLayout.{i}.ID", 0 ),
													PrintMark = dbf.Settings.GetInt32( $"PrintLayout.{i}.PrintMark", 0 ),
													Name = dbf.Settings.GetString( $"PrintLayout.{i}.Name", "" ),
													PaperName = dbf.Settings.GetString( $"PrintLayout.{i}.PaperName", "" ),
													Size = new SizeF
													{
														Width = ( float ) dbf.Settings.GetDouble( $"PrintLayout.{i}.Size.Width", 0.0 ),
														Height = ( float ) dbf.Settings.GetDouble( $"PrintLayout.{i}.Size.Height", 0.0 ),
													},
													TabColor = dbf.Settings.GetUInt32( $"PrintLayout.{i}.TabColor", 0 ),
													TabGroup = dbf.Settings.GetString( $"PrintLayout.{i}.TabGroup", "" ),
												};

												//filepath列で始まるレイアウト情報を返す
												AddDataGridViewPlanRow( filepath, Path.GetFileName( filepath ), pl );
											}
										}
									}
								}
							}
						}
					}
				}

				// 図面を読み込めなかった場合
				string errorDisplayMessage = "";
				// Both failure lists go into one error dialog: each path sits on its own line
				// after its message, with a blank line between the two sections when both are
				// present.
				if( 0 < notLayoutfilePathList.Count )
				{
					string filepathMessage = "";
					for( int i = 0; i < notLayoutfilePathList.Count; ++i )
					{
						filepathMessage += notLayoutfilePathList[i] + "\r\n";
					}
					errorDisplayMessage += "このRebroファイルのバージョンは連続印刷に対応していません。\r\nRebro 2008 SP3より前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n" + filepathMessage;
				}
				// 読み込んだ図面がマルチランゲージ未対応だった場合
				if( 0 < notMultiLanguagefilePathList.Count )
				{
					string filepathMessage = "";
					for( int i = 0; i < notMultiLanguagefilePathList.Count; ++i )
					{
						filepathMessage += notMultiLanguagefilePathList[i] + "\r\n";
					}
					if( !string.IsNullOrEmpty( errorDisplayMessage ) )
					{
						errorDisplayMessage += "\r\n";
					}
					errorDisplayMessage += "マルチランゲージ対応のレブロで保存されていないため、連続印刷できません。\r\n図面を連続印刷するには作図した言語のマルチランゲージ対応のレブロで保存してから連続印刷してください。\r\n\r\n" + filepathMessage;
				}
				if( !string.IsNullOrEmpty( errorDisplayMessage ) )
				{
					Application.MessageBox.ShowError( errorDisplayMessage, "連続印刷" );
				}
				// After any add, the paper-name filter list is rebuilt and the filter is reapplied
				// through its change handler, which calls SortChange. The count label is then
				// updated again here.
				SetComboBoxPlanSize();
				comboBoxSortSize_SelectedIndexChanged( null, null );
				SetPlanNum();
			}
		}

		/// <summary>
		/// ソートを変更する
		/// </summary>
		private void SortChange()
		{
			// Only shows or hides rows; no row is removed here.
			foreach( DataGridViewRow row in dataGridViewPlan.Rows )
			{
				bool visible = false;
				Layout pl = row.Cells[colLayout].Value as Layout;
				if( pl != null )
				{
					// A row passes the paper filter when filtering is off or its PaperName equals
					// the selected name. For example, with filtering on and a different name
					// selected, the row is hidden whatever its mark.
					bool isSortHit = ( checkBoxSortSize.Checked && ( pl.PaperName != ( comboBoxSortSize.SelectedItem as String ) ) ) ? false : true;
					// Marks 0 to 3 map to checkBoxMark1 to checkBoxMark4. Any other mark value
					// hides the row, and so does a row without a Layout.
					switch( pl.PrintMark )
					{
					case 0:		// 無
						visible = ( isSortHit && checkBoxMark1.Checked );
						break;
					case 1:		// 枠左下
						visible = ( isSortHit && checkBoxMark2.Checked );
						break;
					case 2:		// 枠右下
						visible = ( isSortHit && checkBoxMark3.Checked );
						break;
					case 3:		// 枠右上
						visible = ( isSortHit && checkBoxMark4.Checked );
						break;
					default:
						visible = false;
						break;
					}
				}
				if( row.Visible != visible )
				{
					row.Visible = visible;
				}
			}
			SetPlanNum();
		}

		/// <summary>
		/// 図面数をセットする
		/// </summary>
		private void SetPlanNum()
		{
			// Counts rows that are both visible and ticked, the same test the OK handler uses to
			// pick rows. Hidden ticked rows are neither counted nor printed.
			int n = 0;
			foreach( DataGridViewRow row in dataGridViewPlan.Rows )
			{
				if( row.Visible && ( bool ) row.Cells[colCheck].Tag )
				{
					n++;
				}
			}
			labelPlanNum.Text = "図面数" + "( " + n + " )";
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// ページの印刷処理を行います。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト</param>
		/// <param name="ev">発生したイベントのデータ</param>
		private void PrintPage( object sender, PrintPageEventArgs ev )
		{
			// With no open document the page is cancelled. printSuccess stays false, so the OK
			// handler treats the row as failed.
			if( document == null )
			{
				ev.HasMorePages = false;
				ev.Cancel = true;
				System.GC.KeepAlive( this );
				return;
			}

			try
			{
				// メタファイル作図用ドローイングリソースを作成する
				var resource = new DrawingResource();
				// A new DrawingResource is set up for each page from the current document's print
				// colours, widths and patterns and from the dialog options.
				resource.Mode = DrawingResource.ModeFlags.PaperDefineText;
				resource.Layout = layout;
				resource.Colors = document.Database.GetPrintColors();
				resource.Widths = document.Database.Widths;
				resource.Patterns = document.Database.Patterns;

				//背景色を白色に設定します。
				resource.BackgroundColor = Color.White;

				// 塗りつぶし
				resource.Fill = IsPaint;

				// プリンタのページ設定をする
				resource.Graphics = ev.Graphics;
				resource.Bounds = ev.PageSettings.Bounds;
				// 3.937008 equals 1/0.254, the inverse of the factor used below to turn
				// millimetres into hundredths of an inch. Drawing in millimetres therefore lands
				// at true size before any fit zoom is applied.
				resource.Scale = 3.937008f;

				// キャラクタ、実線の印刷色
				resource.NotUseNonSearchLayerColor = IsPrintOriginalColorNonSearchLayer;

				// 外部参照、ブロック定義・参照の印刷色
				resource.NotUseExternalColor = IsPrintOriginalColorExternalLayer;

				resource.NotUseOneValvavanGdiPen = false;

				resource.FixPenWidth = false;
				resource.MaxPenWidth = 0;

				// 最小描画幅
				resource.DrawMinimumSize = 0.0f;

				// 文字最小サイズ  ※縮小時に最小となるサイズ
				resource.TextMinimumSize = 0.0f;

				// Colour and gray scale both use the colour fill value; black uses the monochrome
				// one.
				resource.FillAlpha = IsColorForOutputData ? document.Database.GetPrintColor() : document.Database.GetPrintMono();
				resource.PenScale = 0.0f;

				// 流れ方向
				resource.DrawFlowDirection = IsDrawFlowDirection;

				// フローティングウィンドウの描画範囲を印刷範囲に設定する 20160429
				resource.IsPrintFloating = IsPrintFloating;
				resource.PrintBounds = ev.PageSettings.Bounds;

				//印刷用線幅テーブル、印刷用線色テーブルの登録
				Application.CreatePrintPenSeting( ref resource.PrintPenWidth, ref resource.PrintPenColor );

				// モノクロ印刷の場合、線色を黒に強制する
				if( PrintColor == PrintColorTypes.Black )
				{
					// In black mode, pen colours are forced to black. Gray scale and colour keep
					// the drawing's colours.
					resource.BeginFixColor( Color.Black, DrawingResource.FixColorFlags.PenColor );
				}

				// プリンタの印刷可能サイズを得る
				var drawBounds = PaperBounds;

				// オフセット値
				var offset = new PointF( 0.0f, 0.0f );

				// Dividing by 0.254 treats the stored offset as millimetres and converts it to
				// hundredths of an inch, with the Y sign flipped. Example: an offset of (2, 3)
				// becomes (7.87, -11.81). With no buffer, the offset stays (0, 0).
				if( printerSettingsBuffer != null )
				{
					//用紙のオフセット値を設定
					offset = printerSettingsBuffer.Offset;
					offset.X = offset.X / 0.254f;
					offset.Y = offset.Y / -0.254f;
				}

				var zoom = 1.0f;
				// Fit uses the smaller of the two paper-to-layout ratios, so the whole layout fits
				// on the paper. Example: paper 297 by 210 and a layout 420 by 297 give min(0.707,
				// 0.707) = 0.707. Without fit, zoom stays 1 and the layout prints at its own size.
				if( IsFit )
				{
					// 印字可能範囲に合わせる拡大・縮小率
					zoom = ( float ) System.Math.Min(
						drawBounds.Width / layout.Size.Width,
						drawBounds.Height / layout.Size.Height
					);

					// 指定の大きさに印刷する設定
					resource.Scale *= zoom;

					// 縮尺を変更しない場合
					if( !IsChangePenScale && zoom != 0 )
					{
						// With the pen-scale box unchecked, PenScale becomes 1/zoom, e.g. 1.414
						// for a zoom of 0.707. A zoom of 0 skips this and leaves PenScale at 0.
						resource.PenScale = ( float ) ( 1.0 / zoom );
					}
				}

				// 図面の高さを足す
				offset.Y += ( float ) ( ( double ) layout.Size.Height * zoom / 0.254f );

				// 印刷した結果、図面が上に下がるため、下に上げて補正する
				try
				{
					// The origin was first moved down by the scaled layout height; for example,
					// 297 mm at zoom 1 adds about 1169.3. Both axes are then reduced by the hard
					// margins, because page graphics start at the printable corner. If reading the
					// margins throws, the offset stays as it was.
					offset.X = offset.X - ev.PageSettings.HardMarginX;
					offset.Y = offset.Y - ev.PageSettings.HardMarginY;
				}
				catch( Exception )
				{
				}

				// The clip rectangle is the scaled layout size in hundredths of an inch, measured
				// from the page origin. Intersect then trims it to the page bounds.
				Rectangle rect = new Rectangle
				{
					X = 0,
					Y = 0,
					Width = ( int ) ( ( double ) layout.Size.Width * zoom / 0.254f ),
					Height = ( int ) ( ( double ) layout.Size.Height * zoom / 0.254f )
				};
				// プリンタのページ設定範囲内に調整する
				Rectangle bounds = ev.PageSettings.Bounds;
				rect = Rectangle.Intersect( rect, bounds );

				// 印刷範囲をクリップ設定する
				resource.Graphics.Clip = new Region( rect );

				//印刷開始点
				resource.Offset = offset;

				//描画範囲を設定する
				RectangleF rDraw = ev.PageSettings.Bounds;
				// プリンタのページ設定範囲内に調整する
				try
				{
					// rDraw is the page bounds shifted back by the hard margins, which places the
					// watermark below relative to the paper edge. If reading the margins fails,
					// rDraw keeps the page bounds position.
					rDraw.X = -ev.PageSettings.HardMarginX;
					rDraw.Y = -ev.PageSettings.HardMarginY;
				}
				catch( Exception )
				{
				}

				//図面の描画
				var gs = ev.Graphics.Save();
				// Translating before scaling keeps the offset in page units while the drawing uses
				// scaled units. The saved graphics state is restored before the watermark is
				// drawn.
				ev.Graphics.TranslateTransform( resource.Offset.X, resource.Offset.Y );
				var scale = resource.Scale;
				ev.Graphics.ScaleTransform( scale, scale );
				resource.UpdateClipBounds();
				document.Print( resource );
				ev.Graphics.Restore( gs );
				resource.FreeResource();

				// 著作権を出力する
				if( Application.Info.AcademicOption )
				{
					var state = ev.Graphics.Save();
					ev.Graphics.Clip = new Region( rDraw );
					ev.Graphics.DrawImage( Application.AcademicWaterMarkImage, rDraw );
					ev.Graphics.Restore( state );
				}
				// Reached only when drawing and the optional watermark have both finished. Any
				// exception cancels the page instead and leaves printSuccess false.
				printSuccess = true;
			}
			catch( Exception )
			{
				ev.Cancel = true;
			}
			// Each Print call produces exactly one page, which holds one layout.
			ev.HasMorePages = false;
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 印刷を開始時に発生するイベントを処理するメソッドです。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト</param>
		/// <param name="ev">発生したイベントのデータ</param>
		private void BeginPrint( object sender, PrintEventArgs ev )
		{
		}

		/// <summary>
		/// 印刷終了時に発生するイベントを処理するメソッドです。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト</param>
		/// <param name="ev">発生したイベントのデータ</param>
		private void EndPrint( object sender, PrintEventArgs ev )
		{
			// Runs after each Print call and ends the global progress bar that the OK handler
			// starts for that layout.
			Application.ProgressBar.End();
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 用紙サイズリストを設定する
		/// </summary>
		private void SetPaperSizes()
		{
			// The list comes from the live printer settings, but the selection comes from the
			// buffer's PaperSize, matched by PaperName only. The first size is chosen when none
			// matches. printerSettingsBuffer must already be set.
			comboBoxSize.Items.Clear();
			comboBoxSize.DisplayMember = "PaperName";
			var paperSizes = PrinterSettings.PaperSizes;
			int count = paperSizes.Count;
			for( int i = 0; i < count; i++ )
			{
				var paperSize = paperSizes[i];
				comboBoxSize.Items.Add( paperSize );
			}
			comboBoxSize.Enabled = comboBoxSize.Items.Count > 0;

			var size = printerSettingsBuffer.PaperSize;
			for( int i = 0; i < count; i++ )
			{
				if( ( comboBoxSize.Items[i] as PaperSize ).PaperName == size.PaperName )
				{
					comboBoxSize.SelectedIndex = i;
					break;
				}
			}

			// 選択していなかったら先頭を選択する
			if( ( 0 < count ) && ( comboBoxSize.SelectedIndex < 0 ) )
			{
				comboBoxSize.SelectedIndex = 0;
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 給紙段リストを設定する
		/// </summary>
		private void SetPaperSources()
		{
			// Unlike the size list, the trays come from the cached buffer. The selection is
			// matched by SourceName and falls back to the first tray.
			comboBoxTray.Items.Clear();
			comboBoxTray.DisplayMember = "SourceName";
			var paperSources = printerSettingsBuffer.PaperSources;
			int count = paperSources.Count;
			for( int i = 0; i < count; i++ )
			{
				var paperSource = paperSources[i];
				comboBoxTray.Items.Add( paperSource );
			}
			comboBoxTray.Enabled = comboBoxTray.Items.Count > 0;

			var source = printerSettingsBuffer.PaperSource;
			for( int i = 0; i < count; i++ )
			{
				var ps = ( PaperSource ) comboBoxTray.Items[i];
				if( source.SourceName == ps.SourceName )
				{
					comboBoxTray.SelectedIndex = i;
					break;
				}
			}

			// 選択していなかったら先頭を選択する
			if( ( 0 < count ) && ( comboBoxTray.SelectedIndex < 0 ) )
			{
				comboBoxTray.SelectedIndex = 0;
			}
			System.GC.KeepAlive( this );
		}


		/// <summary>
		/// 印刷方向などの設定を出力する
		/// </summary>
		/// <param name="isShowDlg">印刷プロパティを表示するかどうか</param>
		private void SetPrinterProperty( bool isShowDlg )
		{
			// A parameter value of 2 selects the second property routine. Any other value,
			// including the default 0 when the parameter is unset, selects the first.
			if( Application.Parameters.GetInt32( "Print.SetPrinterProperty", 0 ) != 2 )
			{
				SetPrinterProperty1( isShowDlg );
			}
			else
			{
				SetPrinterProperty2( isShowDlg );
			}
		}

		/// <summary>
		/// 図面リストの用紙サイズコンボを設定する
		/// </summary>
		private void SetComboBoxPlanSize()
		{
			// Rebuilds the distinct paper names in row order. The previous selection is kept when
			// that name still exists; otherwise the first name is selected. Hidden rows are
			// included, so the list does not depend on the current filters, and with no rows it
			// ends empty and unselected.
			string selectPapername = comboBoxSortSize.SelectedItem as String;
			comboBoxSortSize.Items.Clear();
			foreach( DataGridViewRow row in dataGridViewPlan.Rows )
			{
				var pl = row.Cells[colLayout].Value as Layout;
				if( pl != null )
				{
					string papername = pl.PaperName;
					if( !comboBoxSortSize.Items.Contains( papername ) )
					{
						string paperName = pl.PaperName;
						int i = comboBoxSortSize.Items.Add( paperName );
						// 選択していた用紙サイズがあった場合
						if( selectPapername == pl.PaperName )
						{
							comboBoxSortSize.SelectedIndex = i;
						}
					}

				}
			}

			// 指定の用紙サイズがなかった場合 先頭の用紙にする
			if( ( comboBoxSortSize.SelectedIndex < 0 ) && ( 0 < comboBoxSortSize.Items.Count ) )
			{
				comboBoxSortSize.SelectedIndex = 0;
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 前回選択項目ファイルの呼出
		/// </summary>
		private void LoadSettings()
		{
			// Keys are the section name, the row number and a suffix, e.g.
			// PrintMultipleProcessingDialog.3.File, matching what SaveSettings writes.
			const string sectionName = "PrintMultipleProcessingDialog.";
			const string keyLayoutSize = "LayoutSize";
			const string keyFile = ".File";
			const string keyLayoutID = ".LayoutID";
			const string keyCheck = ".Check";

			// 図面リストを読み込む
			int lcount = Application.Settings.GetInt32( sectionName + keyLayoutSize, 0 );
			StringCollection fileCollection = new StringCollection();
			Dictionary<string, bool> layoutSelCheckDictionary = new Dictionary<string, bool>();
			for( int loop = 0; loop < lcount; loop++ )
			{
				bool check = Application.Settings.GetBoolean( sectionName + loop + keyCheck, false );
				string filePath = Application.Settings.GetString( sectionName + loop + keyFile, "" );
				UInt32 idLayout = Application.Settings.GetUInt32( sectionName + loop + keyLayoutID, 0 );

				// 元ファイル削除時は追加しない
				if( !fileCollection.Contains( filePath ) && File.Exists( filePath ) )
				{
					// リストに追加
					fileCollection.Add( filePath );
				}
				// Each saved file is loaded once, and only if it still exists. Every saved tick is
				// still remembered, keyed by the path, two bars and the layout ID.
				layoutSelCheckDictionary[filePath + "||" + idLayout] = check;
			}
			// Loading the files recreates their rows from the files' current layouts, all ticked.
			// The loop below then applies the saved ticks.
			AddDataGridViewPlanRow( fileCollection.ToArray() );
			//すでに追加されているファイルかどうかを
			foreach( DataGridViewRow row in dataGridViewPlan.Rows )
			{
				string filePath = row.Cells[colPath].Value as string;
				Layout layout = row.Cells[colLayout].Value as Layout;
				// A layout whose key is not in the saved list gets a suffix and a pink background
				// in its name cell, and its tick stays on.
				if( layoutSelCheckDictionary.ContainsKey( filePath + "||" + layout.ID ) )
				{
					row.Cells[colCheck].Tag = layoutSelCheckDictionary[filePath + "||" + layout.ID];
				}
				else
				{
					// 新規のレイアウトは背景色をピンクに設定
					row.Cells[colLayoutName].Value = layout.FullName + "　※追加されたレイアウト";
					row.Cells[colLayoutName].Style.BackColor = Color.Pink;
				}
			}

			// プリンタのリストを取得して一致すれば選択する
			string printerName = "";
			// Selecting a saved printer raises the printer combo handler, which refills the size
			// and tray lists that are matched next. If the saved name is not in the list, the
			// selection made by Load stays.
			printerName = Application.Settings.GetString( sectionName + "PrinterName", printerName );
			for( int index = 0; index < comboBoxPrinter.Items.Count; index++ )
			{
				if( ( string ) comboBoxPrinter.Items[index] == printerName )
				{
					comboBoxPrinter.SelectedIndex = index;
					break;
				}
			}

			//印刷色
			PrintColorTypes defaultColorType = ( Application.Settings.GetBoolean( sectionName + "IsColor", false ) ) ? PrintColorTypes.Color : PrintColorTypes.Black;
			// When no PrintColor key exists, the boolean IsColor key chooses the default between
			// colour and black.
			PrintColor = Application.Settings.GetEnum( sectionName + "PrintColor", defaultColorType );

			//色付き
			IsPaint = Application.Settings.GetBoolean( sectionName + "IsPaint", false );

			//流れ方向
			IsDrawFlowDirection = Application.Settings.GetBoolean( sectionName + "IsDrawFlowDirection", false );

			//縮尺
			IsChangePenScale = Application.Settings.GetBoolean( sectionName + "IsChangePenScale", true );

			//元の図面の色
			IsPrintOriginalColorNonSearchLayer = Application.Settings.GetBoolean( sectionName + "IsPrintOriginalColorNonSearchLayer", true );

			//元の図面の色
			IsPrintOriginalColorExternalLayer = Application.Settings.GetBoolean( sectionName + "IsPrintOriginalColorExternalLayer", true );

			// フローティングビューポートの印刷
			IsPrintFloating = Application.Settings.GetBoolean( sectionName + "IsPrintFloating", false );

			//印刷枚数
			PrintNum = Application.Settings.GetInt32( sectionName + "PrintNum", 1 );

			// 用紙サイズの呼出
			string size_PaperName = "";
			size_PaperName = Application.Settings.GetString( sectionName + "PaperName", size_PaperName );
			string size_Kind = "";
			size_Kind = Application.Settings.GetString( sectionName + "Kind", size_Kind );
			// The size is restored only when both the paper name and the PaperKind name match.
			// Otherwise the selection made by the printer handler stays.
			for( int i = 0; i < comboBoxSize.Items.Count; i++ )
			{
				PaperSize size = ( PaperSize ) comboBoxSize.Items[i];
				if( ( size.PaperName == size_PaperName ) &&
					( ( PaperKind ) size.Kind ).ToString() == size_Kind )
				{
					comboBoxSize.SelectedIndex = i;
					break;
				}
			}

			// 印刷方向の呼出
			IsLandscape = Application.Settings.GetBoolean( sectionName + "IsLandscape", true );

			// トレイの呼出
			string trayName = "";
			trayName = Application.Settings.GetString( sectionName + "PaperSource", trayName );
			// Trays are matched by their PaperSourceKind name only, so when several trays share a
			// kind, the first one is chosen.
			for( int i = 0; i < comboBoxTray.Items.Count; i++ )
			{
				PaperSource source = ( PaperSource ) comboBoxTray.Items[i];
				if( ( ( PaperSourceKind ) source.Kind ).ToString() == trayName )
				{
					comboBoxTray.SelectedIndex = i;
					break;
				}
			}

			// 用紙サイズに合わせて印刷の呼出
			IsFit = Application.Settings.GetBoolean( sectionName + "IsFit", false );

			// Filter settings are restored only when rows were loaded. Setting these controls
			// raises their handlers, which reapply the filter.
			if( 0 < dataGridViewPlan.RowCount )
			{
				//並び替えるための用紙サイズ
				int index = 0;
				index = Application.Settings.GetInt32( sectionName + "sortSizeIndex", index );
				// A saved index of -1, meaning nothing was selected, passes this test and clears
				// the selection.
				if( index < comboBoxSortSize.Items.Count )
				{
					comboBoxSortSize.SelectedIndex = index;
				}

				//用紙の枠文字の順に並び変えて表示するか
				checkBoxSortSize.Checked = Application.Settings.GetBoolean( sectionName + "checkBoxSortSize", false );

				//枠文字の種類
				checkBoxMark1.Checked = Application.Settings.GetBoolean( sectionName + "checkBoxMark1", true );
				checkBoxMark2.Checked = Application.Settings.GetBoolean( sectionName + "checkBoxMark2", true );
				checkBoxMark3.Checked = Application.Settings.GetBoolean( sectionName + "checkBoxMark3", true );
				checkBoxMark4.Checked = Application.Settings.GetBoolean( sectionName + "checkBoxMark4", true );
			}

			// Called directly because setting PrintColor raises no CheckedChanged when that radio
			// button is already checked. Without this call, the enabled state of the two
			// original-colour boxes would not be set.
			RadioButtonPrintColor_CheckedChanged( null, null );
		}

		/// <summary>
		/// 設定ファイルを保存
		/// </summary>
		private void SaveSettings()
		{
			const string sectionName = "PrintMultipleProcessingDialog.";
			const string keyLayoutSize = "LayoutSize";
			const string keyFile = ".File";
			const string keyLayoutID = ".LayoutID";
			const string keyCheck = ".Check";

			// 図面リストを保存する
			int count = dataGridViewPlan.Rows.Count;
			// Saves every row, hidden or not, with its tick, path and layout ID, in the current
			// grid order.
			Application.Settings.set_Int32( sectionName + keyLayoutSize, count );
			for( int loop = 0; loop < count; loop++ )
			{
				var row = dataGridViewPlan.Rows[loop];
				Application.Settings.set_Boolean( sectionName + loop + keyCheck, ( ( bool ) row.Cells[colCheck].Tag == true ) );
				Application.Settings.set_String( sectionName + loop + keyFile, row.Cells[colPath].Value as String );
				UInt32 idLayout = ( row.Cells[colLayout].Value as Layout ).ID;
				Application.Settings.set_UInt32( sectionName + loop + keyLayoutID, idLayout );
			}
			// Printer, size and tray are saved only when something is selected; otherwise the
			// earlier stored values stay in place.
			if( comboBoxPrinter.SelectedIndex >= 0 )
			{
				string printerName = ( string ) comboBoxPrinter.Items[comboBoxPrinter.SelectedIndex];
				Application.Settings.set_String( sectionName + "PrinterName", printerName );
			}
			//印刷色を保存
			Application.Settings.SetValue( sectionName + "PrintColor", PrintColor );

			//色付き
			Application.Settings.set_Boolean( sectionName + "IsPaint", IsPaint );

			//流れ方向
			Application.Settings.set_Boolean( sectionName + "IsDrawFlowDirection", IsDrawFlowDirection );

			//縮尺
			Application.Settings.set_Boolean( sectionName + "IsChangePenScale", IsChangePenScale );

			//元の図面の色
			Application.Settings.set_Boolean( sectionName + "IsPrintOriginalColorNonSearchLayer", IsPrintOriginalColorNonSearchLayer );

			//元の図面の色
			Application.Settings.set_Boolean( sectionName + "IsPrintOriginalColorExternalLayer", IsPrintOriginalColorExternalLayer );

			// フローティングビューポートの印刷
			Application.Settings.set_Boolean( sectionName + "IsPrintFloating", IsPrintFloating );

			//印刷枚数
			Application.Settings.set_Int32( sectionName + "PrintNum", PrintNum );

			// 用紙サイズの保存
			if( comboBoxSize.SelectedIndex >= 0 )
			{
				var size = ( PaperSize ) comboBoxSize.Items[comboBoxSize.SelectedIndex];
				Application.Settings.set_String( sectionName + "PaperName", size.PaperName );
				int kind = ( int ) size.Kind;
				// Kind is saved as its enum name, which LoadSettings compares as text.
				Application.Settings.set_String( sectionName + "Kind", ( ( PaperKind ) kind ).ToString() );
			}

			// 用紙向きの保存
			Application.Settings.set_Boolean( sectionName + "IsLandscape", IsLandscape );

			// トレイの保存
			if( comboBoxTray.SelectedIndex >= 0 )
			{
				var source = ( PaperSource ) comboBoxTray.Items[comboBoxTray.SelectedIndex];
				int kind = ( int ) source.Kind;
				Application.Settings.set_String( sectionName + "PaperSource", ( ( PaperSourceKind ) kind ).ToString() );
			}

			// 用紙サイズに合わせて印刷の保存
			Application.Settings.set_Boolean( sectionName + "IsFit", IsFit );

			//用紙の枠文字の順に並び変えて表示するか
			Application.Settings.set_Boolean( sectionName + "checkBoxSortSize", checkBoxSortSize.Checked );
			// Saves -1 when the filter list is empty.
			Application.Settings.set_Int32( sectionName + "sortSizeIndex", comboBoxSortSize.SelectedIndex );

			//枠文字の種類
			Application.Settings.set_Boolean( sectionName + "checkBoxMark1", checkBoxMark1.Checked );
			Application.Settings.set_Boolean( sectionName + "checkBoxMark2", checkBoxMark2.Checked );
			Application.Settings.set_Boolean( sectionName + "checkBoxMark3", checkBoxMark3.Checked );
			Application.Settings.set_Boolean( sectionName + "checkBoxMark4", checkBoxMark4.Checked );
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 図面リストのレイアウト数が 0件だった時の表示によって オプションを制限する
		/// </summary>
		private void CheckZeroPlan()
		{
			// With no rows, the filters are reset so that paper filtering is off and every mark is
			// shown, and newly added files are not hidden by earlier filter choices.
			if( dataGridViewPlan.RowCount <= 0 )
			{
				//整列
				checkBoxSortSize.Checked = false;
				checkBoxMark1.Checked = true;
				checkBoxMark2.Checked = true;
				checkBoxMark3.Checked = true;
				checkBoxMark4.Checked = true;
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 印刷中の表示をONにする
		/// </summary>
		/// <param name="count">印刷ファイル数</param>
		private void DisplayOnExportProgress( int count )
		{
			labelProgressMessage.Text = "印刷中（ 0 / " + count + " ）" + " 0 ％";

			labelProgressMessage.Visible = true;
			labelProgressMessage2.Visible = true;
			progressBar.Visible = true;
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 印刷中の表示をOFFにする
		/// </summary>
		private void DisplayOffExportProgress()
		{
			labelProgressMessage.Visible = false;
			labelProgressMessage2.Visible = false;
			progressBar.Visible = false;
			System.GC.KeepAlive( this );
		}


		/// <summary>
		/// Loadイベント
		/// </summary>
		private void PrintMultipleProcessingDialog_Load( object sender, System.EventArgs e )
		{
			// 連続印刷ドキュメント設定
			printDocument = new PrintDocument();

			// StandardPrintController prints without the framework's printing-status dialog. The
			// three handlers are attached once per dialog.
			printDocument.PrintController = new StandardPrintController();
			printDocument.PrintPage += new PrintPageEventHandler( PrintPage );
			printDocument.BeginPrint += new PrintEventHandler( BeginPrint );
			printDocument.EndPrint += new PrintEventHandler( EndPrint );

			// プリンタ一覧を得る
			PrinterSettings.StringCollection printers = null;
			try
			{
				// Reading the installed printers can throw; the dialog then reports the error and
				// closes.
				printers = PrinterSettings.InstalledPrinters;
			}
			catch( Exception exception )
			{
				Application.MessageBox.ShowError(
					"インストールされているプリンターが取得できません。" + "\n（" + exception.Message + "）",
					"連続印刷"
				);
				Close();
				System.GC.KeepAlive( this );
				return;
			}

			if( ( printers != null ) && ( printers.Count > 0 ) )
			{
				// プリンタリストを設定する
				int selIndex = 0;
				// A new PrintDocument targets the default printer, so its name picks the initial
				// selection. Index 0 is used when that name is not in the list.
				string name = PrinterSettings.PrinterName;						// リストに入っていない、デフォルトのプリンタ名を得る
				int count = printers.Count;
				for( int loop = 0; loop < count; loop++ )
				{
					string printer = printers[loop];
					comboBoxPrinter.Items.Add( printer );
					if( name == printer )
					{
						selIndex = loop;										//既定のプリンタが見つかったら選択状態にする
					}
				}

				if( selIndex < comboBoxPrinter.Items.Count )
				{
					// Setting the index raises the printer combo handler, which builds the printer
					// buffer and the size and tray lists before settings are restored.
					comboBoxPrinter.SelectedIndex = selIndex;
				}

				// 色付、モノクロ、グレースケールボタンの画像の割り当て
				string resourceName = "RebroColor";
				imageButtonColor.ImageUp = Application.OtherImages[resourceName];
				resourceName = "RebroBlack";
				imageButtonBlack.ImageUp = Application.OtherImages[resourceName];
				resourceName = "RebroGrayScale";
				imageButtonGrayScale.ImageUp = Application.OtherImages[resourceName];

				//連続印刷では横しか無い 2016 5/13
				IsLandscape = true;

				//ソートコンボボックスの初期化
				string strFreme = "PrintMark";
				// The print-mark list must be set before LoadSettings, because adding rows looks
				// mark names up in it. Its entries 0 to 3 label the four mark filters.
				ValueList temp = Application.ValueLists[strFreme];
				valueList = temp;
				checkBoxMark1.Text = temp.get_NameOfValue( "0" );
				checkBoxMark2.Text = valueList.get_NameOfValue( "1" );
				checkBoxMark3.Text = valueList.get_NameOfValue( "2" );
				checkBoxMark4.Text = valueList.get_NameOfValue( "3" );

				// 印刷画面の初期化（印刷中の文言などのラベル、プログレスバーをオフにしておく）
				DisplayOffExportProgress();

				//前回選択項目ファイルの呼出
				LoadSettings();

				// 図面リストを設定
				SetPlanNum();
			}
			else
			{
				Application.MessageBox.ShowError( "プリンターがインストールされていません。", "連続印刷" );
				Close();
			}
		}

		/// <summary>
		/// 画面を閉じるとき
		/// </summary>
		private void PrintMultipleProcessingDialog_FormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e )
		{
			//設定ファイルを保存
			SaveSettings();
		}

		/// <summary>
		/// ドラッグドロップ
		/// </summary>
		private void PrintMultipleProcessingDialog_DragDrop( object sender, System.Windows.Forms.DragEventArgs e )
		{
			// Data that is not a file list gives null, which AddDataGridViewPlanRow ignores.
			string[] filenames = e.Data.GetData( System.Windows.Forms.DataFormats.FileDrop ) as string[];
			AddDataGridViewPlanRow( filenames );
		}

		/// <summary>
		/// ドラッグドロップ
		/// </summary>
		private void PrintMultipleProcessingDialog_DragEnter( object sender, System.Windows.Forms.DragEventArgs e )
		{
			// A single file with another extension refuses the whole drop. Only a list made
			// entirely of .REB files is accepted, as a copy.
			string[] filenames = e.Data.GetData( System.Windows.Forms.DataFormats.FileDrop ) as string[];
			if( ( filenames != null ) && ( filenames.Length > 0 ) )
			{
				const string dwgExtension = ".REB";
				int count = filenames.Length;
				for( int loop = 0; loop < count; loop++ )
				{
					if( Path.GetExtension( filenames[loop] ).ToUpperInvariant() != dwgExtension )
					{
						//ファイルの拡張子が登録ファイル名以外だった場合
						e.Effect = System.Windows.Forms.DragDropEffects.None;
						System.GC.KeepAlive( this );
						return;
					}
				}
				//ファイルを追加する
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			}
			else
			{
				//ファイル以外のオブジェクトがドラッグ＆ドロップされた場合
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 図面リスト「追加」の追加ボタンが押下された時の処理
		/// </summary>
		private void buttonAdd_Click( object sender, System.EventArgs e )
		{
			string initDir;
			OpenFileDialog fileDialog = new OpenFileDialog();

			const string extension = "reb";

			// ファイル名は印刷対象フォルダーで設定したフォルダーから読み込む
			initDir = Application.Parameters.GetDirectory( "PrintMultipleProcessingDialog.SaveFolder" );
			fileDialog.InitialDirectory = initDir;

			// ダイアログで表示するファイルリストのフィルタを設定する
			fileDialog.Filter = "Rebro 図面ファイル (*.reb)|*.reb".Replace( "reb", extension );

			// 複数ファイルの選択を可能とする
			fileDialog.Multiselect = true;
			fileDialog.RestoreDirectory = true;								// ダイアログが開く時のフォルダを記憶
			// On OK, the folder of the first chosen file is stored under the key read above, and
			// all chosen files are added.
			if( Application.ModalDialog.Show( fileDialog, this ) == System.Windows.Forms.DialogResult.OK )
			{
				//図面リストに図面を追加する
				Application.Parameters.set_String( "PrintMultipleProcessingDialog.SaveFolder", System.IO.Path.GetDirectoryName( fileDialog.FileName ) );
				AddDataGridViewPlanRow( fileDialog.FileNames );
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 図面リスト「削除」の削除ボタンが押下された時の処理
		/// </summary>
		private void buttonDelete_Click( object sender, System.EventArgs e )
		{
			// 削除するファイルのパスリスト
			StringCollection filePathCollection = new StringCollection();

			// 選択されている行のパスをリストアップ
			foreach( DataGridViewRow row in dataGridViewPlan.SelectedRows )
			{
				// Deleting any selected layout removes every row of the same file, because rows
				// are matched by path.
				string filepath = row.Cells[colPath].Value.ToString();
				if( !filePathCollection.Contains( filepath ) )
				{
					filePathCollection.Add( filepath );
				}
			}

			// リストアップされたファイルパスに所属するレコードを削除
			for( int loop = dataGridViewPlan.Rows.Count - 1; 0 <= loop; loop-- )
			{
				// Walks from the end so that removing a row does not shift rows still to be
				// checked.
				DataGridViewRow row = dataGridViewPlan.Rows[loop];
				string filepath = row.Cells[colPath].Value.ToString();
				if( filePathCollection.Contains( filepath ) )
				{
					dataGridViewPlan.Rows.Remove( row );
				}
			}

			// 図面リストのレイアウトコンボを設定
			SetComboBoxPlanSize();

			// 図面リストを設定
			SetPlanNum();
		}

		/// <summary>
		/// 図面リスト「クリア」のクリアボタンが押下された時の処理
		/// </summary>
		private void buttonClear_Click( object sender, System.EventArgs e )
		{
			// 図面リストをクリアする
			dataGridViewPlan.Rows.Clear();

			// 図面リストのレイアウトコンボを設定
			SetComboBoxPlanSize();

			// 図面リストを設定
			CheckZeroPlan();
			SetPlanNum();
			//印刷順序を格納する列に設定するための通し番号
			printIndex = 0;
		}

		/// <summary>
		/// 整列で枠文字なしのチェックが押下された時
		/// </summary>
		private void checkBoxMark1_CheckedChanged( object sender, System.EventArgs e )
		{
			// Each of the four mark boxes simply reapplies the filter.
			SortChange();
		}

		/// <summary>
		/// 整列で枠文字左下のチェックが押下された時
		/// </summary>
		private void checkBoxMark2_CheckedChanged( object sender, System.EventArgs e )
		{
			SortChange();
		}

		/// <summary>
		/// 整列で枠文字右下のチェックが押下された時
		/// </summary>
		private void checkBoxMark3_CheckedChanged( object sender, System.EventArgs e )
		{
			SortChange();
		}

		/// <summary>
		/// 整列で枠文字右上のチェックが押下された時
		/// </summary>
		private void checkBoxMark4_CheckedChanged( object sender, System.EventArgs e )
		{
			SortChange();
		}

		/// <summary>
		/// OKボタンが押下された時の処理
		/// </summary>
		private void buttonOK_Click( object sender, System.EventArgs e )
		{
			// 印刷方向などをプリンタドライバにセット
			SetPrinterProperty( false );

			// Holds row objects rather than indexes, which the print loop walks in order.
			List<DataGridViewRow> rowIndicies = new List<DataGridViewRow>();
			string oldFilePath;
			int failprint = -1;
			int successCount = 0;
			int errorCount = 0;
			int completeCount = 0;

			DataGridViewRow row;

			// 追加した順に並べる
			dataGridViewPlan.Sort( dataGridViewPlan.Columns[colIndex], ListSortDirection.Ascending );

			// The grid has just been sorted by the hidden add-order column, so rows are taken in
			// the order they were added. This keeps layouts from one add of a file next to each
			// other for the file-reuse check below.
			foreach( DataGridViewRow completerow in dataGridViewPlan.Rows )
			{
				// Visible, ticked rows are the ones to print. successCount counts them, and
				// completeCount counts those already marked printed.
				if( completerow.Visible && ( Boolean ) completerow.Cells[colCheck].Tag )
				{
					rowIndicies.Add( completerow );
					if( ( completerow.Cells[colState].Value as String ) == "印刷済" )
					{
						completeCount++;
					}
					successCount++;
				}
			}

			// 再開と新規追加とで表示するダイアログを変える
			DialogResult result;
			// When some but not all rows are already printed, a resume dialog gets the remaining
			// and total counts; for example, 3 of 5 printed shows 2 and 5. Otherwise the start
			// dialog gets the total.
			if( ( 0 < completeCount ) && ( completeCount < successCount ) )
			{
				PrintMultipleProcessingStartDialog2 printMultipleProcessingStartDialog2 = new PrintMultipleProcessingStartDialog2( successCount - completeCount, successCount );
				result = Application.ModalDialog.Show( printMultipleProcessingStartDialog2, this );
			}
			else
			{
				PrintMultipleProcessingStartDialog printMultipleProcessingStartDialog = new PrintMultipleProcessingStartDialog( successCount );
				result = Application.ModalDialog.Show( printMultipleProcessingStartDialog, this );
			}

			// OK prints only rows not yet printed. Retry first clears every state so all rows
			// print again. Any other result stops here.
			if( result != DialogResult.OK )
			{
				if( result != DialogResult.Retry )
				{
					return;
				}

				//リトライボタンが押されて再開となった場合、印刷済みのチェック項目を未印刷に戻す
				if( completeCount != 0 )
				{
					foreach( DataGridViewRow resetRow in rowIndicies )
					{
						resetRow.Cells[colState].Value = "";
					}
				}
			}

			// 印刷済みのレイアウトを除く
			for( int i = rowIndicies.Count - 1; 0 <= i; i-- )
			{
				// Already printed rows are dropped, walking backwards so each removal keeps the
				// earlier indexes valid.
				if( ( rowIndicies[i].Cells[colState].Value as String ) == "印刷済" )
				{
					rowIndicies.RemoveAt( i );
				}
			}

			// 前回開いた図面ファイルのパス
			oldFilePath = null;

			// The counters are reused for the actual print run.
			successCount = 0;
			errorCount = 0;

			// 印刷ドキュメント設定
			Dictionary<uint, string> newIndexDic = new Dictionary<uint, string>();

			if( 0 < rowIndicies.Count )
			{
				// The progress display appears only when something will print.
				DisplayOnExportProgress( rowIndicies.Count );
				progressBar.Minimum = 0;
				progressBar.Maximum = 100;
				progressBar.Value = 0;
			}

			// ローカル変数宣言
			double completeRatePerCent;

			string message;
			string prefix;

			for( int i = 0; i < rowIndicies.Count; i++ )
			{
				try
				{
					// 印刷済みのレイアウトの場合、飛ばす
					row = rowIndicies[i];
					if( ( row.Cells[colState].Value as String ) == "印刷済" )
					{
						continue;
					}

					// The division is done in integers before rounding, so with 3 rows the first
					// gives 100/3 = 33, then 66, then 100.
					completeRatePerCent = System.Math.Round( ( double ) ( ( i + 1 ) * 100 / rowIndicies.Count ) );
					message = "印刷中（" + ( i + 1 ) + "/" + rowIndicies.Count + "）";
					string filepath = row.Cells[colPath].Value.ToString();
					string filename = Path.GetFileNameWithoutExtension( filepath );
					row.Cells[colState].Value = "印刷中";
					row.Selected = true;
					// Selecting the row and calling Update repaints the grid, so the printing
					// state shows while the synchronous print runs.
					dataGridViewPlan.CurrentCell = dataGridViewPlan[0, row.Index];
					this.Update();

					// 前回と異なるファイルの場合
					if( oldFilePath != filepath )
					{
						// 印刷ファイルが開いていれば閉じる
						if( this.document != null )
						{
							// A file is opened only when its path differs from the previous row's,
							// so consecutive layouts of one file share one open document. The
							// previous document is closed first.
							this.document.Close();
						}
						// 印刷ファイル
						document = new Document( BatchOpenType.ProtectedClassManager );

						// 図面ファイルを読み込む
						if( !document.BatchOpen( mainForm, filepath ) )
						{
							// 読み込みに失敗した場合
							this.document = null;
							// When a file fails to open, this row and every following row with the
							// same path are marked as errors and counted.
							row.Cells[colState].Value = "エラー";
							errorCount++;

							// 同じファイルを飛ばす
							for( i = i + 1; i < rowIndicies.Count; i++ )
							{
								// The inner loop advances the outer index. When it meets a
								// different path it steps back one, so the outer i++ lands on that
								// row; reaching the end lets the outer loop finish.
								DataGridViewRow sameRow = rowIndicies[i];
								string sameFilePath = sameRow.Cells[colPath].Value.ToString();
								if( filepath != sameFilePath )
								{
									// 外側のForで次のファイルが飛ばされないようカウント調整を行う
									i--;
									oldFilePath = filepath;
									break;
								}
								sameRow.Cells[colState].Value = "エラー";
								errorCount++;
							}
							continue;
						}
					}

					// 元図面色変更用の黒色登録をリセット
					document.Database.ResetEntityFixColor();

					// 印刷する図面レイアウト
					Layout l = row.Cells[colLayout].Value as Layout;
					// The stored Layout is replaced by the document's own layout with the same ID,
					// which PrintPage then draws.
					this.layout = l;
					Layout find = document.get_Layout( l.ID );
					this.layout = find;

					// 図面の名前を登録
					prefix = "）";
					string layoutName = find.Name;
					string Separate = " - ";
					string tabgroup = find.TabGroup;
					// The job name is the file name, tab group and layout name. Repeats in this
					// run get a count; for example, the second identical name gets -(2) appended.
					string count_layoutName = filename + "（" + tabgroup + Separate + layoutName + prefix;

					int repeat_NameCount = 1;
					foreach( var vColName in newIndexDic.Values )
					{
						if( vColName == count_layoutName )
						{
							repeat_NameCount++;
						}
					}
					newIndexDic.Add( ( uint ) i, count_layoutName );
					if( repeat_NameCount > 1 )
					{
						count_layoutName = string.Format( count_layoutName + "-({0})", repeat_NameCount );
					}
					printDocument.DocumentName = count_layoutName;

					// 進捗表示開始
					Application.ProgressBar.Start( true, message, 0, 1, 1, 0 );

					// プログレスバーの初期化
					Application.ProgressBar.Set( 1 );

					// 印刷開始
					printSuccess = false;
					// Print runs synchronously through PrintPage and EndPrint, so printSuccess is
					// final when it returns.
					PrintDocument.Print();
					// A row counts as printed only when drawing succeeded and ProgressBar.Set(1)
					// returns false. Any other outcome sets failprint and stops the run.
					if( printSuccess )
					{
						// 印刷をしているファイルのプログレスバーなどを終了し表示を戻す
						if( !Application.ProgressBar.Set( 1 ) )
						{
							// 印刷をしているファイルのプログレスバーなどを終了し表示を戻す
							Application.ProgressBar.End();

							// 印刷済状態にする
							row.Cells[colState].Value = "印刷済";

							// 印刷済みの時　ダイアログの経過を更新
							message = "印刷中（ " + ( i + 1 ) + " / " + rowIndicies.Count + " ） " + completeRatePerCent + " ％";	//印刷済みの件数 印刷成功度
							labelProgressMessage.Text = message;
							progressBar.Value = ( int ) completeRatePerCent;

							if( failprint != i )
							{
								successCount++;
							}
							// Remembering the path lets the next row of the same file skip
							// reopening it.
							oldFilePath = filepath;
							continue;
						}
					}

					failprint = i;
					break;
				}
				catch( Exception ex )
				{
					// An exception also stops the run after its message is shown; the row that was
					// printing is marked as an error below.
					failprint = i;
					Application.MessageBox.ShowError( "印刷に失敗しました。" + "\n" + ex.Message, "連続印刷" );
					break;
				}
			}

			//捕えられなかった時の処理
			if( document != null )
			{
				// The last open document is closed, whatever ended the loop.
				document.Close();
				document = null;
			}

			if( 0 <= failprint )
			{
				// failprint is an index into rowIndicies. The row that was printing when the run
				// stopped is marked as an error without being added to errorCount.
				var failrow = rowIndicies[failprint];
				failrow.Cells[colState].Value = "エラー";
			}

			// 印刷を終えた時にOKダイアログを表示する
			if( ( 0 < successCount ) || ( 0 < errorCount ) )
			{
				// A summary is shown only when something printed or failed to open. A run stopped
				// only through failprint shows no summary.
				message = "";
				// 正常印刷カウントが0以上の場合
				if( 0 < successCount )
				{
					message += string.Format( "{0}個のファイルを印刷しました。", successCount );
				}
				// エラー印刷カウントが0以上の場合
				if( 0 < errorCount )
				{
					if( !string.IsNullOrEmpty( message ) )
					{
						message += "\r\n\r\n";
					}
					message += string.Format( "[ エラー {0}件 ]" + "\r\n", errorCount );
					message += "外部参照図面が、マルチランゲージ対応のレブロで保存されていないため、連続印刷できません。";
				}
				Application.MessageBox.ShowInformation( message, Text );
			}
			// The progress display is reset and the count label refreshed, whatever the outcome.
			Application.ProgressBar.End();
			DisplayOffExportProgress();
			SetPlanNum();
		}

		/// <summary>
		/// 色付きオプションの黒ボタンが押下された時の処理
		/// </summary>
		private void imageButtonBlack_Click( object sender, System.EventArgs e )
		{
			// The image buttons just check their radio button, which raises
			// RadioButtonPrintColor_CheckedChanged.
			radioButtonBlack.Checked = true;
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 色付きオプションのカラーボタンが押下された時の処理
		/// </summary>
		private void imageButtonColor_Click( object sender, System.EventArgs e )
		{
			radioButtonColor.Checked = true;
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 色付きオプションのグレースケールボタンが押下された時の処理
		/// </summary>
		private void imageButtonGrayScale_Click( object sender, System.EventArgs e )
		{
			radioButtonGrayScale.Checked = true;
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// プリンタ設定のコンボ一覧で指定されたプリンタ設定を設定する
		/// </summary>
		private void comboBoxPrinter_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			try
			{
				// The printer is applied to the shared PrinterSettings first, so the properties
				// read below describe it.
				string printerName = comboBoxPrinter.Text;
				PrinterSettings.PrinterName = printerName;

				// 用紙トレイリストの初期化
				if( PrintProcessingDialog.PrinterSettingsBuffers == null )
				{
					// PrinterSettingsBuffers is a static dictionary on PrintProcessingDialog, so
					// buffers and their offsets are shared by printer name with that dialog and
					// kept between openings of this one.
					PrintProcessingDialog.PrinterSettingsBuffers = new Dictionary<string, PrintProcessingDialog.PrinterSettingsBuffer>();
				}
				//指定されたプリンターの設定記憶庫からプリンタ設定を取得する
				if( PrintProcessingDialog.PrinterSettingsBuffers.ContainsKey( printerName ) )
				{
					// A cached buffer is reused as it is, so its stored size and tray become the
					// initial selection.
					printerSettingsBuffer = PrintProcessingDialog.PrinterSettingsBuffers[printerName];
				}
				else
				{
					//用紙トレイリストの初期化
					printerSettingsBuffer = new PrintProcessingDialog.PrinterSettingsBuffer();
					printerSettingsBuffer.PaperSources = PrinterSettings.PaperSources;
					printerSettingsBuffer.PaperSource = DefaultPageSettings.PaperSource;
					//用紙サイズリストの初期化
					printerSettingsBuffer.PaperSizes = PrinterSettings.PaperSizes;
					printerSettingsBuffer.PaperSize = DefaultPageSettings.PaperSize;

					try
					{
						// Reading hard margins can throw; a warning is then shown and both margins
						// are taken as 0.
						printerSettingsBuffer.HardMargin.Width = DefaultPageSettings.HardMarginX;
						printerSettingsBuffer.HardMargin.Height = DefaultPageSettings.HardMarginY;
					}
					catch( Exception )
					{
						Application.MessageBox.ShowWarning( "プリンタのマージン（余白）が取得できませんでした。\nマージンは0mmで印刷します。印刷がずれる場合、オフセットで調整してください。", Text );
						printerSettingsBuffer.HardMargin.Width = 0;
						printerSettingsBuffer.HardMargin.Height = 0;
					}

					// 用紙のオフセット値の取得
					// キー名を作る
					string keyName = String.Format( "Printer({0})", printerName );

					// Offsets come from the parameters Printer(name).OffsetX and .OffsetY, the
					// same keys buttonSetOffset_Click writes.
					printerSettingsBuffer.Offset.X = Application.Parameters.get_Single( keyName + ".OffsetX" );
					printerSettingsBuffer.Offset.Y = Application.Parameters.get_Single( keyName + ".OffsetY" );

					//プリンターの設定記憶庫の登録とプリンター設定バッファ
					PrintProcessingDialog.PrinterSettingsBuffers[printerName] = printerSettingsBuffer;
				}

				// 用紙サイズと給紙段の設定を更新
				SetPaperSizes();
				SetPaperSources();
				buttonOK.Enabled = true;
			}
			catch( Exception )
			{
				Application.MessageBox.ShowError( "プリンタの情報が取得できませんでした。\n別のプリンタを選択してください。", Text );
				// Any failure leaves OK disabled until a printer is selected whose information
				// reads without error.
				buttonOK.Enabled = false;
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// プリンタ設定における、ボタンが押下されるときの処理
		/// </summary>
		private void buttonProperty_Click( object sender, System.EventArgs e )
		{
			// プリンタの印刷する方向、用紙両面設定を行う
			SetPrinterProperty( true );
		}

		/// <summary>
		/// 並び替え用の枠が変わった時
		/// </summary>
		private void comboBoxSortSize_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			SortChange();
		}

		/// <summary>
		/// 並び替えのチェック状態が変わった時
		/// </summary>
		private void checkBoxSortSize_CheckedChanged( object sender, System.EventArgs e )
		{
			// The combo is enabled only while filtering is on. The filter is reapplied only when
			// that enabled state actually changes.
			if( comboBoxSortSize.Enabled != checkBoxSortSize.Checked )
			{
				comboBoxSortSize.Enabled = checkBoxSortSize.Checked;
				comboBoxSortSize_SelectedIndexChanged( null, null );
			}
		}

		/// <summary>
		/// オフセットボタン押下時の処理
		/// </summary>
		private void buttonSetOffset_Click( object sender, System.EventArgs e )
		{
			// Nothing happens until a printer buffer exists.
			if( printerSettingsBuffer != null )
			{
				PrintProcessingOffsetDialog frm = new PrintProcessingOffsetDialog();
				// The dialog edits the buffer's offset. On OK, the new value replaces the
				// buffer's, where PrintPage reads it, and is saved under the per-printer keys the
				// printer handler loads.
				frm.Offset = printerSettingsBuffer.Offset;
				if( Application.ModalDialog.Show( frm, this ) == DialogResult.OK )
				{
					printerSettingsBuffer.Offset = frm.Offset;
					string  printerName = comboBoxPrinter.Text;
					string keyName = String.Format( "Printer({0})", printerName );
					Application.Parameters.set_Single( keyName + ".OffsetX", printerSettingsBuffer.Offset.X );
					Application.Parameters.set_Single( keyName + ".OffsetY", printerSettingsBuffer.Offset.Y );
				}
				System.GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 図面リストのセル「チェック」「レイアウト」を描く時に発生するイベントを処理するメソッドです。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト</param>
		/// <param name="e">発生したイベントのデータ</param>
		private void dataGridViewPlan_CellPainting( object sender, DataGridViewCellPaintingEventArgs e )
		{
			//セルの内容を自分で描画する
			if( ( ( e.ColumnIndex == colCheck ) || ( e.ColumnIndex == colLayoutName ) ) && ( e.RowIndex >= 0 ) && ( e.RowIndex < dataGridViewPlan.Rows.Count ) )
			{
				// Bit 5 of the state is DataGridViewElementStates.Selected, whose value is 32.
				bool isSelected = ( ( ( int ) e.State >> 5 ) & 0x01 ) != 0;
				//チェック列
				if( e.ColumnIndex == colCheck )
				{
					//CheckBoxStateの値を取得
					bool sel = ( bool ) dataGridViewPlan.Rows[e.RowIndex].Cells[colCheck].Tag;
					// The tick glyph is drawn from the bool in Tag.
					CheckBoxState selState = sel ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;

					//大きさを取得
					Size sz = CheckBoxRenderer.GetGlyphSize( e.Graphics, selState );

					//CheckBoxのLocationを計算
					//ここでは、CheckBoxをセルの中央に配置する
					Point pt = new Point(
						e.CellBounds.X + e.CellBounds.Width / 2,
						e.CellBounds.Y + e.CellBounds.Height / 2
					);
					// Centring example: for a 40 by 21 cell at the origin and a 13 by 13 glyph,
					// the centre (20, 10) moves to (14, 4).
					pt.X -= sz.Width / 2;
					pt.Y -= sz.Height / 2;

					//セルの背景を描いて、選択を表す。
					if( isSelected )
					{
						Forms.ControlPaint.FillRectangle( e.Graphics, e.CellBounds, e.CellStyle.SelectionBackColor );
					}
					else
					{
						Forms.ControlPaint.FillRectangle( e.Graphics, e.CellBounds, e.CellStyle.BackColor );
					}

					//CheckBoxを描く
					CheckBoxRenderer.DrawCheckBox( e.Graphics, pt, selState );
				}
				else
				{
					// The layout name cell is drawn with the layout's tab colour and the cell
					// text, which may carry the added-layout suffix.
					Layout ly = ( Layout ) dataGridViewPlan.Rows[e.RowIndex].Cells[colLayout].Value;
					string tabName = dataGridViewPlan.Rows[e.RowIndex].Cells[colLayoutName].Value.ToString();
					//テキストを描く
					if( isSelected )
					{
						Forms.ControlPaint.DrawLayoutItem(
							e.Graphics,
							ly.TabColor,
							tabName,
							e.CellStyle.Font,
							e.CellBounds,
							e.CellStyle.SelectionForeColor,
							e.CellStyle.SelectionBackColor
						);
					}
					else
					{
						Forms.ControlPaint.DrawLayoutItem(
							e.Graphics,
							ly.TabColor,
							tabName,
							e.CellStyle.Font,
							e.CellBounds,
							e.CellStyle.ForeColor,
							e.CellStyle.BackColor
						);
					}
				}

				//デフォルトのセルの境界線の表示
				e.Paint( e.CellBounds, DataGridViewPaintParts.Border );

				//DataGridViewセルでのイベントが処理されたことを示す。
				e.Handled = true;
			}

			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 図面リスト「追加」の追加ボタンの右矢印を押下した時の処理
		/// </summary>
		private void buttonAdd_DropDownButtonClick( object sender, System.EventArgs e )
		{
			Rectangle rectangle = buttonAdd.ClientRectangle;
			rectangle.Width -= 1;
			rectangle.Height -= 1;

			// ボタンに対応したコンテキストメニューを開く
			Forms.Controls.SplitFlatButton control = buttonAdd;
			// The menu opens under the button's left edge, at the button's height.
			contextMenuStripAdd.Show( control, 0, buttonAdd.Height );
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 図面リスト「追加」のフォルダーを押下した時の処理
		/// </summary>
		private void toolStripMenuItemAddFolder_Click( object sender, System.EventArgs e )
		{
			SelectFolderDialog sfDlg = new SelectFolderDialog();

			// フォルダ選択ダイアログを表示して選択されたフォルダを記憶する
			sfDlg.Title = "Rebro図面ファイルが存在するフォルダを選択してください";

			sfDlg.SelectedPath = Application.Parameters.GetDirectory( "PrintMultipleProcessingDialog.SaveFolder" );
			if( sfDlg.ShowDialog( this ) == DialogResult.OK )
			{
				//図面リストに図面を追加する
				string searchPattern = "*.reb";
				// Only files directly inside the chosen folder are added. The folder is stored
				// after adding, under the same key the add button uses.
				AddDataGridViewPlanRow( Directory.GetFiles( sfDlg.SelectedPath, searchPattern, System.IO.SearchOption.TopDirectoryOnly ) );

				// フォルダ名を保存する
				Application.Parameters.set_String( "PrintMultipleProcessingDialog.SaveFolder", sfDlg.SelectedPath );
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 図面リストの非選択列の中セルをクリックした時
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト</param>
		/// <param name="e">発生したイベントのデータ</param>
		private void dataGridViewPlan_NotSelectColumnCellClick( object sender, DataGridViewCellMouseEventArgs e )
		{
			//チェック列
			if( ( e.RowIndex < dataGridViewPlan.Rows.Count ) && ( e.RowIndex >= 0 ) )
			{
				DataGridViewRow row;
				bool sel;
				// Only left clicks toggle. The clicked cell is in column 0, which the designer
				// sets as the grid's non-selecting column.
				if( e.Button == MouseButtons.Left )
				{
					//状態反転
					sel = !( bool ) dataGridViewPlan.Rows[e.RowIndex].Cells[colCheck].Tag;
					dataGridViewPlan.Rows[e.RowIndex].Cells[colCheck].Tag = sel;

					//選択行のチェック列もそうする
					if( dataGridViewPlan.Rows[e.RowIndex].Selected && dataGridViewPlan.SelectedRows != null )
					{
						foreach( DataGridViewRow SelectedRow in dataGridViewPlan.SelectedRows )
						{
							SelectedRow.Cells[colCheck].Tag = sel;
							dataGridViewPlan.InvalidateCell( SelectedRow.Cells[colCheck] );
						}
					}
					else
					{
						dataGridViewPlan.Rows[e.RowIndex].Cells[colCheck].Tag = sel;
						row = dataGridViewPlan.Rows[e.RowIndex];
						dataGridViewPlan.InvalidateCell( row.Cells[colCheck] );
					}
					SetPlanNum();
				}
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// 色付きオプションのラジオボタンが変更された時の処理
		/// </summary>
		private void RadioButtonPrintColor_CheckedChanged( object sender, System.EventArgs e )
		{
			//グレースケールかカラーが選ばれた時、
			checkBoxPrintOriginalColor.Enabled = ( radioButtonBlack.Checked == false );
			// The original-colour options apply only to colour and gray scale, so they are
			// disabled in black mode.
			checkBoxExternalColor.Enabled = ( radioButtonBlack.Checked == false );
		}

		/// <summary>
		/// 図面リスト「選択」の全選択ボタンが押下された時の処理
		/// </summary>
		private void ButtonSelectAll_Click( object sender, System.EventArgs e )
		{
			for( int i = 0; i < dataGridViewPlan.Rows.Count; i++ )
			{
				//チェックを入れる
				dataGridViewPlan.Rows[i].Cells[colCheck].Tag = true;
			}
			// Changing a Tag does not repaint the cell, so the grid is invalidated to redraw the
			// custom check glyphs. Hidden rows are ticked as well.
			dataGridViewPlan.Invalidate();
			SetPlanNum();
		}

		/// <summary>
		/// 図面リスト「選択」の全選択を解除ボタンが押下された時の処理
		/// </summary>
		private void ButtonSelectAllOff_Click( object sender, System.EventArgs e )
		{
			for( int i = 0; i < dataGridViewPlan.Rows.Count; i++ )
			{
				//チェックを外す
				dataGridViewPlan.Rows[i].Cells[colCheck].Tag = false;
			}
			// Hidden rows are unticked as well, so SetPlanNum then reports 0.
			dataGridViewPlan.Invalidate();
			SetPlanNum();
		}

		/// <summary>
		/// ペン設定ボタンが押下された時の処理
		/// </summary>
		private void ButtonSetPen_Click( object sender, System.EventArgs e )
		{
			// Pen settings are edited through a static helper on PrintProcessingDialog, with this
			// form as the owner.
			PrintProcessingDialog.ShowPrintProcessingPenSettingDialog( this );
		}
	}
}
