/*
 * Reads a spreadsheet that Excel places on the Windows clipboard in its "XML Spreadsheet" format
 * into lists of rows and columns and a style table, then lays the clipboard's Unicode text over
 * the cells. LoadFromClipboard parses the styles and the first worksheet table that has data, and
 * measures how far the text lines are shifted from the XML rows. It then clears everything, parses
 * again using that shift, and copies tab-separated text values into each cell's StringData.
 * ReadLine and SplitByTab cut the text into rows and cells, and GetCellStyleID resolves a cell's
 * style from the parsed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools {
	public class ExcelXmlSpreadsheet {

		/// <summary>
		/// Rows are kept in sheet order, and gaps left by Index attributes are filled with empty
		/// rows, so a list position is the 0-based row number.
		/// </summary>
		public List<ExcelXmlRow> Rows;
		/// <summary>
		/// Columns are kept in sheet order and padded the same way as Rows, with one entry per
		/// spanned column.
		/// </summary>
		public List<ExcelXmlColumn> Columns;
		/// <summary>
		/// Style definitions keyed by their ID attribute; a later style with the same ID replaces
		/// the earlier one.
		/// </summary>
		public Dictionary<string, ExcelXmlStyle> Styles;
		public Dictionary<string, string> IDTreeDict;
		// stylesは表示データ定義を表すデータ
		// idtreeはstyleによって参照される「style継承関係」を表す. key, value がstyleIDを表し, keyはvalue(empty strが継承元. 値が保持される)を継承するという記述
		public ExcelXmlSpreadsheet() {
			Rows = new List<ExcelXmlRow>();
			Columns = new List<ExcelXmlColumn>();
			Styles = new Dictionary<string, ExcelXmlStyle>();
			IDTreeDict = new Dictionary<string, string>();
		}

		/// <summary>
		/// Returns the width of the widest row, that is the largest Cells count among non-null
		/// rows, or 0 when there are no rows. For example, rows of 2, 5 and 3 cells give 5.
		/// </summary>
		public int ColumnCount {
			get {
				if ( Rows.Count == 0 ) {
					return 0;
				}
				ExcelXmlRow row;
				int ct = 0;
				foreach ( var item in Rows ) {
					row = item;
					if ( row != null ) {
						if ( ct < row.Cells.Count ) {
							ct = row.Cells.Count;
						}
					}
				}
				return ct;
			}
		}
		/// <summary>
		/// These come from the Table element; during loading, rows with Height 0 and columns with
		/// Width 0 fall back to these values.
		/// </summary>
		public double DefaultColumnWidth;
		public double DefaultRowHeight;
		/// <summary>
		/// The last fallback used by GetCellStyleID.
		/// </summary>
		public string DefaultStyleID;

	
		/// <summary>
		/// Returns false when the clipboard has no XML Spreadsheet data, when that data is not a
		/// MemoryStream, when the XML fails to load, when any step throws, or when the result has
		/// no rows or no cells. With second false this is the first pass: it parses, computes the
		/// text offset from that parse, wipes all state and calls itself with second true. The
		/// nested call's return value is not used, only the state it leaves behind.
		/// </summary>
		private bool LoadFromClipboard(	string saveFileName, bool second, int offset ) {
			object dataOrg = System.Windows.Forms.Clipboard.GetData("XML Spreadsheet");
			if ( dataOrg == null ) {
				return false;
			} 
			MemoryStream stream = dataOrg as MemoryStream;
			if ( stream == null ) {
				return false;
			}
			XmlDocument doc = new XmlDocument();
			// No external entities or DTDs are resolved while the clipboard XML is loaded.
			doc.XmlResolver = null;
			try {
				doc.Load( stream );
				// When a file name is given, the raw clipboard XML is saved to it; a failed save
				// also makes the load return false.
				if ( !String.IsNullOrEmpty( saveFileName ) ) {
					doc.Save( saveFileName );
				}
			}
			catch ( Exception ) {
				return false;
			}

			try {
				XmlElement xnroot = doc.DocumentElement;
				if ( xnroot == null ) {
					return false;
				}
				XmlElement xnleaf;
				XmlElement xnleaf0;
				XmlElement xnleaf1;
				bool hasData = false;
				// Only direct children named Styles or Worksheet are read; all other elements are
				// ignored.
				foreach ( XmlNode node in xnroot.ChildNodes ) {
					xnleaf = node as XmlElement;
					if ( xnleaf == null ) {
						continue;
					}
					if ( xnleaf.Name == "Styles" ) {
						foreach ( XmlNode nodel1 in xnleaf.ChildNodes ) {
							xnleaf0 = nodel1 as XmlElement;
							if ( xnleaf0 == null ) {
								continue;
							}
							if ( xnleaf0.Name == "Style" ) {
								var strID = xnleaf0.GetAttribute( "ID", xnleaf0.NamespaceURI );
								if ( string.IsNullOrEmpty( strID ) ) {
									continue;
								}
								var style = new ExcelXmlStyle();
								style.Load( xnleaf0 );
								this.Styles[strID] = style;
								// When Parent is absent, GetAttribute yields an empty string,
								// which marks the style as a root of the inheritance tree.
								var val = xnleaf0.GetAttribute( "Parent", xnleaf0.NamespaceURI );
								this.IDTreeDict[strID] = val;
							}
						}
						continue;
					}
					// Worksheets are scanned in order, and scanning stops after the first one
					// whose Table produced any Row or Column.
					if ( xnleaf.Name == "Worksheet" ) {
						foreach ( XmlNode node2 in xnleaf.ChildNodes ) {
							xnleaf0 = node2 as XmlElement;
							if ( xnleaf0 == null ) {
								continue;
							}
							if ( xnleaf0.Name == "Table" ) {
								this.DefaultColumnWidth = ValleLia.Math.StringConvert.ToDouble( xnleaf0.GetAttribute( "DefaultColumnWidth", xnleaf0.NamespaceURI ) );
								this.DefaultRowHeight = ValleLia.Math.StringConvert.ToDouble( xnleaf0.GetAttribute( "DefaultRowHeight", xnleaf0.NamespaceURI ) );
								this.DefaultStyleID = xnleaf0.GetAttribute( "StyleID", xnleaf0.NamespaceURI );
								foreach ( XmlNode nodel1 in xnleaf0.ChildNodes ) {
									xnleaf1 = nodel1 as XmlElement;
									if ( xnleaf1 == null ) {
										continue;
									}
									if ( xnleaf1.Name == "Row" ) {
										// Index is 1-based. When a row's Index converts to 0 and
										// an offset exists, the row is placed at offset+1. For
										// example, offset 2 pads two empty rows first, so the row
										// lands at position 2 and later unindexed rows simply
										// follow it.
										int stringConvert = ValleLia.Math.StringConvert.ToInt32( xnleaf1.GetAttribute( "Index", xnleaf0.NamespaceURI ) );
										if ( stringConvert == 0 && offset > 0 ) {
											stringConvert = offset + 1;
										}
										var row = new ExcelXmlRow();
										row.Load( xnleaf1 );
										if ( row.Height == 0.0 ) {
											row.Height = this.DefaultRowHeight;
										}
										// Pads with empty rows until the list holds Index-1
										// entries. For example, Index 5 after 2 rows adds 2 blank
										// rows and the row ends up at position 4; an Index at or
										// below the current count just appends.
										while ( stringConvert != 0 && stringConvert - 1 > this.Rows.Count ) {
											this.Rows.Add( new ExcelXmlRow() );
										}
										this.Rows.Add( row );
										hasData = true;
									}
									else if ( xnleaf1.Name == "Column" ) {
										int index = ValleLia.Math.StringConvert.ToInt32( xnleaf1.GetAttribute( "Index", xnleaf0.NamespaceURI ) );
										// Uses the same 1-based padding as rows but has no offset
										// case, so an Index of 0 simply appends.
										while ( index - 1 > this.Columns.Count ) {
											this.Columns.Add( new ExcelXmlColumn() );
										}
										var col = new ExcelXmlColumn();
										col.StyleID = xnleaf1.GetAttribute( "StyleID", xnleaf0.NamespaceURI );
										double width = ValleLia.Math.StringConvert.ToDouble( xnleaf1.GetAttribute( "Width", xnleaf0.NamespaceURI ) );
										col.Width = width;
										if ( width == 0.0 ) {
											col.Width = this.DefaultColumnWidth;
										}
										this.Columns.Add( col );
										// Span n adds n more columns that copy only the width, so
										// Span 2 yields three columns in total.
										int span = ValleLia.Math.StringConvert.ToInt32( xnleaf1.GetAttribute( "Span", xnleaf0.NamespaceURI ) );
										for ( int i = 0; i < span; i++ ) {
											var up2 = new ExcelXmlColumn();
											up2.Width = col.Width;
											this.Columns.Add( up2 );
										}
										hasData = true;
									}
								}
							}
							// Stops reading the Worksheet's remaining children once a Table has
							// yielded data.
							if ( hasData ) {
								break;
							}
						}
						if ( hasData ) {
							break;
						}
					}
				}
				// The offset must be computed from the first-pass rows before they are cleared, so
				// this order matters.
				if ( second == false ) {
					int csvOffset = GetFromClipboardCSVOffset();
					this.Rows.Clear();
					this.Columns.Clear();
					this.Styles.Clear();
					this.IDTreeDict.Clear();
					this.LoadFromClipboard( saveFileName, true, csvOffset );
				} else {
					LoadFromClipboardCSV();
				}
			} catch ( Exception ) {
				return false;
			}
			// This is checked after both passes, on the state the second pass left behind.
			if ( Rows.Count == 0 || ColumnCount == 0 ) {
				return false;
			}
			return true;
		}

		public bool LoadFromClipboard( string saveFileName ) {
			return LoadFromClipboard( saveFileName, false, 0 );
		}
		public bool LoadFromClipboard() {
			return LoadFromClipboard( null, false, 0 );
		}
		/// <summary>
		/// Resolves the style in order of precedence: the cell's own StyleID, then the row's, then
		/// the column's, then the table default, and otherwise an empty string. A row or column
		/// index past the end skips that level.
		/// </summary>
		public string GetCellStyleID( int row, int col ) {
			if ( row < this.Rows.Count && col < this.Rows[row].Cells.Count ) {
				string styleID = this.Rows[row].Cells[col].StyleID;
				if ( !String.IsNullOrEmpty( styleID ) ) {
					return styleID;
				}
			}
			if ( row < this.Rows.Count ) {
				string styleID = this.Rows[row].StyleID;
				if ( !String.IsNullOrEmpty( styleID ) ) {
					return styleID;
				}
			}
			if ( col < this.Columns.Count ) {
				string styleID = this.Columns[col].StyleID;
				if ( !String.IsNullOrEmpty( styleID ) ) {
					return styleID;
				}
			}
			if ( !String.IsNullOrEmpty( this.DefaultStyleID ) ) {
				return this.DefaultStyleID;
			}
			return "";
		}

		// colorText expression : # 3byteHexValue ( #RRGGBB )
		public static Color GetColor( string colorText ) {
			// Only exactly seven characters beginning with '#' are parsed; anything else returns
			// the default Color, whose IsEmpty is true. Non-hex digits make int.Parse throw a
			// FormatException. For example, "#FF8000" gives red 255, green 128 and blue 0.
			Color color = new Color();
			if ( !String.IsNullOrEmpty( colorText ) ) {
				if ( ( colorText.Length == 7 ) && ( colorText[0] == '#' ) ) {
					int red = int.Parse( colorText.Substring( 1, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
					int blue;
					int green = int.Parse( colorText.Substring( 3, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
					blue = int.Parse( colorText.Substring( 5, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
					color = Color.FromArgb( red, green, blue );
				}
			}
			return color;
		}

		/// <summary>
		/// Lays the clipboard Unicode text over the parsed rows: text line n sets the StringData of
		/// row n, cell by cell. Returns false when there is no text or when anything throws.
		/// </summary>
		private bool LoadFromClipboardCSV() {
			try {
				object text = System.Windows.Forms.Clipboard.GetData( System.Windows.Forms.DataFormats.UnicodeText );
				if ( text == null ) {
					return false;
				}
				StringReader reader = new StringReader( text.ToString() );
				int rowIndex = 0;
				string line = null;
				while ( ( line = this.ReadLine( reader ) ) != null ) {
					// Missing rows are added with a copy of the last row's height and style, so
					// rows past the XML data look like the row above them.
					while ( rowIndex > this.Rows.Count - 1 ) {
						var up1 = new ExcelXmlRow();
						if ( Rows.Count > 0 ) {
							up1.Height = this.Rows[this.Rows.Count - 1].Height;
							up1.StyleID = this.Rows[this.Rows.Count - 1].StyleID;
						}
						this.Rows.Add( up1 );
					}
					if ( !string.IsNullOrEmpty( line ) ) {
						List<string> array = this.SplitByTab( line );
						if ( array != null ) {
							if ( array.Count > 0 ) {
								for ( int i = 0; i < array.Count; i++ ) {
									// Cells are padded with nulls up to column i, and only slots
									// still null get a new cell, so existing cells keep their
									// style and only their text changes.
									while ( i > this.Rows[rowIndex].Cells.Count - 1 ) {
										this.Rows[rowIndex].Cells.Add( null );
									}
									if ( this.Rows[rowIndex].Cells[i] == null ) {
										this.Rows[rowIndex].Cells[i] = new ExcelXmlCell();
									}
									this.Rows[rowIndex].Cells[i].StringData = array[i];
								}
							}
						}
					}
					// The index advances even on empty lines, which keeps text lines aligned with
					// row positions.
					++rowIndex;
				}
				// Rows beyond the last text line keep their cells, but their text is cleared.
				while ( rowIndex < this.Rows.Count ) {
					for ( int j = 0; j < this.Rows[rowIndex].Cells.Count; j++ ) {
						if ( this.Rows[rowIndex].Cells[j] != null ) {
							string Data = "";
							this.Rows[rowIndex].Cells[j].StringData = Data;
						}
					}
					++rowIndex;
				}
				return true;
			} catch ( Exception ) {
				return false;
			}
		}

		private int GetFromClipboardCSVOffset() {
			try {
				object text = System.Windows.Forms.Clipboard.GetData( System.Windows.Forms.DataFormats.UnicodeText );
				if ( text == null ) {
					return 0;
				}
				StringReader reader = new StringReader( text.ToString() );
				int startRowIndex = 0;
				startRowIndex = 0;
				for ( startRowIndex = 0; startRowIndex < this.Rows.Count; startRowIndex++ ) {
					bool isContain = false;
					if ( this.Rows[startRowIndex] != null && this.Rows[startRowIndex].Cells != null ) {
						foreach ( ExcelXmlCell item in this.Rows[startRowIndex].Cells ) {
							if ( item != null && !string.IsNullOrEmpty( item.StringData ) ) {
								isContain = true;
								break;
							}
						}
						if ( isContain ) {
							break;
						}
					}
				}
				int rowIndex = -startRowIndex;
				string line = null;
				bool stringExists = false;
				while ( ( line = ReadLine( reader ) ) != null ) {
					if ( !string.IsNullOrEmpty( line ) ) {
						List<string> array = SplitByTab( line );
						if ( array != null ) {
							if ( array.Count > 0 ) {
								for ( int i = 0; i < array.Count; i++ ) {
									// Leading empty fields are skipped; the first non-empty field
									// ends the count at this line.
									if ( stringExists == false && string.IsNullOrEmpty( array[i] ) ) {
										continue;
									} 
									if ( startRowIndex >= 0 && startRowIndex < this.Rows.Count ) {
										stringExists = true;
										break;
									}
								}
								if ( stringExists == true ) {
									break;
								}
							}
						}
					}
					++rowIndex;
				}
				return rowIndex;
			} catch ( Exception ) {
				return 0;
			}
		}

		/// <summary>
		/// Reads one logical line. CR LF ends the line, while a lone LF stays inside it, as in
		/// multi-line cell text: "a\nb\r\nc" yields "a\nb" and then "c". A single CR is dropped,
		/// but a second CR in a row is kept. Returns null only when no characters remain, and an
		/// empty string for a bare CR LF.
		/// </summary>
		private string ReadLine( StringReader reader ) {
			StringBuilder newLine = null;
			int ch;
			bool ignoreNewLine = false;
			while ( ( ch = reader.Read() ) >= 0 ) {
				if ( newLine == null ) {
					newLine = new StringBuilder();
				}
				if ( ch == '\r' ) {
					if ( ignoreNewLine ) {
						newLine.Append( '\r' );
					} else {
						ignoreNewLine = true;
					}
				} else if ( ch == '\n' ) {
					if ( ignoreNewLine ) {
						break;
					}
					newLine.Append( '\n' );
				} else {
					ignoreNewLine = false;
					newLine.Append( (char) ch );
				}
			}
			if ( newLine != null ) {
				return newLine.ToString();
			}
			return null;
		}

		/// <summary>
		/// Splits on tabs. A field that contains LF and is wrapped in double quotes has its outer
		/// quotes removed and doubled quotes collapsed, so "x LF y""z" becomes x LF y"z. Fields
		/// without LF keep their quotes.
		/// </summary>
		private List<string> SplitByTab( string line ) {
			var arr0 = line.Split( '\t' );
			var arr = new List<string>();
			for ( int i = 0; i < arr0.Length; i++ ) {
				string now = arr0[i];
				if ( now.Contains( "\n" ) ) {
					if ( now.StartsWith( "\"" ) && now.EndsWith( "\"" )) {
						now = now.Substring( 1, now.Length - 2 );
						now = now.Replace( "\"\"", "\"" );
					}
				}
				arr.Add( now );
			}
			return arr;
		}
#region enums_pub
		public enum OsLanguageType {
			Japanese = 0x0, 
			English = 0x1, 
			SimplifiedChinese = 0x2, 
			TraditionalChinese = 0x3, 
		}
#endregion
	}

	public class ExporterFontInfo {
		public string FamilyName;
		public float Size;
		public System.Drawing.FontStyle FontStyle;
		public System.Drawing.StringFormat StringFormat;
	}

	public class ExporterTextInfo {
		public string Text;
		public System.Drawing.PointF[] Points;
		public System.Drawing.RectangleF[] Ranges;
		public System.Drawing.Drawing2D.Matrix Matrix;
	}
} // end of namespace
