/*
 * Reduces an IFC STEP file to a chosen subset of entities. Start asks for an input file, ReadFile
 * splits it into semicolon-terminated statements and records each entity's class, and, once the
 * settings dialog is accepted, WriteFile produces the output. WriteFile runs every statement
 * through IfcTokenReader, whose callbacks blank certain strings, may unset an IfcSite reference,
 * add entities to the keep set leaveP21IDs and record each entity's references in linkageP21IDs.
 * CreateLeaveP21IDs then expands the keep set through those references, and only entity lines in
 * the expanded set, plus every line without an entity ID, are written. The callbacks share
 * leaveP21IDs, so their decisions depend on the order of lines in the file.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// Holds the parsed statements, the class lookup and the keep and reference sets between
	/// ReadFile and WriteFile, together with one settings dialog for the instance's lifetime.
	/// </summary>
	public class TestIFCFileEdit
	{
		/// <summary>
		/// Receives a line's single entity references keyed by zero-based parameter position and
		/// returns the map used to rebuild the line; a value of 0 is written back as $.
		/// </summary>
		public delegate Dictionary<int, uint> GetIfcEntityIDCallback( uint p21id, string className, Dictionary<int, uint> entityIDs );
		/// <summary>
		/// Reads a list of statements one per GetNextLine call and splits each entity's parameters
		/// into four position-keyed maps: verbatim text, strings, single references and reference
		/// lists. It lets the callbacks replace those maps and then rebuilds the line from them.
		/// Any callback may be null and is then skipped.
		/// </summary>
		public class IfcTokenReader
		{
			private List<string> fileTextLines;
			/// <summary>
			/// Position of the next statement to read; it starts at 0 and only grows.
			/// </summary>
			private int lineIndex;
			private GetIfcGeneralCallback getIfcGeneralCallback;
			private GetIfcUnknownCallback getIfcUnknownCallback;
			private GetIfcTextCallback getIfcTextCallback;
			private GetIfcEntityIDCallback getIfcEntityIDCallback;
			private GetIfcEntityIDsCallback getIfcEntityIDsCallback;
			/// <summary>
			/// TextLine, ConvertedTextLine, ClassName and P21ID describe the last statement read
			/// and are reset at the start of each GetNextLine call.
			/// </summary>
			public string TextLine;
			public string ConvertedTextLine;
			public string ClassName;
			public uint P21ID;
			public IfcTokenReader( List<String> fileTextLines, GetIfcGeneralCallback getIfcGeneralCallback, GetIfcUnknownCallback getIfcUnknownCallback, GetIfcTextCallback getIfcTextCallback, GetIfcEntityIDCallback getIfcEntityIDCallback, GetIfcEntityIDsCallback getIfcEntityIDsCallback )
			{
				this.fileTextLines = fileTextLines;
				this.getIfcGeneralCallback = getIfcGeneralCallback;
				this.getIfcUnknownCallback = getIfcUnknownCallback;
				this.getIfcTextCallback = getIfcTextCallback;
				this.getIfcEntityIDCallback = getIfcEntityIDCallback;
				this.getIfcEntityIDsCallback = getIfcEntityIDsCallback;
			}
			public bool IsEndOfLine()
			{
				return lineIndex >= fileTextLines.Count;
			}
			/// <summary>
			/// Consumes one statement and returns false only when the '=' after an ID or a closing
			/// quote is missing, with a message in errorText; past the end of the list it returns
			/// true with all outputs empty. Lines without '(' pass through unchanged, FILE_NAME
			/// loses its string contents, and entity lines are rebuilt with the parameters joined
			/// by plain commas and ending in ');'.
			/// </summary>
			public bool GetNextLine( ref string errorText )
			{
				// Each parameter lands in one of these maps, keyed by zero-based position: dic0
				// for text copied verbatim (enums, numbers, $, typed values, mixed lists), dicText
				// for quoted strings, dicP21ID for single #references and dicP21IDs for lists
				// holding only #references.
				var dic0 = new Dictionary<int, string>();
				var dicText = new Dictionary<int, string>();
				var dicP21ID = new Dictionary<int, uint>();
				var dicP21IDs = new Dictionary<int, List<uint>>();
				TextLine = "";
				ConvertedTextLine = "";
				ClassName = "";
				P21ID = 0;
				if( lineIndex >= fileTextLines.Count )
				{
					return true;
				}
				string textLine = fileTextLines[lineIndex];
				++lineIndex;
				TextLine = textLine;
				ConvertedTextLine = textLine;

				// Entity instances start with '#'; other statements, such as header entries, have
				// no ID and keep p21ID 0.
				bool isP21 = textLine.StartsWith( "#" );
				uint p21ID = 0;
				int classIndex;
				if( isP21 )
				{
					var eqIndex = textLine.IndexOf( "=" );
					if( eqIndex == -1 )
					{
						errorText = "要素IDと要素タイプの間にある=が見つかりません。";

						return false;
					}
					// Example: '#12=IFCWALL(' gives p21ID 12, and the class name starts just after
					// the '='.
					p21ID = StringConvert.ToUInt32( textLine.Substring( 1, eqIndex - 1 ) );
					P21ID = p21ID;
					classIndex = eqIndex + 1;
				}
				else
				{
					classIndex = 0;
					if( 0 < textLine.Length )
					{
						// Skips leading whitespace so that the class name of a header statement
						// starts at its first visible character.
						while( Char.IsWhiteSpace( textLine, classIndex ) )
						{
							++classIndex;
							if( classIndex >= textLine.Length )
							{
								break;
							}
						}
					}
				}

				// Statements with no '(' (section markers such as DATA; or ENDSEC;) are returned
				// unchanged and trigger no callback.
				var index = textLine.IndexOf( "(" );
				if( index == -1 )
				{
					return true;
				}
				var outTextLine = textLine.Substring( 0, index );
				// The class name is trimmed and upper-cased, so callbacks must compare it without
				// regard to case, as the ones in this class do.
				var className = textLine.Substring( classIndex, index - classIndex ).Trim().ToUpper();
				ClassName = className;
				// FILE_NAME keeps its structure but loses the content of every quoted string: the
				// loop copies from each closing quote through the next opening quote and skips
				// what lies between. Example: FILE_NAME('a.ifc','x'); becomes FILE_NAME('','');. A
				// line with no quote at all is left as it was. No callback is called for this
				// statement.
				if( !isP21 && string.Compare( className, "FILE_NAME", true ) == 0 )
				{
					var lastIndex = index;
					var ni0 = textLine.IndexOf( '\'', index + 1 );
					if( ni0 != -1 )
					{
						int lastIndexQuotation;

						while( true )
						{
							outTextLine += textLine.Substring( lastIndex, ni0 - lastIndex + 1 );
							lastIndexQuotation = ni0 + 1;

							while( true )
							{
								// Searches for the closing quote, passing over quotes that
								// IsTrueQuatation treats as escaped.
								lastIndex = textLine.IndexOf( '\'', lastIndexQuotation );
								if( lastIndex == -1 )
								{
									errorText = "文字の終わりを示すシングルクォーテーションが見つかりません。";

									return false;
								}
								if( IsTrueQuatation( textLine, lastIndex ) )
								{
									break;
								}
								lastIndexQuotation = lastIndex + 1;
							}

							ni0 = textLine.IndexOf( '\'', lastIndex + 1 );
							if( ni0 == -1 )
							{
								break;
							}
						}
					}
					ConvertedTextLine = outTextLine + textLine.Substring( lastIndex );

					return true;
				}
				outTextLine += '(';
				int index0 = index + 1;
				int pathIndex = 0;
				var path = 0;
				// An empty parameter list such as #5=IFCX() leaves pathIndex at 0, and the line is
				// rebuilt as #5=IFCX();.
				if( textLine[index0] != ')' )
				{
					while( true )
					{
						var isSingleQuatation = false;
						var isParameterSet = false;

						if( Char.IsWhiteSpace( textLine, index0 ) )
						{
							do
							{
								++index0;
							}
							while( Char.IsWhiteSpace( textLine, index0 ) );
						}
						var parameter = "";

						// Quoted string parameter: find its end, treating a doubled '' as an
						// escaped quote inside the string.
						if( textLine[index0] == '\'' )
						{
							int start0 = index0 + 1;

							int ni;
							int iOff0 = start0;
							while( true )
							{
								ni = textLine.IndexOf( '\'', iOff0 );
								if( ni == -1 )
								{
									errorText = "文字の終わりを示すシングルクォーテーションが見つかりません。";
									return false;
								}
								if( ni + 1 < textLine.Length && textLine[ni + 1] == '\'' )
								{
									iOff0 = ni + 2;
									continue;
								}
								if( IsTrueQuatation( textLine, ni ) )
								{
									break;
								}
								iOff0 = ni + 1;
							}
							var t = textLine.Substring( start0, ni - start0 );
							// A string that holds a \X or \S encoding directive is replaced by an
							// empty string instead of being carried over.
							if( t.IndexOf( "\\X" ) >= 0 || t.IndexOf( "\\S" ) >= 0 )
							{
								t = "";
							}
							dicText[pathIndex] = t;
							index0 = ni + 1;
						}
						else if( textLine[index0] == '#' )
						{
							// Single reference: the digits after '#' become the ID, so #305 gives
							// 305.
							var text = "";

							++index0;
							if( Char.IsNumber( textLine, index0 ) )
							{
								do
								{
									text += textLine[index0];
									++index0;
								}
								while( Char.IsNumber( textLine, index0 ) );
							}
							dicP21ID[pathIndex] = StringConvert.ToUInt32( text );
						}
						else
						{
							// A list is first tried as a pure reference list. An empty list, or a
							// first element that is not a #reference, sets isParameterSet, and the
							// list is then copied verbatim by the scanner below, which carries on
							// after whatever was already consumed.
							if( textLine[index0] == '(' )
							{
								parameter += textLine[index0];
								++index0;
								List<uint> p21IDs = null;
								if( textLine[index0] == ')' )
								{
									isParameterSet = true;
								}
								if( textLine[index0] != ')' )
								{
									do
									{
										if( Char.IsWhiteSpace( textLine, index0 ) )
										{
											do
											{
												++index0;
											}
											while( Char.IsWhiteSpace( textLine, index0 ) );
										}
										if( textLine[index0] == '#' )
										{
											parameter += textLine[index0];
											if( p21IDs == null )
											{
												p21IDs = new List<uint>();
											}
											string p21Text = "";
											++index0;
											if( Char.IsNumber( textLine, index0 ) )
											{
												do
												{
													p21Text += textLine[index0];
													++index0;
												}
												while( Char.IsNumber( textLine, index0 ) );
											}
											p21IDs.Add( StringConvert.ToUInt32( p21Text ) );
											parameter += p21Text;
											if( Char.IsWhiteSpace( textLine, index0 ) )
											{
												do
												{
													parameter += textLine[index0];
													++index0;
												}
												while( Char.IsWhiteSpace( textLine, index0 ) );
											}
											if( textLine[index0] == ',' )
											{
												parameter += textLine[index0];
												++index0;
												if( Char.IsWhiteSpace( textLine, index0 ) )
												{
													do
													{
														parameter += textLine[index0];
														++index0;
													}
													while( Char.IsWhiteSpace( textLine, index0 ) );
												}
											}
										}
										else
										{
											isParameterSet = true;
											break;
										}
									}
									while( textLine[index0] != ')' );
								}
								// Pure reference list: store its IDs, step past ')' and skip the
								// verbatim scanner.
								if( !isParameterSet )
								{
									if( p21IDs != null )
									{
										dicP21IDs[pathIndex] = p21IDs;
									}
									++index0;
									goto lb_sentence0;
								}
								// The opening '(' is already consumed, so the scanner starts one
								// level deep.
								path = 1;
							}
							int start1 = -1;
							int end1 = -1;
							// Copies characters until a ',' or ')' at depth 0 outside quotes.
							// start1 and end1 mark the content of each quoted segment, so that a
							// segment holding \X or \S can be cut out and leave ''. Example:
							// IFCLABEL('x\S\y') becomes IFCLABEL('').
							while( true )
							{
								if( textLine[index0] == '\'' )
								{
									if( isSingleQuatation && IsTrueQuatation( textLine, index0 ) )
									{
										end1 = parameter.Length;
										isSingleQuatation = false;
									}
									else
									{
										start1 = parameter.Length + 1;
										isSingleQuatation = true;
									}
								}
								else
								{
									if( !isSingleQuatation )
									{
										if( (path == 0) && ((textLine[index0] == ',') || (textLine[index0] == ')')) )
										{
											break;
										}
										if( textLine[index0] == '(' )
										{
											++path;
										}
										else if( textLine[index0] == ')' )
										{
											--path;
										}
									}
								}

								parameter += textLine[index0];

								if( ( end1 != -1 ) && ( start1 != -1 ) )
								{
									if( end1 > start1 )
									{
										if( (parameter.IndexOf( "\\X", start1 ) >= 0) || (parameter.IndexOf( "\\S", start1 ) >= 0) )
										{
											parameter = parameter.Remove( start1, end1 - start1 );
										}
									}
									start1 = -1;
									end1 = -1;
								}
								++index0;
							}
							dic0[pathIndex] = parameter;
						}

					// Shared tail for every parameter: skip whitespace and one ',' and count the
					// parameter; a ')' ends the list. Text after that ')' is not kept, because the
					// rebuilt line always ends in ');'.
					lb_sentence0:

						if( Char.IsWhiteSpace( textLine, index0 ) )
						{
							do
							{
								++index0;
							}
							while( Char.IsWhiteSpace( textLine, index0 ) );
						}

						if( textLine[index0] == ',' )
						{
							++index0;
						}
						++pathIndex;

						if( textLine[index0] == ')' )
						{
							break;
						}
					}
				}
				// Callbacks run in this fixed order, with the general one first, so it can add the
				// current entity to shared state before the reference callbacks inspect it; each
				// returned map replaces the parsed one.
				if( getIfcGeneralCallback != null )
				{
					getIfcGeneralCallback( p21ID, className );
				}
				if( getIfcUnknownCallback != null )
				{
					dic0 = getIfcUnknownCallback( p21ID, className, dic0 );
				}
				if( getIfcTextCallback != null )
				{
					dicText = getIfcTextCallback( p21ID, className, dicText );
				}
				if( getIfcEntityIDCallback != null )
				{
					dicP21ID = getIfcEntityIDCallback( p21ID, className, dicP21ID );
				}
				if( getIfcEntityIDsCallback != null )
				{
					dicP21IDs = getIfcEntityIDsCallback( p21ID, className, dicP21IDs );
				}

				// Rebuilds the line from '#id=CLASS(' and each position from 0 to pathIndex-1.
				// Each position takes its value from the first map that holds it, in the order
				// dic0, dicText, dicP21ID, dicP21IDs, and a position found in none is written
				// empty. Example: dicP21ID {0:7, 1:0} gives (#7,$).
				outTextLine = textLine.Substring( 0, index + 1 );
				int i0 = 0;
				if( 0 < pathIndex )
				{
					do
					{
						if( i0 != 0 )
						{
							outTextLine += ",";
						}

						if( dic0.ContainsKey( i0 ) )
						{
							outTextLine += dic0[i0];
						}
						else if( dicText.ContainsKey( i0 ) )
						{
							outTextLine += "'" + dicText[i0] + "'";
						}
						else if( dicP21ID.ContainsKey( i0 ) )
						{
							// A reference that a callback set to 0 is written as $, the STEP unset
							// value.
							if( dicP21ID[i0] == 0 )
							{
								outTextLine += "$";
							}
							else
							{
								outTextLine += "#" + dicP21ID[i0];
							}
						}
						else if( dicP21IDs.ContainsKey( i0 ) )
						{
							var p21IDs = dicP21IDs[i0];
							// An emptied list also becomes $, not ().
							if( p21IDs.Count == 0 )
							{
								outTextLine += "$";
							}
							else
							{
								outTextLine += "(";
								int i1 = 0;
								if( 0 < p21IDs.Count )
								{
									do
									{
										if( i1 != 0 )
										{
											outTextLine += ",";
										}
										var p21ID0 = p21IDs[i1];
										outTextLine += "#" + p21ID0;
										++i1;
									}
									while( i1 < p21IDs.Count );
								}
								outTextLine += ")";
							}
						}
						++i0;
					}
					while( i0 < pathIndex );
				}
				outTextLine += ");";

				TextLine = textLine;
				ConvertedTextLine = outTextLine;
				ClassName = className;
				P21ID = p21ID;
				return true;
			}

			/// <summary>
			/// Tells whether the quote at indexQuatation ends a string or is escaped by
			/// backslashes. An odd run of backslashes before it escapes it and an even run does
			/// not, so two backslashes before the quote make it real and three do not. A single
			/// backslash escapes it unless it ends a \X0\ directive, as in \X0\'.
			/// </summary>
			public static bool IsTrueQuatation( string text, int indexQuatation )
			{
				if( text[indexQuatation] != '\'' )
				{
					return false;
				}
				// A quote at position 0 has nothing before it and counts as real.
				var ti = indexQuatation - 1;
				if( ti < 0 )
				{
					return true;
				}

				if( text[ti] == '\\' )
				{
					int ti0 = ti - 1;
					int ti1 = ti0 - 1;
					int ti2 = ti1 - 1;
					if( ti0 < 0 )
					{
						return false;
					}
					if( text[ti0] == '\\' )
					{
						int num = 2;
						int ti3 = ti0 - 1;
						while( ( ti3 >= 0 ) && ( text[ti3] == '\\' ) )
						{
							++num;
							--ti3;
						}
						// num counts the whole backslash run; four backslashes, for example, pair
						// up and leave the quote real.
						bool ret = (num % 2) == 0;

						return ret;
					}
					if( ti2 < 0 )
					{
						return false;
					}
					if( (text[ti2] == '\\') && (text[ti1] == 'X') && (text[ti0] == '0') )
					{
						return true;
					}
					return false;
				}

				return true;
			}

			/// <summary>
			/// Returns the number between the leading '#' and the first '=', or 0 for any statement
			/// that is not an entity instance; ReadFile and WriteFile both rely on 0 meaning no
			/// entity.
			/// </summary>
			public static uint GetP21ID( string sourceText )
			{
				if( !sourceText.StartsWith( "#" ) )
				{
					return 0;
				}
				int eqIndex = sourceText.IndexOf( "=" );
				if( eqIndex == -1 )
				{
					return 0;
				}
                return StringConvert.ToUInt32( sourceText.Substring( 1, eqIndex - 1 ) );
			}

			/// <summary>
			/// Returns the upper-cased class name between '=' and the first '(' of an entity
			/// statement, or an empty string for anything else.
			/// </summary>
			public static string GetClassName( string sourceText )
			{
				if( !sourceText.StartsWith( "#" ) )
				{
					return "";
				}
				int eqIndex = sourceText.IndexOf( "=" );
				if( eqIndex == -1 )
				{
					return "";
				}
				int classIndex = eqIndex + 1;

				int index = sourceText.IndexOf( "(" );
				if( index == -1 )
				{
					return "";
				}
				var className = sourceText.Substring( classIndex, index - classIndex ).Trim().ToUpper();
				return className;
			}
		}

		public delegate void GetIfcGeneralCallback( uint p21id, string className );
		public delegate Dictionary<int, string> GetIfcUnknownCallback( uint p21id, string className, Dictionary<int, string> values );
		public delegate Dictionary<int, string> GetIfcTextCallback( uint p21id, string className, Dictionary<int, string> texts );
		public delegate Dictionary<int, List<uint>> GetIfcEntityIDsCallback( uint p21id, string className, Dictionary<int, List<uint>> entityIDLists );

		/// <summary>
		/// One entry per semicolon-terminated statement, filled by ReadFile and converted by
		/// WriteFile.
		/// </summary>
		List<string> fileTextLines;
		/// <summary>
		/// Maps an entity ID to the IDs it references. The reference callbacks build it during
		/// WriteFile's conversion pass, and CreateLeaveP21IDs follows it. References inside
		/// verbatim parameters (dic0) are not recorded here.
		/// </summary>
		Dictionary<uint, UInt32Collection> linkageP21IDs;
		/// <summary>
		/// Maps an entity ID to its upper-cased class name. ReadFile records it, so callbacks can
		/// look up the class of a referenced entity even when that entity's line has not been
		/// parsed yet.
		/// </summary>
		Dictionary<uint, string> classNames;
		/// <summary>
		/// IDs to keep. It is seeded from the dialog in WriteFile, extended by the callbacks during
		/// conversion, and then replaced by its expanded form.
		/// </summary>
		UInt32Collection leaveP21IDs;
		StringCollection leaveClassNames;
		TestIFCFileEditDialog settingDialog;
		string fileNameOriginal;

		/// <summary>
		/// linkageP21IDs is created in ReadFile and the keep sets in WriteFile, so the callbacks
		/// and CreateLeaveP21IDs can only run after both.
		/// </summary>
		public TestIFCFileEdit()
		{
			settingDialog = new TestIFCFileEditDialog();
			fileTextLines = new List<string>();
			classNames = new Dictionary<uint, string>();
		}
		public bool IsOpenIfcFile
		{
			get
			{
                return settingDialog.IsOpenIfcFile;
			}
		}
		public string ExportFileName
		{
			get
			{
				return settingDialog.ExportFileName;
			}
		}
		/// <summary>
		/// Reads the file as code page 932 (Shift_JIS) and joins physical lines, with no separator,
		/// until one ends in ';' after trailing whitespace is trimmed, so each fileTextLines entry
		/// is a whole statement. At end of file the remaining text is added as a last entry, even
		/// when it is empty. Returns false on cancel or on a read error, which is shown to the
		/// user.
		/// </summary>
		private bool ReadFile( string fileName )
		{
			linkageP21IDs = new Dictionary<uint, UInt32Collection>();
			var fileInfo = new FileInfo( fileName );
            // The file size in bytes, cast to int, is the progress range.
            int length = (Int32)fileInfo.Length;

            ValleLia.Application.ProgressBar.Start( true, "読み込み中", 0, length, 1, 100 );

			TextReader reader = null;
			bool bret = true;
			bool isComment = false;

			try
			{
				fileNameOriginal = fileName;
				var encoding = Encoding.GetEncoding( 932 );
				reader = new StreamReader( fileName, encoding );

				string lineAppend = "";
				string line = lineAppend;
				string text = lineAppend;
				int p = 0;
				while( true )
				{
					if( ValleLia.Application.ProgressBar.IsCancel() )
					{
						bret = false;
						reader.Close();
						IDisposable cancelDisposable = reader as IDisposable;
						if( cancelDisposable != null )
						{
							cancelDisposable.Dispose();
						}
						reader = null;
						break;
					}

					line = reader.ReadLine();
					if( line != null )
					{
						p += line.Length + 1;
						ValleLia.Application.ProgressBar.Set( p );
						text += line;
					}
					if( line == null || line.TrimEnd().EndsWith( ";" ) )
					{
						if( (text.IndexOf( @"/*" ) >= 0) || (text.IndexOf( @"*/" ) >= 0) )
						{
							isComment = true;
						}

						// Only entity statements register a class, both for later lookup and as a
						// choice in the settings dialog.
						uint p21ID = IfcTokenReader.GetP21ID( text );
						if( p21ID != 0 )
						{
							var className = IfcTokenReader.GetClassName( text );
							classNames[p21ID] = className;
							settingDialog.AddEntity( className );
						}
						fileTextLines.Add( text );
						text = "";
					}
					if( line == null )
					{
						reader.Close();
						IDisposable disposable = reader as IDisposable;
						if( disposable != null )
						{
							disposable.Dispose();
						}
						reader = null;
						break;
					}
				}
			}
			catch( Exception e )
			{
				var ss = "\n";
				var ss0 = "※";
				var ss1 = "IFC";
                ValleLia.Application.MessageBox.ShowError( (( "IFCファイルの読み込みに失敗しました。" + ss) + ss0) + e.Message, ss1 );

				if( reader != null )
				{
					reader.Close();
					IDisposable disposable = reader as IDisposable;
					if( disposable != null )
					{
						disposable.Dispose();
					}
				}
				bret = false;
			}
            ValleLia.Application.ProgressBar.End();

			if( isComment )
			{
                ValleLia.Application.MessageBox.ShowWarning( "このIFCファイルにはコメント情報があります。" );
			}

			return bret;
		}
		/// <summary>
		/// Works in three passes. It converts every statement with IfcTokenReader while the
		/// callbacks fill leaveP21IDs and linkageP21IDs, expands leaveP21IDs through the
		/// references, and then writes. A parse error or a stop request in the first pass returns
		/// false without writing, and the parser's error text is not shown.
		/// </summary>
		private bool WriteFile( string fileName )
		{
			StreamWriter writer = null;
			bool bret = true;

			string errorText = null;
			// Both must be set before the reader runs, since the callbacks read and extend them.
			leaveP21IDs = settingDialog.GetLeaveEntityIDs();
			leaveClassNames = settingDialog.GetLeaveEntityClasses();

			var textLines = new List<string>();
			var ifcTokenReader = new IfcTokenReader( fileTextLines,
											   new GetIfcGeneralCallback( Read_GetIfcGeneralCallback ),
											   new GetIfcUnknownCallback( Read_GetIfcUnknownCallback ),
											   new GetIfcTextCallback( Read_GetIfcTextCallback ),
											   new GetIfcEntityIDCallback( Read_GetIfcEntityIDCallback ),
											   new GetIfcEntityIDsCallback( Read_GetIfcEntityIDsCallback ) );

			bret = true;
            ValleLia.Application.ProgressBar.Start( true, "変換中", 0, fileTextLines.Count, 1, 100 );
			if( !ifcTokenReader.IsEndOfLine() )
			{
				while( true )
				{
					if( ValleLia.Application.ProgressBar.PerformStep() )
					{
						bret = false;
						break;
					}
					errorText = null;
					bool ret = ifcTokenReader.GetNextLine( ref errorText );
					if( !ret )
					{
						bret = false;
						break;
					}
					else
					{
						// The converted lines stay in memory; which of them are written is decided
						// only after the whole pass, once all references are known.
						textLines.Add( ifcTokenReader.ConvertedTextLine );
					}

					if( ifcTokenReader.IsEndOfLine() )
					{
						break;
					}
				}
			}

            ValleLia.Application.ProgressBar.End();

			if( bret == false )
			{
				return false;
			}

			var progressText = "リレーション構築中";
            ValleLia.Application.ProgressBar.Start( true, progressText, 0, leaveP21IDs.Count, 1, 100 );
			// Replaces the keep set with its closure over linkageP21IDs.
			leaveP21IDs = CreateLeaveP21IDs( leaveP21IDs );
			if( leaveP21IDs == null )
			{
				return false;
			}
            ValleLia.Application.ProgressBar.End();

			progressText = "書き込み中";
            ValleLia.Application.ProgressBar.Start( true, progressText, 0, fileTextLines.Count, 1, 100 );
			try
			{
				var encoding = Encoding.GetEncoding( 932 );
				writer = new StreamWriter( fileName, false, encoding );

				foreach( var line in textLines )
				{
					if( ValleLia.Application.ProgressBar.PerformStep() )
					{
						bret = false;
						break;
					}
					var p21ID = IfcTokenReader.GetP21ID( line );
					// Lines with no entity ID, such as header lines and section markers, are
					// always written; entity lines are written only if their ID survived the
					// expansion. An existing file is overwritten.
					if( ( p21ID == 0 ) || ( leaveP21IDs.Contains( p21ID ) == true ) )
					{
						writer.WriteLine( line );
					}
				}
				writer.Close();
				IDisposable disposable = writer as IDisposable;
				if( disposable != null )
				{
					disposable.Dispose();
				}
				writer = null;
			}
			catch( Exception e )
			{
				var ss = "\n";
				var ss0 = "※";
				var ss1 = "IFC";
                ValleLia.Application.MessageBox.ShowError( ( ( "IFCファイルの書き込みに失敗しました。" + ss ) + ss0 ) + e.Message, ss1);

				if( writer != null )
				{
					writer.Close();
					IDisposable disposable = writer as IDisposable;
					if( disposable != null )
					{
						disposable.Dispose();
					}
				}
				bret = false;
			}
            ValleLia.Application.ProgressBar.End();

			return bret;
		}
		/// <summary>
		/// Depth-first walk that adds every ID reachable from p21ids to new_leaveP21IDs, with
		/// referenced IDs added before the ID that references them. Example: keep {10}, where 10
		/// references 20 and 20 references 30, gives 30, 20, 10. The progress bar steps once per
		/// top-level ID only; deeper levels just check for cancel.
		/// </summary>
		private bool CreateLeaveP21IDs( UInt32Collection p21ids, UInt32Collection new_leaveP21IDs, int deep )
		{
			foreach( uint p21ID in p21ids )
			{
				if( deep == 0 )
				{
					if( ValleLia.Application.ProgressBar.PerformStep() )
					{
						return false;
					}
				}
				else
				{
                    if( ValleLia.Application.ProgressBar.IsCancel() )
					{
						return false;
					}
				}

				UInt32Collection eIDs = null;
				bool ret1 = linkageP21IDs.TryGetValue( p21ID, out eIDs );
				if( ret1 )
				{
					if( CreateLeaveP21IDs( eIDs, new_leaveP21IDs, deep + 1 ) == false )
					{
						return false;
					}
				}
				if( new_leaveP21IDs.Contains( p21ID ) == false )
				{
					new_leaveP21IDs.Add( p21ID );
				}
			}
			return true;
		}
		/// <summary>
		/// Returns the expanded keep set, or null if the walk was stopped.
		/// </summary>
		private UInt32Collection CreateLeaveP21IDs( UInt32Collection leaveP21IDs )
		{
			var new_leaveP21IDs = new UInt32Collection();
			if( CreateLeaveP21IDs( leaveP21IDs, new_leaveP21IDs, 0 ) == false )
			{
				return null;
			}
			return new_leaveP21IDs;
		}

		/// <summary>
		/// Runs the whole command: pick a file and remember its folder under Cmd.ImportFolder, read
		/// it, show the settings dialog, and write the chosen export file. Returns true only when
		/// every step succeeds.
		/// </summary>
		public bool Start()
		{
			var openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "IFCファイル (*.ifc)|*.ifc";
			openFileDialog.RestoreDirectory = false;
			openFileDialog.Title = "IFCファイルの読み込み";

			var key = "Cmd.ImportFolder";
			openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory( key );

            if( ValleLia.Application.ModalDialog.Show( openFileDialog ) == DialogResult.OK )
			{
				key = "Cmd.ImportFolder";
                ValleLia.Application.Parameters.set_String( key, Path.GetDirectoryName( openFileDialog.FileName ) );

				settingDialog.ImportFileName = openFileDialog.FileName;
				if( ReadFile( openFileDialog.FileName ) )
				{

                    if( ValleLia.Application.ModalDialog.Show( settingDialog ) == DialogResult.OK )
					{
						if( WriteFile( settingDialog.ExportFileName ) )
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the current entity when its class is in leaveClassNames; it runs before the
		/// reference callbacks of the same line.
		/// </summary>
		private void Read_GetIfcGeneralCallback( uint p21id, string className )
		{
			if( leaveClassNames.Contains( className ) == true )
			{
				if( leaveP21IDs.Contains( p21id ) == false )
				{
					leaveP21IDs.Add( p21id );
				}
			}
		}
		/// <summary>
		/// Leaves verbatim parameters unchanged.
		/// </summary>
		private Dictionary<int, string> Read_GetIfcUnknownCallback( uint p21id, string className, Dictionary<int, string> values )
		{
			return values;
		}
		/// <summary>
		/// Empties every string parameter of IfcApplication, IfcOrganization and IfcPerson, and
		/// every one of IfcProject except the string at position 0; other classes keep theirs. A
		/// new map is returned and the parsed map is left as it was.
		/// </summary>
		private Dictionary<int, string> Read_GetIfcTextCallback( uint p21id, string className, Dictionary<int, string> texts )
		{
			var retValues = new Dictionary<int, string>();
			foreach( int ti in texts.Keys )
			{
				retValues[ti] = texts[ti];
			}

			if( string.Compare( className, "IfcApplication", true ) == 0 )
			{
				foreach( int ti in texts.Keys )
				{
					retValues[ti] = "";
				}
			}
			else if( string.Compare( className, "IfcOrganization", true ) == 0 )
			{
				foreach( int ti in texts.Keys )
				{
					retValues[ti] = "";
				}
			}
			else if( string.Compare( className, "IfcPerson", true ) == 0 )
			{
				foreach( int ti in texts.Keys )
				{
					retValues[ti] = "";
				}
			}
			else if( string.Compare( className, "IfcProject", true ) == 0 )
			{
				foreach( int ti in texts.Keys )
				{
					if( ti == 0 )
						continue;
					retValues[ti] = "";
				}
			}
			return retValues;
		}
		/// <summary>
		/// Applies the keep rules that depend on single references and records every returned
		/// reference of the entity in linkageP21IDs. Checks against leaveP21IDs only see IDs added
		/// earlier in the pass.
		/// </summary>
		private Dictionary<int, uint> Read_GetIfcEntityIDCallback( uint p21id, string className, Dictionary<int, uint> entityIDs )
		{
			var retValues = new Dictionary<int, uint>();
			foreach( int ti in entityIDs.Keys )
			{
				retValues[ti] = entityIDs[ti];
			}

			string className0 = null;
			UInt32Collection leaveP21IDs0 = null;
			// An aggregation whose key-4 reference points to an IfcProject, IfcSite or IfcBuilding
			// is kept. The class comes from classNames, so this works whatever the line order.
			if( string.Compare( className, "IfcRelAggregates", true ) == 0 )
			{
				if( entityIDs.ContainsKey( 4 ) == true )
				{
					className0 = null;
					bool ret = classNames.TryGetValue( entityIDs[4], out className0 );
					if( ret == true )
					{
						if( ( string.Compare( className0, "IfcProject", true ) == 0 ) ||
							( string.Compare( className0, "IfcSite", true ) == 0 ) ||
							( string.Compare( className0, "IfcBuilding", true ) == 0 ) )
						{
							if( leaveP21IDs.Contains( p21id ) == false )
							{
								leaveP21IDs.Add( p21id );
							}
						}
					}
				}
			}
			else if( string.Compare( className, "IfcSite", true ) == 0 )
			{
				// When the dialog asks for it, key 6 of IfcSite is set to 0, which the reader
				// writes as $; the original reference is then not recorded in linkageP21IDs and is
				// not pulled in by the expansion.
				if( entityIDs.ContainsKey( 6 ) == true )
				{
					if( settingDialog.IsRemoveIfcSiteRepresentation == true )
					{
						retValues[6] = 0;
					}
				}
			}
			else if( string.Compare( className, "IfcRelVoidsElement", true ) == 0 )
			{
				// The relation is kept when its key-4 entity is kept and either its key-5 entity
				// is kept too or the dialog includes opening relations; in the latter case the
				// key-5 entity is added as well.
				if( entityIDs.ContainsKey( 4 ) == true )
				{
					if( entityIDs.ContainsKey( 5 ) == true )
					{
						bool ret0 = leaveP21IDs.Contains( entityIDs[4] );
						bool ret1 = leaveP21IDs.Contains( entityIDs[5] );

						if( ret0 == true )
						{
							if( ret1 || settingDialog.IsIncludeOpeningRelation )
							{
								if( leaveP21IDs.Contains( p21id ) == false )
								{
									leaveP21IDs.Add( p21id );
								}
								if( ret1 == false )
								{
									var p21ID = entityIDs[5];
									if( leaveP21IDs.Contains( p21ID ) == false )
									{
										leaveP21IDs.Add( p21ID );
									}
								}
							}
						}
					}
				}
			}
			else if( string.Compare( className, "IfcRelFillsElement", true ) == 0 )
			{
				// Same rule as for IfcRelVoidsElement, controlled by the fixture option.
				if( entityIDs.ContainsKey( 4 ) == true )
				{
					if( entityIDs.ContainsKey( 5 ) == true )
					{
						bool ret0 = leaveP21IDs.Contains( entityIDs[4] );
						bool ret1 = leaveP21IDs.Contains( entityIDs[5] );

						if( ret0 == true )
						{
							if( ret1 || settingDialog.IsIncludeFixtureRelation )
							{
								if( leaveP21IDs.Contains( p21id ) == false )
								{
									leaveP21IDs.Add( p21id );
								}
								if( ret1 == false )
								{
									var p21ID = entityIDs[5];
									if( leaveP21IDs.Contains( p21ID ) == false )
									{
										leaveP21IDs.Add( p21ID );
									}
								}
							}
						}
					}
				}
			}
			// Every reference the line keeps, including a 0 set above, is recorded as a dependency
			// of this entity, so keeping the entity keeps what it points to.
			leaveP21IDs0 = null;
			if( linkageP21IDs.TryGetValue( p21id, out leaveP21IDs0 ) == false )
			{
				leaveP21IDs0 = new UInt32Collection();
				linkageP21IDs[p21id] = leaveP21IDs0;
			}
			foreach( int ti in retValues.Keys )
			{
				var p21ID = retValues[ti];
				if( leaveP21IDs0.Contains( p21ID ) == false )
				{
					leaveP21IDs0.Add( p21ID );
				}
			}
			return retValues;
		}
		/// <summary>
		/// For IfcRelContainedInSpatialStructure, each reference list is reduced to IDs already
		/// kept, without duplicates. If any remain, the reduced list replaces the original and the
		/// relation itself is kept; otherwise the original list stays. The lists of every class are
		/// then recorded in linkageP21IDs.
		/// </summary>
		private Dictionary<int, List<uint>> Read_GetIfcEntityIDsCallback( uint p21id, string className, Dictionary<int, List<uint>> entityIDLists )
		{
			var retValues = new Dictionary<int, List<uint>>();
			foreach( int ti in entityIDLists.Keys )
			{
				retValues[ti] = entityIDLists[ti];
			}

			UInt32Collection leaveP21IDs0 = null;
			if( string.Compare( className, "IfcRelContainedInSpatialStructure", true ) == 0 )
			{
				foreach( var ti in entityIDLists.Keys )
				{
					var entityIDs =  new List<uint>();
					var entityIDList = entityIDLists[ti];
					foreach( var p21ID in entityIDList )
					{
						if( leaveP21IDs.Contains( p21ID ) == true )
						{
							if( entityIDs.Contains( p21ID ) == false )
							{
								entityIDs.Add( p21ID );
							}
						}
					}
					if( entityIDs.Count != 0 )
					{
						retValues[ti] = entityIDs;
						if( leaveP21IDs.Contains( p21id ) == false )
						{
							leaveP21IDs.Add( p21id );
						}
					}
				}
			}
			// Only the references left in the returned lists become dependencies, so members
			// removed from a kept relation are not pulled back in by the expansion.
			leaveP21IDs0 = null;
			if( linkageP21IDs.TryGetValue( p21id, out leaveP21IDs0 ) == false )
			{
				leaveP21IDs0 = new UInt32Collection();
				linkageP21IDs[p21id] = leaveP21IDs0;
			}
			foreach( int ti in retValues.Keys )
			{
				var p21IDs = retValues[ti];
				foreach( var p21ID in p21IDs )
				{
					if( leaveP21IDs0.Contains( p21ID ) == false )
					{
						leaveP21IDs0.Add( p21ID );
					}
				}
			}
			return retValues;
		}
	}
}
