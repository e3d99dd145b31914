/*
 * A RichTextBox subclass that shows text mixed with link segments, and keeps five parallel
 * StringCollections (link names, entity IDs, property IDs, parameter types, values) with one entry
 * per segment; a non-null link name marks a link. The StringFormat setter splits a serialized
 * string with StringConvert.DivStringFormat, writes the text, and styles each link bold,
 * underlined and protected. Reads first call ChangedBuffer, which parses the control's Rtf with
 * DivideRtf into protected and plain pieces and reconciles the collections with them. The
 * isChanged flag says the screen may differ from the buffer, and isInitProp mutes the text and
 * selection overrides while the control writes to itself. Key, caret and mouse handling keeps the
 * caret out of links, unlinks links hit by Backspace or Delete, and raises LinkParameterClicked on
 * a click inside a link.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;


namespace ValleLia.Forms.Controls
{
	#region TextLinkBox
	/// <summary>
	/// テキストリンクファイルを表示するボックス
	/// </summary>
	public class TextLinkBox : RichTextBox
	{
		#region メンバー変数
		/// <summary>
		/// Only read and written through the NotLink property; nothing else in this class consults
		/// it.
		/// </summary>
		private bool notLink;
		/// <summary>
		/// Shared by all instances and indexed by the number after \fcharset in the Rtf font table;
		/// slots not filled stay null. A charset number of 1400 or more makes DivideRtf throw, and
		/// ChangedBuffer then leaves the buffer unchanged.
		/// </summary>
		private static string[] charset;
		/// <summary>
		/// True while the control changes its own text or selection, so OnTextChanged and
		/// OnSelectionChanged skip their work and do not mark the buffer changed.
		/// </summary>
		private bool isInitProp;
		/// <summary>
		/// Set by user edits; ChangedBuffer reparses the Rtf only while this is true and clears it
		/// afterwards.
		/// </summary>
		private bool isChanged;
		/// <summary>
		/// Caret position recorded after the last alignment; AlignmentCursorPosition compares
		/// against it to decide which way to push the caret out of a link.
		/// </summary>
		private int selectStartBackup;
		/// <summary>
		/// Serialized form last set through StringFormat or rebuilt by ChangedBuffer; the
		/// StringFormat getter returns it when addBrace is false.
		/// </summary>
		private string resBackUp;
		/// <summary>
		/// The five collections are parallel and always change together, so index i in each
		/// describes the same segment; a null entry here means segment i is plain text.
		/// </summary>
		private StringCollection textLinkNames;
		private StringCollection textEntityIDs;
		private StringCollection textPropertyIDs;
		private StringCollection textParameterTypes;
		private StringCollection textValues;
		/// <summary>
		/// When true, link values are displayed wrapped in square brackets and the brackets are
		/// stripped again when StringFormat is read.
		/// </summary>
		private bool addBrace;
		private bool nonAltEnter;
		/// <summary>
		/// Static, so every TextLinkBox shares one remembered IME mode across focus changes.
		/// </summary>
		private static System.Windows.Forms.ImeMode lastImeMode = ImeMode.Off;
		/// <summary>
		/// Null while events are not suspended; otherwise holds the (event key, handler) pairs that
		/// SuspendEvents removed from Events.
		/// </summary>
		private List<(object, Delegate)> delegateList;
		#endregion

		#region パブリック変数
		/// <summary>
		/// 現在リンクエリアの添え字
		/// </summary>
		public int onLinkIndex;
		/// <summary>
		/// リンクIDを取得または設定されます。
		/// </summary>
		public UInt32 onLinkEntityID;
		/// <summary>
		/// リンクプロパティIDを取得または設定されます。
		/// </summary>
		public string onLinkPropertyID;
		/// <summary>
		/// リンクパラメータータイプを取得または設定されます。
		/// </summary>
		public string onLinkParameterType;
		#endregion

		#region イベント
		/// <summary>
		/// リンクパラメーターがクリックされたときに発生します。
		/// </summary>
		public event EventHandler LinkParameterClicked;
		/// <summary>
		/// LinkParameterClicked イベントの実行
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnLinkParameterClicked(EventArgs e)
		{
			if (LinkParameterClicked != null)
				LinkParameterClicked(this, e);
		}
		#endregion

		#region コンストラクター
		/// <summary>
		/// TextLinkBoxクラスの新しいインスタンスを生成します。
		/// </summary>
		public TextLinkBox()
		{
			// Stays false if any step below throws, so the finally block disposes the half-built
			// control.
			bool isInit = false;

			try
			{
				LanguageOption = RichTextBoxLanguageOptions.DualFont;
				// Only the first instance fills the shared table; later instances reuse it.
				if (charset == null)
				{
					// Sized so the highest index assigned below, 1361, fits.
					charset = new string[1400];
					charset[0] = "charset0";
					charset[1] = "UNICODE";
					charset[128] = "charset128";
					charset[129] = "euc-kr";
					charset[134] = "gb2312";
					charset[136] = "big-5";
					charset[161] = "windows-1253";
					charset[437] = "IBM437";
					charset[708] = "ASMO-708";
					charset[720] = "DOS-720";
					charset[850] = "ibm850";
					charset[852] = "ibm852";
					charset[860] = "IBM860";
					charset[862] = "DOS-862";
					charset[863] = "IBM863";
					charset[864] = "IBM864";
					charset[865] = "IBM865";
					charset[866] = "cp866";
					charset[874] = "windows-874";
					charset[932] = "shift_jis";
					charset[1250] = "windows-1250";
					charset[1251] = "windows-1251";
					charset[1252] = "Windows-1252";
					charset[1253] = "windows-1253";
					charset[1254] = "windows-1254";
					charset[1255] = "windows-1255";
					charset[1256] = "windows-1256";
					charset[1257] = "windows-1257";
					charset[1258] = "windows-1258";
					charset[1361] = "Johab";
				}

				// Starts as changed so the first read of StringFormat parses whatever the control
				// holds.
				this.isChanged = true;
				this.resBackUp = "";
				this.textLinkNames = new StringCollection();
				this.textEntityIDs = new StringCollection();
				this.textPropertyIDs = new StringCollection();
				this.textParameterTypes = new StringCollection();
				this.textValues = new StringCollection();
				this.isInitProp = false;
				this.SelectionFont = Font;
				this.DetectUrls = false;
				this.AutoWordSelection = false;

				isInit = true;
			}
			finally
			{
				if (isInit == false)
				{
					this.Dispose();
				}
			}
		}
		#endregion

		/// <summary>
		/// 表示している文章の左上の位置(スクロール位置)を取得、設定します。
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public unsafe Point ScrollPosition
		{
			get
			{
				const uint EM_GETSCROLLPOS = 0x4DD;
				Point point = Point.Empty;
				// Passes the address of the local Point so the window fills it; without a handle
				// the property returns Point.Empty.
				if (IsHandleCreated) global::Module1.SendMessageW((global::HWND__*)Handle.ToPointer(), EM_GETSCROLLPOS, 0ul, (long)&point);
				return point;
			}
			set
			{
				const uint EM_SETSCROLLPOS = 0x4DE;
				Point point = value;
				// Without a window handle the new position is dropped.
				if (IsHandleCreated) global::Module1.SendMessageW((global::HWND__*)Handle.ToPointer(), EM_SETSCROLLPOS, 0ul, (long)&point);
			}
		}
		#region パブリック プロパティ
		/// <summary>
		/// テキストと、テキストリンクをつなげた文字列を取得/設定するプロパティです。
		/// </summary>
		public string StringFormat
		{
			#region getter
			get
			{
				// Brings the collections in line with the user's edits before serializing.
				this.ChangedBuffer();
				// Strips the first and last character of each link value longer than two
				// characters: "[abc]" becomes "abc", while "[]" is passed through unchanged.
				if (this.addBrace)
				{
					int i;
					StringCollection texts = new StringCollection();
					for (i = 0; i < this.textValues.Count; i++)
					{
						texts.Add(this.textValues[i]);
						if (this.textLinkNames[i] != null &&
							string.IsNullOrEmpty(this.textValues[i]) == false && this.textValues[i].Length > 2)
						{
							int len = this.textValues[i].Length - 2;
							texts[i] = this.textValues[i].Substring(1, len);
						}
					}
					return ValleLia.Math.StringConvert.JoinStringFormat(this.textLinkNames,
						this.textEntityIDs,
						this.textPropertyIDs,
						this.textParameterTypes,
						texts);
				}
				else
				{
					// Without brackets the cached string is already current, since ChangedBuffer
					// rebuilt it if anything had changed.
					return this.resBackUp;
				}
			}
			#endregion

			#region setter
			set
			{
				if (value == null)
					value = "";

				// Empties both the control and the collections before DivStringFormat is handed
				// them.
				this.ClearText();
				ValleLia.Math.StringConvert.DivStringFormat(value,
					this.textLinkNames,
					this.textEntityIDs,
					this.textPropertyIDs,
					this.textParameterTypes,
					this.textValues);
				int i;
				if (this.addBrace)
				{
					// Only non-empty link values get brackets; an empty link stays empty.
					for (i = 0; i < this.textValues.Count; i++)
					{
						if (this.textLinkNames[i] != null &&
							string.IsNullOrEmpty(this.textValues[i]) == false)
						{
							string brace1 = "[";
							string brace2 = "]";
							this.textValues[i] = brace1 + this.textValues[i] + brace2;
						}
					}
				}
				// Keeps the Text and selection writes below from marking the buffer changed or
				// running the caret and click logic.
				this.isInitProp = true;
				for (i = 0; i < this.textValues.Count; i++)
				{
					string trv = this.textValues[i];
					this.Text += trv;
				}

				// Positions are computed with GetLength, which counts CRLF as one character.
				// Example: segments "ab", "[x]", "c" select the link at 2 with length 3.
				int selectEnd = 0;
				for (i = 0; i < this.textValues.Count; i++)
				{
					string tr = this.textValues[i];
					int changeSelectStart = selectEnd;
					selectEnd = selectEnd + GetLength(tr);
					// Zero-length links are not styled, since there is no text to select.
					if (this.textLinkNames[i] != null && changeSelectStart < selectEnd)
					{
						this.Select(changeSelectStart, (selectEnd - changeSelectStart));
						System.Drawing.Color cSelectionColor = System.Drawing.SystemColors.HotTrack;
						this.SelectionColor = cSelectionColor;
						this.SelectionFont = new System.Drawing.Font(this.Font,
							System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
						// Protection stops the user from editing inside the link, and it is the
						// \protect marker that DivideRtf later looks for.
						this.SelectionProtected = true;
					}
				}
				// Leaves the caret at the end with no selection.
				this.Select(this.TextLength, 0);

				this.isChanged = false;
				// Stores the string as given, before any brackets were added.
				this.resBackUp = value;
				this.isInitProp = false;
				this.selectStartBackup = this.SelectionStart;

				string rtf1 = " = ";
				string rtfLF = "\r\n";
				string rtfCR = "↓";
				// Debug log of the resulting Rtf, with each line break shown as an arrow.
				Application.Message.Debug("TextLinkBox", rtf1 + this.Rtf.Replace(rtfLF, rtfCR));
			}
			#endregion
		}
		/// <summary>
		/// setStringに渡す文字列を、置換文字列で括るかどうかを取得/設定するプロパティです。
		/// </summary>
		public bool AddBrace
		{
			#region getter
			get
			{
				return this.addBrace;
			}
			#endregion

			#region setter
			set
			{
				this.addBrace = value;
			}
			#endregion
		}
		public bool NotLink
		{
			#region getter
			get
			{
				return notLink;
			}
			#endregion

			#region setter
			set
			{
				this.notLink = value;
			}
			#endregion
		}
		/// <summary>
		/// 取得/設定するプロパティです。
		/// </summary>
		public bool NonAltEnter
		{
			#region getter
			get
			{
				return nonAltEnter;
			}
			#endregion

			#region setter
			set
			{
				this.nonAltEnter = value;
			}
			#endregion
		}
		#endregion

		#region メソッド

		#region バッファ関連
		/// <summary>
		/// バッファの内容を更新します。
		/// </summary>
		private void ChangedBuffer()
		{
			int i;
			StringCollection texts = null;
			List<bool> isProtected = null;
			bool isProt;
			string text;
			// Nothing is parsed unless an edit has happened since the buffer was last
			// synchronized.
			if (this.isChanged)
			{
				this.isInitProp = true;
				// Merges adjacent plain entries and drops an empty trailing one first, so the
				// buffer alternates like the pieces DivideRtf produces.
				this.CheckedBuffer();
				texts = new StringCollection();
				isProtected = new List<bool>();
				try
				{
					// Any exception while parsing leaves the control and the buffer as they are.
					this.DivideRtf(ref texts, ref isProtected);
				}
				catch (Exception)
				{
					// Returns with isChanged still true, so the next call tries the parse again.
					texts.Clear();
					isProtected.Clear();
					this.isInitProp = false;
					return;
				}
				if (texts.Count == 0)
					this.ClearText();

				// Compares buffer entries with parsed pieces pairwise and stops at the shorter
				// list. When both are links but their texts differ, the buffered value is kept.
				for (i = 0; i < this.textValues.Count; i++)
				{
					if (i >= texts.Count)
						break;
					string trv = this.textValues[i];
					text = texts[i];
					bool islk = (this.textLinkNames[i] != null);
					isProt = isProtected[i];
					if (trv != text || islk != isProt)
					{
						if (islk == false)
						{
							// A plain entry facing a protected piece is dropped, and i-- makes the
							// next buffer entry be compared with this same piece.
							if (isProt)
							{
								this.textLinkNames.RemoveAt(i);
								this.textEntityIDs.RemoveAt(i);
								this.textPropertyIDs.RemoveAt(i);
								this.textParameterTypes.RemoveAt(i);
								this.textValues.RemoveAt(i);
								i--;
							}
							else
							{
								// Both plain but different text: the entry takes the piece's text
								// and loses any metadata.
								this.textLinkNames[i] = null;
								this.textEntityIDs[i] = null;
								this.textPropertyIDs[i] = null;
								this.textParameterTypes[i] = null;
								this.textValues[i] = text;
							}
						}
						else if (isProt == false)
						{
							// A buffered link facing a plain piece gets a plain entry inserted
							// before it, so the link is compared with the next piece.
							this.textLinkNames.Insert(i, null);
							this.textEntityIDs.Insert(i, null);
							this.textPropertyIDs.Insert(i, null);
							this.textParameterTypes.Insert(i, null);
							this.textValues.Insert(i, text);
						}
					}
				}

				// Appends exactly one plain entry holding the last piece when the buffer came up
				// short.
				if (this.textValues.Count < texts.Count)
				{
					this.textLinkNames.Add(null);
					this.textEntityIDs.Add(null);
					this.textPropertyIDs.Add(null);
					this.textParameterTypes.Add(null);
					int idxLast = texts.Count - 1;
					this.textValues.Add(texts[idxLast]);
				}
				// Drops trailing entries until the buffer has as many entries as there are pieces.
				if (this.textValues.Count > texts.Count)
				{
					do
					{
						int l = this.textValues.Count - 1;
						this.textLinkNames.RemoveAt(l);
						this.textEntityIDs.RemoveAt(l);
						this.textPropertyIDs.RemoveAt(l);
						this.textParameterTypes.RemoveAt(l);
						this.textValues.RemoveAt(l);
					} while (this.textValues.Count > texts.Count);
				}

				this.CheckedBuffer();

				// Rebuilds the cached serialized string from the reconciled buffer.
				this.resBackUp = ValleLia.Math.StringConvert.JoinStringFormat(this.textLinkNames,
					this.textEntityIDs,
					this.textPropertyIDs,
					this.textParameterTypes,
					this.textValues);
				this.isChanged = false;
				this.isInitProp = false;
				// Errors while writing the debug log are ignored.
				try
				{

					string rtf = "\n\n RTF = \n";
					Application.Message.Debug("TextLinkBox", rtf + this.Rtf);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// 現在リンクエリア内かどうかを検査したのち、添え字を取得します。
		/// </summary>
		/// <param name="selectPosition">開始位置</param>
		/// <param name="includeEdge">包含するか</param>
		/// <returns>添え字</returns>
		private int GetLinkIndex(int selectPosition, bool includeEdge)
		{
			// Returns the index of the link segment that holds the position, or -1. Without
			// includeEdge the position must lie strictly inside: for "ab" then link "xyz" spanning
			// 2..5, position 3 gives 1, while 2 and 5 give -1. With includeEdge the start edge
			// counts too.
			int i;
			int linkSPos = 0;
			for (i = 0; i < this.textLinkNames.Count; i++)
			{
				bool isLink = (this.textLinkNames[i] != null);
				int oldSelectEnd = linkSPos;
				linkSPos += GetLength(this.textValues[i]);
				if (isLink)
				{
					if (includeEdge == false)
					{
						if (oldSelectEnd < selectPosition &&
							selectPosition < linkSPos)
						{
							return i;
						}
					}
					else
					{
						if (oldSelectEnd > selectPosition)
							return -1;
						if (selectPosition < linkSPos)
							return i;
					}
				}
				// Segments are in text order, so once a segment begins past the position no later
				// one can contain it.
				if (selectPosition < oldSelectEnd)
					return -1;
			}
			return -1;
		}
		/// <summary>
		/// キー割り込みイベント
		/// </summary>
		/// <param name="keyCode"></param>
		private void OnKeyDownRemove(Keys keyCode)
		{
			// Finds the link segments that the pending Backspace or Delete would touch and turns
			// them into plain text, widening the selection over them so the key's normal handling
			// removes each link whole.
			this.ChangedBuffer();
			int lastChangeEnd;
			bool isChange = false;

			int selectStart = this.SelectionStart;
			int selectRange = this.SelectionLength + this.SelectionStart;
			int oldPos = 0;
			int linkSPos = selectStart;
			int linkSEnd = selectRange;
			for (int i = 0; i < this.textLinkNames.Count; i++)
			{
				bool isLink = (this.textLinkNames[i] != null);
				lastChangeEnd = oldPos;
				oldPos = oldPos + GetLength(this.textValues[i]);
				// Plain segments and empty links are never affected.
				if (oldPos == lastChangeEnd || isLink == false)
					continue;
				if (selectStart != selectRange)
				{
					// With a selection, a link is affected if it lies fully inside the selection,
					// contains the selection start, or contains the selection end.
					if ((selectStart > lastChangeEnd || oldPos > selectRange) &&
						(lastChangeEnd > selectStart || selectStart >= oldPos) &&
						(lastChangeEnd >= selectRange || selectRange > oldPos))
					{
						continue;
					}
				}
				else
				{
					// With only a caret, a link is affected if the caret is strictly inside it, at
					// its start for Delete, or at its end for Backspace. Example: link 2..5, caret
					// 5, Backspace selects 2..5.
					if ((lastChangeEnd >= selectStart || selectRange >= oldPos) &&
						(lastChangeEnd != selectStart || keyCode != Keys.Delete) &&
						(oldPos != selectRange || keyCode != Keys.Back))
					{
						continue;
					}
				}
				isChange = true;
				// Only the link name is cleared, which is enough for later passes to treat the
				// segment as plain.
				this.textLinkNames[i] = null;
				// Grows the range to cover every affected link.
				if (linkSPos > lastChangeEnd)
					linkSPos = lastChangeEnd;
				if (linkSEnd < oldPos)
					linkSEnd = oldPos;
			}
			if (isChange)
			{
				this.SelectionStart = linkSPos;
				this.SelectionLength = linkSEnd - linkSPos;

				// Unprotects and restyles the range as plain text so the control allows the
				// deletion.
				this.SelectionProtected = false;
				System.Drawing.Color color = System.Drawing.Color.Black;
				this.SelectionColor = color;
				this.SelectionFont = this.Font;
			}
		}

		/// <summary>
		/// TextLinkBoxクラスのRtf文字列を､置換文字列の記されている部分とそうでない部分に分割します｡
		/// </summary>
		/// <param name="textArr">テキストデータ</param>
		/// <param name="isProtectedArr">置換文字列部分ならtrue, 置換文字列で無い部分ならfalse</param>
		private void DivideRtf(
			ref StringCollection textArr,
			ref List<bool> isProtectedArr)
		{
			string cut;
			int rtfPos;
			string char1;
			string char2;
			int index1;
			string charCut;
			int index;
			bool isFont;
			string rtfTemp;
			int rtfCharset;
			bool nextSpace;
			int lineStart;
			string rtfLinkName;
			int textItemStart;
			bool onLink;
			bool addChar;

			// An Rtf without \protect holds no link: the text is one plain piece. (Mono's RichTextBox
			// writes no \protect, and its Rtf has lines of its own form that the split below misreads.)
			if (this.Rtf.IndexOf("\\protect") < 0)
			{
				textArr.Add(this.Text);
				isProtectedArr.Add(false);
				return;
			}

			// Cuts the Rtf into lines that each keep their closing CRLF; text after the last CRLF
			// is not kept.
			StringCollection rtfLines = new StringCollection();
			rtfPos = 0;
			string q = this.Rtf;
			while (rtfPos < q.Length)
			{
				lineStart = q.IndexOf("\r\n", rtfPos);
				if (lineStart < 0)
					break;
				lineStart = lineStart + 2;
				string textxx;
				if (q.Length > lineStart)
				{
					textxx = q.Substring(rtfPos, lineStart - rtfPos);
				}
				else
				{
					textxx = q.Substring(rtfPos);
				}
				rtfLines.Add(textxx);
				rtfPos = lineStart;
				string rtf1 = " = ";
				Application.Message.Debug("TextLinkBox", rtf1 + textxx.Replace("\r\n", "↓"));
			}

			// Pass one: lines starting with "{\" are header lines from which font charsets are
			// gathered in order f0, f1 and so on; the first line starting with "}" ends the body;
			// every other line is split at \protect markers.
			onLink = false;
			List<string> rtfFonts = new List<string>();
			isFont = false;
			for (lineStart = 0; lineStart < rtfLines.Count; lineStart++)
			{
				string line = rtfLines[lineStart];
				if (line.IndexOf("{\\") == 0)
				{
					rtfPos = 0;
					rtfCharset = 0;
					while (rtfPos < line.Length)
					{
						// Each font entry runs from "{\f" plus the next expected number to the
						// following ";}". The loop stops at the first entry that is out of order
						// or missing.
						int start = line.IndexOf("{\\f" + rtfCharset, rtfPos);
						rtfPos = line.IndexOf(";}", rtfPos);
						if (start < 0 || rtfPos < 0 || start >= rtfPos)
							break;

						int index2 = -1;
						index = line.IndexOf("\\fcharset", start);
						if (index >= 0)
							index2 = line.IndexOf(" ", index);
						// Uses the number after \fcharset when it lies inside this entry;
						// otherwise the font counts as charset 0.
						if (start <= index && index < index2 && index2 <= rtfPos)
						{
							rtfTemp = line.Substring(index + 9, index2 - index - 9);
							rtfFonts.Add(charset[int.Parse(rtfTemp)]);
						}
						else
						{
							rtfFonts.Add(charset[0]);
						}
						rtfPos++;
						rtfCharset++;
					}
				}
				else
				{
					if (line.IndexOf("}") == 0)
						break;

					rtfPos = 0;
					if (0 < line.Length)
					{
						while (true)
						{
							rtfTemp = "\\protect";
							// Outside a link the next marker to look for is \protect, inside one
							// it is \protect0; the text before the marker becomes a piece.
							if (onLink)
							{
								rtfTemp = rtfTemp + "0";
							}
							if (rtfPos == 0)
							{
								index1 = 0;
							}
							else
							{
								index1 = rtfPos + 1;
							}

							index1 = line.IndexOf(rtfTemp, index1);
							if (index1 < 0)
								break;

							rtfTemp = line.Substring(rtfPos, index1 - rtfPos);
							if (onLink)
							{
								// isFont means a protected run was left open across a \par line
								// break, so its closing text is appended to that piece and the
								// piece is flagged protected.
								if (isFont)
								{
									index = textArr.Count - 1;
									textArr[index] = textArr[index] + rtfTemp;
									index = isProtectedArr.Count - 1;
									isProtectedArr[index] = true;
								}
								else
								{
									textArr.Add(rtfTemp);
									isProtectedArr.Add(onLink);
								}
								isFont = false;
								onLink = false;
							}
							else
							{
								textArr.Add(rtfTemp);
								isProtectedArr.Add(false);
								onLink = true;
							}
							rtfPos = index1;
						}

						bool lineDone = false;
						// A link still open at the end of a line is saved up to its \par and then
						// continued on the next line through isFont.
						if (onLink)
						{
							if (rtfPos == 0)
							{
								index1 = 0;
							}
							else
							{
								index1 = rtfPos + 1;
							}
							index1 = line.IndexOf("\\par\r\n", index1);
							if (index1 >= 0)
							{
								cut = line.Substring(rtfPos, index1 - rtfPos);
								if (isFont)
								{
									index = textArr.Count - 1;
									rtfTemp = "\r\n";
									textArr[index] = textArr[index] + cut + rtfTemp;
								}
								else
								{
									textArr.Add(cut);
									isProtectedArr.Add(false);
									isFont = true;
								}
								lineDone = true;
							}
							else
							{
								onLink = false;
								isFont = false;
							}
						}

						// The rest of the line, or the whole line when it holds no marker, becomes
						// a plain piece.
						if (lineDone == false)
						{
							rtfTemp = line.Substring(rtfPos);
							textArr.Add(rtfTemp);
							isProtectedArr.Add(false);
						}
					}
				}
			}

			System.Text.Encoding utf16 = System.Text.Encoding.Unicode;
			System.Text.Encoding sjis = System.Text.Encoding.GetEncoding("Shift_JIS");
			int fontIndex = 0;
			for (rtfPos = 0; rtfPos < textArr.Count; rtfPos++)
			{
				char1 = textArr[rtfPos];
				rtfTemp = "";
				nextSpace = false;
				for (lineStart = 0; lineStart < char1.Length; lineStart++)
				{
					charCut = char1.Substring(lineStart, 1);
					cut = "";
					textItemStart = lineStart + 1;
					if (textItemStart < char1.Length)
					{
						cut = char1.Substring(textItemStart, 1);
					}
					if (charCut == "\\")
					{
						if (cut == "\\" || cut == "{" || cut == "}")
						{
							lineStart = textItemStart;
							charCut = char1.Substring(lineStart, 1);
							nextSpace = false;
							addChar = true;
						}
						else if (cut == "r" || cut == "l")
						{
							cut = char1.Substring(textItemStart, 6);
							rtfLinkName = char1.Substring(textItemStart, 7);
							char2 = char1.Substring(textItemStart, 9);
							string char3 = char1.Substring(textItemStart, 10);
							addChar = true;
							// The control word's delimiting space, if present, is skipped along
							// with it.
							if ("rquote" == cut)
							{
								charCut = "’";
								if ((cut + " ") == rtfLinkName)
								{
									lineStart = lineStart + 7;
								}
								else
								{
									lineStart = lineStart + 6;
								}
								nextSpace = false;
							}
							else if ("rdblquote" == char2)
							{
								charCut = "”";
								if ((char2 + " ") == char3)
								{
									lineStart = lineStart + 10;
								}
								else
								{
									lineStart = lineStart + 9;
								}
								nextSpace = false;
							}
							else if ("lquote" == cut)
							{
								charCut = "‘";
								if ((cut + " ") == rtfLinkName)
								{
									lineStart = lineStart + 7;
								}
								else
								{
									lineStart = lineStart + 6;
								}
								nextSpace = false;
							}
							else if ("ldblquote" == char2)
							{
								charCut = "“";
								if ((char2 + " ") == char3)
								{
									lineStart = lineStart + 10;
								}
								else
								{
									lineStart = lineStart + 9;
								}
								nextSpace = false;
							}
							else
							{
								nextSpace = true;
								addChar = false;
							}
						}
						else if (cut == "f")
						{
							// Only the two characters after the backslash are compared, so only
							// fonts 0 through 9 can be selected here.
							for (index1 = 0; index1 < rtfFonts.Count; index1++)
							{
								if (char1.Substring(textItemStart, 2) == ("f" + index1))
								{
									fontIndex = index1;
								}
							}
							nextSpace = true;
							lineStart = lineStart + 2;
							addChar = false;
						}
						else
						{
							textItemStart = lineStart + 7;
							rtfCharset = lineStart + 3;
							addChar = true;
							nextSpace = false;
							// cut holds the two hex digits of this \'hh escape and tstr those of
							// the escape that follows it, for use as the second byte of a
							// double-byte character.
							if (textItemStart <= char1.Length && cut == "'")
							{
								cut = char1.Substring((lineStart + 2), 2);
								string tstr = char1.Substring((lineStart + 6), 2);
								// For a font whose charset is 128, bytes are decoded as Shift_JIS.
								// A lead byte whose hex does not start with a, b, c or d takes two
								// bytes, so "\'82\'a0" becomes one character; otherwise only one
								// byte is used.
								if (charset[128] == rtfFonts[fontIndex])
								{
									if (false == cut.StartsWith("a") &&
										false == cut.StartsWith("b") &&
										false == cut.StartsWith("c") &&
										false == cut.StartsWith("d"))
									{
										byte[] bytes = new byte[2];
										bytes[0] = Convert.ToByte(cut, 16);
										bytes[1] = Convert.ToByte(tstr, 16);
										charCut = sjis.GetString(bytes);
										lineStart = textItemStart;
									}
									else
									{
										byte[] bytes = new byte[1];
										bytes[0] = Convert.ToByte(cut, 16);
										charCut = sjis.GetString(bytes);
										lineStart = lineStart + 3;
									}
								}
								else if (charset[129] == rtfFonts[fontIndex])
								{
									byte[] bytes = new byte[2];
									bytes[0] = Convert.ToByte(cut, 16);
									bytes[1] = Convert.ToByte(tstr, 16);
									charCut = System.Text.Encoding.GetEncoding(rtfFonts[fontIndex]).GetString(bytes);
									lineStart = textItemStart;
								}
								else if (charset[134] == rtfFonts[fontIndex])
								{
									byte[] bytes = new byte[2];
									bytes[0] = Convert.ToByte(cut, 16);
									bytes[1] = Convert.ToByte(tstr, 16);
									charCut = System.Text.Encoding.GetEncoding(rtfFonts[fontIndex]).GetString(bytes);
									lineStart = textItemStart;
								}
								else if (charset[136] == rtfFonts[fontIndex])
								{
									byte[] bytes = new byte[2];
									bytes[0] = Convert.ToByte(cut, 16);
									bytes[1] = Convert.ToByte(tstr, 16);
									charCut = System.Text.Encoding.GetEncoding(rtfFonts[fontIndex]).GetString(bytes);
									lineStart = textItemStart;
								}
								else if (charset[0] == rtfFonts[fontIndex])
								{
									// For charset 0 the byte value becomes the UTF-16 code unit,
									// so "\'e9" yields the character with code 0xE9.
									byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(cut, 16));
									charCut = utf16.GetString(bytes).Substring(0, 1);
									lineStart = lineStart + 3;
								}
								else
								{
									byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(cut, 16));
									charCut = System.Text.Encoding.GetEncoding(rtfFonts[fontIndex]).GetString(bytes).Substring(0, 1);
									lineStart = lineStart + 3;
								}
							}
							else if (rtfCharset <= char1.Length && cut == "u" &&
								0 >= string.Compare("0", char1.Substring(lineStart + 2, 1)) &&
								0 <= string.Compare("9", char1.Substring(lineStart + 2, 1)))
							{
								// Reads the decimal digits up to the next "?" and uses their value
								// as a UTF-16 code unit, then resumes after the "?".
								rtfCharset = char1.IndexOf("?", lineStart);
								byte[] bytes = BitConverter.GetBytes(int.Parse(char1.Substring(lineStart + 2, rtfCharset - lineStart - 2)));
								charCut = utf16.GetString(bytes).Substring(0, 1);
								lineStart = rtfCharset;
							}
							else if (lineStart + 4 <= char1.Length && cut == "u" &&
								char1.Substring(lineStart + 2, 1) == "-" &&
								0 >= string.Compare("0", char1.Substring(rtfCharset, 1)) &&
								0 <= string.Compare("9", char1.Substring(rtfCharset, 1)))
							{
								rtfCharset = char1.IndexOf("?", lineStart);
								byte[] bytes = BitConverter.GetBytes(int.Parse(char1.Substring(lineStart + 2, rtfCharset - lineStart - 2)));
								charCut = utf16.GetString(bytes).Substring(0, 1);
								lineStart = rtfCharset;
							}
							else if (char1.Substring(lineStart) == "\\par\r\n")
							{
								charCut = "\r\n";
								lineStart = lineStart + 10;
							}
							else
							{
								nextSpace = true;
								addChar = false;
							}
						}
					}
					else
					{
						// An ordinary character is kept unless a control word is still being
						// skipped; the space that ends the skip is dropped as well.
						addChar = (nextSpace == false);
						if (addChar == false && charCut == " ")
						{
							nextSpace = false;
						}
					}
					if (addChar)
					{
						rtfTemp += charCut;
					}
				}
				textArr[rtfPos] = rtfTemp;
				string spcTemp = " : ";
				Application.Message.Debug("TextLinkBox", "set : " + rtfPos + spcTemp + rtfTemp);
			}
			// Removes the last two characters of the final piece, expected to be the line break
			// from the closing \par.
			int l = textArr.Count - 1;
			l = textArr[l].Length - 2;
			textArr[textArr.Count - 1] = textArr[textArr.Count - 1].Substring(0, l);
			int idx;
			idx = 0;

			// Pass three lines up protected pieces with buffered links. When one protected piece
			// is longer than the next buffered link value, it is split at that length: buffered
			// "[a]" and "[bc]" split a piece "[a][bc]" back into two protected pieces.
			for (lineStart = 0; lineStart < this.textValues.Count; lineStart++)
			{
				if (this.textLinkNames[lineStart] == null)
				{
					continue;
				}

				if (idx < textArr.Count)
				{
					while (false == isProtectedArr[idx])
					{
						idx++;
						if (idx >= textArr.Count)
							break;
					}
				}
				if (idx < textArr.Count)
				{
					l = this.textValues[lineStart].Length;
					if (l < textArr[idx].Length)
					{
						string part = textArr[idx];
						isProtectedArr.Insert(idx, true);
						if (l < part.Length)
						{
							textArr.Insert(idx, part.Substring(0, l));
							textArr[idx + 1] = part.Substring(l);
						}
						else
						{
							textArr.Insert(idx, part);
							textArr[idx + 1] = "";
						}
					}
					idx++;
				}
			}

			// Pass four walks backwards, dropping empty plain pieces and joining neighbouring
			// plain pieces, so plain and protected pieces alternate.
			lineStart = textArr.Count - 1;
			l = lineStart - 1;
			if (lineStart >= 0)
			{
				do
				{
					if (isProtectedArr[lineStart] == false &&
						textArr[lineStart].Length == 0)
					{
						textArr.RemoveAt(lineStart);
						isProtectedArr.RemoveAt(lineStart);
					}
					else if (lineStart > 0 &&
							 isProtectedArr[lineStart] == false &&
							 isProtectedArr[l] == false)
					{
						textArr[l] = textArr[l] + textArr[lineStart];
						textArr.RemoveAt(lineStart);
						isProtectedArr.RemoveAt(lineStart);
					}
					lineStart--;
					l--;
				} while (lineStart >= 0);
			}
		}
		/// <summary>
		/// フォーマットを検査して必要であれば修正します｡
		/// </summary>
		private void CheckedBuffer()
		{
			int i;

			// Walks from the last entry backwards, appending a plain entry to the previous one
			// when that is plain too. Example: "a", "b", link "[x]" becomes "ab", "[x]".
			i = this.textValues.Count - 1;
			if (i >= 0)
			{
				int j = i - 1;
				do
				{
					if (this.textValues[i].Length > 0)
					{
						if (i > 0 && this.textLinkNames[i] == null && this.textLinkNames[i] == this.textLinkNames[j])
						{
							this.textValues[j] =
								this.textValues[j] + this.textValues[i];
							this.textLinkNames.RemoveAt(i);
							this.textEntityIDs.RemoveAt(i);
							this.textPropertyIDs.RemoveAt(i);
							this.textParameterTypes.RemoveAt(i);
							this.textValues.RemoveAt(i);
						}
					}
					else
					{
						// Only the first empty entry found from the end is removed, and the walk
						// stops there.
						this.textLinkNames.RemoveAt(i);
						this.textEntityIDs.RemoveAt(i);
						this.textPropertyIDs.RemoveAt(i);
						this.textParameterTypes.RemoveAt(i);
						this.textValues.RemoveAt(i);
						break;
					}
					i--;
					j--;
				} while (i >= 0);
			}
		}
		/// <summary>
		/// バッファ対応の文字列長を取得します。
		/// </summary>
		/// <param name="value">元の文字列データ</param>
		/// <returns>バッファ対応の文字列長</returns>
		private int GetLength(string value)
		{
			// Counts each CRLF as one character to match caret positions: "ab\r\ncd" has Length 6
			// but gives 5.
			int i;
			int backLength = value.Length;
			i = value.IndexOf("\r\n", 0);
			if (0 <= i)
			{
				do
				{
					backLength--;
					i = value.IndexOf("\r\n", i + 1);
				} while (0 <= i);
			}
			return backLength;
		}
		#endregion

		/// <summary>
		/// カーソルポジションをタイプのない所へ移動します。
		/// </summary>
		private void AlignmentCursorPosition()
		{
			// Moving right or staying put counts as the forward direction.
			bool plusDirectionFlg = (this.selectStartBackup <= this.SelectionStart);
			// Only acts when the caret sits on protected text with nothing selected.
			if (this.SelectionProtected && this.SelectionLength == 0)
			{
				this.ChangedBuffer();
				int lIdx = GetLinkIndex(this.SelectionStart, false);
				// On a link edge the caret is not inside any link, so the insertion style is reset
				// to plain and typed text does not become part of the link.
				if (lIdx == -1)
				{
					this.SelectionProtected = false;
					Color color = System.Drawing.Color.Black;
					this.SelectionColor = color;
					this.SelectionFont = this.Font;
				}
				else
				{
					int pointStart = this.SelectionStart;
					// Steps one position at a time until the caret leaves the link or the text
					// bounds. Example: link 2..5, caret moved from 1 to 3, goes 4 then 5.
					while (GetLinkIndex(pointStart, false) != -1)
					{
						if (plusDirectionFlg)
						{
							pointStart++;
						}
						else
						{
							pointStart--;
						}
						if (pointStart < 0 || pointStart > this.TextLength)
							break;
					}

					this.SelectionStart = pointStart;
				}
			}
			// Recorded for the next direction decision.
			selectStartBackup = this.SelectionStart;
		}
		/// <summary>
		/// TextLinkBoxコントロールのテキストを削除します。
		/// </summary>
		public void ClearText()
		{
			// Assigning Text runs OnTextChanged, which marks the buffer changed unless the control
			// is writing to itself.
			this.Text = "";
			this.textLinkNames.Clear();
			this.textEntityIDs.Clear();
			this.textPropertyIDs.Clear();
			this.textParameterTypes.Clear();
			this.textValues.Clear();
		}
		/// <summary>
		/// TextLinkBoxクラスの指定した位置にリンクを設定します。
		/// </summary>
		/// <param name="index">値を保持するインデックスの位置</param>
		/// <param name="linkName">リンク名</param>
		/// <param name="entityID">このリンクの親オブジェクト</param>
		/// <param name="propertyID">対応するプロパティ識別名</param>
		/// <param name="parameterType">特殊属性</param>
		/// <param name="value">リンク先の値を参照して返却する値</param>
		public void SetAtValue(int index, string linkName, string entityID,
			string propertyID, string parameterType, string value)
		{
			// Synchronizes first so the index refers to the current segments; it must lie within
			// the collections.
			this.ChangedBuffer();
			this.textLinkNames[index] = linkName;
			this.textEntityIDs[index] = entityID;
			this.textPropertyIDs[index] = propertyID;
			this.textParameterTypes[index] = parameterType;
			string nvalue;
			if (this.addBrace && linkName != null)
			{
				string brace1 = "[";
				string brace2 = "]";
				nvalue = brace1 + value + brace2;
			}
			else
			{
				nvalue = value;
			}
			this.textValues[index] = nvalue;
			// Brackets were already added above, so they are switched off while StringFormat is
			// written and restored afterwards.
			bool oldBraceMode = this.addBrace;
			this.addBrace = false;
			int oldSelectStart = this.SelectionStart;
			this.StringFormat = ValleLia.Math.StringConvert.JoinStringFormat(this.textLinkNames,
				this.textEntityIDs,
				this.textPropertyIDs,
				this.textParameterTypes,
				this.textValues);
			// Puts the caret back where it was and then moves it out of any link.
			if (oldSelectStart >= 0 && oldSelectStart <= this.TextLength)
			{
				this.Select(oldSelectStart, 0);
				this.AlignmentCursorPosition();
			}
			// Forces the next ChangedBuffer to reparse the control.
			this.isChanged = true;
			this.addBrace = oldBraceMode;
		}
		/// <summary>
		/// TextLinkBoxクラスの指定した位置にリンクを設定します。
		/// </summary>
		/// <param name="index">値を保持するインデックスの位置</param>
		/// <param name="linkName">リンク名</param>
		/// <param name="entityID">このリンクの親オブジェクト</param>
		/// <param name="propertyID">対応するプロパティ識別名</param>
		/// <param name="parameterType">特殊属性</param>
		/// <param name="value">リンク先の値を参照して返却する値</param>
		public void SetAtValue(int index, string linkName, UInt32 entityID,
			string propertyID, string parameterType, string value)
		{
			this.SetAtValue(index, linkName, entityID.ToString(), propertyID, parameterType, value);
		}
		/// <summary>
		/// TextLinkBoxクラスにテキストを追加して､末尾にリンク指定テキストを追加します｡
		/// </summary>
		/// <param name="linkName">リンク名</param>
		/// <param name="entityID">このリンクの親オブジェクト</param>
		/// <param name="propertyID">対応するプロパティ識別名</param>
		/// <param name="parameterType">特殊属性</param>
		/// <param name="value">リンク先の値を参照して返却する値</param>
		public void InsertValue(string linkName, string entityID,
			string propertyID, string parameterType, string value)
		{
			// Synchronizes, collapses the selection and pushes the caret out of any link before
			// choosing the insertion point.
			this.ChangedBuffer();
			this.SelectionLength = 0;
			this.AlignmentCursorPosition();

			int i;
			int changePos = 0;
			// Finds the segment that contains the caret; with the caret at the end, i equals Count
			// and the link is appended.
			for (i = 0; i < this.textValues.Count; i++)
			{
				int changeEnd = GetLength(this.textValues[i]) + changePos;
				if (changePos <= this.SelectionStart && this.SelectionStart < changeEnd)
					break;
				changePos = changeEnd;
			}
			if (i < this.textValues.Count)
			{
				string rep1 = "\n";
				string rep2 = "\r\n";
				// CRLF is folded to LF so the caret offset counts line breaks as one character.
				// Example: segment "ab\r\ncd", caret 3 gives "ab\r\n" and "cd".
				string work = this.textValues[i].Replace(rep2, rep1);
				this.textLinkNames.Insert(i, null);
				this.textEntityIDs.Insert(i, "");
				this.textPropertyIDs.Insert(i, "");
				this.textParameterTypes.Insert(i, "");
				this.textValues.Insert(i, "");
				rep2 = "\r\n";
				rep1 = "\n";
				int work1 = this.SelectionStart - changePos;
				this.textValues[i] = work.Substring(0, work1).Replace(rep1, rep2);
				rep2 = "\r\n";
				rep1 = "\n";
				int work2 = this.SelectionStart - changePos;
				int t0 = i + 1;
				this.textValues[t0] = work.Substring(work2).Replace(rep1, rep2);
				i = t0;
			}
			// The new link goes between the two halves, and an empty plain entry is placed after
			// it.
			this.textLinkNames.Insert(i, linkName);
			this.textEntityIDs.Insert(i, entityID);
			this.textPropertyIDs.Insert(i, propertyID);
			this.textParameterTypes.Insert(i, parameterType);
			string nvalue;
			if (this.addBrace && linkName != null)
			{
				string brace1 = "[";
				string brace2 = "]";
				nvalue = brace1 + value + brace2;
			}
			else
			{
				nvalue = value;
			}
			this.textValues.Insert(i, nvalue);
			i++;
			this.textLinkNames.Insert(i, null);
			this.textEntityIDs.Insert(i, "");
			this.textPropertyIDs.Insert(i, "");
			this.textParameterTypes.Insert(i, "");
			this.textValues.Insert(i, "");
			bool oldBraceMode = this.addBrace;
			this.addBrace = false;
			// The caret is placed after the inserted text, measured by the raw length of the
			// value.
			int oldSelectStart = this.SelectionStart + nvalue.Length;
			this.StringFormat = ValleLia.Math.StringConvert.JoinStringFormat(this.textLinkNames,
				this.textEntityIDs,
				this.textPropertyIDs,
				this.textParameterTypes,
				this.textValues);
			if (oldSelectStart >= 0 && oldSelectStart <= this.TextLength)
			{
				this.Select(oldSelectStart, 0);
				this.AlignmentCursorPosition();
			}
			this.isChanged = true;
			this.addBrace = oldBraceMode;
		}
		/// <summary>
		/// TextLinkBoxクラスにテキストを追加して､末尾にリンク指定テキストを追加します｡
		/// </summary>
		/// <param name="linkName">リンク名</param>
		/// <param name="entityID">このリンクの親オブジェクト</param>
		/// <param name="propertyID">対応するプロパティ識別名</param>
		/// <param name="parameterType">特殊属性</param>
		/// <param name="value">リンク先の値を参照して返却する値</param>
		public void InsertValue(string linkName, UInt32 entityID,
			string propertyID, string parameterType, string value)
		{
			this.InsertValue(linkName, entityID.ToString(), propertyID, parameterType, value);
		}
		/// <summary>
		/// 指定したコントロールプロパティが定義されているかを検査します｡
		/// </summary>
		/// <param name="textPropertyID">検査するコントロールプロパティ名</param>
		/// <returns>指定したコントロールプロパティが存在する場合true､そうでない場合false</returns>
		public bool ContainsTextPropertyID(string textPropertyID)
		{
			// A linear search with string equality, so a null argument matches null entries.
			foreach (string item in this.textPropertyIDs)
			{
				if (item == textPropertyID)
					return true;
			}
			return false;
		}
		/// <summary>
		/// 各ＩＤ側のＩＤを設定します｡
		/// </summary>
		/// <param name="entityID">ＩＤ</param>
		public void UpdateCurrentLayoutForDrawingInfo(UInt32 entityID)
		{
			// Only segments whose property ID starts with "DrawingInfo" and that already have a
			// non-empty entity ID are changed; isChanged is set so ChangedBuffer rebuilds the
			// serialized string.
			for (int i = 0; i < this.textValues.Count; i++)
			{
				string prop = this.textPropertyIDs[i];
				if (string.IsNullOrEmpty(prop) == false &&
					prop.StartsWith("DrawingInfo") &&
					string.IsNullOrEmpty(this.textEntityIDs[i]) == false)
				{
					this.textEntityIDs[i] = entityID.ToString();
					this.isChanged = true;
				}
			}
			this.ChangedBuffer();
		}

		/// <summary>
		/// INTERNAL
		/// </summary>
		/// <returns></returns>
		public bool SuspendEvents()
		{
			// Returns false when events are already suspended.
			if (delegateList != null)
				return false;

			object eventKey;
			Type thisType = this.GetType();
			// Walks up the type hierarchy collecting static fields whose names start with EVENT
			// and using their values as keys into Events. LinkParameterClicked is a field-like
			// event outside Events and is never suspended.
			while (thisType != null)
			{
				System.Reflection.FieldInfo[] eventFields = thisType.GetFields(
					System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);

				for (int i = 0; i < eventFields.Length; i++)
				{
					System.Reflection.FieldInfo field = eventFields[i];
					if (field.Name.ToUpper().StartsWith("EVENT"))
					{
						eventKey = field.GetValue(this);
						if (eventKey != null)
						{
							Delegate eventDelegate = this.Events[eventKey];
							if (eventDelegate != null)
							{
								if (delegateList == null)
									delegateList = new List<(object, Delegate)>();

								(object, Delegate) cache = (eventKey, eventDelegate);
								delegateList.Add(cache);
								this.Events.RemoveHandler(eventKey, eventDelegate);
							}
						}
					}
				}
				thisType = thisType.BaseType;
			}
			// Returns true even when no handler was found; delegateList then stays null, so a
			// later call can suspend again.
			return true;
		}
		/// <summary>
		/// INTERNAL
		/// </summary>
		public void ResumeEvents()
		{
			// Re-attaches the saved handlers and resets the list so SuspendEvents can run again.
			if (delegateList != null)
			{
				foreach ((object eventKey, Delegate eventDelegate) in delegateList)
				{
					this.Events.AddHandler(eventKey, eventDelegate);
				}
				delegateList = null;
			}
		}

		/// <summary>
		/// Control.OnTextChanged を上書き
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTextChanged(EventArgs e)
		{
			// Programmatic writes neither mark the buffer changed nor raise TextChanged; every
			// user edit also clears the undo history.
			if (this.isInitProp == false)
			{
				this.isChanged = true;
				base.OnTextChanged(e);
				this.ClearUndo();
			}
		}
		/// <summary>
		/// RichTextBox.OnSelectionChanged を上書き
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSelectionChanged(EventArgs e)
		{
			if (this.isInitProp == false)
			{
				// A click is recognized only while the left mouse button is held, and only a caret
				// strictly inside a link with nothing selected fills the public onLink fields and
				// raises LinkParameterClicked.
				this.onLinkIndex = -1;
				if (MouseButtons == System.Windows.Forms.MouseButtons.Left)
				{
					this.ChangedBuffer();
					int lIdx = GetLinkIndex(this.SelectionStart, false);
					this.onLinkIndex = lIdx;
					if (0 <= lIdx && this.SelectionLength == 0)
					{
						if (this.Focused == true)
						{
							try
							{
								this.onLinkEntityID = ValleLia.Math.StringConvert.ToUInt32(this.textEntityIDs[this.onLinkIndex]);
								this.onLinkPropertyID = this.textPropertyIDs[this.onLinkIndex];
								this.onLinkParameterType = this.textParameterTypes[this.onLinkIndex];
								this.OnLinkParameterClicked(e);
								Application.Message.Debug("TextLinkBox", "選択=" + this.onLinkIndex);
							}
							catch (Exception) { }
						}
					}
				}
				// After any selection change the caret is moved out of a link.
				this.AlignmentCursorPosition();
				base.OnSelectionChanged(e);
			}
		}
		/// <summary>
		/// コントロールに送信されたキー イベントを処理するために独自のキー処理を実行します。
		/// </summary>
		/// <param name="e">送信された、処理するキー イベント。 KeyDown イベントのパラメータ</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Back:
				case Keys.Delete:
					// Links touched by the deletion are unlinked before the base class processes
					// the key.
					if (this.ReadOnly == false)
						this.OnKeyDownRemove(e.KeyCode);
					break;
			}

			const bool bboolean = true;
			// Shift+Enter is consumed, so it inserts no line break.
			if (e.KeyCode == Keys.Enter && e.Shift == bboolean)
			{
				e.Handled = true;
			}
			else
			{
				base.OnKeyDown(e);
			}
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys key)
		{
			bool result = false;

			// The base class gets the first chance at the key only when the box is editable.
			if (this.ReadOnly == false)
			{
				result = base.ProcessCmdKey(ref msg, key);
				if (result)
				{
					return result;
				}
			}
			// Alt+Enter inserts a plain "\n" through InsertValue, then marks the buffer changed
			// through OnTextChanged.
			if (this.NonAltEnter == false && this.ReadOnly == false &&
				key == (Keys.Enter | Keys.Alt))
			{
				this.InsertValue(null, null, null, null, "\n");
				this.OnTextChanged(null);
				result = true;
			}
			return result;
		}
		/// <summary>
		/// フォーカスを受け取る際のイベントを処理します。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGotFocus(EventArgs e)
		{
			// Restores the IME mode shared by all instances.
			this.ImeMode = lastImeMode;
			base.OnGotFocus(e);
		}
		protected override void OnLostFocus(EventArgs e)
		{
			// Disable is not remembered, so it does not carry over to other boxes.
			if (this.ImeMode != ImeMode.Disable)
			{
				lastImeMode = this.ImeMode;
			}
			base.OnLostFocus(e);
		}

		/// <summary>
		/// RichTextBox.OnMouseMove を上書き
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
		}
		/// <summary>
		/// RichTextBox.OnMouseDown を上書き
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			const bool bCx = true;
			// On a right click a new menu is built before the base handler runs, so it reflects
			// the current selection and clipboard; "delete all" is always enabled.
			if (e.Button == MouseButtons.Right)
			{
				ContextMenuStrip cms = new ContextMenuStrip();
				ToolStripMenuItem tsi = new ToolStripMenuItem();
				ToolStripMenuItem tsi2 = new ToolStripMenuItem();
				ToolStripMenuItem tsi3 = new ToolStripMenuItem();
				ToolStripMenuItem tsi4 = new ToolStripMenuItem();

				tsi.Text = "切り取り";
				tsi.Enabled = false;
				if (this.SelectedText != "")
				{
					tsi.Enabled = true;
					tsi.Click += new EventHandler(this.MenuItemCut_Click);
				}

				tsi2.Text = "コピー";
				tsi2.Enabled = false;
				if (this.SelectionLength > 0)
				{
					tsi2.Enabled = true;
					tsi2.Click += new EventHandler(this.MenuItemCopy_Click);
				}

				tsi3.Text = "貼り付け";
				tsi3.Enabled = false;
				if (Clipboard.GetDataObject().GetDataPresent(System.Windows.Forms.DataFormats.Text) == bCx)
				{
					tsi3.Enabled = true;
					tsi3.Click += new EventHandler(this.MenuItemPaste_Click);
				}

				tsi4.Text = "すべて削除";
				tsi4.Click += new EventHandler(this.MenuItemDeleteAll_Click);

				cms.Items.Add(tsi);
				cms.Items.Add(tsi2);
				cms.Items.Add(tsi3);
				cms.Items.Add(new ToolStripSeparator());
				cms.Items.Add(tsi4);

				this.ContextMenuStrip = cms;
			}
			base.OnMouseDown(e);
		}
		/// <summary>
		/// 切り取りボタン クリックイベント
		/// </summary>
		private void MenuItemCut_Click(object sender, System.EventArgs e)
		{
			if (this.ReadOnly == false)
				this.Cut();
		}
		/// <summary>
		/// コピー ボタン クリックイベント
		/// </summary>
		private void MenuItemCopy_Click(object sender, System.EventArgs e)
		{
			this.Copy();
		}
		/// <summary>
		/// 貼り付けボタン クリックイベント
		/// </summary>
		private void MenuItemPaste_Click(object sender, System.EventArgs e)
		{
			// Pastes only in text format, so pasted content arrives without RTF styling or
			// protection.
			DataFormats.Format format = DataFormats.GetFormat(DataFormats.Text);
			if (this.ReadOnly == false)
			{
				if (this.CanPaste(format) == true)
					this.Paste(format);
			}
		}
		/// <summary>
		/// 全て削除ボタン クリックイベント
		/// </summary>
		private void MenuItemDeleteAll_Click(object sender, EventArgs e)
		{
			if (this.ReadOnly == false)
				this.ClearText();
		}
		#endregion
	}
	#endregion
}
