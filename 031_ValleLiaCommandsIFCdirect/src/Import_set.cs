/*
 * Copies BEBridge IFC property sets into a CEQItem for four kinds of element: ducts, electrical
 * items, equipment and HVAC appliances. Each method first looks up its common set under the name
 * PsetBEBridge_Hedder plus a kind. It returns false when that set is missing or a required
 * classification code is empty. It then fills the item's facility, duct, electric, machine or
 * diffuser data. The duct, electric and appliance methods then walk every set and copy each
 * property of recognised shape kinds into ShapeDatas. Flexible segments instead get their route
 * points as CP1..CPn with a count CPN. Version checks on ceqImportFile and item gate some fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
	public partial class Import : ValleLia.Commands.DWGdirect.Import
	{
		/// <summary>
		/// Returns false if DuctCommon is missing or either pattern number is empty; a missing
		/// small code leaves BECodeL already set on the item.
		/// </summary>
		private bool PsetBEBridge_DuctCommon(IfcPropertySets psets, CEQItem item)
		{
			IfcPropertySet pset = null;

			string kind = "DuctCommon";
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind}", out pset) == false)
				return false;

			//大分類コード
			string value = pset.GetString("large_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			item.BECodeL = value.ToInt32();

			//小分類コード
			value = pset.GetString("small_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			int n = value.ToInt32();
			item.BECodeS = n;

			// Each code is padded to at least two digits: large 3 and small 5 give "0305", and
			// large 12 with small 0 gives "1200".
			item.BECode = $"{item.BECodeL:00}{n:00}";

			// A small code of 0 marks the item as "other".
			item.IsOther = (item.BECodeS == 0);

			int big = item.BECodeL;
			// For large codes 3 and 13 only, the facility normal vector is reversed; all other
			// codes keep it as read.
			switch (big)
			{
				case 3:
				case 13:
					item.Facility.NormalVector *= -1;
					break;
			}

			// From file version 7.0, material is limited to "1", "4", "9" or "6", and wind
			// velocity to "1" or "2"; any other or missing value becomes "1".
			if (this.ceqImportFile.Version >= 7.0)
			{
				value = pset.GetString("material", "1");
				if (value != "1" && value != "4" && value != "9" && value != "6")
					value = "1";
				item.Duct.Parameters.set_String("MATERIAL", value);

				value = pset.GetString("wind_velocity", "1");
				if (value != "1" && value != "2")
					value = "1";
				item.Duct.Parameters.set_String("WINDVELOCITY", value);
			}

			//製品番号
			value = pset.GetString("parts_number", "");
			// Parts number, use code and air volume are assigned even when the property is absent,
			// so an earlier value is replaced.
			item.Duct.DuctNo = value;

			//用途コード
			value = pset.GetString("use", "");
			item.Facility.PurposeCode = value;

			//用途
			if (this.ceqImportFile.PsetVersion >= 2.0)
			{
				// use_name is read only when the file's PsetVersion is at least 2.0; older files
				// leave PurposeName untouched.
				value = pset.GetString("use_name", "");
				item.Facility.PurposeName = value;
			}

			//風量[m3/min]
			value = pset.GetString("air_volume", "");
			item.Duct.AirVolume = value.ToDouble();

			//接続方法
			value = pset.GetString("connecting_method", "");
			if (string.IsNullOrEmpty(value) == false)
			{
				// The value holds one code per connection slot, e.g. "1,2,0,3" sets slots 0 to 3
				// to 1, 2, 0 and 3; tokens past the fourth are ignored.
				string[] tokens = value.Split(',');

				// With fewer than four tokens no token is used; every non-null slot of the first
				// four is set to -1 as unresolved.
				if (tokens.Length < 4)
				{
					//全接続未確定
					CEQConnectItem connectItem1 = item.Facility.ConnectItems[0];
					if (connectItem1 != null)
						connectItem1.ConnectCode = -1;
					CEQConnectItem connectItem2 = item.Facility.ConnectItems[1];
					if (connectItem2 != null)
						connectItem2.ConnectCode = -1;
					CEQConnectItem connectItem3 = item.Facility.ConnectItems[2];
					if (connectItem3 != null)
						connectItem3.ConnectCode = -1;
					CEQConnectItem connectItem4 = item.Facility.ConnectItems[3];
					if (connectItem4 != null)
						connectItem4.ConnectCode = -1;
				}
				else
				{
					//接続部情報
					if (item.Facility.ConnectItems[0] != null)
					{
						// The code is parsed with ToInt16 and widened to int, so each slot takes
						// the range of a short.
						int code = tokens[0].ToInt16();
						item.Facility.ConnectItems[0].ConnectCode = code;
					}
					if (item.Facility.ConnectItems[1] != null)
					{
						int code = tokens[1].ToInt16();
						item.Facility.ConnectItems[1].ConnectCode = code;
					}
					if (item.Facility.ConnectItems[2] != null)
					{
						int code = tokens[2].ToInt16();
						item.Facility.ConnectItems[2].ConnectCode = code;
					}
					if (item.Facility.ConnectItems[3] != null)
					{
						int code = tokens[3].ToInt16();
						item.Facility.ConnectItems[3].ConnectCode = code;
					}
				}
			}

			//板厚(シーム,補強,フランジ)
			value = pset.GetString("plate_thickness", "");
			if (string.IsNullOrEmpty(value) == false)
			{
				// Expects seam, reinforcement and flange thickness in that order, e.g.
				// "0.5,0.6,0.8"; fewer than three tokens leaves all three thicknesses unchanged.
				string[] tokens = value.Split(new char[] { ',' });
				if (3 <= tokens.Length)
				{
					item.Duct.Thickness2 = tokens[0].ToDouble();
					item.Duct.Thickness3 = tokens[1].ToDouble();
					item.Duct.Thickness4 = tokens[2].ToDouble();
				}
			}

			//円形/矩形状属性
			foreach (string fullSetName in psets.Keys)
			{
				IfcPropertySet ifcPSet = psets[fullSetName];

				// Sets whose name lacks the header prefix map to "" and fall to the default case,
				// so they are skipped.
				string kindName = fullSetName.StartsWith(this.PsetBEBridge_Hedder, StringComparison.Ordinal)
					? fullSetName.Substring(this.PsetBEBridge_Hedder.Length)
					: "";

				string key = "";
				// The listed rectangular and circular kinds break out to the generic property copy
				// below; FlexibleSegment is handled here and then skips that copy.
				switch (kindName)
				{

					//矩形ダクト
					case "RectangularDuctElbow":			//矩形エルボ
					case "RectangularDuctSCurve":			//矩形スムース型
					case "RectangularDuctStraight":			//矩形ダクト直線部
					case "RectangularDuctThreeWayJunction":	//矩形３方向分岐
					case "RectangularDuctTwoWayJunction":	//矩形２方向分岐
					case "RectangularDuctDamper":			//矩形ダンパー
					case "RectangularDuctOther":			//矩形その他継手
					case "RectangularToCircularDuct":		//矩形円形変形口
					case "RectangularDuctOpening":			//ダクト開口
													
					//円形ダクト
					case "CircularDuctElbow":				//円形ダクトエルボ
					case "CircularDuctSCurve":				//円形Ｓ型
					case "CircularDuctStraight":			//円形ダクト部
					case "CircularDuctCross":				//円形ダクト十字型
					case "CircularDuctTee":					//円形ダクトＴ型
					case "CircularDuctDamper":				//円形ダンパー
					case "CircularDuctFlexible":			//フレキシブルダクト
					case "CircularDuctOther":				//円形ダクトその他継手
						break;

					case "FlexibleSegment":					//フレキシブルダクト


						//経路データ
						{
							// CPN counts every cp entry, including ones that fail to parse; those
							// leave no CPi key, so three entries with an empty second one give CPN
							// 3 with CP1 and CP3.
							key = "cp";
							IfcPropertySetValue cpV2 = null;
							if (ifcPSet.TryGetValue(key, out cpV2))
							{
								item.Duct.ShapeDatas.set_Int32("CPN", cpV2.Count());
								for (int i = 0; i < cpV2.Count(); i++)
								{
									string code = cpV2[i];
									// TryParse only checks that the text is a point; the stored
									// point comes from CEQImport_GetPoint on the same text.
									Point dummy = default(Point);
									if (string.IsNullOrEmpty(code) == false && Point.TryParse(code, ref dummy))
									{
										Point cp = CEQImport_GetPoint(item, (string)cpV2[i]);
										item.Duct.ShapeDatas.set_Point("CP" + (i + 1), cp);
									}
								}
							}
							else
							{
								item.Duct.ShapeDatas.set_Int32("CPN", 0);
							}
						}
						// Radii are read only for PsetVersion 2.0 or later; they are stored as raw
						// strings R1..Rn with count RN, and empty entries are skipped.
						if (this.ceqImportFile.PsetVersion >= 2.0)
						{
							//CP2次元化 2020-10-26
							key = "r";
							IfcPropertySetValue cpv2 = null;
							if (ifcPSet.TryGetValue(key, out cpv2))
							{
								item.Duct.ShapeDatas.set_Int32("RN", cpv2.Count());
								for (int i = 0; i < cpv2.Count(); i++)
								{
									var rv = cpv2[i];
									if (string.IsNullOrEmpty(rv) == false)
									{
										item.Duct.ShapeDatas["R" + (i + 1)] = rv;
									}
								}
							}
							else
							{
								item.Duct.ShapeDatas.set_Int32("RN", 0);
							}
						}
						// Continuing here keeps the segment's own properties out of the generic
						// copy.
						continue;

					default:
						continue;
				}

				//属性
				foreach (string keyName in ifcPSet.Keys)
				{
					// Names are trimmed and upper-cased, so " width " becomes "WIDTH". Empty
					// values are skipped. A name that appears in several sets keeps the value from
					// the last set visited.
					string name = keyName.Trim().ToUpper();
					string value2 = ifcPSet.GetString(keyName, "");
					if (string.IsNullOrEmpty(value2))
						continue;
					value2 = value2.Trim();

					item.Duct.ShapeDatas.set_String(name, value2);
				}
			}

			//種別設備用共通ダクト１単独用属性
			IfcPropertySet psetRS = null;
			string kind2 = "EtcElement";
			// EBW, EBH and EBL are written only when the EtcElement set exists, and each defaults
			// to "0" when its property is absent.
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind2}", out psetRS))
			{
				item.Duct.ShapeDatas["EBW"] = psetRS.GetString("ebw", "0");
				item.Duct.ShapeDatas["EBH"] = psetRS.GetString("ebh", "0");
				item.Duct.ShapeDatas["EBL"] = psetRS.GetString("ebl", "0");
			}
			return true;
		}

		/// <summary>
		/// Returns false if ElectricCommon is missing or either pattern number is empty.
		/// </summary>
		private bool PsetBEBridge_ElectricCommon(IfcPropertySets psets, CEQItem item)
		{
			IfcPropertySet pset = null;

			string kind = "ElectricCommon";
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind}", out pset) == false)
				return false;

			//大分類コード
			string value = pset.GetString("large_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			// The first character of the large code is kept as a type letter and the rest is
			// parsed as a number: "E05" gives "E" and 5.
			item.BECodeT = value.Substring(0, 1);
			item.BECodeL = value.Substring(1).ToInt32();

			//小分類コード
			value = pset.GetString("small_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			int n = value.ToInt32();
			item.BECodeS = n;

			// The type letter, then the two padded numbers: "E", 5 and 3 give "E0503".
			item.BECode = $"{item.BECodeT}{item.BECodeL:00}{n:00}";

			item.IsOther = (item.BECodeS == 0);

			value = pset.GetString("parts_number", "");
			item.Electric.ElectricNo = value;

			value = pset.GetString("construction_item", "");
			item.Facility.PurposeCode = value;

			value = pset.GetString("material_type", "");
			item.Electric.MaterialCode = value.ToInt32();

			foreach (string fullSetName in psets.Keys)
			{

				IfcPropertySet ifcPSet = psets[fullSetName];

				string kindName = fullSetName.StartsWith(this.PsetBEBridge_Hedder, StringComparison.Ordinal)
					? fullSetName.Substring(this.PsetBEBridge_Hedder.Length)
					: "";

				string key = "";
				switch (kindName)
				{
					//管路
					case "ElectricPipeCommon":
					case "ElectricPipe":
					case "ElectricRaceway":
					case "ElectricDuctStraight":
					case "ElectricDuctFitting":
					case "ElectricBusDuct":
					case "ElectricCableRack":
						break;

					// FlexibleSegmentR is used only when the item's PsetVersion is below 2.0, and
					// FlexibleSegment only from 2.0, so one route form applies per item.
					case "FlexibleSegmentR":
						//経路データ(type1のみ)
						if (item.PsetVersion >= 2.0)
							continue;

						key = "cp_r";

						IfcPropertySetValue cpV1 = null;
						if (ifcPSet.TryGetValue(key, out cpV1))
						{
							item.Electric.ShapeDatas.set_Int32("CPN", cpV1.Count());
							for (int i = 0; i < cpV1.Count(); i++)
							{
								if (string.IsNullOrEmpty(cpV1[i]) == false)
								{
									// Each entry is x,y,z,radius. The first three tokens are
									// converted as a point and the fourth is appended, e.g.
									// "1,2,3,50" gives the converted point text plus ",50".
									// Entries with fewer than four tokens are skipped but still
									// counted in CPN.
									string[] tokens = cpV1[i].Split(',');
									if (tokens.Length >= 4)
									{
										string z = tokens[2];
										string cp = CEQImport_GetPoint(item, tokens[0] + "," + tokens[1] + "," + z).ToString() + "," + tokens[3];
										item.Electric.ShapeDatas.set_String("CP" + (i + 1), cp);
									}
								}
							}
						}
						else
						{
							item.Electric.ShapeDatas.set_Int32("CPN", 0);
						}
						continue;

					case "FlexibleSegment":
						if (item.PsetVersion < 2.0)
							continue;

						{
							key = "cp";
							IfcPropertySetValue cpv = null;
							// From version 2.0 the points and radii come in separate "cp" and "r"
							// lists and are paired by index here.
							PointArray points = new PointArray();
							List<string> ridius = new List<string>();
							if (ifcPSet.TryGetValue(key, out cpv))
							{
								// CPN is set from the raw cp count first and is reset to 0 below
								// when pairing fails.
								item.Electric.ShapeDatas.set_Int32("CPN", cpv.Count());
								for (int i = 0; i < cpv.Count(); i++)
								{
									if (string.IsNullOrEmpty(cpv[i]) == false)
									{
										string[] tokens = cpv[i].Split(',');
										if (tokens.Length >= 3)
										{
											string z2 = tokens[2];
											Point cppoint = CEQImport_GetPoint(item, tokens[0] + "," + tokens[1] + "," + z2);
											points.Add(cppoint);
										}
									}
								}
							}

							key = "r";
							IfcPropertySetValue cpr = null;
							if (ifcPSet.TryGetValue(key, out cpr))
							{
								for (int i = 0; i < cpr.Count(); i++)
								{
									ridius.Add(cpr[i]);
								}
							}
							// CPi keys are written only when both lists are non-empty and equal in
							// length; otherwise CPN becomes 0 with no CPi, which also covers a
							// missing "cp" list.
							if (points.Count > 0 && ridius.Count > 0 && points.Count == ridius.Count)
							{
								for (int i = 0; i < points.Count; i++)
								{
									Point cp = points[i];
									item.Electric.ShapeDatas.set_String("CP" + (i + 1), cp.ToString() + "," + ridius[i]);
								}
							}
							else
							{
								item.Electric.ShapeDatas.set_Int32("CPN", 0);
							}
						}
						continue;

					default:
						continue;
				}

				//属性
				foreach (string keyName in ifcPSet.Keys)
				{
					// Same generic copy as for ducts: trimmed upper-case names, empty values
					// skipped.
					string name = keyName.Trim().ToUpper();
					string value2 = ifcPSet.GetString(keyName, "");
					if (string.IsNullOrEmpty(value2))
						continue;
					value2 = value2.Trim();

					item.Electric.ShapeDatas.set_String(name, value2);
				}
			}
			return true;
		}
		/// <summary>
		/// Returns true whenever EquipmentCommon exists; an empty parts number leaves PartsNo
		/// unchanged.
		/// </summary>
		private bool PsetBEBridge_EquipmentCommon(IfcPropertySets psets, CEQItem item)
		{
			IfcPropertySet pset = null;

			string kind = "EquipmentCommon";
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind}", out pset) == false)
				return false;

			//製品番号
			string value = pset.GetString("parts_number", "");
			if (string.IsNullOrEmpty(value) == false)
			{
				item.Machine.PartsNo = value;
			}

			return true;
		}

		/// <summary>
		/// Each element of a property whose key starts with property_data or table_data is appended
		/// to one of the machine's two lists, in the set's key order. Nothing is cleared first.
		/// </summary>
		private bool PsetBEBridge_EquipmentData(IfcPropertySets psets, CEQItem item)
		{
			IfcPropertySetValue v = null;

			string kind = "EquipmentData";
			IfcPropertySet pset = null;
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind}", out pset) == false)
				return false;

			foreach (string keyName in pset.Keys)
			{   //property_data
				string md = keyName;
				v = null;
				if (md.StartsWith("property_data"))
				{
					if (pset.TryGetValue(keyName, out v))
					{
						for (int i = 0; i < v.Count(); i++)
						{
							item.Machine.TableDatas.Add(v[i]);
						}
					}
				}
				if (md.StartsWith("table_data"))
				{
					if (pset.TryGetValue(keyName, out v))
					{
						for (int i = 0; i < v.Count(); i++)
						{
							item.Machine.PropertyDatas.Add(v[i]);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false if HvacApplianceCommon is missing or either pattern number is empty.
		/// </summary>
		private bool PsetBEBridge_HvacApplianceCommon(IfcPropertySets psets, CEQItem item)
		{
			IfcPropertySet pset = null;

			string kind = "HvacApplianceCommon";
			if (psets.TryGetValue($"{this.PsetBEBridge_Hedder}{kind}", out pset) == false)
				return false;

			//大分類コード
			string value = pset.GetString("large_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			item.BECodeL = value.ToInt32();

			//小分類コード
			value = pset.GetString("small_pattern_number", "");
			if (string.IsNullOrEmpty(value))
				return false;
			int n = value.ToInt32();
			item.BECodeS = n;

			// Unlike ducts, the large code is padded to three digits and the small code is not
			// padded: 12 and 3 give "0123", and 12 and 15 give "01215".
			item.BECode = $"{item.BECodeL:000}{n:0}";

			item.IsOther = (item.BECodeS == 0);

			value = pset.GetString("attr_type", "");
			// Adds each non-empty token that is not already present, so "A,B,A," adds A and B once
			// each.
			string[] tokens = value.Split(new char[] { ',' });
			for (int i = 0; i < tokens.Length; i++)
			{
				string s = tokens[i];
				if (string.IsNullOrEmpty(s) == false)
				{
					if (item.Diffuser.KindFlug.Contains(s) == false)
					{
						item.Diffuser.KindFlug.Add(s);
					}
				}
			}

			//材料種別
			value = pset.GetString("material_type", "");
			item.Diffuser.MaterialCode = value.ToInt32();

			//形番
			value = pset.GetString("product_code", "");
			item.Diffuser.PartsNo = value;

			//略称
			value = pset.GetString("name", "");
			item.Diffuser.ItemName = value;

			//拡張略称
			value = pset.GetString("symbol", "");
			// The extended names are taken only when there are exactly four comma-separated parts;
			// otherwise PartsNames is left unchanged.
			string[] names = value.Split(new char[] { ',' });
			if (names.Length == 4)
			{
				item.Diffuser.PartsNames = names;
			}
			//CINETコード
			value = pset.GetString("cinet_code", "");
			item.Diffuser.CINET = value;

			//メーカー名
			value = pset.GetString("maker_code", "");
			item.Diffuser.Maker = value;


			//用途
			value = pset.GetString("use", "");
			item.Facility.PurposeCode = value;


			//[m3/min]
			value = pset.GetString("air_volume", "");
			item.Diffuser.AirVolume = value.ToDouble();

			//接続方法
			value = pset.GetString("connecting_method", "");
			if (string.IsNullOrEmpty(value) == false)
			{
				string[] tokens2 = value.Split(',');
				// Only the first token is used, and it sets slot 0 alone.
				if (0 < tokens2.Length)
				{
					if (item.Facility.ConnectItems[0] != null)
					{
						int code = tokens2[0].ToInt16();
						item.Facility.ConnectItems[0].ConnectCode = code;
					}
				}
			}

			//キソパーツコード
			if (this.ceqImportFile.Version >= 7.0)
			{
				// The parts number maps to DiffuserNo only from file version 7.0.
				value = pset.GetString("parts_number", "");
				item.Diffuser.DiffuserNo = value;
			}

			foreach (string fullSetName in psets.Keys)
			{
				IfcPropertySet ifcPSet = psets[fullSetName];

				string kindName = fullSetName.StartsWith(this.PsetBEBridge_Hedder, StringComparison.Ordinal)
					? fullSetName.Substring(this.PsetBEBridge_Hedder.Length)
					: "";

				// Only the listed diffuser kinds have their properties copied; every other set is
				// skipped.
				switch (kindName)
				{
					//空調機器
					case "DiffuserAnemo":			//アネモ
					case "DiffuserLine":			//ライン型
					case "DiffuserNozzle":			//ノズル型
					case "DiffuserPunkahLouver":	//パンカールーバー
					case "DiffuserGrille":			//グリル
					case "DiffuserLouver":			//ルーバー
					case "DiffuserVentCap":			//ベントキャップ
					case "DiffuserWeatherCover":	//ウェザーカバー
					case "DiffuserHood":			//フード
					case "DiffuserSmokeVent":		//排煙口
					case "DiffuserFloor":           //床吹出口
						break;

					default:
						continue;
				}

				//属性
				foreach (string keyName in ifcPSet.Keys)
				{
					string name = keyName.Trim().ToUpper();
					string value2 = ifcPSet.GetString(keyName, "");
					// Unlike the duct and electric copies, empty values are still stored, as "".
					if (string.IsNullOrEmpty(value2))
						value2 = "";
					else
						value2 = value2.Trim();

					// A combined WB_DB value is also written to WB and DB, and it is still stored
					// under WB_DB below. WO_DO is handled the same way.
					if (name == "WB_DB")
					{
						item.Diffuser.ShapeDatas.set_String("WB", value2);
						item.Diffuser.ShapeDatas.set_String("DB", value2);
					}
					else if (name == "WO_DO")
					{
						item.Diffuser.ShapeDatas.set_String("WO", value2);
						item.Diffuser.ShapeDatas.set_String("DO", value2);
					}
					
					item.Diffuser.ShapeDatas.set_String(name, value2);
				}
			}

			return true;
		}
	}
}
