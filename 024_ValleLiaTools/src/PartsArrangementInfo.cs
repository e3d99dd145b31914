/*
 * Holds one placed part's record: a typed part path, text attributes such as layer, floor, code,
 * name, number, room and height key, a count, and four points for position, normal, direction
 * vector and box size. SetInfo fills a record from one split CSV row, using a header-to-column map
 * and a title list in a fixed order, and hands the path cell to SetCsvPartsPath to get a part type
 * and an internal path. GetCsv goes the other way, restoring the path's prefix or renaming by type
 * and appending the other values in title order. Both constructors and SetInfo start from the same
 * defaults: Parts type, empty strings, zero count, empty base point, X vector, Z normal and a 50,
 * 50, 50 box.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	public class PartsArrangementInfo
	{
		/// <summary>
		/// Sets the defaults first, so a null source gives the same state as the parameterless
		/// constructor, then takes every value from the source. The extra-data dictionary is
		/// rebuilt as a new Dictionary with the source's entries, so adding or removing keys on the
		/// copy leaves the source's dictionary alone; it stays null when the source never created
		/// one.
		/// </summary>
		public PartsArrangementInfo(PartsArrangementInfo info)
		{
			this.partsType = PartsArrangementInfoTypes.Parts;
			this.partsPath = "";
			this.layerName = "";
			this.baseFloorName = "";
			this.partsCode = "";
			this.partsName = "";
			this.partsNumber = "";
			this.roomName = "";
			this.count = 0;
			this.roomHeightKey = "";
			this.basePoint = Point.Empty;
			this.vector = Point.XVector;
			this.normal = Point.ZVector;
			this.boxSize = new Point(50.0, 50.0, 50.0);

			if (info == null)
				return;

			this.partsType = info.partsType;
			this.partsPath = info.partsPath;
			this.layerName = info.layerName;
			this.baseFloorName = info.baseFloorName;
			this.partsCode = info.partsCode;
			this.partsName = info.partsName;
			this.partsNumber = info.partsNumber;
			this.roomName = info.roomName;
			this.count = info.count;
			this.roomHeightKey = info.roomHeightKey;
			this.basePoint = info.basePoint;
			this.vector = info.vector;
			this.normal = info.normal;
			this.boxSize = info.boxSize;

			if (info.partsInfoData != null)
				this.partsInfoData = new System.Collections.Generic.Dictionary<string, string>(info.partsInfoData);
		}
		public PartsArrangementInfo()
		{
			this.partsType = PartsArrangementInfoTypes.Parts;
			this.partsPath = "";
			this.layerName = "";
			this.baseFloorName = "";
			this.partsCode = "";
			this.partsName = "";
			this.partsNumber = "";
			this.roomName = "";
			this.count = 0;
			this.roomHeightKey = "";
			this.basePoint = Point.Empty;
			this.vector = Point.XVector;
			this.normal = Point.ZVector;
			this.boxSize = new Point(50.0, 50.0, 50.0);
		}

		public bool IsParts { get { return this.partsType == PartsArrangementInfoTypes.Parts; } }
		public bool IsDesignSymbol { get { return this.partsType == PartsArrangementInfoTypes.DesignSymbol; } }
		public bool IsLibrary { get { return this.partsType == PartsArrangementInfoTypes.Library; } }
		public bool IsOldSymbol { get { return this.partsType == PartsArrangementInfoTypes.OldSymbol; } }
		public bool IsOldElSymbol { get { return this.partsType == PartsArrangementInfoTypes.OldElSymbol; } }

		public string PartsPath
		{
			get { return this.partsPath; }
			set
			{
				this.partsPath = value;
			}
		}

		public string LayerName
		{
			get { return this.layerName; }
			set { this.layerName = value; }
		}
		public string BaseFloorName
		{
			get { return this.baseFloorName; }
			set { this.baseFloorName = value; }
		}
		public string PartsCode
		{
			get { return this.partsCode; }
			set { this.partsCode = value; }
		}
		public string PartsName
		{
			get { return this.partsName; }
			set { this.partsName = value; }
		}
		public string PartsNumber
		{
			get { return this.partsNumber; }
			set { this.partsNumber = value; }
		}
		public string RoomName
		{
			get { return this.roomName; }
			set { this.roomName = value; }
		}

		/// <summary>
		/// In this class the getter always returns an empty string and the setter discards the
		/// value; a derived class can override both.
		/// </summary>
		public virtual string RoomGUID
		{
			get { return ""; }
			set { }
		}

		public int Count
		{
			get { return this.count; }
			set { this.count = value; }
		}
		public string RoomHeightKey
		{
			get { return this.roomHeightKey; }
			set { this.roomHeightKey = value; }
		}
		public Point BasePoint
		{
			get { return this.basePoint; }
			set { this.basePoint = value; }
		}
		public Point Vector
		{
			get { return this.vector; }
			set { this.vector = value; }
		}
		public Point Normal
		{
			get { return this.normal; }
			set { this.normal = value; }
		}
		public Point BoxSize
		{
			get { return this.boxSize; }
			set { this.boxSize = value; }
		}
		/// <summary>
		/// Created on first read, so the getter never returns null, even after null was assigned
		/// through the setter.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> PartsInfoData
		{
			get
			{
				if (this.partsInfoData == null)
				{
					this.partsInfoData = new System.Collections.Generic.Dictionary<string, string>();
				}
				return this.partsInfoData;
			}
			set
			{
				this.partsInfoData = value;
			}
		}

		#region method

		/// <summary>
		/// Virtual so a derived type can return its own type; here it goes through the copy
		/// constructor.
		/// </summary>
		public virtual PartsArrangementInfo Clone()
		{
			return new PartsArrangementInfo(this);
		}
		/// <summary>
		/// Marks the record as a design symbol and stores the id as the path unchanged, without the
		/// prefix handling that SetCsvPartsPath applies.
		/// </summary>
		public void SetConvertPartsPath(string symbolPartsID)
		{
			this.partsType = PartsArrangementInfoTypes.DesignSymbol;
			this.partsPath = symbolPartsID;
		}
		/// <summary>
		/// Resets every field to the defaults, then reads each value from the column dicTitles
		/// gives for the matching entry of titleKeys; titleKeys must hold at least 21 entries in
		/// the order of PartsArrangementInfos.GetCsvTitles. A missing header, or a row too short to
		/// reach its column, leaves that field at its default.
		/// </summary>
		public void SetInfo(string[] cols, System.Collections.Generic.Dictionary<string, int> dicTitles, string[] titleKeys)
		{
			this.partsType = PartsArrangementInfoTypes.Parts;
			this.partsPath = "";
			this.layerName = "";
			this.baseFloorName = "";
			this.partsCode = "";
			this.partsName = "";
			this.partsNumber = "";
			this.roomName = "";
			this.count = 0;
			this.roomHeightKey = "";
			this.basePoint = Point.Empty;
			this.vector = Point.XVector;
			this.normal = Point.ZVector;
			this.boxSize = new Point(50.0, 50.0, 50.0);

			Int32 colCnt;

			// With no path column the type stays Parts and the path stays empty.
			if (dicTitles.ContainsKey(titleKeys[0]))
			{
				colCnt = dicTitles[titleKeys[0]];
				if (cols.Length > colCnt)
					this.SetCsvPartsPath(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[1]))
			{
				colCnt = dicTitles[titleKeys[1]];
				if (cols.Length > colCnt)
					this.layerName = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[2]))
			{
				colCnt = dicTitles[titleKeys[2]];
				if (cols.Length > colCnt)
					this.baseFloorName = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[3]))
			{
				colCnt = dicTitles[titleKeys[3]];
				if (cols.Length > colCnt)
					this.partsCode = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[4]))
			{
				colCnt = dicTitles[titleKeys[4]];
				if (cols.Length > colCnt)
					this.partsName = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[5]))
			{
				colCnt = dicTitles[titleKeys[5]];
				if (cols.Length > colCnt)
					this.partsNumber = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[6]))
			{
				colCnt = dicTitles[titleKeys[6]];
				if (cols.Length > colCnt)
					this.roomName = cols[colCnt];
			}
			if (dicTitles.ContainsKey(titleKeys[7]))
			{
				colCnt = dicTitles[titleKeys[7]];
				if (cols.Length > colCnt)
					this.count = StringConvert.ToInt32(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[8]))
			{
				colCnt = dicTitles[titleKeys[8]];
				if (cols.Length > colCnt)
					this.roomHeightKey = cols[colCnt];
			}
			// ポイント：
			bool isPoint = true;
			// isPoint turns false when any of the three position headers is missing from the file;
			// a present header with a short row does not clear it.
			if (dicTitles.ContainsKey(titleKeys[9]))
			{
				colCnt = dicTitles[titleKeys[9]];
				if (cols.Length > colCnt)
					this.basePoint.X = StringConvert.ToDouble(cols[colCnt]);
			}
			else
				isPoint = false;
			if (dicTitles.ContainsKey(titleKeys[10]))
			{
				colCnt = dicTitles[titleKeys[10]];
				if (cols.Length > colCnt)
					this.basePoint.Y = StringConvert.ToDouble(cols[colCnt]);
			}
			else
				isPoint = false;
			if (dicTitles.ContainsKey(titleKeys[11]))
			{
				colCnt = dicTitles[titleKeys[11]];
				if (cols.Length > colCnt)
					this.basePoint.Z = StringConvert.ToDouble(cols[colCnt]);
			}
			else
				isPoint = false;
			// 法線：
			if (dicTitles.ContainsKey(titleKeys[12]))
			{
				colCnt = dicTitles[titleKeys[12]];
				if (cols.Length > colCnt)
					this.normal.X = StringConvert.ToDouble(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[13]))
			{
				colCnt = dicTitles[titleKeys[13]];
				if (cols.Length > colCnt)
					this.normal.Y = StringConvert.ToDouble(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[14]))
			{
				colCnt = dicTitles[titleKeys[14]];
				if (cols.Length > colCnt)
					this.normal.Z = StringConvert.ToDouble(cols[colCnt]);
			}
			// A normal that IsEmpty reports as empty, as when all three columns are missing, falls
			// back to the Z vector before being scaled to unit length; cells 0, 0, 2 give 0, 0, 1.
			if (this.normal.IsEmpty())
				this.normal = Point.ZVector;
			this.normal = this.normal.UnitVector();

			// 任意ベクトル：
			if (dicTitles.ContainsKey(titleKeys[15]))
			{
				colCnt = dicTitles[titleKeys[15]];
				if (cols.Length > colCnt)
					this.vector.X = StringConvert.ToDouble(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[16]))
			{
				colCnt = dicTitles[titleKeys[16]];
				if (cols.Length > colCnt)
					this.vector.Y = StringConvert.ToDouble(cols[colCnt]);
			}
			if (dicTitles.ContainsKey(titleKeys[17]))
			{
				colCnt = dicTitles[titleKeys[17]];
				if (cols.Length > colCnt)
					this.vector.Z = StringConvert.ToDouble(cols[colCnt]);
			}
			// Same fallback for the direction vector, to the X axis; cells 3, 4, 0 give 0.6, 0.8,
			// 0.
			if (this.vector.IsEmpty())
				this.vector = Point.XVector;
			this.vector = this.vector.UnitVector();

			// When the file lacks a position column and the row names no room, vector and normal
			// are both cleared to empty, overriding the unit vectors just computed.
			if (isPoint == false)
			{
				if (string.IsNullOrEmpty(this.roomName))
				{
					// 部屋名の指定がない場合は、全空白とする
					this.vector = Point.Empty;
					this.normal = Point.Empty;
				}
			}

			// ボックスサイズ：
			if (dicTitles.ContainsKey(titleKeys[18]))
			{
				colCnt = dicTitles[titleKeys[18]];
				if (cols.Length > colCnt)
					this.boxSize.X = StringConvert.ToDouble(cols[colCnt]);
			}
			// Each box side that is zero, negative or missing goes back to 50, so size cells 120,
			// 0, -5 end as 120, 50, 50.
			if (this.boxSize.X <= 0.0)
				this.boxSize.X = 50.0;
			if (dicTitles.ContainsKey(titleKeys[19]))
			{
				colCnt = dicTitles[titleKeys[19]];
				if (cols.Length > colCnt)
					this.boxSize.Y = StringConvert.ToDouble(cols[colCnt]);
			}
			if (this.boxSize.Y <= 0.0)
				this.boxSize.Y = 50.0;
			if (dicTitles.ContainsKey(titleKeys[20]))
			{
				colCnt = dicTitles[titleKeys[20]];
				if (cols.Length > colCnt)
					this.boxSize.Z = StringConvert.ToDouble(cols[colCnt]);
			}
			if (this.boxSize.Z <= 0.0)
				this.boxSize.Z = 50.0;
		}
		/// <summary>
		/// Builds one row in the same column order as GetCsvTitles, with each Point written through
		/// its own ToString. Library, old symbol and old electric symbol paths get their folder
		/// prefix back; design symbols and plain parts have GUID renamed to DesignSymbolID or
		/// PartsID, the reverse of SetCsvPartsPath.
		/// </summary>
		public string GetCsv()
		{
			var csv = "";
			if (this.IsLibrary)
				csv += ("Library\\" + this.partsPath);
			else if (this.IsDesignSymbol)
				csv += this.partsPath.Replace("GUID", "DesignSymbolID");
			else if (this.IsOldSymbol)
				csv += ("Symbol\\" + this.partsPath);
			else if (this.IsOldElSymbol)
				csv += ("ElectricSymbol\\" + this.partsPath);
			else
				// パーツIDの場合、EXCELはパーツIDで出力する必要があるため対処
				csv += this.partsPath.Replace("GUID", "PartsID");
			csv += "," + this.layerName;
			csv += "," + this.baseFloorName;
			csv += "," + this.partsCode;
			csv += "," + this.partsName;
			csv += "," + this.partsNumber;
			csv += "," + this.roomName;
			csv += "," + this.count;
			csv += "," + this.roomHeightKey;
			csv += "," + this.basePoint.ToString();
			csv += "," + this.normal.ToString();
			csv += "," + this.vector.ToString();
			csv += "," + this.boxSize.ToString();
			return csv;
		}
		/// <summary>
		/// Joins the given titles with commas and uses no field of this record; titleKeys needs at
		/// least one entry because the first is read before the loop.
		/// </summary>
		public string GetTitleCsv(string[] titleKeys)
		{
			var csv = titleKeys[0];
			for (int i = 1; i < titleKeys.Length; i++)
			{
				csv += ("," + titleKeys[i]);
			}
			return csv;
		}
		/// <summary>
		/// Picks the part type from the leading text, tested in the listed order, and leaves the
		/// type unchanged when no prefix matches. A LibraryID path also passes the Library test,
		/// since it starts with that text, so it is typed Library and handled by the LibraryID
		/// branch below.
		/// </summary>
		public void SetCsvPartsPath(string csvPartsPath)
		{
			if (csvPartsPath.StartsWith("Library"))
				this.partsType = PartsArrangementInfoTypes.Library;
			else if (csvPartsPath.StartsWith("DesignSymbol"))
				this.partsType = PartsArrangementInfoTypes.DesignSymbol;
			else if (csvPartsPath.StartsWith("LibraryID"))
				this.partsType = PartsArrangementInfoTypes.Library;
			else if (csvPartsPath.StartsWith("Symbol"))
				this.partsType = PartsArrangementInfoTypes.OldSymbol;
			else if (csvPartsPath.StartsWith("ElectricSymbol"))
				this.partsType = PartsArrangementInfoTypes.OldElSymbol;

			switch (this.partsType)
			{
				case PartsArrangementInfoTypes.Library:
					{
						// 仕様変更 参照ライブラリに表示される文字だけ対象とする
						string nsStr = "";
						string ctgrStr = "";
						string fleStr;
						string csvStr;

						fleStr = "*";
						csvStr = nsStr;

						// For a path beginning with Library and a backslash the text changes; a
						// LibraryID path stays equal and goes to the else branch.
						var path = csvPartsPath.Replace("Library\\", nsStr);
						if (csvPartsPath != path)
						{
							var refName = path.Split('\\');
							if (refName != null)
							{
								int cnt = refName.Length;
								// With two segments the second is the name and the file part stays
								// *; with three, the middle one fills it. Example: Library\A\B\C
								// gives the stored path \A\B\C, and Library\A\C gives \A\*\C.
								// Segments past the third are dropped.
								if (1 < cnt)
								{
									// 旧パーツ対策 旧パーツはライブラリ直下にパーツの可能性あり
									ctgrStr = refName[0];
									if (2 < cnt)
									{
										fleStr = refName[1];
										csvStr = refName[2];
									}
									else
									{
										csvStr = refName[1];
									}
								}
							}
						}
						else
						{
							// パーツIDの参照ライブラリ名対応
							var onlyLib = csvPartsPath.Replace("LibraryID\\", "");
							var refName = onlyLib.Split('\\');
							if (refName != null)
							{
								int cnt = refName.Length;
								// Here the first segment becomes the leading part and the category
								// stays empty: LibraryID\N\F\C gives N\\F\C, and LibraryID\N\C
								// gives N\\*\C.
								if (1 < cnt)
								{
									// 旧パーツ対策 旧パーツはライブラリ直下にパーツの可能性あり
									nsStr = refName[0];
									if (2 < cnt)
									{
										fleStr = refName[1];
										csvStr = refName[2];
									}
									else
									{
										csvStr = refName[1];
									}
								}
							}
						}

						// The stored library path always has four backslash-separated parts:
						// leading part, category, file part (default *) and name.
						this.partsPath = nsStr + @"\" + ctgrStr + @"\" + fleStr + @"\" + csvStr;
					}
					break;
				// Old symbol and old electric symbol paths are stored without their folder prefix,
				// which GetCsv adds back.
				case PartsArrangementInfoTypes.OldSymbol:
					{
						this.partsPath = csvPartsPath.Replace("Symbol\\", "");
					}
					break;
				case PartsArrangementInfoTypes.OldElSymbol:
					{
						this.partsPath = csvPartsPath.Replace("ElectricSymbol\\", "");
					}
					break;
				case PartsArrangementInfoTypes.DesignSymbol:
					{
						this.partsPath = csvPartsPath.Replace("DesignSymbolID", "GUID");
					}
					break;
				default:
					{
						// パーツIDの場合、GUIDに変換する
						var path = csvPartsPath.Replace("PartsID", "GUID");
						this.partsPath = path;
					}
					break;
			}
		}
		#endregion

		#region field変数

		/// <summary>
		/// Decides which Is... property is true and which path form GetCsv writes.
		/// </summary>
		private PartsArrangementInfoTypes partsType;
		private bool isLibrary;
		private string partsPath;
		private string layerName;
		private string baseFloorName;
		private string partsCode;
		private string partsName;
		private string partsNumber;
		private string roomName;
		private int count;
		private string roomHeightKey;
		private Point basePoint;
		private Point normal;
		private Point vector;
		private Point boxSize;
		private System.Collections.Generic.Dictionary<string, string> partsInfoData;
		#endregion
	}
}
