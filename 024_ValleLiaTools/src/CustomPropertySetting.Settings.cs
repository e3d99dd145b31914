/*
 * Keeps custom property settings in ordered lists keyed by category, and moves them to and from
 * three external forms. The first is the key/value store of SettingsProvider, which holds a
 * version number and an indexed type tag per setting. The second is an older tab-separated text
 * file, and the third is a spreadsheet sheet of combination settings read and written through
 * SpreadsheetGear. Add and Insert skip a setting whose category and property name are already
 * stored, and IndexOf, Contains and Find pass category names through
 * CustomPropertySetting.ConvertCategoryKey first. Sheet import turns readable link and target
 * notation into internal strings with GetFormatString and GetTargetStringCollection, and export
 * reverses this with GetExportFormatString and GetExportTargetString. IsCircularReference follows
 * links between stored settings recursively to detect cycles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;

using SpreadsheetGear;

using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// カスタムプロパティの設定をカテゴリごとに保持するコレクションである。
	/// </summary>
	[Serializable]
	public class CustomPropertySettings : IEnumerable
	{
		/// <summary>
		/// インポート時の重複の扱いを定義するenum。<br/>
		/// OverWrite(上書き)<br/>
		/// AddNewName(自動的に名前を付与して取り込む)<br/>
		/// NotAdd(取り込まない)
		/// </summary>
		public enum ImportTypes
		{
			/// <summary>
			/// 上書きする。
			/// </summary>
			OverWrite,
			/// <summary>
			/// 自動的に重複回避をする。
			/// </summary>
			AddNewName,
			/// <summary>
			/// 取り込まない。
			/// </summary>
			NotAdd
			,
			// 呼び出し側が使う項目
			Add = 3,
			/// <summary>
			/// Values 3 to 5 have no case in the duplicate switch of
			/// LoadCustomCombinationPropertyWorkSheet. A duplicate row imported with one of them
			/// keeps its name and goes straight to AddCombinationProperty.
			/// </summary>
			RenameLoad = 4,
			Update = 5,
		}

		/// <summary>
		/// カテゴリのキーと、カスタムプロパティの設定リストのHashTableである。
		/// </summary>
		Dictionary<string, List<CustomPropertySetting>> customPropertySettingListDic;

		/// <summary>
		/// コンストラクタである。
		/// </summary>
		public CustomPropertySettings()
		{
			// The dictionary maps a category key to the ordered list of settings stored under it.
			// Add creates a list the first time a key is seen, and Remove never deletes a list
			// once it is empty, so Keys can include categories with no settings until Clear runs.
			customPropertySettingListDic = new Dictionary<string, List<CustomPropertySetting>>();
		}

		/// <summary>
		/// 現在保持しているプロパティの設定の数を返す。
		/// </summary>
		public int Count
		{
			get{
				// Sums the lengths of all category lists, so each stored setting is counted once.
				// Save writes this total as the count that Load later loops over.
				int count = 0;
				foreach(string categoryKey in customPropertySettingListDic.Keys)
				{
					count += customPropertySettingListDic[categoryKey].Count;
				}
				// GC.KeepAlive(this), which recurs throughout the class, only keeps the instance
				// reachable up to that call and has no effect on any returned value.
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// 設定されたプロパティのカテゴリのリストを返す。
		/// </summary>
		public Dictionary<string, List<CustomPropertySetting>>.KeyCollection Keys
		{
			get{
				// Returns the dictionary's live key collection, so it reflects later adds and
				// clears. Enumerating it while keys are being added or removed throws
				// InvalidOperationException, which is why DownConvertTo2025 copies it into a list
				// first.
				Dictionary<string, List<CustomPropertySetting>>.KeyCollection keys = customPropertySettingListDic.Keys; GC.KeepAlive(this); return keys;}
		}

		/// <summary>
		/// ワークシートから拡張結合プロパティを読み込む。
		/// </summary>
		/// <param name="workSheet"></param>
		/// <param name="propertyInfos"></param>
		/// <param name="valueLists"></param>
		/// <param name="entityInfos"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		bool LoadCustomCombinationPropertyWorkSheet(IWorksheet workSheet,PropertyInfos propertyInfos,ValueLists valueLists,EntityInfos entityInfos,CustomPropertySettings.ImportTypes importType)
		{
			// ngFlag records whether any row was dropped because of an empty or rejected category.
			// The other rows are still imported; the drop shows only in the false result, which
			// LoadCustomCombinationPropertyFile turns into 1.
			bool ngFlag = false;

			double version = 1.0;
			if(workSheet.Cells[0,0].Value != null)
			{
				// The version is parsed from the text of cell [0,0] after its first four
				// characters; for example, text whose tail is "2.0" gives 2.0. An empty cell keeps
				// 1.0.
				version = StringConvert.ToDouble(workSheet.Cells[0,0].Value.ToString().Substring(4));
			}

			//使用されているカスタムプロパティの設定一覧
			Dictionary<string,StringCollection> usedProperties = GetUsedPropertyNames();

			// The name snapshot taken above is not extended with names added during this load. Two
			// rows with the same category and name in one sheet are therefore both checked only
			// against settings that existed before, and AddCombinationProperty merges the second
			// row into the setting made from the first.
			string propertyName;
			string key;
			string format;

			// Column indexes of the property name, format and target cells. The version 1.0 layout
			// uses columns 1, 2 and 3; version 2.0 shifts them to 2, 3 and 4 because column 1
			// holds the category name. Any version other than exactly 2.0 uses the 1.0 layout.
			int rowIndex1 = 1;
			int rowIndex2 = 2;
			int rowIndex3 = 3;

			if(version == 2.0)
			{
				rowIndex1 = 2;
				rowIndex2 = 3;
				rowIndex3 = 4;
			}

			// Data starts at row index 2, so the first two rows are headers. Rows lacking any of
			// the three cells are skipped without setting ngFlag.
			for(int i=2; i<workSheet.UsedRange.RowCount; i++)
			{
				if(workSheet.Cells[i,rowIndex1].Value == null) continue;
				if(workSheet.Cells[i,rowIndex2].Value == null) continue;
				if(workSheet.Cells[i,rowIndex3].Value == null) continue;

				// Version 1.0 sheets carry no category, so every row is filed under
				// "UnCategorizedKey".
				key = "UnCategorizedKey";

				if(version == 2.0)
				{
					string temp = workSheet.Cells[i,1].Value != null ? workSheet.Cells[i,1].Value.ToString() : null;
					// In version 2.0 a row whose category cell is empty, or is rejected by
					// CheckNGCategory, is skipped and flagged. Otherwise the cell text is
					// converted to a category key.
					if((!string.IsNullOrEmpty(temp)) && !CustomPropertySetting.CheckNGCategory(temp))
					{
						key = CustomPropertySetting.ConvertCategoryKey(temp);
					}
					else
					{
						ngFlag = true;
						continue;
					}
				}


				propertyName = workSheet.Cells[i,rowIndex1].Value.ToString();
				// A name cell with empty text is skipped without flagging.
				if(!string.IsNullOrEmpty(propertyName))
				{
					//プロパティ名がかぶった時は
					bool isExist = false;
					StringCollection otherNames = null;
					// A name counts as a duplicate only when it already exists under the same
					// category key; names under other categories never collide.
					if(usedProperties.ContainsKey(key))
					{
						foreach(string name in usedProperties[key])
						{
							if(name == propertyName)
							{
								isExist = true;
								otherNames = usedProperties[key];
								break;
							}
						}

						if(isExist)
						{
							switch(importType)
							{
								//上書きのとき
								case ImportTypes.OverWrite:
									//プロパティを削除
									Remove(key,propertyName);
									// The name is also removed from the snapshot. Otherwise a
									// later row with the same name would delete the setting this
									// row is about to create; instead that row is merged into it.
									otherNames.Remove(propertyName);
									break;
								//名前付けのとき
								case ImportTypes.AddNewName:
								{
									//空きナンバーを求めて、プロパティ名を変更
									string tmpPropertyName = "";
									// Tries "name(2)" through "name(999)" and takes the first one
									// not in the category's snapshot. For example, with "Len" and
									// "Len(2)" present the row becomes "Len(3)". If every suffix
									// is taken, the original name is passed on unchanged.
									for(int numIndex=2;numIndex<1000;numIndex++)
									{
										tmpPropertyName = (propertyName + "(" + numIndex.ToString() + ")");
										if(!otherNames.Contains(tmpPropertyName))
										{
											propertyName = tmpPropertyName;
											break;
										}
									}
								}
									break;
								//取り込まないのとき
								case ImportTypes.NotAdd:
									// Inside the switch, continue moves to the next row, so the
									// duplicate row is dropped without flagging.
									continue;
							}
						}
					}
				}
				else
				{
					continue;
				}


				// The format cell is converted from sheet link notation to the internal link
				// string. The target cell is converted from bracketed entries to a collection of
				// entity keys, and both are then attached to the setting.
				format                 = GetFormatString(workSheet.Cells[i,rowIndex2].Value.ToString(),propertyInfos,valueLists);
				StringCollection targetCollection = GetTargetStringCollection(workSheet.Cells[i,rowIndex3].Value.ToString(),entityInfos);

				//結合カスタムプロパティを追加
				AddCombinationProperty(key,propertyName,format,targetCollection);
			}

			return !ngFlag;
		}

		/// <summary>
		/// Excel用の文字列を、内部形式の文字列に変換する。
		/// </summary>
		/// <param name="format">Excel用文字列</param>
		/// <returns>内部形式文字列。</returns>
		/// <remarks>
		/// {{System.名前{tb}}}        → {#Link#}:{#EntityID/#}:{PropertyInfo.GetID()}:{#ValueList/#}:System.名前:{#/Value#}
		/// {{System.名前{ta}}}        → {#Link#}:{#EntityID/#}:{PropertyInfo.GetID()}:{#ValueList/#}:System.名前:{#/Value#}
		/// {{System.名前{ta}{R-2}}}	→ {#Link#}:{#EntityID/#}:{PropertyInfo.GetID()}:{#ValueList/#}:System.名前:{#/Value#}
		/// {{System.名前{ta}{T-1}{R-2}}}	→ {#Link#}:{#EntityID/#}:{PropertyInfo.GetID()}:{#ValueList/#}:System.名前:{#/Value#}
		/// </remarks>
		string GetFormatString(string format,PropertyInfos propertyInfos,ValueLists valueLists)
		{
			//リンク
			if(format.IndexOf("{{") >= 0)
			{
				// Each pass rewrites the first "{{...}}" link with format.Replace, which also
				// rewrites every identical copy of it. The loop stops when no "}}" remains after
				// position 0, when no "{{" remains, or at the first link that cannot be parsed or
				// resolved. That link, and any after it, stay as written.
				while( format.IndexOf("}}") > 0 )
				{
					// Worked example for "A{{Cat}{Name}{R3}}B": head is 1 and the first "}}" is at
					// 16, so len is 15. componentString is then "{Cat}{Name}{R3}", which starts
					// just after the first brace of "{{".
					int head = format.IndexOf("{{");
					int len = format.IndexOf("}}") - head;
					//{{System.名前{tb}}}
					string componentString = format.Substring(head+1,len);

					int headW  = componentString.IndexOf("{");
					int tailW  = componentString.IndexOf("}");
					if(headW < 0 || tailW < 0)
					{
						break;
					}
					int lenW   = tailW - headW;
					// In the example wordPropertyID is "Cat". Substring(lenW+1) below relies on
					// headW being 0, that is, on the component starting with "{". It then lands
					// just past the first "}" and leaves "{Name}{R3}".
					string wordPropertyID  = componentString.Substring(headW+1,lenW-1);

					string entryFormatString = componentString.Substring(lenW+1);

					int headE  = entryFormatString.IndexOf("{");
					int tailE  = entryFormatString.IndexOf("}");
					if(headE < 0 || tailE < 0)
					{
						break;
					}
					int lenE   = tailE - headE;
					// entryFormatName is "Name" in the example, and stringType becomes "{R3}". The
					// third braced word is optional; when it is absent, typeName stays empty and
					// GetFormatItemName uses its defaults.
					string entryFormatName = entryFormatString.Substring(headE+1,lenE-1);

					string stringType = entryFormatString.Substring(lenE+1);

					int headN  = stringType.IndexOf("{");
					int tailN  = stringType.IndexOf("}");
					string typeName = "";
					if(headN >= 0 && tailN >= 0)
					{
						typeName = stringType.Substring(headN+1,tailN - headN - 1);
					}

					// Only the first ID returned for the pair is used. When none is found, the
					// loop stops and this link stays in its sheet form.
					StringCollection propertyIDCollection = propertyInfos.GetIDs(wordPropertyID,entryFormatName);
					if(propertyIDCollection.Count <= 0)
					{
						break;
					}
					PropertyInfo info = propertyInfos.FindInfo(propertyIDCollection[0]);
					// The value list is chosen by the property's FormatID, and GetFormatItemName
					// checks item names against it.
					ValueList valueList = valueLists[info.FormatID];

					bool isSize = false;
					// Properties whose ID is among those GetSameIDs returns for "Route.PipeSize"
					// are treated as sizes. They get the item names "a" or "ax" when the value
					// list has them.
					if(propertyInfos.GetSameIDs("Route.PipeSize").Contains(info.ID))
					{
						isSize = true;
					}

					// matchString spans from "{{" through the closing "}}" ("{{Cat}{Name}{R3}}" in
					// the example). It is replaced by a "{#Link#}...{#/Link#}" string built from
					// the property ID, the item suffix from GetFormatItemName and the property
					// name.
					string matchString   = format.Substring(head,len+2);
					string replaceString = "{#Link#}:{#EntityID/#}:" + propertyIDCollection[0].ToString() + GetFormatItemName(typeName,valueList,isSize) + ":" + info.Name + "{#/Link#}";

					format = format.Replace(matchString,replaceString);

					if(format.IndexOf("{{") < 0)
					{
						break;
					}
				}
			}
			GC.KeepAlive(this);
			return format;
		}

		/// <summary>
		/// 文字列のフォーマット名から、フォーマットの名前を返す
		/// </summary>
		/// <param name="formatName"></param>
		/// <param name="valueList"></param>
		/// <param name="sizeFlag"></param>
		/// <returns></returns>
		string GetFormatItemName(string formatName,ValueList valueList,bool sizeFlag)
		{
			// The defaults are decimal type 1, comma type 1 and round 2. Each of the letters T, C
			// and R overrides one of them with the single digit that follows its first occurrence;
			// a letter at the very end of formatName is ignored.
			int decimalType = 1;
			int commaType   = 1;
			int round       = 2;

			int head  = formatName.IndexOf("T");
			if(head >= 0)
			{
				if(head+1 < formatName.Length)
				{
					decimalType = StringConvert.ToInt32(formatName.Substring(head+1,1));
				}
			}

			int headC  = formatName.IndexOf("C");
			if(headC >= 0)
			{
				if(headC+1 < formatName.Length)
				{
					commaType   = StringConvert.ToInt32(formatName.Substring(headC+1,1));
				}
			}

			int headR  = formatName.IndexOf("R");
			if(headR >= 0)
			{
				if(headR+1 < formatName.Length)
				{
					round       = StringConvert.ToInt32(formatName.Substring(headR+1,1));
				}
			}

			// For size properties the result is ":ax" when T0 was given and the list has "ax", or
			// ":a" otherwise when the list has "a". If the list lacks that name, the general rules
			// below apply.
			if(sizeFlag)
			{
				if(decimalType == 0)
				{
					if(valueList != null && valueList.ContainsName("ax"))
					{
						GC.KeepAlive(this);
						return ":ax";
					}
				}
				else
				{
					if(valueList != null && valueList.ContainsName("a"))
					{
						GC.KeepAlive(this);
						return ":a";
					}
				}
			}

			// The item name is a letter chosen by decimal and comma type, followed by the round
			// digit: b for T1 C1, f for T1 C0, c for T0 C1 and g for T0 C0. For example, "T0R3"
			// gives decimal 0, comma 1 and round 3, so ":c3" is returned if the value list
			// contains "c3".
			if(decimalType == 1)
			{
				switch(commaType)
				{
					case 1 :
						if(valueList != null && valueList.ContainsName("b" + round.ToString()))
						{
							string temp = ":b" + round.ToString();
							GC.KeepAlive(this);
							return temp;
						}
						break;
					case 0 :
						if(valueList != null && valueList.ContainsName("f" + round.ToString()))
						{
							string temp = ":f" + round.ToString();
							GC.KeepAlive(this);
							return temp;
						}
						break;
				}
			}
			else if(decimalType == 0)
			{
				switch(commaType)
				{
					case 1 :
						if(valueList != null && valueList.ContainsName("c" + round.ToString()))
						{
							string temp = ":c" + round.ToString();
							GC.KeepAlive(this);
							return temp;
						}
						break;
					case 0 :
						if(valueList != null && valueList.ContainsName("g" + round.ToString()))
						{
							string temp = ":g" + round.ToString();
							GC.KeepAlive(this);
							return temp;
						}
						break;
				}
			}

			// Falls back to ":a" when the chosen name is not in the value list, when the decimal
			// or comma digit is anything else, or when the value list is null.
			// GetExportFormatItemName maps "a" back to an empty format.
			GC.KeepAlive(this);
			return ":a";
		}

		/// <summary>
		/// 結合文字列から分割した文字列情報を取得する
		/// </summary>
		/// <param name="target"></param>
		/// <param name="entityInfos"></param>
		/// <returns></returns>
		StringCollection GetTargetStringCollection(string target,EntityInfos entityInfos)
		{
			StringCollection info = new StringCollection();

			// Target text is a series of bracketed entries such as "[C:X][E:Y]". Splitting on "]"
			// gives one piece per entry plus a trailing empty piece, which the length check below
			// skips.
			string[] targets = target.Split(']');

			string searchKey;

			// Five key lists collect lookups by entry kind. C entries go to part1Hit, S entries to
			// nameE1hit and E entries to e1hit, while S and E entries marked with "-" go to
			// namePart1Hit and excludeE1hit as exclusions.
			StringCollection part1Hit = new StringCollection();
			StringCollection nameE1hit = new StringCollection();
			StringCollection e1hit = new StringCollection();
			StringCollection namePart1Hit = new StringCollection();
			StringCollection excludeE1hit = new StringCollection();

			for(int i=0;i<targets.Length;i++)
			{
				string splitTemp = targets[i];

				int head  = splitTemp.IndexOf("[");
				// The character after "[" is the kind letter, compared case-insensitively, and the
				// name normally starts two characters later. When the character after the kind is
				// "-", the name starts one character further on; for example, "[E-:Y" gives kind
				// E, an exclusion, and the name "Y". A "-" entry with nothing after that point is
				// skipped.
				if(splitTemp.Length > head+3)
				{
					string type = splitTemp.Substring(head+1,1);
					string name = splitTemp.Substring(head+3);
					if(splitTemp.Substring(head+2,1) == "-")
					{
						if(splitTemp.Length > head+4)
						{
							name = splitTemp.Substring(head+4);
						}
						else
						{
							continue;
						}
					}

					//キーを検索
					//名称→キー
					searchKey = null;

					// The name is matched against entityInfos in this order. An entity whose
					// Category equals it gives its CategoryKey; one whose Category ends with it
					// gives the last dot-separated part of its CategoryKey; one whose Name equals
					// it gives its Key. The first entity matching any test ends the search, and
					// the literal "電気" maps to itself instead. Names matching nothing are dropped
					// silently.
					foreach(string key in entityInfos.Keys)
					{
						EntityInfo info1 = entityInfos[key];

						if(name == "電気")
						{
							searchKey = "電気";
						}
						else
						{
							//[category]
							if(info1.Category == name)
							{
								searchKey = info1.CategoryKey;
								break;
							}
							//[categoryの末尾]
							if(info1.Category.EndsWith(name))
							{
								string[] temp = info1.CategoryKey.Split('.');
								searchKey = temp[temp.Length-1];
								break;
							}
							//[name]
							if(info1.Name == name)
							{
								searchKey = info1.Key;
								break;
							}
						}
					}

					//ヒットしたら
					if(!string.IsNullOrEmpty(searchKey))
					{
						if(type.ToUpper() == "C")
						{
							part1Hit.Add(searchKey);
						}
						else if(type.ToUpper() == "S")
						{
							if(splitTemp.Substring(head+2,1) == "-")
							{
								namePart1Hit.Add(searchKey);
							}
							else
							{
								nameE1hit.Add(searchKey);
							}
						}
						else if(type.ToUpper() == "E")
						{
							if(splitTemp.Substring(head+2,1) == "-")
							{
								excludeE1hit.Add(searchKey);
							}
							else
							{
								e1hit.Add(searchKey);
							}
						}
					}
				}
			}

			//除外指定(-)のエントリが無ければ、指定されたものがすべて対象となる。
			if(namePart1Hit.Count <= 0 && excludeE1hit.Count <= 0)
			{
				// Without exclusions, C keys are returned as they are, and entities are added by
				// key. A two-part full key is added when its second part is an E hit, and a longer
				// one when its last part is an E hit. A longer key also adds its first two parts
				// when its second part is an S hit; for example, S hit "B" makes "A.B.C"
				// contribute "A.B". Contains checks keep each key once.
				info.AddRange(part1Hit);
				foreach(string key in entityInfos.Keys)
				{
					EntityInfo info1 = entityInfos[key];
					string[] temp = info1.FullKey.Split('.');

					if(temp.Length == 2)
					{
						if(e1hit.Contains(temp[1]) && !info.Contains(info1.FullKey))
						{
							info.Add(info1.FullKey);
						}
					}
					else if(temp.Length >= 3)
					{
						if(nameE1hit.Contains(temp[1]))
						{
							string tmpStr = temp[1];
							if(!info.Contains(temp[0] + "." + tmpStr))
							{
								string str = temp[1];
								info.Add(temp[0] + "." + str);
							}
						}
						if(e1hit.Contains(temp[temp.Length-1]) && !info.Contains(info1.FullKey))
						{
							info.Add(info1.FullKey);
						}
					}
				}
				GC.KeepAlive(this);
				return info;
			}

			//除外指定がある場合、除外を条件に検索
			foreach(string key in entityInfos.Keys)
			{
				// With any exclusion present, C keys are no longer returned as they are. Instead,
				// each entity that is not excluded is added by its full key when its first part is
				// a C hit, its last part an E hit, or (for three or more parts) its second part an
				// S hit. An entity is excluded when its last part is an excluded E name, or, for
				// three or more parts, when its second part is an excluded S name.
				EntityInfo info1 = entityInfos[key];
				string[] temps = info1.FullKey.Split('.');

				if(!info.Contains(info1.FullKey))
				{
					int count = temps.Length;
					if(count == 2)
					{
						if(!excludeE1hit.Contains(temps[1]))
						{
							if(part1Hit.Contains(temps[0]))
							{
								info.Add(info1.FullKey);
							}
							if(e1hit.Contains(temps[1]))
							{
								info.Add(info1.FullKey);
							}
						}
					}
					else if(count >= 3)
					{
						if(!namePart1Hit.Contains(temps[1]) && !excludeE1hit.Contains(temps[temps.Length-1]))
						{
							if(part1Hit.Contains(temps[0]))
							{
								info.Add(info1.FullKey);
							}
							if(nameE1hit.Contains(temps[1]))
							{
								info.Add(info1.FullKey);
							}
							if(e1hit.Contains(temps[temps.Length-1]))
							{
								info.Add(info1.FullKey);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return info;
		}

		/// <summary>
		/// Merges one imported row into a combination setting with the same category key and
		/// property name. It searches every category list and takes the last match, creating and
		/// adding a new setting only when none exists. Targets for an existing format are appended
		/// to that format's collection, and every row's targets are also appended to TargetList, so
		/// repeated rows accumulate rather than replace. If a setting of another kind already holds
		/// the name, Add ignores the new one.
		/// </summary>
		void AddCombinationProperty(string categoryName,string propertyName,string format,StringCollection targetCollection)
		{
			string key = CustomPropertySetting.ConvertCategoryKey(categoryName);

			CustomCombinationPropertySetting reflaseSetting = null;

			//既存の同じ設定があったとき
			bool hitFlag = false;
			foreach(string cateKey in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting  in customPropertySettingListDic[cateKey])
				{
					if(setting == null) continue;
					if(setting.CategoryKey != key) continue;
					if(setting.PropertyName != propertyName) continue;

					CustomCombinationPropertySetting combi = setting as CustomCombinationPropertySetting;
					if(combi != null)
					{
						reflaseSetting = combi;
						hitFlag = true;
					}
				}
			}

			if(reflaseSetting == null)
			{
				reflaseSetting = new CustomCombinationPropertySetting();
			}

			reflaseSetting.SetPropertyName(key,propertyName);
			if(reflaseSetting.FormatedStringDictionary.ContainsKey(format))
			{
				reflaseSetting.FormatedStringDictionary[format].AddRange(targetCollection);
			}
			else
			{
				reflaseSetting.FormatedStringDictionary.Add(format,targetCollection);
			}
			reflaseSetting.TargetList.AddRange(targetCollection);

			if(!hitFlag)
			{
				Add(reflaseSetting);
			}
		}

		/// <summary>
		/// Writes one row per format of each combination setting, starting at row index 2, with
		/// category name, property name, exported format and exported targets in columns 1 to 4.
		/// This matches the version 2.0 layout that LoadCustomCombinationPropertyWorkSheet reads.
		/// Cell [0,0], where that loader reads the version, is not written here and keeps what the
		/// template workbook holds.
		/// </summary>
		void SaveCustomCombinationPropertyWorkSheet(IWorksheet workSheet,PropertyInfos propertyInfos,EntityInfos entityInfos)
		{
			int rowIndex = 2;

			CustomCombinationPropertySetting setting; //現在書き込み中のSetting情報

			foreach(string cateKey in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting2 in customPropertySettingListDic[cateKey])
				{
					setting = setting2 as CustomCombinationPropertySetting;
					if(setting != null)
					{
						foreach(string format in setting.FormatedStringDictionary.Keys)
						{
							workSheet.Cells[rowIndex,1].Value = setting.CategoryName;
							workSheet.Cells[rowIndex,2].Value = setting.PropertyName;
							workSheet.Cells[rowIndex,3].Value = GetExportFormatString(format,propertyInfos);
							workSheet.Cells[rowIndex,4].Value = GetExportTargetString(setting.FormatedStringDictionary[format],entityInfos);
							rowIndex++;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds sheet notation from an internal format string. DivStringFormat splits it into
		/// parallel collections. At each index, a null valueListNames entry means literal text from
		/// normalStrings; any other entry is used as the propertyInfos key and written as
		/// "{{Category}{Name}}", or with "{format}" appended when an item format applies.
		/// </summary>
		string GetExportFormatString(string value,PropertyInfos propertyInfos)
		{
			string ret = "";
			//文字を分析する。
			//[category][name]
			//リンク
			StringCollection propertyIDs = new StringCollection();
			StringCollection targetIDs = new StringCollection();
			StringCollection valueListNames = new StringCollection();
			StringCollection valueNames = new StringCollection();
			StringCollection normalStrings = new StringCollection();

			StringConvert.DivStringFormat(value,   propertyIDs ,targetIDs ,valueListNames ,valueNames ,normalStrings );

			int count = 0;
			// The do-while guarded by this test runs once per index and yields an empty string
			// when DivStringFormat finds no segments.
			if(count < valueListNames.Count)
			{
				do
				{
					if(valueListNames[count] == null)
					{
						ret += normalStrings[count];
					}
					else
					{
						string entryFormat = "";
						if(valueNames[count] != null)
						{
							entryFormat = GetExportFormatItemName(valueNames[count]);
						}

						if(string.IsNullOrEmpty(entryFormat))
						{
							PropertyInfo info = propertyInfos[valueListNames[count]];
							ret += "{{" + info.Category + "}{" + info.Name + "}}";
						}
						else
						{
							PropertyInfo info = propertyInfos[valueListNames[count]];
							ret += "{{" + info.Category + "}{" + info.Name + "}{" + entryFormat + "}}";
						}
					}
					count++;
				}while(count < valueListNames.Count);
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Reverses GetFormatItemName for export. "a" gives "", "ax" gives "T0", and any other name
		/// that is not exactly two characters gives "". Otherwise T0 is added for c, d, g or h, C0
		/// for f, g, h or i, and R plus the digit when the round digit is not 2. For example, "g3"
		/// gives "T0C0R3", which GetFormatItemName reads back as "g3", while "b2" gives "".
		/// </summary>
		string GetExportFormatItemName(string formatName)
		{
			if(formatName == "a")
			{
				GC.KeepAlive(this);
				return "";
			}
			else if(formatName == "ax")
			{
				GC.KeepAlive(this);
				return "T0";
			}
			else if(formatName.Length != 2)
			{
				GC.KeepAlive(this);
				return "";
			}

			string decimalType = formatName.Substring(0,1);
			string round       = formatName.Substring(1,1);

			string ret = "";
			if(decimalType == "c" || decimalType == "d" || decimalType == "g" || decimalType == "h")
			{
				ret += "T0";
			}

			if(decimalType =="f" || decimalType =="g" || decimalType =="h" || decimalType =="i")
			{
				ret += "C0";
			}
			if(round != "2")
			{
				ret += "R" + round;
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Turns stored target keys back into bracketed entries, based on the number of
		/// dot-separated parts. A one-part key becomes "[C:Category]" from the first entity with
		/// that CategoryKey. A two-part key becomes "[S:last part of Category]" when it equals an
		/// entity's CategoryKey, and otherwise "[E:Name]" from the entity whose Key equals its
		/// second part. A longer key becomes "[E:Name]" from the entity whose Key equals its last
		/// part. Keys matching no entity produce nothing.
		/// </summary>
		string GetExportTargetString(StringCollection targetCollection,EntityInfos entityInfos)
		{
			string target = "";

			foreach(string key in targetCollection)
			{
				string[] temps = key.Split('.');

				int count = temps.Length;

				if(count == 1)
				{
					//電気固定だけが、内部3文字化されていたため、特別対応
					if(temps[0] == "電気")
					{
						// The literal "電気" has no entity lookup and is written back unchanged as a
						// C entry, mirroring the import side.
						target += "[C:" + "電気" + "]";
						continue;
					}

					foreach(string key1 in entityInfos.Keys)
					{
						if(entityInfos[key1].CategoryKey == temps[0])
						{
							string name = entityInfos[key1].Category;
							target += "[C:" + name + "]";
							break;
						}
					}
				}
				else if(count == 2)
				{
					bool hitFlag = false;
					//Cを検索。S→Cの順。

					//[category] ⇒ [S:name]
					foreach(string key1 in entityInfos.Keys)
					{
						if(entityInfos[key1].CategoryKey == key)
						{
							string[] split = entityInfos[key1].Category.Split('.');
							target += "[S:" + split[split.Length-1] + "]";
							hitFlag = true;
							break;
						}
					}
					if(!hitFlag)
					{
						//[name] ⇒ [E:name]
						foreach(string key2 in entityInfos.Keys)
						{
							//部品名は末尾
							if(entityInfos[key2].Key == temps[1])
							{
								string name = entityInfos[key2].Name;
								target += "[E:" + name + "]";
								break;
							}
						}
					}
				}
				else if(count >= 3)
				{
					//[name] ⇒ [E:name]
					foreach(string key2 in entityInfos.Keys)
					{
						//部品名は末尾
						if(entityInfos[key2].Key == temps[temps.Length-1])
						{
							string name = entityInfos[key2].Name;
							target += "[E:" + name + "]";
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return target;
		}

		/// <summary>
		/// カスタムプロパティの設定をディープコピーした物を返す。
		/// </summary>
		/// <returns>ディープコピーされたカスタムプロパティの設定である。</returns>
		public CustomPropertySettings Clone()
		{
			CustomPropertySettings copy = new CustomPropertySettings();
			copy.Copy(this);
			return copy;
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定をディープコピーする。
		/// </summary>
		/// <param name="source">ディープコピーする元のカスタムプロパティの設定である。</param>
		public void Copy(CustomPropertySettings source)
		{
			if(source != null)
			{
				// Replaces this instance's contents. The dictionary is cleared, then each source
				// category gets a new list of clones of what GetCustomPropertySettings returns for
				// it. For "UnCategorizedKey" that method gathers uncategorized settings from all
				// lists. Settings are put into the lists directly, without the duplicate check in
				// Add.
				customPropertySettingListDic.Clear();

				//元のカスタムプロパティの設定に存在する
				//カテゴリキーを保持している配列。
				Dictionary<string, List<CustomPropertySetting>>.KeyCollection keyCollection = source.customPropertySettingListDic.Keys;
				GC.KeepAlive(source);

				foreach(string key in keyCollection)
				{
					//すでに該当するカテゴリのカスタムプロパティの設定が
					//存在している
					if(customPropertySettingListDic.ContainsKey(key))
					{
						foreach(CustomPropertySetting targetCustomPropertySetting in source.GetCustomPropertySettings(key))
						{
							//既存のリストに追加
							customPropertySettingListDic[key].Add(targetCustomPropertySetting.Clone());
						}
					}
					else
					{
						//該当するカテゴリのカスタムプロパティの設定を
						//保持するリストが存在していない
						List<CustomPropertySetting> customPropertySettingList = new List<CustomPropertySetting>();

						//新規登録
						foreach(CustomPropertySetting targetCustomPropertySetting in source.GetCustomPropertySettings(key))
						{
							customPropertySettingList.Add(targetCustomPropertySetting.Clone());
						}

						customPropertySettingListDic[key] = customPropertySettingList;
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定を追加する。
		/// </summary>
		/// <param name="setting">カスタムプロパティの設定である。</param>
		public void Add(CustomPropertySetting setting)
		{
			// A setting whose category and name are already present is ignored silently, so Add
			// never replaces. Load and the old-file loader test Contains and call Replace instead.
			// The setting is stored under its CategoryKey as given, while Contains looks up the
			// converted key.
			if(Contains(setting.CategoryKey,setting.PropertyName))
			{
				GC.KeepAlive(this);
				return;
			}

			//すでに指定したカテゴリに該当する
			//カスタムプロパティの設定が存在している。
			if(customPropertySettingListDic.ContainsKey(setting.CategoryKey))
			{
				customPropertySettingListDic[setting.CategoryKey].Add(setting);
			}
			else
			{
				//指定したカテゴリに対応したカスタムプロパティの設定を
				//保持するリストがない。
				//そのためカテゴリのためのListを生成して登録しておく
				List<CustomPropertySetting> listForNewCategory = new List<CustomPropertySetting>();
				listForNewCategory.Add(setting);
				customPropertySettingListDic[setting.CategoryKey] = listForNewCategory;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定を末尾に追加する。
		/// </summary>
		/// <param name="settings"></param>
		public void AddRange(CustomPropertySettings settings)
		{
			// The foreach uses the GetEnumerator snapshot, so passing this instance itself does
			// not throw. In that case every setting is a duplicate and nothing changes.
			foreach(CustomPropertySetting setting in settings)
			{
				Add(setting);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// リストの指定したインデックス位置に、カスタムプロパティの設定を挿入する。
		/// </summary>
		/// <param name="index">setting が挿入される位置の、0 から始まるインデックス番号。</param>
		/// <param name="setting">リストに加えるカスタムプロパティの設定。</param>
		public void Insert(int index,CustomPropertySetting setting)
		{
			// Inserts only into an existing list for the setting's category. When that category
			// has no list yet, or the name already exists, nothing is stored. index must lie
			// between 0 and the list's count, because List.Insert throws
			// ArgumentOutOfRangeException otherwise.
			if(Contains(setting.CategoryKey,setting.PropertyName))
			{
				GC.KeepAlive(this);
				return;
			}

			if(customPropertySettingListDic.ContainsKey(setting.CategoryKey))
			{
				customPropertySettingListDic[setting.CategoryKey].Insert(index,setting);
			}
			GC.KeepAlive(this);
		}

		public void InsertTop(CustomPropertySetting setting)
		{
			Insert(0,setting);
		}

		public void InsertAfter(string beforeCategoryName,string beforeName,CustomPropertySetting setting)
		{
			// The position is found by IndexOf within beforeCategoryName's list, then applied,
			// plus one, to the list of the setting's own category. Nothing happens when the named
			// setting is not found.
			int index = IndexOf(beforeCategoryName,beforeName);
			if(index >= 0)
			{
				Insert(index+1,setting);
			}
		}

		public void ReName(string categoryName,string propertyName,string newPropertyName)
		{
			// Renaming is refused when the new name is already used in the category, and nothing
			// happens when the old name is absent. Otherwise the setting found by IndexOf gets
			// SetPropertyName with the category name as passed in.
			if(Contains(categoryName,newPropertyName))
			{
				return;
			}
			int index = IndexOf(categoryName,propertyName);
			if(index >= 0)
			{
				string mapKey = CustomPropertySetting.ConvertCategoryKey(categoryName);
				customPropertySettingListDic[mapKey][index].SetPropertyName(categoryName,newPropertyName);
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// 同じカテゴリ・名称のカスタムプロパティの設定情報を置き換える。
		/// </summary>
		/// <param name="setting">新規のカスタムプロパティの設定</param>
		public void Replace(CustomPropertySetting setting)
		{
			// The replacement keeps the list position of the setting it replaces. A setting with
			// no existing match is dropped, not added.
			int index = IndexOf(setting.CategoryKey,setting.PropertyName);
			if(index < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			customPropertySettingListDic[setting.CategoryKey][index] = setting;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定した位置のカスタムプロパティの設定を削除する。
		/// </summary>
		public void Remove(string categoryName,string propertyName)
		{
			// Removes only the first setting matching both category and name; nothing happens when
			// none matches.
			int index = IndexOf(categoryName,propertyName);
			if(index >= 0)
			{
				string mapKey = CustomPropertySetting.ConvertCategoryKey(categoryName);
				customPropertySettingListDic[mapKey].RemoveAt(index);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 現在保持しているカスタムプロパティの設定をすべて削除する
		/// </summary>
		public void Clear()
		{
			customPropertySettingListDic.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定のインデックスを返す。
		/// </summary>
		/// <param name="categoryName">カテゴリ</param>
		/// <param name="propertyName">名称</param>
		/// <returns>所定のカスタムプロパティの設定が見つかった場合にはそのインデックス。見つからなかった場合には -1。</returns>
		public int IndexOf(string categoryName,string propertyName)
		{
			//カテゴリキー
			string categoryKey = CustomPropertySetting.ConvertCategoryKey(categoryName);

			// The index is a position within that category's list, not among all settings, which
			// is what Insert, Replace, ReName and Remove expect. Entries must match on both
			// CategoryKey and PropertyName, and the first match wins.
			List<CustomPropertySetting> settingList;
			if(customPropertySettingListDic.TryGetValue(categoryKey,out settingList))
			{
				for(int i=0; i<settingList.Count; i++)
				{
					CustomPropertySetting setting = settingList[i];
					if(setting.CategoryKey == categoryKey &&
					   setting.PropertyName == propertyName)
					{
						GC.KeepAlive(this);
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 指定したカテゴリのキーを保持しているかを返す。
		/// </summary>
		/// <param name="categoryName">カテゴリキー。</param>
		/// <returns>
		/// 指定したカテゴリのキーを保持している：True。
		/// 指定したカテゴリのキーを保持していない：False。
		/// </returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool ContainsKey(string categoryName)
		{
			bool ret = customPropertySettingListDic.ContainsKey(CustomPropertySetting.ConvertCategoryKey(categoryName)); GC.KeepAlive(this); return ret;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Contains(string parameter)
		{
			// Accepts a combined identifier and splits it with ToCategoryKey and ToPropertyName
			// before the two-argument check.
			bool ret = Contains(CustomPropertySetting.ConvertCategoryKey(CustomPropertySetting.ToCategoryKey(parameter)),CustomPropertySetting.ToPropertyName(parameter)); GC.KeepAlive(this); return ret;
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定を保持しているかを返す。
		/// </summary>
		/// <param name="categoryName">カテゴリ</param>
		/// <param name="propertyName">名称</param>
		/// <returns>
		/// 指定したカスタムプロパティの設定を保持している：True。
		/// 指定したカスタムプロパティの設定を保持していない：False。
		/// </returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Contains(string categoryName,string propertyName)
		{
			List<CustomPropertySetting> settingList = null;

			//指定したカテゴリのキーに対応した
			//カスタムプロパティの設定の一覧を検索。
			//見つからなかった場合は、false
			string categoryKey = CustomPropertySetting.ConvertCategoryKey(categoryName);
			settingList = null;
			// Only the list under the converted key is searched, and within it only PropertyName
			// is compared.
			if(!customPropertySettingListDic.TryGetValue(categoryKey,out settingList))
			{
				GC.KeepAlive(this);
				return false;
			}

			//カテゴリに対応したカスタムプロパティの設定の一覧を検査。
			//一つでも同じ名前を保持するカスタムプロパティの設定が
			//見つかれば、trueを返す。
			foreach(CustomPropertySetting setting in settingList)
			{
				if(setting.PropertyName == propertyName)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			//一つも見つからなかったためfalse
			return false;
		}

		/// <summary>
		/// 指定したカスタムプロパティの設定を指定のエンティティの種類で使用できるかを返す。
		/// </summary>
		/// <param name="categoryName">カスタムプロパティのカテゴリ</param>
		/// <param name="propertyName">カスタムプロパティの名称</param>
		/// <param name="entityType">エンティティの種類</param>
		/// <returns>
		/// 指定した設定を指定したエンティティの種類で使用できる場合：True。
		/// 指定した設定を指定したエンティティの種類で使用できない場合：False。
		/// </returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool ContainsEntityType(string categoryName,string propertyName,string entityType)
		{
			List<CustomPropertySetting> settingList = null;

			//指定したカテゴリのキーに対応した
			//カスタムプロパティの設定の一覧を検索。
			//見つからなかった場合は、false
			string categoryKey = CustomPropertySetting.ConvertCategoryKey(categoryName);
			settingList = null;
			if(!customPropertySettingListDic.TryGetValue(categoryKey,out settingList))
			{
				GC.KeepAlive(this);
				return false;
			}

			//カテゴリに対応したカスタムプロパティの設定の一覧を検査。
			foreach(CustomPropertySetting setting in settingList)
			{
				// When several settings share the name, the first one in list order decides. A
				// name that is absent gives false rather than an error.
				if(setting.PropertyName == propertyName)
				{
					//最初に名称が一致した設定の結果を返す
					bool temp = setting.ContainsEntityType(entityType);
					GC.KeepAlive(this);
					return temp;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool TryGetValue(string category,ref List<CustomPropertySetting> settingList)
		{
			// Dictionary.TryGetValue sets settingList to null on a miss, so the caller's reference
			// is overwritten either way. On a hit it receives the live internal list.
			bool ret =  customPropertySettingListDic.TryGetValue(CustomPropertySetting.ConvertCategoryKey(category),out settingList); GC.KeepAlive(this); return ret;
		}

		/// <summary>
		/// 指定した名称に該当するカスタムプロパティの設定を返す。
		/// </summary>
		/// <param name="categoryName">カスタムプロパティのカテゴリ</param>
		/// <param name="propertyName">カスタムプロパティの名称</param>
		/// <returns>指定した設定が見つかった場合には最初にみつかった該当する設定。
		/// 見つかなかった場合においてはnull。</returns>
		public CustomPropertySetting Find(string categoryName,string propertyName)
		{
			// The Contains check makes an absent category return null instead of throwing
			// KeyNotFoundException from the indexer below.
			if(!Contains(categoryName,propertyName))
			{
				return null;
			}

			string categoryKey = CustomPropertySetting.ConvertCategoryKey(categoryName);
			foreach(CustomPropertySetting setting in customPropertySettingListDic[categoryKey])
			{
				if(setting.PropertyName == propertyName)
				{
					GC.KeepAlive(this);
					return setting;
				}
			}
			return null;
		}

		/// <summary>
		/// エンティティの種類から、選択できるプロパティを返す
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public Dictionary<string,StringCollection> GetPropertyDictionaryByEntityType(string entityType)
		{
			//作業用
			Dictionary<string,StringCollection> propertyInfos = new Dictionary<string,StringCollection>();

			// Groups the names of settings usable by entityType under their CategoryName, which is
			// the display name rather than the key. Each name is kept once per category, in the
			// order it is first met.
			CustomPropertySetting setting;
			StringCollection nameList;
			StringCollection list;

			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting1 in customPropertySettingListDic[key])
				{
					setting = setting1;
					if(setting.ContainsEntityType(entityType))
					{
						if(propertyInfos.ContainsKey(setting.CategoryName))
						{
							list = propertyInfos[setting.CategoryName];
							if(!list.Contains(setting.PropertyName))
							{
								list.Add(setting.PropertyName);
								propertyInfos[setting.CategoryName] = list;
							}
						}
						else
						{
							nameList = new StringCollection();
							nameList.Add(setting.PropertyName);
							propertyInfos.Add(setting.CategoryName,nameList);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return propertyInfos;
		}

		/// <summary>
		/// プロパティ名称を取得
		/// </summary>
		/// <returns></returns>
		public Dictionary<string,StringCollection> GetPropertyDictionary()
		{
			//作業用
			Dictionary<string,StringCollection> propertyInfos = new Dictionary<string,StringCollection>();

			// Same grouping as GetPropertyDictionaryByEntityType, without the entity-type filter.
			CustomPropertySetting setting;
			StringCollection nameList;
			StringCollection list;

			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting1 in customPropertySettingListDic[key])
				{
					setting = setting1;
					if(propertyInfos.ContainsKey(setting.CategoryName))
					{
						list = propertyInfos[setting.CategoryName];
						if(!list.Contains(setting.PropertyName))
						{
							list.Add(setting.PropertyName);
							propertyInfos[setting.CategoryName] = list;
						}
					}
					else
					{
						nameList = new StringCollection();
						nameList.Add(setting.PropertyName);
						propertyInfos.Add(setting.CategoryName,nameList);
					}
				}
			}
			GC.KeepAlive(this);
			return propertyInfos;
		}

		/// <summary>
		/// エンティティの種類に沿ったカスタムプロパティ名のリストを返す
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public List<string> GetPropertyNameListByEntityType(string entityType)
		{
			List<string> propertyNames = new List<string>();

			CustomPropertySetting setting;

			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting2 in customPropertySettingListDic[key])
				{
					setting = setting2;
					if(setting.ContainsEntityType(entityType))
					{
						// Collects UniqueKey values rather than plain names, so settings with the
						// same name in different categories stay distinct. Order follows
						// dictionary and list enumeration.
						propertyNames.Add(setting.UniqueKey);
					}
				}
			}
			GC.KeepAlive(this);
			return propertyNames;
		}


		/// <summary>
		/// プロパティの名称の一覧を返す
		/// </summary>
		/// <returns></returns>
		public List<string> GetPropertyNameList()
		{
			List<string> propertyNames = new List<string>();

			CustomPropertySetting setting;

			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting1 in customPropertySettingListDic[key])
				{
					setting = setting1;
					// Unlike the filtered variant, every stored setting contributes its UniqueKey.
					propertyNames.Add(setting.UniqueKey);
				}
			}
			GC.KeepAlive(this);
			return propertyNames;
		}

		/// <summary>
		/// プロパティ一覧から、パスを更新する
		/// </summary>
		/// <param name="infos"></param>
		public void UpdateTargetPath(EntityInfos infos)
		{
			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[key])
				{
					// Each setting updates its own target paths from infos; the lists themselves
					// are not restructured.
					setting.UpdateTargetPath(infos);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// カスタムプロパティファイルを読み込む。
		/// </summary>
		/// <param name="filename">読み込むファイルのファイルパス</param>
		/// <returns>読み込んだカスタムプロパティの設定である。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool LoadCustomPropertyFile(string filename,EntityInfos infos)
		{
			//現行バージョンのファイル形式で検査
			SettingsProvider setting = new SettingsProvider();
			// A file the SettingsProvider can load is merged through Load(settings, "", null)
			// without clearing existing settings. Otherwise it is retried in the older
			// tab-separated format, whose loader returns false when the header matches neither
			// accepted version.
			if(setting.Load(filename))
			{
				bool temp = Load(setting,"",null);
				GC.KeepAlive(this);
				return temp;
			}
			else
			{
				return LoadCustomPropertyFileOld(filename,infos);
			}
		}

		/// <summary>
		/// カスタムプロパティファイルを保存する。
		/// </summary>
		/// <param name="filename">保存するファイルのファイルパス</param>
		/// <returns>保存成功：True。失敗：False。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool SaveCustomPropertyFile(string filename)
		{
			SettingsProvider settings = new SettingsProvider();
			// Saves with an empty key prefix, the same layout Load(SettingsProvider) reads.
			Save(settings,"");
			bool temp = settings.Save(filename);
			GC.KeepAlive(this);
			return temp;
		}


		/// <summary>
		/// カスタムプロパティファイルを読み込む。
		/// </summary>
		/// <param name="filename">読み込むファイルのファイルパス</param>
		/// <returns>読み込んだカスタムプロパティの設定である。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool LoadCustomPropertyFileOld(string filename,EntityInfos infos)
		{
			StreamReader sr = null;
			try
			{
				// Opens read-only with FileShare.ReadWrite, so a file that another process has
				// open for writing can still be read.
				Stream test = (new FileInfo(filename).Open(FileMode.Open,FileAccess.Read,FileShare.ReadWrite));

				sr = new StreamReader(test, System.Text.Encoding.GetEncoding("UTF-8"));

				//読み込みのための変数である
				string input = "";
				string line = "";
				int dataIndex = 0;

				CustomTextPropertySetting setting = null;

				//最初のファイルフォーマット認証の行である。
				line = sr.ReadLine();
				// The first line must be tab-separated with "1.0" or "1.1" in its second field;
				// otherwise the result is false. For an empty file ReadLine returns null, and the
				// exception from Split is caught below as a false result.
				string[] temp = line.Split('\t');
				if(temp.Length < 2)
				{
					return false;
				}

				line = temp[1];
				if(line != "1.0" && line != "1.1")
				{
					return false;
				}
				string version = line;

				//最初の空行である。
				sr.ReadLine();

				// After the header and one blank line, each setting takes five lines, tracked by
				// dataIndex. These are the name, the initial key, the tab-separated display
				// values, the tab-separated targets and a blank separator that restarts the cycle.
				// Every setting read here is uncategorized.
				while((input = sr.ReadLine()) != null)
				{
					switch(dataIndex)
					{
						case 0://プロパティ名
						{
							setting = new CustomTextPropertySetting();
							string key = "UnCategorizedKey";
							setting.SetPropertyName(key,StringConvert.RemoveControl(input));
						}
							dataIndex++;
							break;

						case 1://初期件入力値
							setting.InitKey = StringConvert.RemoveControl(input);
							dataIndex++;
							break;

						case 2://表示値
							// An empty values line clears the list; otherwise each tab-separated
							// value is appended after RemoveControl.
							if(!string.IsNullOrEmpty(input))
							{
								string[] strs = input.Split('\t');
								for(int i=0;i<strs.Length;i++)
								{
									string str = strs[i];
									setting.ValueList.Add(StringConvert.RemoveControl(str));
								}
							}
							else
							{
								setting.ValueList.Clear();
							}
							dataIndex++;
							break;

						case 3://対象コンポーネント
						{
							string[] strs = input.Split('\t');
							for(int i=0;i<strs.Length;i++)
							{
								// Only targets for which infos.GetIDsOfKey finds at least one ID
								// are kept. They are stored as read, while the lookup uses the
								// text after RemoveControl.
								if(infos.GetIDsOfKey(StringConvert.RemoveControl(strs[i])).Count > 0)
								{
									string str = strs[i];
									setting.TargetList.Add(str);
								}
							}

							string propertyName = "";
							// A setting is stored only if it has a non-empty name and at least one
							// kept target; an existing setting with the same name is replaced in
							// place. For version 1.0 files Convert2020SP1 runs after storing. This
							// still changes the stored setting, because Add and Replace hold the
							// same object.
							if(setting.PropertyName != propertyName &&
							   setting.TargetList.Count > 0)
							{
								if(Contains(setting.CategoryKey,setting.PropertyName))
								{
									Replace(setting);
								}
								else
								{
									Add(setting);
								}
							}
							if(version == "1.0")
							{
								setting.Convert2020SP1();
							}
						}
							dataIndex++;
							break;

						case 4://最後の空行
							dataIndex = 0;
							break;
					}
				}
				sr.Close();
				sr = null;
			}
			catch(Exception)
			{
				// Any exception ends the load with false, but settings added before it remain in
				// the collection.
				GC.KeepAlive(this);
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// カスタムプロパティファイルを保存する。
		/// </summary>
		/// <param name="filename">保存するファイルのファイルパス</param>
		/// <returns>保存成功：True。失敗：False。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool SaveCustomPropertyFileOld(string filename)
		{
			// Writes the header the old loader accepts, with version "1.1", followed by the blank
			// line it skips.
			StreamWriter sw = null;
			try
			{
				//プロパティファイルに書き込むための変数
				sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);

				//バージョン情報の書き込み
				sw.WriteLine("カスタムプロパティ" + "\t" + "1.1");
				sw.WriteLine("");

				CustomPropertySetting setting1;
				string tempValues;
				string tempTargets;

				// Only uncategorized text settings are written. Each is written as the five-line
				// block the old loader reads, with values and targets joined by tabs; other
				// setting kinds are left out of this format.
				foreach(CustomPropertySetting setting2 in GetUnCategorizedSetting())
				{
					setting1 = setting2;
					CustomTextPropertySetting setting = setting1 as CustomTextPropertySetting;
					if(setting != null)
					{
						//名称
						sw.WriteLine(setting.PropertyName);

						//初期件入力値
						sw.WriteLine(setting.InitKey);

						//表示値
						tempValues = "";
						if(setting.ValueList.Count > 0)
						{
							tempValues =                 setting.ValueList[0];
							for(int i=1; i<setting.ValueList.Count; i++)
							{
								tempValues += "\t" + setting.ValueList[i];
							}
						}
						sw.WriteLine(tempValues);

						//対象コンポーネント
						tempTargets = "";
						if(setting1.TargetList.Count > 0)
						{
							tempTargets =                   setting1.TargetList[0];
							for(int i=1; i<setting1.TargetList.Count; i++)
							{
								tempTargets += "\t" + setting1.TargetList[i];
							}
						}
						sw.WriteLine(tempTargets);

						//最後の改行
						sw.WriteLine("");
					}
				}

				sw.Close();
				sw = null;
			}
			catch(Exception)
			{
				GC.KeepAlive(this);
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 拡張結合プロパティの読み込みの時に、リンク先に重複するプロパティがあるかチェックする
		/// </summary>
		/// <param name="workBook"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool SameNameCheckLoadCustomCombinationPropertyFile(IWorkbook workBook)
		{
			if(workBook == null) return false;

			// Scans the first sheet with the importer's row and column layout and returns true at
			// the first name that already exists under the same category key. Unlike the importer,
			// it does not apply CheckNGCategory. A version 2.0 row with an empty category cell is
			// checked under "UnCategorizedKey". A null workbook or any exception gives false.
			bool hitFlag = false;
			try
			{
				if(workBook.Worksheets.Count >= 1)
				{
					//エクセルファイルのバージョン情報を取得する。
					double version = 1.0;
					if(workBook.Worksheets[0].Cells[0,0].Value != null)
					{
						version = StringConvert.ToDouble(workBook.Worksheets[0].Cells[0,0].Value.ToString().Substring(4));
					}

					Dictionary<string,StringCollection> usedProperties = GetUsedPropertyNames();

					int rowIndex = 1;
					if(version == 2.0)
					{
						rowIndex = 2;
					}

					for(int i=2; i<workBook.Worksheets[0].UsedRange.RowCount; i++)
					{
						string key = "UnCategorizedKey";

						if(version == 2.0)
						{
							if(workBook.Worksheets[0].Cells[i,1].Value != null)
							{
								key = CustomPropertySetting.ConvertCategoryKey(workBook.Worksheets[0].Cells[i,1].Value.ToString());
								if(string.IsNullOrEmpty(key)) continue;
							}
						}

						object cell = workBook.Worksheets[0].Cells[i,rowIndex].Value;
						if(cell == null)
							continue;

						string propertyName = cell.ToString();
						if(!string.IsNullOrEmpty(propertyName))
						{
							if(usedProperties.ContainsKey(key) && usedProperties[key].Contains(propertyName))
							{
								hitFlag = true;
								break;
							}
						}
					}
				}
			}
			catch(Exception)
			{
				hitFlag = false;
			}


			GC.KeepAlive(this);
			return hitFlag;
		}

		/// <summary>
		/// 拡張結合プロパティの読み込みを行う。
		/// </summary>
		/// <param name="workBook"></param>
		/// <returns>成功：0。取り込めない行があった：1。失敗：-1。</returns>
		public int LoadCustomCombinationPropertyFile(IWorkbook workBook,PropertyInfos propertyInfos,ValueLists valueLists,EntityInfos entityInfos,CustomPropertySettings.ImportTypes importType)
		{
			if(workBook == null) return -1;

			// retVal starts at -1, so a workbook with no worksheets reports failure, just as an
			// exception does. Rows imported before an exception remain in the collection.
			int retVal = -1; //戻り値。

			try
			{
				if(workBook.Worksheets.Count >= 1)
				{
					if(!LoadCustomCombinationPropertyWorkSheet(workBook.Worksheets[0],propertyInfos,valueLists,entityInfos,importType))
					{
						retVal = 1;//成功したが、取り込めない行があった
					}
					else
					{
						retVal = 0;//成功
					}
				}
			}
			catch(Exception)
			{
				retVal = -1;//失敗
			}

			GC.KeepAlive(this);
			return retVal;
		}

		/// <summary>
		/// 結合カスタムプロパティをファイルに書き出す
		/// </summary>
		/// <param name="filename">保存するファイルのファイルパス</param>
		/// <returns>保存成功：True。失敗：False。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool SaveCustomCombinationPropertyFile(string filename,string tmpFileName,PropertyInfos propertyInfos,EntityInfos entityInfos)
		{
			// The output is built from a template workbook; if it cannot be opened, the method
			// returns false and nothing is written. Only the first worksheet is filled, and the
			// workbook is closed whether or not SaveAs succeeds.
			IWorkbook workBook = null;
			try
			{
				//テンプレートファイルから読み込んで、加筆、新規保存とする。
				workBook = Factory.GetWorkbook(tmpFileName);
			}
			catch(Exception)
			{
				workBook = null;
			}

			if(workBook == null) { GC.KeepAlive(this); return false; }

			SaveCustomCombinationPropertyWorkSheet(workBook.Worksheets[0],propertyInfos,entityInfos);

			bool ret = true;
			try
			{
				// Excel8 is the Excel 97-2003 binary workbook format.
				workBook.SaveAs(filename,SpreadsheetGear.FileFormat.Excel8);
			}
			catch(Exception)
			{
				ret = false;
			}
			finally
			{
				workBook.Close();
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ファイル情報用のカスタムプロパティをファイルから読み込む。
		/// </summary>
		/// <returns>読み込み成功：True。失敗：False。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public static bool LoadFilePropertyFile(string filename,CustomPropertySettings documentInfoSettings,CustomPropertySettings drawingInfoSettings)
		{
			SettingsProvider setting = new SettingsProvider();
			if(setting.Load(filename))
			{
				// Both settings objects are read from one provider, under the "DocInfoSetting."
				// and "DrawInfoSetting." key prefixes, and merged into their existing contents.
				// Load(SettingsProvider, string, StringCollection) returns true whenever it
				// completes, so the result mainly reflects whether the file loaded.
				return 
					(	 
						 documentInfoSettings.Load(setting,"DocInfoSetting.",null)
					  && drawingInfoSettings.Load(setting,"DrawInfoSetting.",null)
					);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// ファイル情報用のカスタムプロパティをファイルに保存する。
		/// </summary>
		/// <returns>保存成功：True。失敗：False。</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public static bool SaveFilePropertyFile(string filename,CustomPropertySettings documentInfoSettings,CustomPropertySettings drawingInfoSettings)
		{
			SettingsProvider settings = new SettingsProvider();
			// These prefixes must match those LoadFilePropertyFile uses, because both sets share
			// one provider and one file.
			documentInfoSettings.Save(settings,"DocInfoSetting.");
			drawingInfoSettings.Save(settings,"DrawInfoSetting.");
			
			return settings.Save(filename);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Load(SettingsProvider settings, string key,StringCollection usedNameList)
		{
			CustomPropertySetting setting;

			string typeStr = null;
			int count;

			// When no version value is stored, version stays 256, so the store is treated as old
			// and converted at the end. Save writes 258.
			uint version = 256;
			string versionKey   = key + "Version";
			settings.GetValue(versionKey,ref version);

			count = 0;
			string countKey = key + "CustomPropertySettings.Count";
			// Keys are the prefix plus "CustomPropertySettings.Count", and
			// "CustomPropertySetting.<i>." for each setting. With the prefix "DocInfoSetting.",
			// the first setting's type is read from "DocInfoSetting.CustomPropertySetting.0.Type".
			// When no count is stored, nothing is loaded.
			settings.GetValue(countKey,ref count);

			for(int i=0;i<count;i++)
			{
				typeStr = "";
				string typeKey = key + "CustomPropertySetting." + i + ".Type";
				settings.GetValue(typeKey,ref typeStr);
				// The type tag chooses the subclass before the setting loads its own values. An
				// absent or unknown tag, including "Text", gives a text setting.
				switch(typeStr)
				{
					case "Calculation":
						setting = new CustomCalculationPropertySetting();
						break;
					case "Expressions":
						setting = new CustomExpressionsPropertySetting();
						break;
					case "Combination":
						setting = new CustomCombinationPropertySetting();
						break;
					default:
						setting = new CustomTextPropertySetting();
						break;
				}

				setting.Load(key + "CustomPropertySetting." + i + ".",settings);

				// Names in usedNameList are skipped whatever their category. Otherwise a setting
				// matching an existing category and name replaces it in place, and a new one is
				// added.
				if(usedNameList != null && usedNameList.Contains(setting.PropertyName))
				{
					continue;
				}

				if(Contains(setting.CategoryKey,setting.PropertyName))
				{
					Replace(setting);
				}
				else
				{
					Add(setting);
				}
			}

			//旧バージョンの設定は変換する
			if(version < 257)
			{
				// The conversion runs over every setting held after the load, including settings
				// that were present before this call.
				Convert2020SP1();
			}
			return true;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Load(SettingsProvider settings)
		{
			// Unlike the keyed overload, this overload clears the collection first, so the
			// provider's contents replace the old ones instead of merging.
			customPropertySettingListDic.Clear();
			GC.KeepAlive(this);
			return Load(settings,"",null);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Load(string filename)
		{
			FileStream stream = null;

			bool ret = true;
			try
			{
				// Reading goes through Load(SettingsProvider), which clears first. The stream is
				// closed in finally, and any exception gives false.
				stream = File.Open(filename, FileMode.Open, FileAccess.Read);
				Read(stream);
			}
			catch(Exception)
			{
				ret = false;
			}
			finally
			{
				if(stream != null)
				{
					stream.Close();
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		public void Save(SettingsProvider settings, string key)
		{
			string valueKey = key + "Version";
			// Version 258 is not below 257, so a store written here is not converted again when
			// loaded.
			settings.SetValue(valueKey,258u);

			int count = Count;
			string countKey = key + "CustomPropertySettings.Count";
			// The count is the total over all categories, and the index below runs on across
			// categories. Load therefore finds each setting at indexes 0 to count-1, whatever its
			// category.
			settings.SetValue(countKey,count);

			int index = 0;
			foreach(string categoryKey in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[categoryKey])
				{
					// Each setting first writes its own values under its index prefix, then the
					// Type tag is written so Load can create the matching subclass. Anything not
					// matched by the three is checks is tagged "Text".
					setting.Save(key + "CustomPropertySetting." + index + ".",settings);

					if(setting is CustomCalculationPropertySetting)
					{
						string value = "Calculation";
						string typeKey = key + "CustomPropertySetting." + index + ".Type";
						settings.SetValue(typeKey,value);
					}
					else if(setting is CustomExpressionsPropertySetting)
					{
						string value = "Expressions";
						string typeKey = key + "CustomPropertySetting." + index + ".Type";
						settings.SetValue(typeKey,value);
					}
					else if(setting is CustomCombinationPropertySetting)
					{
						string value = "Combination";
						string typeKey = key + "CustomPropertySetting." + index + ".Type";
						settings.SetValue(typeKey,value);
					}
					else
					{
						string value = "Text";
						string typeKey = key + "CustomPropertySetting." + index + ".Type";
						settings.SetValue(typeKey,value);
					}
					index++;
				}
			}
			GC.KeepAlive(this);
		}

		public void Save(SettingsProvider settings)
		{
			Save(settings,"");
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Save(string filename)
		{
			FileStream stream = null;

			bool ret = true;;
			try
			{

				// FileMode.Create replaces any existing file before Write runs, and the stream is
				// closed in finally either way.
				stream = File.Open(filename, FileMode.Create, FileAccess.Write);
				Write(stream);
			}
			catch(Exception)
			{
				ret = false;
			}
			finally
			{
				if(stream != null)
				{
					stream.Close();
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ストリームから読み込む。
		/// </summary>
		/// <param name="stream">読み込みストリーム</param>
		public void Read(Stream stream)
		{
			SettingsProvider settings = new SettingsProvider();
			settings.Read(stream);
			// Reading replaces the current contents, because Load(SettingsProvider) clears first.
			Load(settings);
		}

		/// <summary>
		/// ストリームから読み込む。
		/// </summary>
		/// <param name="reader">読み込み元</param>
		public void Read(DictionaryReader reader, string key)
		{
			SettingsProvider settings = new SettingsProvider();
			// Like Read(Stream), this replaces the current contents.
			settings.Read(reader, key);
			Load(settings);
		}

		/// <summary>
		/// ストリームに書き込む。
		/// </summary>
		/// <param name="stream">書き込みストリーム</param>
		public void Write(Stream stream)
		{
			SettingsProvider settings = new SettingsProvider();
			Save(settings,"");
			settings.Write(stream);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ストリームに書き込む。
		/// </summary>
		/// <param name="writer">書き込み先</param>
		public void Write(DictionaryWriter writer, string key)
		{
			SettingsProvider settings = new SettingsProvider();
			// The key goes to the writer, while the settings are saved inside the provider with an
			// empty prefix.
			Save(settings,"");
			settings.Write(writer, key);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したカテゴリに該当するカスタムプロパティの設定を返す。
		/// </summary>
		/// <param name="categoryName">カテゴリのキー</param>
		/// <returns>カスタムプロパティの設定リストである。</returns>
		public List<CustomPropertySetting> GetCustomPropertySettings(string categoryName)
		{
			// Both "UnCategorizedKey" and "未設定" return a fresh list of uncategorized settings
			// gathered from all lists, so changes to that list do not reach the collection. Any
			// other existing key returns the internal list itself, which callers can change
			// directly, and an unknown key returns a new empty list. The name is used as a key
			// without ConvertCategoryKey.
			if(categoryName == "UnCategorizedKey" || categoryName == "未設定")
			{
				GC.KeepAlive(this);
				return GetUnCategorizedSetting();
			}
			else if(customPropertySettingListDic.ContainsKey(categoryName))
			{
				List<CustomPropertySetting> result = customPropertySettingListDic[categoryName]; GC.KeepAlive(this); return result;
			}

			GC.KeepAlive(this);
			return new List<CustomPropertySetting>();
		}

		/// <summary>
		/// 未設定(UnCategorizedKey)のカスタムプロパティを返す
		/// </summary>
		/// <returns>未設定(UnCategorizedKey)のカスタムプロパティ</returns>
		public List<CustomPropertySetting> GetUnCategorizedSetting()
		{
			List <CustomPropertySetting> ret = new List<CustomPropertySetting>();

			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[key])
				{
					// Uncategorized status comes from each setting's UnCategorized flag, not from
					// the key its list is stored under.
					if(setting.UnCategorized)
					{
						ret.Add(setting);
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 使用されているカテゴリ名称を返す
		/// </summary>
		/// <param name="isContainUnCategorized">未設定を含めるかどうかのフラグ</param>
		/// <returns></returns>
		public StringCollection GetUsedCategoryNames(bool isContainUnCategorized)
		{
			StringCollection list = new StringCollection();

			if(isContainUnCategorized)
			{
				// "未設定" is put first when requested, standing for "UnCategorizedKey", which is
				// left out below. The other entries are raw category keys.
				list.Add("未設定");
			}

			foreach(string key in customPropertySettingListDic.Keys)
			{
				if(key != "UnCategorizedKey")
				{
					list.Add(key);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		public StringCollection GetUsedPropertyNamesForCategory(string categoryName)
		{
			StringCollection list = new StringCollection();

			// Follows GetCustomPropertySettings. The two uncategorized names collect names from
			// every list, any other name must be an exact dictionary key, and an unknown name
			// gives an empty collection.
			if(categoryName == "UnCategorizedKey" || categoryName == "未設定")
			{
				foreach(CustomPropertySetting setting in GetUnCategorizedSetting())
				{
					list.Add(setting.PropertyName);
				}
			}
			else if(customPropertySettingListDic.ContainsKey(categoryName))
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[categoryName])
				{
					list.Add(setting.PropertyName);
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// カテゴリキーごとに使用されているカスタムプロパティ名を返す。
		/// </summary>
		/// <returns>カテゴリキーとカスタムプロパティ名の一覧である。</returns>
		public Dictionary<string,StringCollection> GetUsedPropertyNames()
		{
			Dictionary<string,StringCollection> usedPropertyNames = new Dictionary<string,StringCollection>();

			StringCollection names;
			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[key])
				{
					// Names are grouped by each setting's own CategoryKey, the same key the sheet
					// importer compares against.
					if(usedPropertyNames.ContainsKey(setting.CategoryKey))
					{
						usedPropertyNames[setting.CategoryKey].Add(setting.PropertyName);
					}
					else
					{
						names = new StringCollection();
						names.Add(setting.PropertyName);
						usedPropertyNames[setting.CategoryKey] = names;
					}
				}
			}
			GC.KeepAlive(this);
			return usedPropertyNames;
		}

		/// <summary>
		/// 保持しているすべてのカスタムプロパティの設定に2020SP1向けの変換を行う
		/// </summary>
		public void Convert2020SP1()
		{
			// Each setting converts itself. Load calls this for stores older than version 257,
			// while the old text loader calls the per-setting form for version 1.0 files.
			foreach(string key in customPropertySettingListDic.Keys)
			{
				foreach(CustomPropertySetting setting in customPropertySettingListDic[key])
				{
					setting.Convert2020SP1();
				}
			}
			GC.KeepAlive(this);
		}

		public void DownConvertTo2025()
		{
			//同名の時はリネームする
			List<string> existNameList = new List<string>();

			// Iterates over a copy of the keys, so the dictionary's live key collection is not
			// enumerated while settings are renamed.
			List<string> keys = new List<string>(Keys);

			foreach(string key in keys)
			{
				List<CustomPropertySetting> settings = GetCustomPropertySettings(key);

				for(int i=0;i<settings.Count;i++)
				{
					// Uncategorized settings keep their own name, while the others take their
					// UniqueKey as the new property name. One existNameList is shared across all
					// categories, so a collision anywhere adds the first free suffix from "(2)"
					// upward. For example, two uncategorized settings named "Len" become "Len" and
					// "Len(2)".
					if(key == "UnCategorizedKey")
					{
						//名前をかぶらないようにリネーム
						string newPropertyName = settings[i].PropertyName;
						int suffix = 2;
						if(existNameList.Contains(newPropertyName))
						{
							do
							{
								newPropertyName = settings[i].PropertyName + "(" + suffix++ + ")";
							}
							while(existNameList.Contains(newPropertyName));
						}

						existNameList.Add(newPropertyName);
						settings[i].SetPropertyName(settings[i].CategoryKey,newPropertyName);
					}
					else
					{
						//名前をかぶらないようにリネーム
						string newUnicKey = settings[i].UniqueKey;
						int suffix = 2;
						if(existNameList.Contains(newUnicKey))
						{
							do
							{
								newUnicKey = settings[i].UniqueKey + "(" + suffix++ + ")";
							}
							while(existNameList.Contains(newUnicKey));
						}
						existNameList.Add(newUnicKey);
						settings[i].SetPropertyName(settings[i].CategoryKey,newUnicKey);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定したカスタムプロパティが循環参照しているかを検査する
		/// </summary>
		/// <param name="customPropertySettings"></param>
		/// <param name="customPropertyCategoryName"></param>
		/// <param name="customPropertyName"></param>
		/// <param name="referenceProperty"></param>
		/// <param name="knownProperties"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public static bool IsCircularReference(CustomPropertySettings customPropertySettings,string customPropertyCategoryName,string customPropertyName,string referenceProperty,StringCollection knownProperties)
		{
			// knownProperties must not be null, since it is used before any check. The ID being
			// visited is recorded first so that no later branch follows it again, which also ends
			// the walk on cycles that do not pass through the starting property.
			knownProperties.Add(referenceProperty);

			string exgTarget;
			string exsTarget;

			// A null settings object, or a reference that does not start with
			// "Custom.CustomProperty_", ends this branch with false.
			if(customPropertySettings != null)
			{
				//カスタムプロパティ検査
				if(referenceProperty.StartsWith("Custom.CustomProperty_") == false)
				{
					//カスタムプロパティ以外の参照。
					//無問題。
					return false;
				}

				//再帰参照検査
				//リンクからカテゴリ名、カスタムプロパティ名を取得
				string referencedCategoryName = CustomPropertySetting.ToCategoryKey(referenceProperty);
				// If the referenced category and name are the starting property's own, the chain
				// has come back to it, which is a cycle.
				string referencedPropertyName = CustomPropertySetting.ToPropertyName(referenceProperty);

				//指定のカテゴリ名・カスタムプロパティ名に該当するものを検索
				if(referencedCategoryName == customPropertyCategoryName &&
				   referencedPropertyName == customPropertyName)
				{
					//循環していたため
					return true;
				}

				//同一カスタムプロパティから登録されているカスタムプロパティ設定を取得
				CustomPropertySetting target = customPropertySettings.Find(referencedCategoryName,referencedPropertyName);
				// A reference to a setting that is not stored ends this branch without a cycle.
				if(target == null)
				{
					//存在しないカスタムプロパティ
					//問題はないためfalse
					return false;
				}

				//参照しているかを追跡
				//リンク先が計算種類だった時
				CustomCalculationPropertySetting calcPropertySetting = target as CustomCalculationPropertySetting;
				if(calcPropertySetting != null)
				{
					// For a calculation setting, each link in RawValue that is an unvisited custom
					// property ID is compared with the start and then followed recursively. For
					// example, if the reference is B and B's RawValue links to A, the call for B
					// finds A's ID here and returns true.
					foreach(StringConvert.FormatComponent component in StringConvert.DivStringFormat(calcPropertySetting.RawValue))
					{
						if((component.LinkName != null) && 
						   (!knownProperties.Contains(component.PropertyID)) && //すでに検査済みのカスタムプロパティ設定でない
						   (component.PropertyID.StartsWith("Custom.CustomProperty_")))
						{
							exgTarget = CustomPropertySetting.ToCategoryKey(component.PropertyID);
							exsTarget = CustomPropertySetting.ToPropertyName(component.PropertyID);

							//指定のカテゴリ名・カスタムプロパティ名に該当するものを検索
							if(exgTarget == customPropertyCategoryName &&
							   exsTarget == customPropertyName)
							{
								//循環していたため
								return true;
							}
							else if(CustomPropertySettings.IsCircularReference(customPropertySettings,customPropertyCategoryName,customPropertyName,component.PropertyID,knownProperties))
							{
								//参照先が循環していたため
								return true;
							}
						}
					}
				}

				//リンク先が条件式種類だった時
				CustomExpressionsPropertySetting expPropertySetting = target as CustomExpressionsPropertySetting;
				if(expPropertySetting != null)
				{
					// For an expressions setting, the matching properties of every case are
					// checked the same way, and empty entries are skipped.
					for(int casePropertyIndex=0; casePropertyIndex<expPropertySetting.Expressions.Count;casePropertyIndex++)
					{
						CustomPropertyExpression caseSetting = expPropertySetting.Expressions[casePropertyIndex];
						for(int formatIndex = 0; formatIndex < caseSetting.Count; formatIndex++)
						{
							exgTarget = caseSetting.get_MatchingProperty(formatIndex);

							if(!string.IsNullOrEmpty(exgTarget) && //ストリングが入っていない可能性があるため未検査
							   !knownProperties.Contains(exgTarget) && //すでに検査済みのカスタムプロパティ設定でない
							   exgTarget.StartsWith("Custom.CustomProperty_"))
							{
								exsTarget = CustomPropertySetting.ToCategoryKey(exgTarget);
								string exnTarget = CustomPropertySetting.ToPropertyName(exgTarget);

								//指定のカテゴリ名・カスタムプロパティ名に該当するものを検索
								if(exsTarget == customPropertyCategoryName &&
								   exnTarget == customPropertyName)
								{
									//循環していたため
									return true;
								}
								else if(CustomPropertySettings.IsCircularReference(customPropertySettings,customPropertyCategoryName,customPropertyName,exgTarget,knownProperties))
								{
									//参照先が循環していたため
									return true;
								}
							}
						}
					}
				}

				//リンク先が結合だった時
				CustomCombinationPropertySetting cmbPropertySetting = target as CustomCombinationPropertySetting;
				if(cmbPropertySetting != null)
				{
					// For a combination setting, link IDs come from each stored format string
					// through GetCustomCombinationPropertyLinkPropertyIDs. Null entries for
					// literal text are skipped by the empty check.
					foreach(string format in cmbPropertySetting.FormatedStringDictionary.Keys)
					{
						foreach(string propertyID in CustomPropertySettings.GetCustomCombinationPropertyLinkPropertyIDs(format))
						{
							if(string.IsNullOrEmpty(propertyID)) continue;
							if(knownProperties.Contains(propertyID)) continue;
							if(!propertyID.StartsWith("Custom.CustomProperty_")) continue;

							//指定のカテゴリ名・カスタムプロパティ名に該当するものを検索
							string categoryName = CustomPropertySetting.ToCategoryKey(propertyID);
							string propertyName = CustomPropertySetting.ToPropertyName(propertyID);

							if(categoryName == customPropertyCategoryName &&
							   propertyName == customPropertyName)
							{
								//循環していたため
								return true;
							}
							else if(CustomPropertySettings.IsCircularReference(customPropertySettings,customPropertyCategoryName,customPropertyName,propertyID,knownProperties))
							{
								//参照先が循環していたため
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 指定したカスタムプロパティが循環参照しているかを検査する
		/// </summary>
		/// <param name="customPropertySettings"></param>
		/// <param name="customPropertyCategoryName"></param>
		/// <param name="customPropertyName"></param>
		/// <param name="referenceProperty"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public static bool IsCircularReference(CustomPropertySettings customPropertySettings,string customPropertyCategoryName,string customPropertyName,string referenceProperty)
		{
			// Starts a walk with a fresh visited set. The five-argument form adds to whatever set
			// it is given, so a set reused across calls would skip IDs already visited.
			StringCollection knownPropeties = new StringCollection();
			return CustomPropertySettings.IsCircularReference(customPropertySettings,customPropertyCategoryName,customPropertyName,referenceProperty,knownPropeties);
		}

		/// <summary>
		/// カスタム結合プロパティが参照するプロパティ名を返す
		/// </summary>
		/// <param name="formatedString"></param>
		/// <returns></returns>
		public static StringCollection GetCustomCombinationPropertyLinkPropertyIDs(string formatedString)
		{
			StringCollection PropertyIDCollection = new StringCollection();
			StringCollection TargetIDCollection = new StringCollection();
			StringCollection ValueListNameCollection = new StringCollection();
			StringCollection ValueNameCollection = new StringCollection();
			StringCollection StringCollection = new StringCollection();

			// The IDs are the value-list-name collection that DivStringFormat fills, the same
			// collection GetExportFormatString uses as its propertyInfos key. It holds null where
			// a segment is literal text.
			ValleLia.Math.StringConvert.DivStringFormat(formatedString,PropertyIDCollection,TargetIDCollection,ValueListNameCollection,ValueNameCollection,StringCollection);

			return ValueListNameCollection;
		}

		#region IEnumerable メンバ

		public virtual IEnumerator GetEnumerator()
		{
			// Enumerates a snapshot list built at call time, so adding or removing settings during
			// enumeration neither affects it nor makes it throw. Order follows the dictionary's
			// key order and then each list's order.
			List<CustomPropertySetting> list = new List<CustomPropertySetting>();
			foreach(string key in customPropertySettingListDic.Keys)
			{
				list.AddRange(customPropertySettingListDic[key]);
			}
			IEnumerator enumerator = list.GetEnumerator();

			GC.KeepAlive(this);
			return enumerator;
		}

		#endregion
	}
}
